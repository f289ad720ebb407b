/*
 * Checks the jigsaw minigame in a scene built in code. The scene holds two 8 × 8 gradient
 * pictures, a one-piece and a four-piece puzzle prefab, and the picture and size menu. Load fills
 * the shared controller. Play picks a size and starts a puzzle, and Press and Drop drive a menu
 * piece with simulated mouse input. A piece dropped on its own slot is placed and its menu item
 * removed. A piece dropped on another slot goes back to the menu. After the last piece, the finish
 * screen shows and then the menu returns.
 */
using System.Linq;
using System.Reflection;
using Puzzle;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Board = Puzzle.Puzzle;

public class PuzzleTests
{
    static Controller c;
    static Sprite[] pics;

    /// <summary>
    /// Each pixel gets its own color: red is x / 8 and green is y / 8, so pixel (3, 1) is (0.375,
    /// 0.125, 0).
    /// </summary>
    static Sprite Picture()
    {
        var t = new Texture2D(8, 8);
        for (int i = 0; i < 64; i++) t.SetPixel(i % 8, i / 8, new Color(i % 8 / 8f, i / 8 / 8f, 0));
        return Sprite.Create(t, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
    }

    // A puzzle of n x n pieces over an 8 x 8 picture.
    static GameObject Prefab(int n)
    {
        GameObject root = Engine.Prefab(new GameObject("Puzzle" + n));
        var p = root.AddComponent<Board>();
        p.imageHolder = Host.UI<SpriteRenderer>("Image", root.transform);
        p.hintImage = Host.UI<SpriteRenderer>("Hint", root.transform);
        p.draggingImageHolder = Host.UI<SpriteRenderer>("Dragging", root.transform);
        var drag = p.draggingImageHolder.gameObject.AddComponent<DraggingPiece>();
        p.scroll = Host.UI<ScrollRect>("Scroll", root.transform);
        p.grid = Host.UI("Grid", p.scroll.transform, typeof(GridLayoutGroup)).AddComponent<GridLayoutResize>();
        p.ps = Host.UI<ParticleSystem>("Particles", root.transform);
        // Pixel side of one piece: 4 for a 2 × 2 puzzle, 8 for a single piece.
        int s = 8 / n;
        p.pieces = new Transform[n * n];
        drag.pieces = new Transform[n * n];
        p.menuItems = new GameObject[n * n];
        for (int i = 0; i < n * n; i++)
        {
            p.pieces[i] = Host.UI("Piece" + i, root.transform, typeof(SpriteMask), typeof(PieceDetection)).transform;
            p.pieces[i].GetComponent<PieceDetection>().id = i;
            drag.pieces[i] = Host.UI("Piece" + i, drag.transform, typeof(SpriteMask)).transform;
            // Board slots and the dragged copies share the layout (i % n, i / n): piece 3 of a 2 ×
            // 2 puzzle sits at (1, 1).
            drag.pieces[i].localPosition = p.pieces[i].position = new Vector3(i % n, i / n);
            var item = Host.UI<Image>("Item" + i, p.grid.transform);
            item.sprite = Host.Sprite(s, s);
            var m = item.gameObject.AddComponent<PiecesMenuItem>();
            m.id = i;
            // The piece's slice of the picture starts here: piece 3 with n = 2 starts at left 4,
            // bottom 4.
            m.left = i % n * s;
            m.bottom = i / n * s;
            Host.UI<Image>("Piece", item.transform);
            p.menuItems[i] = item.gameObject;
        }
        return root;
    }

    static void Load() => Game.Load("Puzzle", () =>
    {
        Host.Camera();
        pics = new[] { Picture(), Picture() };
        c = new GameObject("Controller").AddComponent<Controller>();
        // A serialized field, set as the scene's data sets it.
        typeof(Controller).GetField("puzzleImages", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, pics);
        c.puzzleImage = pics[0];
        Transform canvas = Host.UI("Canvas", null, typeof(Canvas)).transform;
        c.menuObject = Host.UI("Menu", canvas);
        c.imageMenuImages = pics.Select(p =>
        {
            var m = Host.UI("Choice", c.menuObject.transform, typeof(Image), typeof(ImageMenuItem));
            Host.UI<Image>("Picture", m.transform);
            return m.GetComponent<Image>();
        }).ToArray();
        c.dificultyImage = Host.UI<Image>("Size", c.menuObject.transform);
        c.outlineSprites = new[] { Host.Sprite(), Host.Sprite() };
        // Index 0 is the one-piece puzzle and index 1 the 2 × 2 one.
        c.puzzlePrefabs = new[] { Prefab(1), Prefab(2) };
        c.finishScreen = Host.UI("Finish", canvas);
        c.confetis = Host.UI("Confetti", canvas);
        c.finishScreenTime = 2;
        c.uiSelectionAudio = Host.Clip("select");
        c.instructions = Host.Clip("instructions");
    });

    static void Play(float size)
    {
        c.SelectPuzzleSize(size);
        c.Play();
        // One frame lets the puzzle instance spawn before the test reads c.puzzle.
        Engine.Step();
    }

    /// <summary>
    /// Zero means the menu item is hidden while its piece is being dragged.
    /// </summary>
    static float Alpha(int id) => c.puzzle.menuItems[id].GetComponent<Image>().color.a;

    // Presses a menu piece and moves the pointer by (dx, dy) over the next frames.
    static void Press(int id, float dx, float dy)
    {
        // The pointer starts at the same screen point on every press, so only the move decides
        // whether a drag begins.
        Input.mousePosition = new Vector3(600, 100);
        Input.SetMouseButton(0, true);
        c.puzzle.menuItems[id].GetComponent<PiecesMenuItem>().OnPointerDown(new PointerEventData(EventSystem.current));
        Input.mousePosition += new Vector3(dx, dy);
        // Six frames at 60 fps let the controller follow the moved pointer.
        Engine.Run(0.1f, 1 / 60f);
    }

    static void Drop(int id, int slot)
    {
        // A mostly sideways move of 80 right and 20 up starts a drag. The lines below confirm the
        // drag: the piece follows the pointer, its menu item is hidden and the menu stops
        // scrolling.
        Press(id, 80, 20);
        Assert.True(c.puzzle.draggingImageHolder.GetComponent<DraggingPiece>().pieces[id].GetComponent<SpriteMask>().enabled);
        Assert.True(Vector2.Distance(Camera.main.ScreenToWorldPoint(Input.mousePosition), c.puzzle.draggingImageHolder.GetComponent<DraggingPiece>().pieces[id].position) < 0.01f);
        Assert.Equal(0, Alpha(id));
        Assert.False(c.puzzle.scroll.vertical);
        // Hovering the target slot before release picks the slot the piece is dropped on.
        c.puzzle.pieces[slot].SendMessage("OnMouseEnter");
        Input.SetMouseButton(0, false);
        Engine.Step();
    }

    [Fact]
    public void EveryPieceOnItsPlaceFinishesThePuzzleAndTheMenuComesBack()
    {
        Load();
        Assert.Equal(pics[1], c.imageMenuImages[1].transform.GetChild(0).GetComponent<Image>().sprite);
        c.imageMenuImages[1].GetComponent<ImageMenuItem>().OnPointerDown(new PointerEventData(EventSystem.current));
        Assert.Equal(pics[1], c.puzzleImage);
        Assert.True(c.imageMenuImages[1].enabled && !c.imageMenuImages[0].enabled);
        // Size 0.8 picks the second outline and the four-piece prefab.
        Play(0.8f);
        Assert.Equal(c.outlineSprites[1], c.dificultyImage.sprite);
        Assert.False(c.menuObject.activeSelf);
        Board p = c.puzzle;
        Assert.Equal(pics[1], p.imageHolder.sprite);
        for (int i = 0; i < 4; i++)
        {
            var m = p.menuItems[i].GetComponent<PiecesMenuItem>();
            Texture2D t = m.transform.GetChild(0).GetComponent<Image>().sprite.texture;
            // The menu item shows its own slice: its pixel (3, 1) equals the picture's pixel
            // offset by the item's left and bottom.
            Assert.Equal(pics[1].texture.GetPixel(m.left + 3, m.bottom + 1), t.GetPixel(3, 1));
            Drop(i, i);
            Assert.True(p.pieces[i].GetComponent<SpriteMask>().enabled);
            // Each placed piece adds 42 emitted particles.
            Assert.Equal(42 * (i + 1), p.ps.emitted);
            Assert.Equal(3 - i, p.remainingPieces);
            // Unity's equality reports the destroyed menu item as null.
            Assert.True(p.menuItems[i] == null);
        }
        Assert.True(c.finishScreen.activeSelf && c.confetis.activeSelf);
        // Just past finishScreenTime of 2 seconds, the finish screen closes, the menu returns and
        // the puzzle is destroyed.
        Engine.Run(2.1f);
        Assert.False(c.finishScreen.activeSelf || c.confetis.activeSelf);
        Assert.True(c.menuObject.activeSelf && p == null);
    }

    [Fact]
    public void APieceDroppedElsewhereGoesBackToTheMenu()
    {
        Load();
        Play(1);
        // A mostly upward move leaves the menu scrolling and starts no drag, so the item stays
        // visible.
        Press(0, 10, 80);
        Assert.Equal(1, Alpha(0));
        Assert.True(c.puzzle.scroll.vertical);
        Input.SetMouseButton(0, false);
        // Dropped on another piece's slot, the piece goes back to the menu and nothing is placed.
        Drop(0, 1);
        Assert.Equal(1, Alpha(0));
        Assert.True(c.puzzle.scroll.vertical);
        Assert.False(c.puzzle.pieces[1].GetComponent<SpriteMask>().enabled);
        Assert.Equal(4, c.puzzle.remainingPieces);
        Drop(0, 0);
        Assert.Equal(3, c.puzzle.remainingPieces);
    }
}
