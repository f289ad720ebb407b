/*
 * Tests the painting scenes on a 160×120 screen. Build assembles the Paint controller with a paper
 * drawable, colour, brush, stamp, sticker and background buttons, and a sticker prefab. P, Tap and
 * Press drive the pointer handlers and the mouse. The tests read paper pixels after brush, stamp
 * and eraser strokes, and check placing and closing stickers, choosing a background, erasing all,
 * painting on a stretched paper, saving photos and showing a save error. The last test checks the
 * separate PaintUI drawable. Small sets the resolution, then releases the mouse and restores
 * 1280×720 even if the test throws.
 */
using System;
using System.IO;
using Paint;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PaintTests
{
    /// <summary>
    /// Set by Build on each load; the tests read them afterwards.
    /// </summary>
    static Paint.Controller c;
    static Paint.Drawable paper;
    static ColorButton blue;
    static BrushButton row;
    static Image stamp, sticker, back;

    /// <summary>
    /// Event data at a screen position for the current EventSystem, at the origin by default.
    /// </summary>
    static PointerEventData P(float x = 0, float y = 0) { return new PointerEventData(EventSystem.current) { position = new Vector2(x, y) }; }

    /// <summary>
    /// Moves the mouse to (1, 1), then sends down and up to the image's own handlers.
    /// </summary>
    static void Tap(Image b)
    {
        Input.mousePosition = new Vector3(1, 1);
        b.GetComponent<IPointerDownHandler>().OnPointerDown(P());
        b.GetComponent<IPointerUpHandler>().OnPointerUp(P());
    }

    /// <summary>
    /// Each change is followed by a step so a frame sees the move, the press, the drag to x1 along
    /// row y and the release, one at a time.
    /// </summary>
    static void Press(float x, float y, float x1)
    {
        Input.mousePosition = new Vector3(x, y);
        Engine.Step();
        Input.SetMouseButton(0, true);
        Engine.Step();
        Input.mousePosition = new Vector3(x1, y);
        Engine.Step();
        Input.SetMouseButton(0, false);
        Engine.Step();
    }

    /// <summary>
    /// An image named after the component type, with an optional sprite, carrying that component.
    /// </summary>
    static T Button<T>(Sprite s = null) where T : Component
    {
        var i = Host.UI<Image>(typeof(T).Name, null);
        i.sprite = s;
        return i.gameObject.AddComponent<T>();
    }

    static ColorButton Colour(Color col)
    {
        var b = Button<ColorButton>();
        (b.image = b.GetComponent<Image>()).color = col;
        b.selection = Host.UI<Image>("Selection", b.transform);
        return b;
    }

    /// <summary>
    /// The brush's size is its row count, and each row is added to original in order.
    /// </summary>
    static BrushButton Brush(params float[][] rows)
    {
        var b = Host.UI("Brush", null, typeof(Animator)).AddComponent<BrushButton>();
        b.outline = Host.UI("Outline", b.transform);
        b.brush = new Brush { size = rows.Length };
        foreach (float[] r in rows) b.brush.original.Add(new Brush.ArrayFloats { array = r });
        return b;
    }

    static void Build()
    {
        // An orthographic size of height / 200 makes the view height / 100 units tall, which
        // matches the paper's collider. At 160×120 the paper is 1.6 by 1.2 units and fills the
        // screen.
        Host.Camera().orthographicSize = Screen.height / 200f;
        c = new GameObject("Paint", typeof(Animator)).AddComponent<Paint.Controller>();
        c.animator = c.GetComponent<Animator>();
        // Layer 8 is the bit that Drawing_Layers = 1 << 8 selects.
        var go = new GameObject("Paper", typeof(SpriteRenderer)) { layer = 8 };
        go.AddComponent<BoxCollider2D>().size = new Vector2(Screen.width, Screen.height) / 100f;
        c.paper = paper = go.AddComponent<Paint.Drawable>();
        paper.Drawing_Layers = 1 << 8;
        c.background = new GameObject("Background").AddComponent<SpriteRenderer>();
        c.startingColor = Colour(Color.red);
        blue = Colour(Color.blue);
        c.startingBrush = Brush(new[] { 1f });
        // A three-row pattern whose first row is all ones and whose other rows are zeros.
        row = Brush(new[] { 1f, 1, 1 }, new[] { 0f, 0, 0 }, new[] { 0f, 0, 0 });
        // A 3×3 stamp and a 2×1 sticker.
        stamp = Button<StampButton>(Host.Sprite(3, 3)).GetComponent<Image>();
        sticker = Button<StickerButton>(Host.Sprite(2, 1)).GetComponent<Image>();
        back = Button<BackgroundButton>(Host.Sprite()).GetComponent<Image>();
        back.color = Color.green;
        c.canvas = Host.UI<Canvas>("Canvas", null);
        c.stickersParent = Host.UI("Stickers", c.canvas.transform).transform;
        c.cameraFotoObject = Host.UI("Foto", c.canvas.transform);
        c.cameraFotoImage = Host.UI<Image>("Image", c.cameraFotoObject.transform);
        c.errorPanel = Host.UI("Error", c.canvas.transform);
        c.errorText = Host.UI<Text>("Text", c.errorPanel.transform);
        // Hidden at first, so the photo test can see it appear.
        c.errorPanel.SetActive(false);
        c.eraserOutline = Host.UI("EraserOutline", c.canvas.transform);
        c.stickerPrefab = Engine.Prefab(new GameObject("Sticker", typeof(RectTransform)));
        var s = c.stickerPrefab.AddComponent<Sticker>();
        s.image = Host.UI<Image>("Image", s.transform);
        s.actions = Host.UI("Actions", s.transform);
        s.resizeChild = (RectTransform)Host.UI("Resize", s.actions.transform, typeof(StickerResize)).transform;
        s.resizeChild.GetComponent<StickerResize>().sticker = s;
        // Close is wired to CloseCallback, so clicking it removes the sticker.
        Host.UI<Button>("Close", s.actions.transform).onClick.AddListener(s.CloseCallback);
    }

    static void Small(Action test)
    {
        // The 160×120 screen keeps the textures small.
        Screen.SetResolution(160, 120, false);
        try { test(); }
        finally { Input.SetMouseButton(0, false); Screen.SetResolution(1280, 720, false); }
    }

    [Fact]
    public void ColourBrushStampEraserStickerBackgroundEraseAll() => Small(() =>
    {
        Game.Load("Paint", Build);
        Texture2D tex = paper.GetComponent<SpriteRenderer>().sprite.texture;
        Tap(blue.image);
        // Selects the row brush, so the next stroke paints its pattern in blue.
        row.OnPointerDown(P());
        Press(40, 60, 120);
        // The pattern's first row is its bottom row: one pixel below the stroke, not transposed.
        for (int x = 40; x <= 120; x += 8) Assert.Equal(Color.blue, tex.GetPixel(x, 59));
        // The stroke's own row stays clear because the pattern's other rows are zeros.
        Assert.Equal(Color.clear, tex.GetPixel(80, 60));

        Tap(stamp);
        // A press without moving stamps the 3×3 shape centred on (40, 100), covering 39 to 41 both
        // ways.
        Press(40, 100, 40);
        Assert.Equal(Color.blue, tex.GetPixel(39, 99));
        Assert.Equal(Color.blue, tex.GetPixel(41, 101));

        // The eraser, drawn along the same path, clears the pixels the blue stroke painted.
        c.SetEraser();
        Press(40, 60, 120);
        for (int x = 40; x <= 120; x += 8) Assert.Equal(Color.clear, tex.GetPixel(x, 59));

        Tap(sticker);
        Sticker placed = c.stickersParent.GetComponentInChildren<Sticker>();
        Assert.Equal(sticker.sprite, placed.image.sprite);
        placed.GetComponentInChildren<Button>().onClick.Invoke();
        // The placed sticker is destroyed (== null) while the prefab is kept.
        Assert.True(placed == null && c.stickerPrefab != null);
        Tap(sticker);
        // A resize held still past the selection's two seconds still ends on release.
        var resize = c.stickersParent.GetComponentInChildren<StickerResize>();
        resize.OnBeginDrag(P());
        Engine.Run(2.5f);
        resize.OnEndDrag(P());
        // Drawing on the paper is back on after the held resize ends.
        Assert.True(paper.enabled);
        Tap(back);
        Assert.Equal(back.sprite, c.background.sprite);
        Assert.Equal(Color.green, c.background.color);

        // One step after EraseAll, the stamp's pixels are clear, there is no background sprite and
        // there are no stickers.
        c.EraseAll();
        Engine.Step();
        Assert.Equal(Color.clear, tex.GetPixel(40, 100));
        Assert.Null(c.background.sprite);
        Assert.Equal(0, c.stickersParent.childCount);
    });

    [Fact]
    public void APaperStretchedWidePaintsUnderThePointer() => Small(() =>
    {
        Game.Load("Paint", () => { Build(); paper.transform.localScale = new Vector3(2, 1, 1); });
        // A press without moving, in the starting red with the one-pixel brush.
        Press(120, 60, 120);
        // 40 screen pixels right of the centre are 20 texture pixels on a paper shown twice as wide.
        Assert.Equal(Color.red, paper.GetComponent<SpriteRenderer>().sprite.texture.GetPixel(100, 60));
    });

    [Fact]
    public void PhotoIsSavedOrShowsTheError() => Small(() =>
    {
        Game.Load("Paint", Build);
        // Photos go under the Pictures folder in persistentDataPath.
        string pictures = Path.Combine(Application.persistentDataPath, "Pictures");
        c.SaveDrawing();
        // Within two seconds the photo preview is shown with the camera sprite, and the animator
        // is in "Reset".
        Assert.True(Engine.RunUntil(() => c.cameraFotoObject.activeSelf, 2));
        Assert.Equal(c.camSprite, c.cameraFotoImage.sprite);
        Assert.Equal("Reset", c.animator.lastState);
        c.SaveDrawingShowFotoCallbackAccept();
        Assert.Equal("Save", c.animator.lastState);
        // Exactly one jpg in the app's folder, as wide as the 160-pixel screen.
        string file = Assert.Single(Directory.GetFiles(Path.Combine(pictures, "Zalsavo"), "Zalsavo*.jpg"));
        var saved = new Texture2D(1, 1);
        Assert.True(saved.LoadImage(File.ReadAllBytes(file)) && saved.width == 160);
        // A second photo the same day is kept beside the first.
        System.Threading.Thread.Sleep(1000);
        c.SaveDrawing();
        Engine.Run(1);
        c.SaveDrawingShowFotoCallbackAccept();
        Assert.Equal(2, Directory.GetFiles(Path.Combine(pictures, "Zalsavo")).Length);

        Directory.Delete(pictures, true);
        // A file takes the folder's name, so the save cannot create that folder; the file is
        // deleted in finally.
        File.WriteAllText(pictures, "");
        try { c.SaveDrawingShowFotoCallbackAccept(); }
        finally { File.Delete(pictures); }
        // The failed save shows the error panel with a message.
        Assert.True(c.errorPanel.activeSelf);
        Assert.NotEmpty(c.errorText.text);
    });

    [Fact]
    public void PaintUIDragPaintsAndErasesItsPath() => Small(() =>
    {
        PaintUI.Drawable d = null;
        Game.Load("PaintUI", () =>
        {
            Host.Camera();
            var canvas = Host.UI("Canvas", null, typeof(Canvas));
            // The drawable is captured from the builder for the test to drive.
            canvas.AddComponent<PaintUI.Controller>().drawable = d = Host.UI("Drawable", canvas.transform, typeof(Image)).AddComponent<PaintUI.Drawable>();
        });
        // Draws from (20, 30) to (40, 30), then on to (60, 50).
        d.OnPointerDown(P(20, 30));
        d.OnDrag(P(40, 30));
        d.OnDrag(P(60, 50));
        d.OnEndDrag(P(60, 50));
        Texture2D tex = (Texture2D)d.image.material.mainTexture;
        for (int x = 20; x <= 40; x++) Assert.Equal(Color.red, tex.GetPixel(x, 30));
        // (50, 40), the middle of the diagonal, is painted too.
        Assert.Equal(Color.red, tex.GetPixel(50, 40));
        // (30, 31) stays clear, so the line is one pixel thick.
        Assert.Equal(Color.clear, tex.GetPixel(30, 31));

        // The eraser clears the straight segment along the same path and leaves the diagonal
        // alone.
        d.UsingEraser = true;
        d.OnPointerDown(P(20, 30));
        d.OnDrag(P(40, 30));
        for (int x = 20; x <= 40; x++) Assert.Equal(Color.clear, tex.GetPixel(x, 30));
        Assert.Equal(Color.red, tex.GetPixel(50, 40));
    });
}
