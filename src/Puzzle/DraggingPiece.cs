/*
 * Shows one piece at a time on the dragging copy of the image. Each piece's SpriteMask limits what
 * is visible to that piece's shape, so enabling a single mask shows only that piece. Transforms
 * without a SpriteMask are skipped.
 */
using UnityEngine;

namespace Puzzle{
public class DraggingPiece : MonoBehaviour {
    public Transform[] pieces;
    void Start () 
    {
    }

    public void ActivatePiece(int id)
    {
        for(int i = 0; i < pieces.Length; i++)
        {
            SpriteMask sm = pieces[i].GetComponent<SpriteMask>();
            if(sm != null)
            {
                if(i == id)
                {
                    sm.enabled = true;
                }
                else
                {
                    sm.enabled = false;
                }
                    
            }
        }
    }

    public void HidePieces()
    {
        for (int i = 0; i < pieces.Length; i++)
        {
            SpriteMask sm = pieces[i].GetComponent<SpriteMask>();
            if (sm != null)
            {
                sm.enabled = false;
            }
        }
    }

    public Vector3 GetOffset(int id)
    {
        // Position of the piece relative to this holder, which the controller subtracts from the
        // pointer.
        Vector3 pos = pieces[id].position - transform.position;
        return pos;
    }
}
}
