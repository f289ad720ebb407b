/*
 * Paints on a screen-sized texture set as the main texture of this object's Image material, driven
 * by UI pointer events rather than polling. A pointer down copies the texture into currentColors,
 * stamps or erases at the pointer and uploads the result. Each drag event then joins the previous
 * position to the current one in that same copy and uploads again, and the end of a drag clears
 * beginDragPos. UsingEraser chooses between erasing with eraserSize and colouring with drawPattern
 * and brushColor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace PaintUI
{
[RequireComponent(typeof(Image))]
public class Drawable : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler
{
    [Header("Reset")]
    public bool resetOnPlay = true;
	/// <summary>
	/// Copied into resetArrayPixels in Awake; later changes do not affect ResetCanvas.
	/// </summary>
	public Color resetColor = new Color(0, 0, 0, 0);

    [Header("Config")]
	public bool UsingPencil = true;
	/// <summary>
	/// The default 1 by 1 pattern with weight 1 replaces single pixels with brushColor.
	/// </summary>
	public float[,] drawPattern = new float[1, 1] { { 1 } };
	public Color brushColor = Color.red;
	public int eraserSize = 20;

	private Color[] resetArrayPixels;
	[Header("Debug")]
	public Texture2D texture;
	public Image image;
	public int textureWidth;
	public int textureHeight;
	public Vector2 beginDragPos;
	/// <summary>
	/// Read from the texture only on pointer down, so a drag keeps writing into that copy and
	/// uploads it whole after every event.
	/// </summary>
	private Color32[] currentColors;
	public bool UsingBrush = false;
    public bool UsingEraser = false;
	public bool UsingStamp;



	void Awake()
	{
		textureWidth = Screen.width;
		textureHeight = Screen.height;

		image = GetComponent<Image>();

		texture = new Texture2D(textureWidth, textureHeight);
		// The texture matches the screen size at Awake, which is what lets pointer positions be
		// used directly as pixels.
		image.material.mainTexture = texture;

		resetArrayPixels = new Color[textureWidth * textureHeight];

        for (int i = 0; i < resetArrayPixels.Length; i++)
        {
            resetArrayPixels[i] = resetColor;
        }

        if (resetOnPlay)
        {
            ResetCanvas();
        }
	}

	public void ResetCanvas()
	{
		texture.SetPixels(resetArrayPixels);
		texture.Apply();
	}

	/// <summary>
	/// The texture is screen-sized, so the pointer's screen position is the texture pixel.
	/// </summary>
	public void OnPointerDown(PointerEventData data)
	{
		currentColors = texture.GetPixels32();
		beginDragPos = data.position;
		if (UsingEraser)
			MarkPixelsToErase(beginDragPos);
		else
			MarkPixelsToColour(beginDragPos);
		ApplyMarkedPixelChanges();
	}

	/// <summary>
	/// Joins the last pixel to the current one; beginDragPos then moves on to the current pixel.
	/// </summary>
	public void OnDrag(PointerEventData data)
	{
		if (UsingEraser)
			EraseBetween(beginDragPos, data.position);
		else
			ColourBetween(beginDragPos, data.position);
		ApplyMarkedPixelChanges();
		beginDragPos = data.position;
	}
	public void OnEndDrag(PointerEventData data)
	{
		beginDragPos = Vector2.zero;
	}

    /// <summary>
    /// About one stamp per pixel of distance: a 20-pixel segment steps lerp by 0.05. A zero
    /// distance makes the step infinite, so the point is stamped once.
    /// </summary>
    public void ColourBetween(Vector2 start_point, Vector2 end_point)
	{
		//Get the distance from start to finish
		float distance = Vector2.Distance(start_point, end_point);
		Vector2 current_point = start_point;

		//Calculate how many times we should interpolate between start_point and end_point based on the distance between them
		float lerp_steps = 1 / distance;

		for (float lerp = 0; lerp <= 1; lerp += lerp_steps)
		{
			current_point = Vector2.Lerp(start_point, end_point, lerp);
			MarkPixelsToColour(current_point);
		}
	}

    /// <summary>
    /// Same stepping as ColourBetween, erasing a disc at each point.
    /// </summary>
    public void EraseBetween(Vector2 start_point, Vector2 end_point)
    {
        float distance = Vector2.Distance(start_point, end_point);
        Vector2 current_point = start_point;

        float lerp_steps = 1 / distance;

        for (float lerp = 0; lerp <= 1; lerp += lerp_steps)
        {
            current_point = Vector2.Lerp(start_point, end_point, lerp);
            MarkPixelsToErase(current_point);
        }
    }

    /// <summary>
    /// Clears pixels within 0.5 * eraserSize of the centre inside a square of half-side eraserSize,
    /// so the default 20 gives radius 10. Columns off the texture are skipped, while rows rely on
    /// the array check in MarkPixelToChange.
    /// </summary>
    public void MarkPixelsToErase(Vector2 center_pixel)
    {
        int center_x = (int)center_pixel.x;
        int center_y = (int)center_pixel.y;

        for (int x = center_x - eraserSize; x <= center_x + eraserSize; x++)
        {
            if (x >= textureWidth || x < 0)
            {
                continue;
            }
            for (int y = center_y - eraserSize; y <= center_y + eraserSize; y++)
            {
                int dx = Mathf.Abs(center_x - x);
                int dy = Mathf.Abs(center_y - y);

                if (Mathf.Sqrt((dx * dx) + (dy * dy)) <= .5f * eraserSize)
                {
                    MarkPixelToChange(x, y, ManagerPalette.TransparentBlack);
                }
            }
        }
    }

	/// <summary>
	/// Centres drawPattern on the point; each weight blends brushColor in (1 replaces the pixel).
	/// </summary>
	public void MarkPixelsToColour(Vector2 center_pixel)
	{
		int center_x = (int)center_pixel.x;
		int center_y = (int)center_pixel.y;

		int widthPattern = drawPattern.GetLength(1);
		int heightPattern = drawPattern.GetLength(0);

		for (int x = 0; x < widthPattern; x++)
		{
			// Offset by half the pattern rounded down: width 3 covers center_x - 1 to center_x +
			// 1.
			int auxX = center_x - (int)(widthPattern * 0.5f) + x;
			if (auxX >= textureWidth || auxX < 0)
				continue;

			for (int y = 0; y < heightPattern; y++)
			{
				int auxY = center_y - (int)(heightPattern * 0.5f) + y;
				if (auxY >= textureHeight || auxY < 0)
					continue;

				// Both coordinates are range-checked above, so the index lies inside
				// currentColors.
				int index = (auxY * textureWidth) + auxX;
				currentColors[index] = Color.Lerp(currentColors[index], brushColor, drawPattern[y, x]);
			}
		}
	}

	public void MarkPixelToChange(int x, int y, Color color)
	{
		//Need to transform x and y coordinates to flat coordinates of array
		int array_pos = y * textureWidth + x;

        if (array_pos >= currentColors.Length || array_pos < 0)
            return;

		currentColors[array_pos] = color;
	}

	public void ApplyMarkedPixelChanges()
	{
        texture.SetPixels32(currentColors);
        texture.Apply();
	}


}
}
