/*
 * Sizes its RectTransform to fit the children of a GridLayoutGroup: vertically by rows of cols
 * cells, horizontally by columns of rows cells, or both. Resize runs once from Awake after the
 * first frame ends, and UpdateSize repeats the same sums on demand. finished turns true after
 * either has run, even when resizing is switched off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GridLayoutResize : MonoBehaviour
{
    public bool resizeWidthChildren;
    public int rows = 1;
    public int cols = 1;
    public bool vertical = false;
    public bool horizontal = false;
    public bool finished = false;

    public RectTransform rt;
    
    public GridLayoutGroup layout;

    // Use this for initialization
    void Awake()
    {
        StartCoroutine(Resize());
    }

    IEnumerator Resize()
    {
        if (rt == null)
            rt = GetComponent<RectTransform>();

        if (layout == null)
            layout = GetComponent<GridLayoutGroup>();
        
        // Waiting to the end of the frame and forcing a canvas update lets children created in
        // that frame, and the grid's own layout, settle before they are counted.
        yield return new WaitForEndOfFrame();

        Canvas.ForceUpdateCanvases();

        if (resizeWidthChildren)
        {
            int childrens = transform.childCount;

            if (vertical)
            {
                // Size is (cell + spacing) per row, counting a partly filled last row. For example,
                // cell 100, spacing 10 and 2 cols give 330 for 5 or 6 children. cols and rows must
                // be nonzero.
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ((layout.cellSize.y + layout.spacing.y) * ((childrens + cols - 1) / cols)));    
            }

            if (horizontal)
            {
                // The same rounding up applies on this axis: with rows 3, 7 children take 3
                // columns.
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ((layout.cellSize.x + layout.spacing.x) * ((childrens + rows - 1) / rows)));
            }
        }

        finished = true;
    }

    /// <summary>
    /// Uses rt and layout without fetching them, so they must be assigned in the inspector or
    /// already set by Resize.
    /// </summary>
    public void UpdateSize()
    {
        if (resizeWidthChildren)
        {
            int childrens = transform.childCount;

            if (vertical)
            {
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ((layout.cellSize.y + layout.spacing.y) * ((childrens + cols - 1) / cols)));
            }

            if (horizontal)
            {
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ((layout.cellSize.x + layout.spacing.x) * ((childrens + rows - 1) / rows)));
            }
        }

        finished = true;
    }
}
