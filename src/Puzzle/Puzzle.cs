/*
 * Holds one puzzle instance, with the full image, a copy used for dragging and a faint hint, all
 * set from the controller's chosen image in Start. Its slots and menu items are matched by id.
 * Every slot mask starts disabled, and ShowPiece reveals a slot when its piece is placed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Puzzle{
public class Puzzle : MonoBehaviour {

public static Controller controller;

public SpriteRenderer imageHolder;
public SpriteRenderer draggingImageHolder;
public SpriteRenderer hintImage;
public Transform[] pieces;
public GameObject[] menuItems;
public GridLayoutResize grid;
public ScrollRect scroll;
public ParticleSystem ps;

[HideInInspector]public int remainingPieces;

bool hintEnabled;

void Start () 
    {
        imageHolder.sprite = controller.puzzleImage;
        draggingImageHolder.sprite = controller.puzzleImage;
        hintImage.sprite = controller.puzzleImage;
        HidePieces();
        remainingPieces = menuItems.Length;
    }

public void ShowPiece(int id)
{
    SpriteMask sm = pieces[id].GetComponent<SpriteMask>();
    if(sm != null)
    {
        sm.enabled = true;
    }
    // Only ids inside the menu list remove an item and count down remainingPieces, which the
    // controller checks for zero to end the game.
    if(id < menuItems.Length)
    {
        Destroy( menuItems[id] );
        remainingPieces--;
        print(remainingPieces);
        grid.UpdateSize();
    }
    ps.transform.position = pieces[id].position;
    ps.Emit(42);
}

public void HidePieces()
{
    for(int i = 0; i < pieces.Length; i++)
    {
        SpriteMask sm = pieces[i].GetComponent<SpriteMask>();
        if(sm != null)
        {
            sm.enabled = false;
        }
    }
}

public void MenuItemActive(int id, bool b)
{
    Color c = menuItems[id].GetComponent<Image>().color;
    // Alpha 0 hides the item while its piece is held, and 1 restores it after a wrong drop.
    c.a = b ? 1 : 0;
    menuItems[id].GetComponent<Image>().color = c;
}

public void ScrollEnabled(bool b)
{
    scroll.vertical = b;
}

public void ToggleHint()
{
    hintEnabled = !hintEnabled;
    Color c = hintImage.color;
    // The hint shows at quarter opacity or not at all.
    c.a = hintEnabled ? 0.25f : 0;
    hintImage.color = c;
}

public void Exit()
{
    controller.Exit();
}

}
}
