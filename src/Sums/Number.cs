/*
 * Makes a numbered answer button. An unset value (-1) becomes the sibling index, so buttons
 * ordered 0, 1, 2 answer those numbers, and the label mirrors the value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sums {

    public class Number : MonoBehaviour
    {

        public static Controller controller;

        public int value = -1;
        public Text text;

        void Start() {
            if(value == -1) {
                value = transform.GetSiblingIndex();
            }
            if(text == null) {
                text = GetComponentInChildren<Text>();
            }
            text.text = value + string.Empty;
        }

        public void ButtonCallback() {
            controller.Answer(value);
        }
        
    }
}
