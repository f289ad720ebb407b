/*
 * Builds each draggable piece in the scrolling list and decides whether a press starts a drag or a
 * scroll. Start copies the piece's pixels out of the chosen puzzle image into a new sprite. A
 * press is judged a few frames later by the direction the pointer has moved.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Puzzle{
public class PiecesMenuItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public static Controller controller;

    public int left;
    public int bottom;
    public int id;
    Sprite spr;
    Texture2D tex;
    Image img;
    int width;
    int height;

    Vector3 pointerDownPos;

    bool draging;
    int dragStep = -1;

    void Start () 
    {
        img = GetComponent<Image>();
        width = (int)img.sprite.rect.width;
        height = (int)img.sprite.rect.height;
        tex = new Texture2D(width, height);
        // Pixels are read from the sprite's rect inside its texture, offset by left and bottom and
        // sized like this item's own sprite.
        Color[] c = controller.puzzleImage.texture.GetPixels
            ((int)controller.puzzleImage.textureRect.x + left, 
            (int)controller.puzzleImage.textureRect.y + bottom, 
            width, height);
        tex.SetPixels(c);
        tex.Apply();
        spr = Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        transform.GetChild(0).GetComponent<Image>().sprite = spr;
        // A random sibling index mixes the order of pieces in the list.
        transform.SetSiblingIndex(Random.Range(0,transform.parent.childCount));
    }

    // The piece's texture and sprite are made at runtime, so they go with the item.
    void OnDestroy()
    {
        Destroy(spr);
        Destroy(tex);
    }
    
    

    public void OnPointerDown(PointerEventData eventData)
    {
        dragStep = 0;
        pointerDownPos = Input.mousePosition;
        draging = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    void Update()
    {
        if(draging)
        {
            dragStep++;
            // Four frames after the press the movement is measured. For example, 10 px sideways
            // and 3 px up starts a drag, while a mostly vertical move is dropped so the list can
            // scroll.
            if(dragStep == 4)
            {
                float x = Mathf.Abs(pointerDownPos.x - Input.mousePosition.x);
                float y = Mathf.Abs(pointerDownPos.y - Input.mousePosition.y);
                print("X: " + x + ", Y: " + y);
                if(x >= y)
                {
                    controller.StartDraggingPiece(id);
                    return;
                }
                else
                {
                    dragStep = -1;
                    draging = false;
                    print("up");
                }
            }

        }
    }

    
}
}
