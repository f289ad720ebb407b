/*
 * Sets the brush colour from this button's image tint when it is tapped. The static lastSelected
 * keeps the selection marker on one colour button only.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Paint
{
    public class ColorButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [HideInInspector]
        public Color color;
        public Image image;
        public Image selection;
        public static Controller controller;
        private static ColorButton lastSelected;

        private Vector3 down = Vector3.zero;

        private void Awake()
        {
            Debug.Log("ColorButton");
            // Read in Awake, so the colour is ready when the Paint controller's Start reads
            // startingColor.color.
            color = image.color;
        }

        public void Select()
        {
            lastSelected = this;
            selection.enabled = true;
        }

        public static void Unselect()
        {
            if (lastSelected != null)
            {
                lastSelected.selection.enabled = false;
                lastSelected = null;
            }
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

            // A pointer that moved 5 pixels or more is not treated as a tap.
            if (Vector3.Distance(down, Input.mousePosition) < 5)
            {
                // SetBrushColor also leaves eraser mode if it was on.
                controller.SetBrushColor(color);
                Unselect();
                Select();
            }
            down = Vector3.zero;
        }
    }
}
