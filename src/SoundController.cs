/*
 * Central audio hub, reached through the static data field set in Awake. It shuffles and loops the
 * music playlist, keeps music and effect volumes in step with two sliders and IO.data, and plays
 * one-shot effects on whichever of three sources is idle. Other code calls its play methods and
 * reads its clips directly; Start needs IO.data, both sliders and all sources assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SoundController : MonoBehaviour
{
    public AudioSource musicSource;
    public AudioSource soundSource_1;
    public AudioSource soundSource_2;
    public AudioSource soundSource_3;

    public AudioClip UIButton;

    public AudioClip[] ArrowShots;
    public AudioClip[] ArrowHitTarget;
    public AudioClip arrowHitTree;
    public AudioClip arrowHitGround;
    public AudioClip arrowHitPole;
    public AudioClip bowString;
    public AudioClip arrowSpecialShot;

    public AudioClip spawntarget;
    public AudioClip hitTarget;
    public AudioClip hitBullsEye;
    public AudioClip hitBullsEyeSpecial;
    public AudioClip bonusSector;
    public AudioClip bonusTarget;
    public AudioClip bonusAim;
    public AudioClip bonusSpecial;
    public AudioClip newRecord;
    public AudioClip gameOver;
    public AudioClip timeWrap;
    public AudioClip timeBackWrap;

    public AudioClip[] tracks;
    private int track_id;
    public static SoundController data;
    private bool playedNR = false;

    public Slider musicVolumeSlider;
    public Slider soundVolumeSlider;

    void Awake()
    {
        data = this;
    }

    void Start()
    {
        ShuffleTracks();
        // track_id is incremented before use, so the first track played is index 1 of the shuffled
        // list, or index 0 when there is one track.
        PlayNextTrack();

        musicVolumeSlider.value = musicSource.volume = IO.data.music_volume;
        if (GetComponent<AudioSource>() != null)
            GetComponent<AudioSource>().volume = IO.data.music_volume;

        // All three effect sources take the saved volume.
        soundVolumeSlider.value = soundSource_3.volume = soundSource_2.volume = soundSource_1.volume = IO.data.sound_volume;
    }

    void Update()
    {
        // When a track ends, the next one starts only if no GameController exists or a game is in
        // progress.
        if (!musicSource.isPlaying)
        {
            if (GameController.data == null || GameController.data.isPlaying)
                PlayNextTrack();
        }
    }

    public void updateMusicVolume()
    {
        // Every slider change is written into IO.data and saved at once.
        musicSource.volume = IO.data.music_volume = musicVolumeSlider.value;
        if (GetComponent<AudioSource>() != null)
            GetComponent<AudioSource>().volume = IO.data.music_volume;
        IO.data.Save();
    }

    public void updateSoundVolume()
    {
        soundSource_3.volume = soundSource_2.volume = soundSource_1.volume = IO.data.sound_volume = soundVolumeSlider.value;
        IO.data.Save();
    }

    void ShuffleTracks()
    {
        // In-place Fisher–Yates shuffle: each slot swaps with a random slot at or after it, since
        // the integer Random.Range excludes its upper bound.
        for (int i = 0; i < tracks.Length; i++)
        {
            var current = tracks[i];
            int rand = Random.Range(i, tracks.Length);
            tracks[i] = tracks[rand];
            tracks[rand] = current;
        }
    }

    public void playButton()
    {
        playSound(UIButton);
    }

    public void PlayNextTrack()
    {
        track_id++;
        if (track_id == tracks.Length) track_id = 0;
        musicSource.clip = tracks[track_id];
        musicSource.Play();
    }

    public void playSpawnTarget()
    {
        playSound(spawntarget);
    }

    public void playHitTarget()
    {
        playSound(hitTarget);
    }

    public void playHitBullsEye()
    {
        playSound(hitBullsEye);
    }

    public void playHitBullsEyeSpecial()
    {
        playSound(hitBullsEyeSpecial);
    }

    public void playBonusSector()
    {
        playSound(bonusSector);
    }

    public void playBonusTarget()
    {
        playSound(bonusTarget);
    }

    public void playBonusAim()
    {
        playSound(bonusAim);
    }

    public void playBonusSpecial()
    {
        playSound(bonusSpecial);
    }

    public void playNewRecord()
    {
        playSound(newRecord);
    }

    public void playGameOver()
    {
        playSound(gameOver);
    }

    public void playTimeWrap(bool state)
    {
        playSound(state? timeWrap : timeBackWrap);
    }

    public void playSound(AudioClip clip)
    {
        // Tries the three sources in order; if all are busy, the clip is not played.
        if (!soundSource_1.isPlaying)
            soundSource_1.PlayOneShot(clip);
        else if (!soundSource_2.isPlaying)
            soundSource_2.PlayOneShot(clip);
        else if (!soundSource_3.isPlaying)
            soundSource_3.PlayOneShot(clip);
    }
}
