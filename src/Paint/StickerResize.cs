/*
 * Forwards drag events from a resize handle to its Sticker, whose Resize methods ignore them
 * unless the sticker is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Paint
{
    public class StickerResize : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public Sticker sticker;

        public void OnBeginDrag(PointerEventData data)
        {
            sticker.ResizeStart();
        }

        public void OnEndDrag(PointerEventData data)
        {
            sticker.ResizeEnd();
        }

        public void OnDrag(PointerEventData data)
        {
            sticker.ResizeDrag();
        }
    }
}
