/*
 * Animates one hiding place that pops an animal out and back. ShowAnimal swaps in the animal's
 * Spine data and slides and scales it from the hide point to the out point. After the given
 * duration, it plays the same motion in reverse. The shown flag marks the spot busy for the safari
 * controller's spot picker, and Callback reports the current animal back to that controller.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using EvraTro;

namespace Safari {
    public class Spot : MonoBehaviour
    {
        public static Controller controller;

        public bool flipped;
        public Transform outPosition;
        public Transform hidePosition;
        public Transform animalTransform;
        public SkeletonGraphic graphic;
        [Space]
        public bool shown;
        public Animal animal;
        public float sizeFactor = 1f;

        void Start()
        {
            // The spot starts hidden, at the hide point with zero scale, which matches the
            // starting state of the show motion.
            animalTransform.position = hidePosition.position;
            animalTransform.localScale = Vector3.zero;
        }

        public void ShowAnimal(Animal animal, float duration)
        {
            this.animal = animal;
            graphic.skeletonDataAsset = animal.skeletonDataAsset;
            shown = true;
            // The hide timer starts together with the show motion, so the duration counts from the
            // start of the pop-out.
            StartCoroutine(WaitToHide(duration));
            StartCoroutine(ShowRoutine(true));
        }

        IEnumerator ShowRoutine(bool show)
        {
            graphic.enabled = true;

            float t = 0f;
            float speed = controller.spotShowSpeed;
            {

                Vector3 finalPos, startPos, startingSize, finalSize;
                if (show)
                {
                    startingSize = Vector3.zero;
                    finalPos = outPosition.position;
                    startPos = hidePosition.position;
                    // Horizontal scale is negated once for each flipped flag, so an animal that is
                    // flipped at a flipped spot faces its default way.
                    finalSize = sizeFactor * animal.sizeFactor * Vector3.one;
					finalSize.x *= animal.flipped ? -1f : 1f;
					finalSize.x *= flipped ? -1f : 1f;
                    // Clearing and reinitializing rebuild the graphic from the newly assigned
                    // skeleton data before the animation is set.
                    graphic.Clear();
                    graphic.Initialize(true);
                    graphic.raycastTarget = true;

                    graphic.AnimationState.SetAnimation(0, animal.animationName, true);
                }
                else
                {
                    finalSize = Vector3.zero;
                    startPos = outPosition.position;
                    finalPos = hidePosition.position;
                    startingSize = sizeFactor * animal.sizeFactor * Vector3.one;
					startingSize.x *= animal.flipped ? -1f : 1f;
					startingSize.x *= flipped ? -1f : 1f;
                }
                animalTransform.localScale = startingSize;

                while (t < 1f)
                {
                    yield return null;
                    // t grows by speed per second, so the motion lasts 1/speed seconds, about 0.33
                    // s at a speed of 3. Vector3.Lerp clamps the final overshoot to the end point.
                    t += Time.deltaTime * speed;
                    animalTransform.position = Vector3.Lerp(startPos, finalPos, t / 1f);
                    animalTransform.localScale = Vector3.Lerp(startingSize, finalSize, t / 1f);
                }
            }
            // After hiding, shown turns false only once the motion is done, so the spot is not
            // picked again mid-animation.
            shown = show;

            if (!show) 
            {
                graphic.enabled = false;
            }
        }

        IEnumerator WaitToHide(float duration)
        {
            yield return new WaitForSeconds(duration);
            HideAnimal();
        }

        void HideAnimal()
        {
            StartCoroutine(ShowRoutine(false));
        }

        public void Callback()
        {
            controller.ClickAnimal(animal);
        }
    }
}
