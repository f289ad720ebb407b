/*
 * A movable, resizable sticker image. SetImage must run first, because it caches the RectTransform
 * and the sprite's aspect ratio that resizing uses. A press selects it, a drag moves it while it
 * is selected, and a StickerResize handle drives the Resize methods, which tell the controller
 * when a resize starts and ends. Selecting shows the actions object and starts SelectRoutine,
 * which clears the selection after the idle time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Paint
{
    /// <summary>
    /// Shows its action handles while selected; selection lapses after `timer` seconds without a
    /// drag or press, and not while a resize is held.
    /// </summary>
    public class Sticker : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler
    {
        public GameObject actions;
        public static Controller controller;
        public Image image;

        public bool selected = false;
        public RectTransform resizeChild;

        private RectTransform rT;
        private IEnumerator routine;
        private float aspectRatio;
        private float timer = 2;

        private float _timer;
        private bool resizing;
        private Vector3 offset;
        private Vector3 start;

        public void SetImage(Sprite sprite)
        {
            rT = GetComponent<RectTransform>();

            image.sprite = sprite;
            // Width over height of the sprite; the width is then set from the current height, so a
            // 2 by 1 sprite at height 150 becomes 300 wide.
            aspectRatio = sprite.bounds.size.x / sprite.bounds.size.y;
            rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rT.rect.height * aspectRatio);

            Select();
        }
        #region Actions
        public void CloseCallback()
        {
            // The controller is told before the object is destroyed.
            controller.DeleteSticker(gameObject);
            Destroy(gameObject);
        }

        public void ResizeStart()
        {
            if (!selected)
                return;

            controller.StartResizeSticker();
            resizing = true;

            start = transform.position;
        }

        public void ResizeEnd()
        {
            if (!selected)
                return;

            resizing = false;
            controller.EndResizeSticker();
        }

        public void ResizeDrag()
        {
            if (!selected)
                return;

            _timer = 0;

            // Offset from the sticker's position at ResizeStart to the cursor; only its x drives
            // the new size.
            Vector2 dif = Input.mousePosition - start;

            // Rejects sizes under 100 on either axis: with aspectRatio 2, dif.x 300 gives 300 by
            // 150, while dif.x 150 would give a height of 75 and is ignored.
            if (dif.x < 100 || dif.x / aspectRatio < 100)
                return;

            rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, dif.x);
            rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, dif.x / aspectRatio);
        }

        #endregion

        public void OnPointerDown(PointerEventData data)
        {
            Select();
        }

        public void OnBeginDrag(PointerEventData data)
        {
            if (!selected)
                return;

            // Keeps the grab point under the cursor so the sticker does not jump to it.
            offset = transform.position - Input.mousePosition;
        }

        public void OnDrag(PointerEventData data)
        {
            if (!selected)
                return;

            _timer = 0;

            transform.position = Input.mousePosition + offset;
        }

        private void Select()
        {
            // A press while already selected only restarts the idle countdown instead of starting
            // a second routine.
            if (!selected)
            {
                selected = true;

                actions.SetActive(true);
                StartCoroutine(routine = SelectRoutine());
            }
            else
            {
                _timer = 0;
            }
        }

        /// <summary>
        /// Runs until _timer reaches timer and no resize is held; drag and resize reset _timer to
        /// extend the selection.
        /// </summary>
        private IEnumerator SelectRoutine()
        {
            _timer = 0;

            while (_timer < timer || resizing)
            {
                yield return null;
                _timer += Time.deltaTime;
            }

            Unselect();
        }

        private void Unselect()
        {
            selected = false;
            actions.SetActive(false);
        }

        public void OnDestroy()
        {
            // Stops the countdown together with the object.
            if (routine != null)
                StopCoroutine(routine);
        }
    }
}
