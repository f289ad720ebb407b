/*
 * Turns a press on this button into a brush choice for the Paint controller. It moves the
 * selection highlight here, and the static lastSelected keeps at most one brush button marked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Paint
{
    public class BrushButton : MonoBehaviour, IPointerDownHandler
    {
        public Brush brush;
        public Animator animator;
        public GameObject outline;
        public static Controller controller;
        public static BrushButton lastSelected;

        private void Awake()
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
        }

        public void OnPointerDown(PointerEventData data)
        {
            // Select also calls SetBrush, so the brush is applied twice on each press.
            controller.SetBrush(brush);
            Unselect();
            Select();
        }

        public void Select()
        {
            lastSelected = this;
            controller.SetBrush(brush);
            animator.Play("Select");
            outline.SetActive(true);
        }

        /// <summary>
        /// Static so the controller can clear the brush highlight when switching to the eraser or a
        /// stamp.
        /// </summary>
        public static void Unselect()
        {
            if (lastSelected != null)
            {
                lastSelected.animator.Play("Unselect");
                lastSelected.outline.SetActive(false);
                lastSelected = null;
            }
        }
    }
}
