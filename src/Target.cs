/*
 * Moves the target with DOTween tweens for several game modes and stops or pauses them on request.
 * StartArcadeMode and StartRTMMode derive a base duration, a_time, from a speed value, reset the
 * transform, then start one of several rising, bobbing, tilting or sliding patterns. StartTimeMode
 * chains random vertical bounces that rebuild themselves on completion. StartDistanceMode switches
 * between a settle and a looping bob. The sequence field holds the most recently built sequence,
 * and UpdateTargetPosition and PauseMode act on it as well as on the tweens whose target is the
 * transform.
 */
using UnityEngine;
using DG.Tweening;

public class Target : MonoBehaviour
{
    public float targetSpeed = 1f;

    public Sequence sequence;
    public float a_time;

    public void StartArcadeMode (int id) 
    {
        // targetSpeed only grows: it becomes the larger of id and its current value, so with
        // targetSpeed 3 a call with id 2 keeps 3.
        targetSpeed = id > targetSpeed ? id : targetSpeed;

        // Faster speeds give shorter durations, with a floor of half a second: speed 1 gives 1,
        // speed 3 gives 0.8, and speed 6 or above gives 0.5.
        a_time = Mathf.Clamp(1f - (targetSpeed - 1f) / 10f, 0.5f, 1f);

        // Stops the looping sequence of modes 4 and 5 and the endless tweens of modes 2, 3 and 5
        // before the reset below.
        sequence.Kill();
        DOTween.Kill(transform);

        // The chained assignment zeroes world rotation and local position so that each mode starts
        // from the same origin before it sets its own start pose.
        transform.localPosition = transform.eulerAngles = Vector3.zero;

        switch (id)
        {
            case 1:

                transform.localPosition = new Vector3(0,-10,0);
                // Rises from 10 units below to 0, overshooting slightly before it settles.
                transform.DOLocalMoveY(0f, a_time).SetEase(Ease.OutBack);

            break;

            case 2:

                transform.localPosition = new Vector3(0,-10,0);
                transform.DOLocalMoveY(1f, a_time/2f).SetEase(Ease.OutSine);
                // The delay of a_time lets the half-length rise to 1 finish first, so this loop
                // starts at 1 and swings to -2 and back, a_time each way; a_time * 2f / 2f is just
                // a_time.
                transform.DOLocalMoveY(-2f, a_time * 2f/2f).
                SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(a_time);
            break;

            case 3:

                transform.localPosition = new Vector3(0,-10,0);
                transform.DOLocalMoveY(0f, a_time).SetEase(Ease.OutBack);

                // Starts once the rise has ended, tilting to 20 degrees; the loop below then
                // starts at 2 * a_time and swings between 20 and -20 degrees.
                transform.DOLocalRotate(new Vector3(20,0,0), a_time).SetEase(Ease.InOutQuad).SetDelay(a_time);
                transform.DOLocalRotate(new Vector3(-20,0,0), a_time * 2f).SetEase(Ease.InOutQuad)
                    .SetLoops(-1, LoopType.Yoyo).SetDelay(a_time * 2f);

            break;

            case 4:
                transform.localPosition = new Vector3(0, 0, 15f);
                transform.localEulerAngles = new Vector3(0, 0, 90);

                // The new sequence replaces the field, so later Kill and Pause calls reach this
                // loop.
                sequence = DOTween.Sequence();

                sequence.Append(transform.DOLocalRotate(new Vector3(0, 0, 0), a_time * 2f).SetEase(Ease.OutBack));
                sequence.Append(transform.DOLocalMoveZ(-10f, a_time * 5f).SetEase(Ease.Linear));

                // With Restart, each pass rewinds to the rolled pose at Z 15, unrolls over 2 *
                // a_time, then slides to Z -10 over 5 * a_time, so one pass is 7 * a_time.
                sequence.SetLoops(-1, LoopType.Restart);
            break;

            case 5:

                transform.localPosition = new Vector3(0, -1.5f, 15f);
                transform.localEulerAngles = new Vector3(0, 0, 90);

                sequence = DOTween.Sequence();

                sequence.Append(transform.DOLocalRotate(new Vector3(0, 0, 0), a_time * 2f).SetEase(Ease.OutBack));
                sequence.Append(transform.DOLocalMoveZ(-10f,  a_time * 6f).SetEase(Ease.Linear));

                sequence.SetLoops(-1, LoopType.Restart);

                // SetRelative makes the end Y the start Y plus 3, so after the unroll the target
                // bobs between -1.5 and 1.5. It only changes Y, while the sequence moves Z and
                // rotation.
                transform.DOLocalMoveY(3f, a_time * 1f).SetRelative()
                .SetLoops(-1, LoopType.Yoyo).SetDelay(a_time * 2f).SetEase(Ease.Linear);

            break;
        }
    }

    public void StartTimeMode (int id) 
    {
        switch (id)
        {
            case 1:

            break;

            case 2:
            {

                // While a bounce chain is still playing, calls return at once, so a running chain
                // is not replaced.
                if (sequence != null && sequence.IsPlaying()) { return; }

                // A lands between 0.25 and 1, B between -3.5 and -0.5, and C is always -1.25, the
                // assumed start height.
                float A = -1.25f + UnityEngine.Random.Range(1.5f, 2.25f);
                float B = 1f - UnityEngine.Random.Range(1.5f, 4.5f);
                float C = -1.25f;
                float distance = 2f;

                // Durations are distance divided by 2, giving a constant speed of 2 units per
                // second: A 0.75 and B -2 give 1 s, 1.375 s and 0.375 s.
                float A_time = Mathf.Abs(-1.25f - A)/distance;
                float B_time = Mathf.Abs(A - B)/distance;
                float C_time = Mathf.Abs(B - C)/distance;
            
                sequence = DOTween.Sequence();
                sequence.Append(transform.DOLocalMoveY(A, A_time).SetEase(Ease.Linear));
                sequence.Append(transform.DOLocalMoveY(B, B_time).SetEase(Ease.Linear));
                sequence.Append(transform.DOLocalMoveY(C, C_time).SetEase(Ease.Linear))
                .OnComplete(()=> { StartTimeMode(2);});

            }
            break;
        }
    }

    public void StartDistanceMode (int id) 
    {
        switch (id)
        {
            case 1:

                transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBack);

            break;

            case 2:

                // Acts as a toggle: if the bob is running, it is stopped and the target eases back
                // to 0.
                if (DOTween.IsTweening(transform))
                {
                    DOTween.Kill(transform);
                    StartDistanceMode(1);
                    return;
                }

                transform.DOLocalMoveY(1f, 1f).SetEase(Ease.OutSine);
                transform.DOLocalMoveY(-3.5f, 2f).
                SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(1f);
            break;
        }
    }

    public void StartRTMMode (int id, int speed) 
    {
        // Same speed-to-duration rule as the arcade mode, but the speed comes from the parameter
        // and targetSpeed is left unchanged.
        a_time = Mathf.Clamp(1f - (speed - 1f) / 10f, 0.5f, 1f);

        DOTween.Kill(transform);

        transform.localPosition = transform.eulerAngles = Vector3.zero;

        switch (id)
        {
            // Ids 1 and 2 repeat arcade modes 2 and 3; any other id only leaves the target reset
            // at the origin.
            case 1:
                transform.localPosition = new Vector3(0,-10,0);

                transform.DOLocalMoveY(1f, a_time/2f).SetEase(Ease.OutSine);
                transform.DOLocalMoveY(-2f, a_time * 2f/2f).
                SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetDelay(a_time);
            break;

            case 2:
                transform.localPosition = new Vector3(0,-10,0);
                transform.DOLocalMoveY(0f, a_time).SetEase(Ease.OutBack);

                transform.DOLocalRotate(new Vector3(20,0,0), a_time).SetEase(Ease.InOutQuad).SetDelay(a_time);
                transform.DOLocalRotate(new Vector3(-20,0,0), a_time * 2f).SetEase(Ease.InOutQuad)
                    .SetLoops(-1, LoopType.Yoyo).SetDelay(a_time * 2f);
            break;
        }

        Debug.Log("[Lorlevia]New Target with id " + id + " and speed " + speed);
    }

    /// <summary>
    /// Sets the world position, while the modes move the local position.
    /// </summary>
    public void UpdateTargetPosition(Vector3 newPos) 
    {
        DOTween.Kill(transform);
        sequence.Kill();
        // Kills the tweens and the time mode's sequence first so neither can overwrite the new
        // position.
        transform.position = newPos;
    }

    public void PauseMode () 
    {
        // DOPause pauses the tweens whose target is the transform, and the sequence is paused on
        // its own.
        transform.DOPause();
        sequence.Pause();
    }
}
