/*
 * Runs a self-playing archery loop with no player input. Start places the camera and queues the
 * first arrow. Each spawned arrow is aimed by tweening the shooter's i_pos over aimingTime and
 * then fired. The static Arrow.OnThrow event queues the next arrow and sometimes adds slow motion.
 * Arrow.OnHit sinks the target and restarts it.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Interactive : MonoBehaviour
{
    
    public Shooter shooter;
    public Camera sceneCamera;
    public Target target;
    public float delayBetweenThrows = 3f;

    public float aimingTime;
    public Vector3 camPos_0;
    public Vector3 camPos_1;

    private void Start()
    {
        sceneCamera.transform.position = camPos_0;
        StartCoroutine(SpawnNewArrow(0.5f));
        shooter.currentDistance = 0f;
        shooter.interactive = true;
    }

    private void OnEnable()
    {
        Arrow.OnThrow += Throw;
        Arrow.OnHit += Hit;
    }

    private void OnDisable()
    {
        Arrow.OnThrow -= Throw;
        Arrow.OnHit -= Hit;
    }

    private void Throw(bool specialArrow)
    {
        // The next spawn is jittered by ±0.75 s, so the default 3 s gives a delay between 2.25 and
        // 3.75 s.
        StartCoroutine(SpawnNewArrow(delayBetweenThrows + Random.Range(-0.75f, 0.75f)));
        sceneCamera.transform.DOMove(camPos_0, 1.2f, false);
        // Random.Range on ints excludes the upper bound, so roll is 1..10 and the slow-motion
        // branch runs for 7..10, about 40% of throws.
        int roll = Random.Range(1, 11);
        if (roll > 6)
        {
            // Time scale eases to 0.3 from 0.15 s to 0.5 s, and from 0.65 s rises to 1.5; a sound
            // plays at the start of each tween.
            DOTween.To(() => Time.timeScale, delegate (float x)
            {
                Time.timeScale = x;
            }, 0.3f, 0.35f).SetDelay(0.15f).OnStart(delegate
            {
                SoundController.data.playTimeWrap(true);
            });
            DOTween.To(() => Time.timeScale, delegate (float x)
            {
                Time.timeScale = x;
            }, 1.5f, 0.35f).SetDelay(0.65f).OnStart(delegate
            {
                SoundController.data.playTimeWrap(false);
            });
        }
    }

    private void Hit(int targetScore, float distance, bool special)
    {
        // After 1.5 s the target sinks to local y -9 over 1 s, and only then is it reset.
        target.transform.DOLocalMoveY(-9f, 1f, false).OnComplete(new TweenCallback(ResetTargetMode)).SetDelay(1.5f);
    }

    private IEnumerator SpawnNewArrow(float delay)
    {
        yield return new WaitForSeconds(delay);
        shooter.SpawnArrow(new Vector3(30f, 5f, 0f), 1f);
        shooter.currentArrow.GetComponent<Arrow>().arrowLifeTime = 2f;
        sceneCamera.transform.DOMove(camPos_1, 0.75f, false);
        shooter.i_pos = new Vector2(0f, 0.5f);
        // The aim ends at x 0.9 with a random y between 0.35 and 0.4.
        Vector2 newVector = new Vector2(0.9f, Random.Range(0.35f, 0.4f));
        DOTween.To(() => shooter.i_pos, delegate (Vector2 x)
        {
            shooter.i_pos = x;
        }, newVector, aimingTime);
        // Shoot waits the same aimingTime, so the arrow fires as the aim tween finishes.
        StartCoroutine(Shoot());
        yield break;
    }

    private IEnumerator Shoot()
    {
        yield return new WaitForSeconds(aimingTime);
        shooter.Shoot();
        shooter.arrowRigidbody.AddRelativeTorque(0f, 0f, -400f, ForceMode.Impulse);
        yield break;
    }

    private void PlayWarp(AudioClip wrapSound)
    {
        SoundController.data.playSound(wrapSound);
    }

    private void ResetTargetMode()
    {
        target.PauseMode();
        // The integer range excludes 4, so the mode argument is 1, 2 or 3.
        target.StartArcadeMode(Random.Range(1, 4));
    }
}
