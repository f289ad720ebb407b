/*
 * One cell of the word-search grid. The controller calls init once to cache its images and
 * indices, then setImage each round. The first image fades in after a delay, and later images fade
 * the old symbol out, swap the sprite and fade back in, using the static timing values set by the
 * controller. disabled blocks pointer input while the symbol is missing or fading out. Mark and
 * Clear toggle the cell's highlight sprite for the drag line, and the pointer callbacks forward
 * input to the static controller cc.
 */
using System.Collections;
using EvraTro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Crosswords
{
    public class Grid : MonoBehaviour
    {
        public int id;
        public int i;
        public int j;

        private Image shadow;
        public Image simbol;
        bool first;
        public static Controller cc;
        public static Color MarkColor;
        public static Color GridColor;

        private bool disabled, marked;

        public void init(int i, int j)
        {
            if (shadow == null)
            {
                // GetComponentInParent searches this object first, so the highlight image is the
                // first Image found on this cell or its parents.
                shadow = transform.GetComponentInParent<Image>();
            }
            
            if (simbol == null)
            {
                simbol = transform.GetChild(1).GetComponent<Image>();
            }

            first = true;
            this.i = i;
            this.j = j;
        }

        public void setImage(int id, Sprite image)
        {
            // Input is blocked from this point. Blank cells with id -1 stay disabled for the whole
            // round, and later images are re-enabled only when the fade-out ends.
            disabled = true;
            this.id = id;
            if (image == null)
            {
                simbol.color = ManagerPalette.TransparentWhite;
            }
            else if (!first)
            {
                StartCoroutine(FadeOut(image));
            }
            else
            {
                first = false;
                simbol.sprite = image;
                disabled = false;
                // Half the transition duration with a small random spread. A duration of 0.7 gives
                // between 0.315 and 0.35 seconds, so cells do not fade in lockstep.
                var duration = Controller.TransDuration * Random.Range(0.9f, 1f) * 0.5f;
                StartCoroutine(FadeIn(true,duration));
            }
        }

        IEnumerator FadeOut(Sprite image)
        {
            yield return Controller.TransStartWaitYield;
            float timer = 0;
            float time = Controller.TransDuration * Random.Range(0.9f, 1f) * 0.5f;
            while (timer < time)
            {
                yield return null;
                timer += Time.deltaTime;
                simbol.color = Color.Lerp (GridColor, ManagerPalette.TransparentWhite, Controller.TransCurve.Evaluate(timer/time));
            }
            simbol.sprite = image;
            disabled = false;
            // After a fade-out the new symbol fades in at once, with no extra wait.
            StartCoroutine(FadeIn(false,time));
        }

        IEnumerator FadeIn(bool wait, float time)
        {
            simbol.color = ManagerPalette.TransparentWhite;
            if (wait)
            {
                // The first appearance waits for the shared start delay plus its own duration
                // before fading.
                yield return Controller.TransStartWaitYield;
                yield return new WaitForSecondsRealtime(time);
            }

            float timer = 0;
            while (timer < time)
            {
                yield return null;
                timer += Time.deltaTime;
                simbol.color = Color.Lerp (GridColor, ManagerPalette.TransparentWhite, 1 - Controller.TransCurve.Evaluate(timer/time));
            }

            simbol.color = Color.white;
        }

        /// <summary>
        /// Mark and Clear change the sprite only on a real state change, so repeated calls are
        /// harmless.
        /// </summary>
        public void Mark()
        {
            if (marked)
                return;
            marked = true;
            shadow.sprite = cc.highlightedGridItem;

        }

        public void Clear()
        {
            if (!marked)
                return;
            marked = false;
            shadow.sprite = cc.normalGridItem;
        }
        
        /// <summary>
        /// Pointer events on a disabled cell are dropped, so a drag cannot start on a blank or
        /// fading cell.
        /// </summary>
        public void PointerDownCallback()
        {
            if(disabled)
                return;
            cc.firstGrid(this);
        }

        public void PointerEnterCallback()
        {
            if(disabled)
                return;
            cc.midGrid(this);
        }

        public void PointerUpCallback()
        {
            if(disabled)
                return;
            cc.lastGrid();
        }
    }
}
