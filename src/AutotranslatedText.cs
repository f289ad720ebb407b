/*
 * Sets the sibling Text to the string listed for the user's language once ManagerUser is ready,
 * polling every frame until then. UpdateText cancels that wait and applies the text at once, for
 * example after the language changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer), typeof(Text)), DisallowMultipleComponent]
[AddComponentMenu("Autotranslate/Text")]
public class AutotranslatedText : MonoBehaviour
{
    [System.Serializable]
    public class Translation
    {
        public string Language;
        public string Text;
    }

    public Translation[] translations;
    bool marked = false;

    void Awake()
    {
        if (!marked)
        {
            StartCoroutine(delayedStart());
        }
    }

    IEnumerator delayedStart()
    {
        while (ManagerUser.READY == false)
        {
            yield return null;
        }
        
        changeText();
    }

    void changeText()
    {
        Text text = GetComponent<Text>();

        string lang = ManagerUser.UserInfo.Language;

        for (int i = 0; i < translations.Length; i++)
        {
            if (translations[i].Language == lang)
            {
                text.text = translations[i].Text;
                break;
            }
        }
    }

    public void UpdateText()
    {
        marked = true;
        // Stops the pending wait so it cannot overwrite this result later; this also stops any
        // other coroutine running on this component.
        StopAllCoroutines();
        changeText();
    }
}
