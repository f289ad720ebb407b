/*
 * A stamp picker button. A press released within 5 screen pixels of where it began counts as a
 * tap; it clears the tint of the previously selected button through the static lastSelected, then
 * tints this one and hands its subtexture, cached in Start, to the shared controller's SetStamp.
 * The static controller must be set before any tap.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Paint
{
    public class StampButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public Image image;
        private Texture2D subText;
        public static Controller controller;
        private static StampButton lastSelected;

        private Vector3 down = Vector3.zero;

        private void Start()
        {
            if (image == null)
                image = GetComponent<Image>();

            subText = EvraTro.Utils.GetSubtexture(image.sprite);
        }

        public void OnPointerDown(PointerEventData data)
        {
            down = Input.mousePosition;
        }

        public void OnPointerUp(PointerEventData data)
        {
            // Vector3.zero marks that no press was recorded, so a release without a matching down
            // is ignored.
            if (down == Vector3.zero)
                return;

            if (Vector3.Distance(down, Input.mousePosition) < 5)
            {
                Unselect();
                Select();
            }

            down = Vector3.zero;
        }

        public void Select()
        {
            controller.SetStamp(subText);
            image.color = new Color(.5f, .86f, .93f);

            lastSelected = this;
        }

        public static void Unselect()
        {
            if (lastSelected != null)
            {
                lastSelected.image.color = Color.white;
                lastSelected = null;
            }
        }
    }
}
