/*
 * Drives an on-screen hand that demonstrates gestures in endless loops. It moves its transform
 * with coroutines and plays the Click, Hold and Release animator states. Each public loop method
 * first stops the coroutine held in routine. It then chains timed steps through
 * Utils.ActionRoutine callbacks, which store each new coroutine in routine and end by calling the
 * same method again. Starting another loop method therefore stops whichever step is current, and a
 * travel stopped this way never runs its end callback.
 */
using System.Collections;
using System.Collections.Generic;
using EvraTro;
using UnityEngine;

public class Hand : MonoBehaviour
{
    public Animator animator;

    private IEnumerator routine;
    /// <summary>
    /// Maps the elapsed fraction of a TravelTo move to the blend factor between start and target;
    /// the default linear curve gives a constant speed.
    /// </summary>
    public AnimationCurve moveCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    /// <summary>
    /// One waypoint for HoldAndTrace. A jump flag makes the hand skip the move from this point to
    /// the next one, unless that next point is the last.
    /// </summary>
    public class Pair
    {
        public Vector2 pos;
        public bool jump;
    }

    private void Click()
    {
        animator.Play("Click");
    }

    private void Hold()
    {
        animator.Play("Hold");
    }

    private void Release()
    {
        animator.Play("Release");
    }

    public void Pos(Vector3 pos)
    {
        transform.position = pos;
    }

    public void TravelTo(Vector3 pos, float time = 1f, System.Action endCallback = null)
    {
        // The travel coroutine is kept in routine, so a later loop method can stop it partway
        // through.
        StartCoroutine(routine = TravelRoutine(pos, time, endCallback));
    }

    private IEnumerator TravelRoutine(Vector3 pos, float time = 1f, System.Action endCallback = null)
    {
        Vector3 start = transform.position;
        float t = 0;

        // Time is advanced after the yield, so the first frame stays at the start and the last can
        // overshoot; the position is the target as soon as the curve returns 1.
        while (t < time)
        {
            yield return null;

            t += Time.deltaTime;
            transform.position = Vector3.Lerp(start, pos, moveCurve.Evaluate(t / time));
        }

        // Runs only after the loop has ended, so a chained step starts once the last position has
        // been set.
        endCallback?.Invoke();
    }

    /// <summary>
    /// Each segment takes its length divided by speed seconds; a length of 3 at speed 1.5 takes 2
    /// seconds. Coincident points give zero and are passed in the same frame. path needs at least
    /// one point. delay is waited before the first pass and after each pass; when it is zero,
    /// passes are one frame apart.
    /// </summary>
    private IEnumerator HoldAndTraceRoutine(Pair[] path, float speed = 1, float delay = 0)
    {
        if (delay != 0)
            yield return new WaitForSeconds(delay);

        while (true)
        {
            transform.position = path[0].pos;
            int i = 1;

            while (i < path.Length)
            {
                // Example with four points where point 1 has jump: 0 to 1 is traced, then i goes
                // from 2 to 3 and 2 to 3 is traced, so the hand appears at point 2 without moving
                // there.
                if (path[i - 1].jump && i < path.Length - 1)
                {
                    i++;
                }

                float t = 0;
                float d = Vector2.Distance(path[i - 1].pos, path[i].pos) / speed;
                while (t < d)
                {
                    yield return null;

                    t += Time.deltaTime;
                    // Vector2.Lerp clamps the factor, so the final frame lands exactly on the
                    // point; z becomes zero.
                    transform.position = Vector2.Lerp(path[i - 1].pos, path[i].pos, t / d);
                }

                i++;
            }

            if (delay != 0)
                yield return new WaitForSeconds(delay);
            else
                yield return null;
        }
    }


    /// <summary>
    /// Cycle: snap to start, hold after 1 s, travel 2 s to end, release 0.5 s after arrival, then
    /// restart 0.5 s later.
    /// </summary>
    public void HoldAndTravel(Vector3 start, Vector3 end)
    {
        if (routine != null)
            StopCoroutine(routine);

        transform.position = start;

        StartCoroutine(routine = Utils.ActionRoutine(1, () =>
        {
            Hold();

            TravelTo(end, 2, () =>
            {
                StartCoroutine(routine = Utils.ActionRoutine(.5f, () =>
                {
                    Release();

                    StartCoroutine(routine = Utils.ActionRoutine(.5f, () =>
                    {
                        HoldAndTravel(start, end);
                    }));
                }));
            });
        }));
    }

    /// <summary>
    /// Replaces any running loop with the tracing coroutine and plays no animator state itself.
    /// </summary>
    public void HoldAndTrace(Pair[] path, float speed = 1, float delay = 0)
    {
        if (routine != null)
            StopCoroutine(routine);

        StartCoroutine(routine = HoldAndTraceRoutine(path, speed, delay));
    }

    /// <summary>
    /// Cycle: snap to start, click after 1 s, wait another 1 s, travel 2 s to end, click 1 s after
    /// arrival, then restart 1 s later.
    /// </summary>
    public void ClickTravelClick(Vector3 start, Vector3 end)
    {
        if (routine != null)
            StopCoroutine(routine);

        transform.position = start;

        StartCoroutine(routine = Utils.ActionRoutine(1, () =>
        {
            Click();

            StartCoroutine(routine = Utils.ActionRoutine(1, () =>
            {
                TravelTo(end, 2, () =>
                {
                    StartCoroutine(routine = Utils.ActionRoutine(1, () =>
                    {
                        Click();

                        StartCoroutine(routine = Utils.ActionRoutine(1, () =>
                        {
                            ClickTravelClick(start, end);
                        }));
                    }));
                });
            }));
        }));
    }

    /// <summary>
    /// Clicks at pos every two seconds: a 1 s wait, a click, another 1 s wait, then this method
    /// again.
    /// </summary>
    public void Click(Vector3 pos)
    {
        if (routine != null)
            StopCoroutine(routine);

        transform.position = pos;

        StartCoroutine(routine = Utils.ActionRoutine(1, () =>
        {
            Click();

            StartCoroutine(routine = Utils.ActionRoutine(1, () =>
            {
                Click(pos);
            }));
        }));
    }

    /// <summary>
    /// Same two-second click cycle as Click(Vector3), but it keeps the current position.
    /// </summary>
    public void ClickStatic()
    {
        if (routine != null)
            StopCoroutine(routine);

        StartCoroutine(routine = Utils.ActionRoutine(1, () =>
        {
            Click();

            StartCoroutine(routine = Utils.ActionRoutine(1, () =>
            {
                ClickStatic();
            }));
        }));
    }

    /// <summary>
    /// Stops every coroutine on this object, including steps no longer held in routine.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
