/*
 * Represents one traceable shape whose child Segments must be painted in order. Init registers the
 * shape as the static Form.instance that Segments report to, collects the segments and plays its
 * narration. SegmentSelected advances the painted count and tells the controller when the shape is
 * complete. GetPath supplies the hint hand's route.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Tracing
{
	public class Form : MonoBehaviour
	{
		public static Controller controller;
		public static Form instance;

		public AudioClip sound;

		[HideInInspector] public Segment[] segments;
		[HideInInspector] public int currentSegment;
		[HideInInspector] public int totalSegments;

		public void Init ()
		{
			instance = this;
			currentSegment = 0;
			// The last child is not taken as a segment, so a form with 6 children has 5 segments.
			segments = new Segment[transform.childCount - 1];
			totalSegments = segments.Length;
			for (int i = 0; i < segments.Length; i ++)
			{
				segments[i] = transform.GetChild(i).GetComponent<Segment>();
				segments[i].Init(i);
				segments[i].SetColor(controller.unpaintedColor);
			}

			ManagerSound.PlayNarration(sound);
		}

		public void SegmentSelected (int i)
		{
			// A pointer may run ahead by at most paintGap segments: with currentSegment 2 and
			// paintGap 1, segment 3 is accepted and segment 4 is ignored.
			if (i > currentSegment + controller.paintGap)
				return;

			// All segments from the current one up to i are painted, so skipped segments within
			// the gap are filled in too.
			for (int j = currentSegment; j <= i; j ++)
			{
				segments[j].SetColor(controller.paintedColor);
				if (!segments[j].painted)
					currentSegment ++;
				segments[j].painted = true;
			}
			
			if (currentSegment >= totalSegments)
			{
				Wallet.instance.StarsExplosion(42, Camera.main.ScreenToWorldPoint(Input.mousePosition));

				controller.Next(gameObject);
			}
		}

		public Hand.Pair[] GetPath ()
		{
			Hand.Pair[] path = new Hand.Pair[segments.Length];
			for (int i = 0; i < path.Length; i ++)
			{
				path[i] = new Hand.Pair();
				path[i].pos = segments[i].transform.position;
				// Each segment's world position becomes a path point, in child order, with its
				// HandJump flag.
				path[i].jump = segments[i].HandJump;
			}
			return path;
		}
	}
}
