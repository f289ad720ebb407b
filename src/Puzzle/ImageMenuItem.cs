/*
 * Makes each image menu entry selectable: a press passes its child Image to the controller, then
 * turns its own Image back on as the highlight.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Puzzle{
public class ImageMenuItem : MonoBehaviour, IPointerDownHandler {
    public static Controller controller;

    Image myImage;
    Image childImage;

    void Start () 
    {
        myImage = GetComponent<Image>();
        childImage = transform.GetChild(0).GetComponent<Image>();
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        controller.SelectPuzzleImage(childImage);
        myImage.enabled = true;
    }

}
}
