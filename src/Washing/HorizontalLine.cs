/*
 * Invokes its UnityEvent when a press and release cross the object's x position horizontally, in
 * either direction. The press x is recorded on pointer down and compared on pointer up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Washing
{
	[RequireComponent(typeof(Image))]
	public class HorizontalLine : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public UnityEvent method;

		private float x;
		private float last;
		
		void Start()
		{
			// The line's x is captured once at Start, so later movement of the object is not
			// reflected.
			x = this.transform.position.x;
		}

		public void OnPointerUp(PointerEventData data) {

			// Example with x at 100: a press at 50 released at 150 fires, a release at 90 does
			// not, and a press or release exactly on 100 never fires.
			if (last < x && x < data.position.x)
			{
				method.Invoke();
			}
			else if (last > x && x > data.position.x)
			{
				method.Invoke();
			}
		}

		public void OnPointerDown(PointerEventData data) {
			last = data.pressPosition.x;
		}

	}
}
