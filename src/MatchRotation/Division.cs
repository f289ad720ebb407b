/*
 * Forwards a click on a puzzle division to its controller, along with the index the division was
 * given when it was built.
 */
using UnityEngine;

namespace MatchRotation
{
public class Division : MonoBehaviour {
    private int index;
    private Controller parent;
    public void setRefs(Controller parent,int index)
    {
        this.index = index;
        this.parent = parent;
    }

    void OnMouseDown()
    {
        parent.rotateSingle(index);
    }
}
}
