/*
 * Menu card that shows its front face when activated and its back face otherwise. CardMenu
 * configures it through Set and, for locked cards, SetCenter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Menu
{
    public class CardButton : MonoBehaviour, IPointerDownHandler
    {
        public Image imageFront;
        public Image imageBack;
        public Image imageCenter;
        public GameObject front;
        public GameObject back;
        public Animator cardAnimator;

        [Header("Debug")]
        public int id;
        public bool activated;
        public AudioClip audio;

        public string cardAnimation = "Press";

        /// <summary>
        /// The press animation plays on every press, but the sound plays only for activated cards,
        /// so locked cards still react visually.
        /// </summary>
        public void OnPointerDown(PointerEventData data)
        {
            if (activated)
            {
                ManagerSound.PlayEffect(audio);
            }

            cardAnimator.Play(cardAnimation);
        }

        /// <summary>
        /// The sprite goes to the front image when activated and to the back image otherwise.
        /// Exactly one of front and back is left active.
        /// </summary>
        public void Set(bool activated, Sprite sprite, AudioClip audio)
        {
            this.activated = activated;
            this.audio = audio;

            if (activated)
            {
                imageFront.sprite = sprite;

                front.SetActive(true);
                back.SetActive(false);
            }
            else
            {
                imageBack.sprite = sprite;

                front.SetActive(false);
                back.SetActive(true);
            }
        }

        public void SetCenter(Sprite s)
        {
            imageCenter.sprite = s;
        }
    }
}
