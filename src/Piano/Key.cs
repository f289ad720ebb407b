/*
 * A piano key. Controller.Start2 assigns its index and colour through Initialize, and Start
 * records its world position into the controller's keyPositions after the end of the first frame.
 * KeyDown, unless the key is locked, animates it, raises the highlight child's alpha and reports
 * the index to the controller. KeyUp restores the alpha saved in Start, and KeyPlayback only
 * animates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Piano{
    public class Key : MonoBehaviour
    {
        public static Controller controller;

        int id = -1;

        private Image keyImage;
        private Image highlight;
        private Animator anim;

        public bool locked = false;
        float initialAlpha = 64;

        void Awake()
        {
            highlight = transform.GetChild(0).GetComponent<Image>();
            keyImage = GetComponent<Image>();
            anim = GetComponent<Animator>();
        }

        IEnumerator Start()
        {
            initialAlpha = highlight.color.a;
            yield return new WaitForEndOfFrame();

            // Treats the UI position as screen coordinates; id and keyPositions must already be
            // set here.
            controller.keyPositions[id] = Camera.main.ScreenToWorldPoint(this.transform.position);

            print(gameObject.name + ": " + controller.keyPositions[id]);
        }

        public void Initialize(int id, Color c)
        {
            this.id = id;
            keyImage.color = c;
        }

        public void KeyDown()
        {
            if (locked)
                return;

            //Animation
            anim.Play("Key_Anim");

            Color h = highlight.color;
            h.a = 256;
            highlight.color = h;

            Debug.Log("Key pressed: " + id);
            controller.KeyPressed(id);
        }

        public void KeyUp()
        {
            Color h = highlight.color;
            h.a = initialAlpha;
            highlight.color = h;
        }

        public void KeyPlayback()
        {
            //Animation
            anim.Play("Key_Anim");
        }
    }
}
