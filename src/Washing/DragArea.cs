/*
 * Forwards UI drag events to inspector-set UnityEvents: begin, each drag frame and end. A pointer
 * release also fires the end event, so a press and release with no drag still invokes methodEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Washing
{
	[RequireComponent(typeof(Image))]
	public class DragArea : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerUpHandler
	{
		public UnityEvent methodBegin;
		public UnityEvent methodDrag;
		public UnityEvent methodEnd;

		public void OnBeginDrag(PointerEventData data)
		{
			if (methodBegin != null)
			{
				methodBegin.Invoke();
			}
		}

		public void OnDrag (PointerEventData data)
		{
			methodDrag.Invoke();
		}

		public void OnEndDrag (PointerEventData data)
		{
			if (methodEnd != null)
			{
				methodEnd.Invoke();
			}
		}

		public void OnPointerUp (PointerEventData data) {
			OnEndDrag(data);
		}
	}
}
