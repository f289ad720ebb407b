/*
 * Swaps the sibling Image's sprite for the one listed under the user's language, once at start. If
 * user data isn't ready yet, it waits a single frame and then applies without checking readiness
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer), typeof(Image)), DisallowMultipleComponent]
[AddComponentMenu("Autotranslate/Image")]
public class AutotranslatedImage : MonoBehaviour
{
    [System.Serializable]
    public class Translation
    {
        public string Language;
        public Sprite sprite;
    }

    public Translation[] translations;

    void Start()
    {
        if (!ManagerUser.READY)
        {
            StartCoroutine(delayedStart());
            return;
        }

        changeImage();
    }

    IEnumerator delayedStart()
    {
        yield return null;
        
        changeImage();
    }

    void changeImage()
    {
        Image image = GetComponent<Image>();

        string lang = ManagerUser.UserInfo.Language;

        // The first exact, case-sensitive language match wins; with no match, the sprite set in
        // the editor stays.
        for (int i = 0; i < translations.Length; i++)
        {
            if (translations[i].Language == lang)
            {
                image.sprite = translations[i].sprite;
                break;
            }
        }
    }
}
