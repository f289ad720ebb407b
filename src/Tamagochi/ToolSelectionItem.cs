/*
 * Acts as the tool button for a care step. The active flag dims the button to 70% opacity when off
 * and gates presses. Presses are forwarded to the controller's StartDragging and StopDragging.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tamagochi
{
    public class ToolSelectionItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public static Controller controller;

        Image thisImage, childImage;

        private bool _active = false;
        public bool active
        {
            get { return _active; }
            set
            {
                _active = value;

                // The setter writes to the images cached in Awake. So the first child must carry
                // an Image, and Awake must run before active is set.
                Color imageColor = Color.white;

                imageColor.a = value ? 1f : .7f;
                thisImage.color = imageColor;
                childImage.color = imageColor;
            }
        }

        void Awake()
        {
            thisImage = GetComponent<Image>();
            childImage = transform.GetChild(0).GetComponent<Image>();
        }

        void OnMouseDrag()
        {
            print("DRAG");
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Presses and releases on an inactive button are ignored, so the controller hears them
            // only for the current step's tool.
            if (active)
            {
                print("Button Start dragging: " + gameObject.name);
                controller.StartDragging();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (active)
            {
                print("Button Stop dragging: " + gameObject.name);
                controller.StopDragging();
            }
        }
    }
}
