/*
 * Tells the controller which slot the pointer is over, and sends -1 on exit so that drops
 * elsewhere fail.
 */
using UnityEngine;

namespace Puzzle{
public class PieceDetection : MonoBehaviour {

    public static Puzzle puzzle;
    public static Controller controller;
    public int id;

    void Start()
    {
        
    }
    void OnMouseEnter()
    {
        controller.MouseOverPlace(id);
    }

    void OnMouseExit()
    {
        controller.MouseOverPlace(-1);
    }
}
}
