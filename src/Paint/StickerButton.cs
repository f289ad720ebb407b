/*
 * A sticker palette button: a press released within 5 screen pixels of where it began counts as a
 * tap and asks the shared static controller to create a sticker from this button's sprite, with
 * Vector3.zero marking that no press was recorded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Paint
{
    public class StickerButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public static Controller controller;

        private Image image;
        private Vector3 down = Vector3.zero;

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
            if (down == Vector3.zero)
                return;

            if (Vector3.Distance(down, Input.mousePosition) < 5)
            {
                controller.CreateSticker(image.sprite);
            }
            down = Vector3.zero;
        }
    }
}
