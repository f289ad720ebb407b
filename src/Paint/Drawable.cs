/*
 * Paints on a screen-sized texture shown by this object's SpriteRenderer, driven by polling the
 * left mouse button each frame. Update filters out presses that begin over UI, then sends brush
 * and eraser input to UpdateBrush, which paints continuously while the button is held, and any
 * other mode to UpdateStamp, which paints once per press. Both hit-test the world point against a
 * collider on Drawing_Layers and pass it to ChangeColourAtPoint. That method maps the point to a
 * pixel, copies the texture into cur_colors, lets a Mark or Between method edit the copy, and
 * uploads it with ApplyMarkedPixelChanges. previous_drag_position links the samples of one stroke,
 * with Vector2.zero meaning there is no previous point.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Paint{
    public class Drawable : MonoBehaviour
    {
        /// <summary>
        /// Only colliders on these layers count as the canvas in the OverlapPoint hit test.
        /// </summary>
        public LayerMask Drawing_Layers;
        public bool Reset_Canvas_On_Play = true;
        /// <summary>
        /// Copied into clean_colours_array once in Awake, so changing it later does not affect
        /// ResetCanvas.
        /// </summary>
        public Color Reset_Colour = new Color(0, 0, 0, 0);

        private Sprite drawable_sprite;
        private float pixelWidth;
        private float pixelHeight;
        private float unitsToPixels;
        private Texture2D drawable_texture;

        private Vector2 previous_drag_position;
        private Color[] clean_colours_array;
        private Color transparent;

        /// <summary>
        /// Working copy of the texture, re-read with GetPixels32 on every ChangeColourAtPoint call
        /// and written back whole by ApplyMarkedPixelChanges.
        /// </summary>
        private Color32[] cur_colors;
        private bool mouse_was_previously_held_down;
        /// <summary>
        /// While true, UpdateBrush ignores the held button until it sees a frame with the button
        /// released.
        /// </summary>
        private bool no_drawing_on_current_drag;

        /// <summary>
        /// When set, ColourBetween blends stroke segments at half the pattern weight.
        /// </summary>
        public bool ActualBrush;
        private bool started_drawing;
        /// <summary>
        /// Set when a press begins over UI, and blocks painting until the button is released.
        /// </summary>
        private bool cancelDrawing;

        /// <summary>
        /// Update takes the brush path when UsingBrush or UsingEraser is set; ChangeColourAtPoint
        /// tests UsingEraser before UsingStamp, so the eraser wins if several flags are set.
        /// </summary>
        public bool UsingBrush;
        public bool UsingEraser;
        public bool UsingStamp;

        public Color brushColor = Color.red;

        public int eraserSize = 20;


        /// <summary>
        /// Weights indexed [row y, column x]; each weight is the Lerp factor toward brushColor, and
        /// the array must be assigned before any colouring because MarkPixelsToColour reads its
        /// dimensions.
        /// </summary>
        public float[,] drawPattern;
        public Brush brush;

        /// <summary>
        /// Needs a SpriteRenderer on this object; the sprite uses a centre pivot and 100 pixels per
        /// unit, which ChangeColourAtPoint relies on.
        /// </summary>
        private void Awake()
        {
            // Initialize canvas
            Texture2D tex = new Texture2D(Screen.width, Screen.height);
            Sprite s = Sprite.Create(tex, new Rect(0.0f, 0.0f, Screen.width, Screen.height), new Vector2(0.5f, 0.5f), 100);
            SpriteRenderer r = GetComponent<SpriteRenderer>();

            r.sprite = s;

            // Align sprite and texture
            drawable_sprite = s;
            drawable_texture = tex;

            pixelWidth = drawable_sprite.rect.width;
            pixelHeight = drawable_sprite.rect.height;

            // Pixels per local unit; InverseTransformPoint already removes the object's scale, so
            // with 100 pixels per unit this is 100.
            unitsToPixels = pixelWidth / drawable_sprite.bounds.size.x;

            // Build clean colour array
            clean_colours_array = new Color[(int)pixelWidth * (int)pixelHeight];
            for (int x = 0; x < clean_colours_array.Length; x++)
                clean_colours_array[x] = Reset_Colour;

            // Reset the canvas
            if (Reset_Canvas_On_Play)
                ResetCanvas();
        }

        /// <summary>
        /// A new press is only registered while no press is in progress, and a press that begins
        /// over UI keeps cancelDrawing set until release, even if the pointer later leaves the UI.
        /// </summary>
        private void Update()
        {
            bool blockInteraction = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();

            if (!started_drawing)
            {
                started_drawing = Input.GetMouseButtonDown(0);

                if(started_drawing && blockInteraction)
                    cancelDrawing = true;

                // While idle and hovering UI, the frame ends here, so the mouse-up reset below is
                // skipped as well.
                if (blockInteraction)
                    return;
            }

            if (!blockInteraction && !cancelDrawing)
            {
                if (UsingBrush || UsingEraser)
                    UpdateBrush();
                else
                    UpdateStamp();
            }

            // Release re-arms everything; no_drawing_on_current_drag is cleared again by
            // UpdateBrush on the next frame with the button up.
            if (Input.GetMouseButtonUp(0))
            {
                started_drawing = false;
                no_drawing_on_current_drag = true;
                cancelDrawing = false;
            }
        }

        /// <summary>
        /// mouse_was_previously_held_down tells a miss on the first held frame, which cancels the
        /// whole drag, apart from leaving the canvas mid-drag, which only breaks the line.
        /// </summary>
        private void UpdateBrush()
        {
            if (Input.GetMouseButton(0) && !no_drawing_on_current_drag)
            {
                Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                var hit = Physics2D.OverlapPoint(pos, Drawing_Layers.value);
                if (hit != null && hit.transform != null)
                    ChangeColourAtPoint(pos);
                else
                {
                    // Clearing the previous point stops the next hit from being joined to it by a
                    // line across the gap outside the canvas.
                    previous_drag_position = Vector2.zero;
                    if (!mouse_was_previously_held_down)
                        no_drawing_on_current_drag = true; // They tapped outside the collider
                }
            }
            else if (!Input.GetMouseButton(0))
            {
                // Button up: forget the stroke and allow the next drag to paint.
                previous_drag_position = Vector2.zero;
                no_drawing_on_current_drag = false;
            }

            mouse_was_previously_held_down = Input.GetMouseButton(0);
        }

        /// <summary>
        /// Paints only on the frame the button goes down and keeps no stroke state.
        /// </summary>
        private void UpdateStamp()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                var hit = Physics2D.OverlapPoint(pos, Drawing_Layers.value);
                if (hit != null && hit.transform != null)
                    ChangeColourAtPoint(pos);
            }
        }

        /// <summary>
        /// Local coordinates are scaled to pixels and shifted by half the texture, because the
        /// sprite pivot is its centre. With a 1920x1080 screen and unitsToPixels 100, local (0, 0)
        /// gives pixel (960, 540) and local (-9.6, -5.4) gives (0, 0).
        /// </summary>
        public void ChangeColourAtPoint(Vector2 world_point)
        {
            // Change coordinates to local coordinates of target object
            Vector3 local_pos = transform.InverseTransformPoint(world_point);

            float pixel_pos_x = local_pos.x * unitsToPixels + pixelWidth * 0.5f;
            float pixel_pos_y = local_pos.y * unitsToPixels + pixelHeight * 0.5f;

            // Change the position to whole pixel coords for our texture
            Vector2 pixel_pos = new Vector2(Mathf.RoundToInt(pixel_pos_x), Mathf.RoundToInt(pixel_pos_y));

            // Re-reading the whole texture each call makes edits start from what is shown,
            // including any ResetCanvas in between.
            cur_colors = drawable_texture.GetPixels32();

            if (UsingEraser)
            {
                // The first sample of a stroke is painted alone; later samples are joined to the
                // previous pixel so fast moves leave no gaps.
                if (previous_drag_position == Vector2.zero)
                    MarkPixelsToErase(pixel_pos);
                else
                    EraseBetween(previous_drag_position, pixel_pos);
            }
            else if (UsingStamp)
            {
                // Stamps are never joined to the previous point.
                MarkPixelsToColour(pixel_pos);
            }
            else
            {
                if (previous_drag_position == Vector2.zero)
                    MarkPixelsToColour(pixel_pos);
                else
                    ColourBetween(previous_drag_position, pixel_pos);
            }

            ApplyMarkedPixelChanges();

            // Stored in pixel space, the space the Between methods expect.
            previous_drag_position = pixel_pos;
        }

        /// <summary>
        /// Paints about once per pixel of distance: lerp_steps is 1/distance, so a 10-pixel segment
        /// steps lerp by 0.1 for about 11 stamps. A zero distance gives an infinite step, so
        /// start_point is stamped once and the loop ends.
        /// </summary>
        public void ColourBetween(Vector2 start_point, Vector2 end_point)
        {
            Vector2 current_point = start_point;

            //Calculate how many times we should interpolate between start_point and end_point based on the distance between them
            float lerp_steps = 1 / Vector2.Distance(start_point, end_point);

            if (ActualBrush)
            {
                for (float lerp = 0; lerp <= 1; lerp += lerp_steps)
                {
                    current_point = Vector2.Lerp(start_point, end_point, lerp);
                    MarkPixelsToColour(current_point, true);
                }
            }
            else
            {
                for (float lerp = 0; lerp <= 1; lerp += lerp_steps)
                {
                    current_point = Vector2.Lerp(start_point, end_point, lerp);
                    MarkPixelsToColour(current_point);
                }
            }

        }

        /// <summary>
        /// Same stepping as ColourBetween, erasing a disc at each step.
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
        /// Scans a square of half-side eraserSize around the centre but clears only pixels within
        /// 0.5 * eraserSize of it, a disc of radius 10 for the default 20. Columns off the texture
        /// are skipped, while rows are left to the array check in MarkPixelToChange.
        /// </summary>
        public void MarkPixelsToErase(Vector2 center_pixel)
        {
            int center_x = (int)center_pixel.x;
            int center_y = (int)center_pixel.y;

            for (int x = center_x - eraserSize; x <= center_x + eraserSize; x++)
            {
                if (x >= (int)pixelWidth || x < 0)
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
        /// Centres the pattern by half its size rounded down: a 5-wide pattern covers center_x - 2
        /// to center_x + 2. Each weight is the Lerp factor from the current colour to brushColor,
        /// halved when alpha is true.
        /// </summary>
        public void MarkPixelsToColour(Vector2 center_pixel, bool alpha = false)
        {
            int center_x = (int)center_pixel.x;
            int center_y = (int)center_pixel.y;

            int widthPattern = drawPattern.GetLength(1);
            int heightPattern = drawPattern.GetLength(0);

            for (int x = 0; x < widthPattern; x++)
            {
                int auxX = center_x - (int)(widthPattern * 0.5f) + x;
                //Check if the X wraps around the image, so we don't draw pixels on the other side of the image
                if (auxX >= (int)pixelWidth || auxX < 0)
                    continue;

                for (int y = 0; y < heightPattern; y++)
                {
                    int auxY = center_y - (int)(heightPattern * 0.5f) + y;
                    if (auxY >= (int)pixelHeight || auxY < 0)
                        continue;

                    //Index donde se coloca el color
                    int index = (auxY * (int)pixelWidth) + auxX;
                    if (index > cur_colors.Length || index < 0)
                        continue;

                    if (!alpha)
                        cur_colors[index] = Color.Lerp(cur_colors[index], brushColor, drawPattern[y, x]);
                    else
                        cur_colors[index] = Color.Lerp(cur_colors[index], brushColor, drawPattern[y, x] * 0.5f);
                }
            }
        }

        /// <summary>
        /// Returns without writing when the flat index falls outside cur_colors.
        /// </summary>
        public void MarkPixelToChange(int x, int y, Color color)
        {
            //Need to transform x and y coordinates to flat coordinates of array
            int array_pos = y * (int)pixelWidth + x;

            if (array_pos >= cur_colors.Length || array_pos < 0)
                return;

            cur_colors[array_pos] = color;
        }

        public void ApplyMarkedPixelChanges()
        {
            drawable_texture.SetPixels32(cur_colors);
            drawable_texture.Apply();
        }

        /// <summary>
        /// Writes a filled square of side 2 * pen_thickness + 1 straight into the texture with
        /// SetPixel and applies it, bypassing cur_colors and drawPattern.
        /// </summary>
        public void ColourPixels(Vector2 center_pixel, int pen_thickness, Color color_of_pen)
        {
            int center_x = (int)center_pixel.x;
            int center_y = (int)center_pixel.y;

            for (int x = center_x - pen_thickness; x <= center_x + pen_thickness; x++)
            {
                for (int y = center_y - pen_thickness; y <= center_y + pen_thickness; y++)
                {
                    drawable_texture.SetPixel(x, y, color_of_pen);
                }
            }
            drawable_texture.Apply();
        }

        /// <summary>
        /// Restores every pixel to the colour captured in Awake.
        /// </summary>
        public void ResetCanvas()
        {
            drawable_texture.SetPixels(clean_colours_array);
            drawable_texture.Apply();
        }
    }
}
