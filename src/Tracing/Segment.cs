/*
 * A paintable piece of a Form: when the pointer enters an unpainted segment, it reports its index
 * to the current Form.instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Tracing
{
	public class Segment : MonoBehaviour, IPointerEnterHandler
	{
		[HideInInspector] Image image;
		[HideInInspector] public int index;
		[HideInInspector] public bool painted;

		public bool HandJump;

		public void Init (int index)
		{
			// Init must run before SetColor, since the Image is fetched only here.
			image = GetComponent<Image>();
			painted = false;
			this.index = index;
		}

		public void SetColor (Color c)
		{
			image.color = c;
		}

		public void OnPointerEnter(PointerEventData pointerEventData)
		{
			if (painted)
				return;

			Form.instance.SegmentSelected(index);
		}
	}
}
