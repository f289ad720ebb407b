/*
 * Handles one memory card that the player turns face up by clicking, with a half-turn animation.
 * The FindPairs controller deals each card an image index and position through SetImage, which
 * also lays it face down. A click starts Flip, which swaps front and back halfway through the
 * turn. At the end of a reveal, Flip reports the card to controller.FlipCard. The controller turns
 * mismatched cards back with startFlipBack and plays Action on matched ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FindPairs
{
    public class Card : MonoBehaviour
    {
        public GameObject front;
        public GameObject back;

        public GameObject effectPrefab;

        /// <summary>
        /// Taken in Start from the effect instance created as this card's child.
        /// </summary>
        [HideInInspector]
        public Animator anim;

        private int id;
        private int pos;
        private bool hidden = false;
        private bool blocked = false;

        private bool fliping = false;

        // Controller reference
        private Controller controller;

        public float flipRevealTime = 0.4f;
        public float flipCoverTime = 0.2f;

        private void Start()
        {
            GameObject eff = Instantiate(effectPrefab, transform);
            anim = eff.GetComponent<Animator>();
        }

        private void OnMouseUp()
        {
            // Face-up cards (hidden false) ignore clicks, so a matched card or one still showing
            // after an error cannot be reported twice.
            if(blocked || !hidden || fliping || controller.gameFinished)
            {
                return;
            }

            // FlipCard is only called once the reveal animation has finished.
            StartCoroutine(Flip(flipRevealTime, true, () => { controller.FlipCard(id, pos); }));
        }

        public void startFlipBack()
        {
            StartCoroutine(Flip(flipCoverTime, false, null));
        }

        public void SetImage(int id, int pos, Sprite image, Controller controller)
        {
            this.id = id;
            this.pos = pos;
            front.GetComponent<SpriteRenderer>().sprite = image;
            this.controller = controller;
            blocked = false;
            TurnBack();
        }

        public void Hide()
        {
            front.SetActive(false);
            back.SetActive(true);
            hidden = true;
            // blocked stays set until SetImage deals the card again, so a card left out of a level
            // cannot be clicked.
            blocked = true;
        }

        public void TurnBack()
        {
            hidden = true;
            front.SetActive(false);
            back.SetActive(true);
            // Resetting rotation puts the card back in its unturned pose.
            transform.rotation = Quaternion.identity;
        }

        public void Action()
        {
            anim.SetTrigger("action");
        }

        IEnumerator Flip(float time, bool reveal, Action endCallback)
        {
            // hidden changes as soon as the turn starts, so a card being revealed already counts
            // as face up to OnMouseUp.
            hidden = !reveal;
            float timer = 0;
            bool halved = true;
            fliping = true;

            while (timer < time)
            {
                yield return null;
                timer += Time.deltaTime;
                transform.rotation = Quaternion.Euler(0, (timer / time) * 180f, 0);

                // The faces swap at half the duration, e.g. after 0.2 s of a 0.4 s reveal, when
                // the card is edge-on at about 90 degrees.
                if (halved && timer > (time * 0.5f))
                {
                    halved = false;
                    front.SetActive(reveal);
                    back.SetActive(!reveal);
                    ManagerSound.PlayEffect(controller.cardFlipSound);
                }
            }

            if(endCallback != null)
            {
                endCallback();
            }
            fliping = false;
        }
    }
}
