/*
 * Shows one captured animal's picture in a photo frame. SetPicture passes Alpha to a Utils
 * routine, with 0.7, to drive the group's opacity.
 */
using UnityEngine;
using UnityEngine.UI;

using EvraTro;

namespace Safari
{
    public class Foto : MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public Image foto;

        public void SetPicture(Sprite picture) {
            this.foto.sprite = picture;
            StartCoroutine(Utils.ActionLoopRoutine(.7f, Alpha));
        }

        public void Alpha(float f) {
            canvasGroup.alpha = f;
        }
    }
}
