/*
 * Sets the drawing background to this button's image sprite and colour when the button is tapped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Paint
{
    public class BackgroundButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public static Controller controller;

        private Vector3 down = Vector3.zero;
        private Image image;

        private void Start()
        {
            image = GetComponent<Image>();
        }

        public void OnPointerDown(PointerEventData data)
        {
            down = Input.mousePosition;
        }

        public void OnPointerUp(PointerEventData data)
        {
            // Vector3.zero marks that no press was recorded, so a release without a matching press
            // is ignored.
            if(down == Vector3.zero)
            {
                return;
            }

            // A pointer that moved 5 pixels or more between press and release is not treated as a
            // tap.
            if (Vector3.Distance(down, Input.mousePosition) < 5)
            {

                controller.ChangeBackground(image.sprite, image.color);
            }
            down = Vector3.zero;
        }
    }
}
