/*
 * Colored progress bar whose fill is the fillAmount of the contentMask image, with a scrolling
 * content strip behind it. Start measures contentRect, clones content beside it and runs one
 * endless scroll coroutine for each copy, so two strips, each one width wide, keep covering the
 * bar as they wrap. SetAmount animates the fill toward a new value over fillSpeedTime along
 * fillCurve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    public float startAt;
    public Color color;
    public Direction direction;

    [Header("Refs")]
    public Transform contentParent;
    public Image barColor;
    public Image contentMask;
    public GameObject content;
    public RectTransform contentRect;

    [Header("Debug")]
    public float width;
    public float height;
    public float speed;
    public bool right;
    public Vector3 speedV;
    public Vector3 startPoint;

    public float cycleTime = 5f;
    public float fillSpeedTime = .5f;
    public AnimationCurve fillCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    public enum Direction
    {
        Left,
        Right
    }

    private void Start()
    {
        barColor.color = color;
        contentMask.color = color;
        contentMask.fillAmount = startAt;
        width = contentRect.rect.size.x;
        height = contentRect.rect.size.y;
        // One strip travels its own width in cycleTime seconds; a width of 400 with a cycleTime of
        // 5 gives 80 units per second.
        speed = width / cycleTime;
        right = direction == Direction.Right;
        float x = right ? 1f : -1f;
        speedV = new Vector3(speed * x, 0f);
        // The wrap target lies one width away on the side opposite to the direction of travel.
        startPoint = new Vector3(-width * x, 0f);

        GameObject o = Instantiate(content, contentParent);
        Transform t = o.transform;

        contentRect.localPosition = Vector3.zero;

        // The clone starts one width to the right in either direction. For Right it is already
        // past the wrap point and jumps to -width on the first frame.
        t.localPosition = Vector3.right * width;

        StartCoroutine(MoveSegmentRoutine(contentRect));

        StartCoroutine(MoveSegmentRoutine(t));
    }

    private IEnumerator MoveSegmentRoutine(Transform t)
    {
        while (true)
        {
            yield return null;

            t.localPosition += speedV * Time.deltaTime;

            // Snaps to startPoint rather than subtracting twice the width, so that frame's
            // overshoot is dropped.
            if ((right && t.localPosition.x >= width) || (!right && t.localPosition.x <= -width))
                t.localPosition = startPoint;
        }
    }

    /// <summary>
    /// Each call starts another FillRoutine without stopping earlier ones, so overlapping calls
    /// write fillAmount in the same frames.
    /// </summary>
    public void SetAmount(float f)
    {
        StartCoroutine(FillRoutine(f));
    }

    private IEnumerator FillRoutine(float f)
    {
        float t = 0f;
        float start = contentMask.fillAmount;

        while (t < fillSpeedTime)
        {
            yield return null;

            t += Time.deltaTime;
            // Mathf.Lerp clamps the curve value to between 0 and 1, so the fill stays between
            // start and f.
            contentMask.fillAmount = Mathf.Lerp(start, f, fillCurve.Evaluate(t / fillSpeedTime));
        }
    }
}
