/*
 * Builds colouring levels from code and plays them: each drawing holds areas with a colour id, a
 * tap button and a label, and the tests pick the labelled colour and then tap. They check the
 * palette set-up, the stars and recolouring for each painted area, the move to the next drawing,
 * and the end of the level.
 */
using System.Linq;
using Areas;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AreasTests
{
    // -1 makes an area that is not paintable.
    static GameObject Drawing(params int[] ids)
    {
        var d = Engine.Prefab(new GameObject("Draw"));
        var draw = d.AddComponent<Draw>();
        draw.colors = new[] { Color.red, Color.blue };
        draw.sound = Host.Clip("draw");
        // Each area gets an Image, a button wired to its own OnButtonDown, and a Text label, which
        // Paint reads.
        foreach (int id in ids)
        {
            var a = Host.UI("Area", d.transform, typeof(Image)).AddComponent<Area>();
            a.colorId = id;
            a.paintable = id >= 0;
            a.button = Host.UI("Button", a.transform, typeof(Image), typeof(Button));
            a.button.GetComponent<Button>().onClick.AddListener(a.OnButtonDown);
            Host.UI<Text>("Label", a.transform);
        }
        return d;
    }

    static Controller Build(int iterations, int items)
    {
        Controller c = null;
        Game.Load("Areas", () =>
        {
            Host.Camera();
            var canvas = Host.UI("Canvas", null, typeof(Canvas)).transform;
            c = new GameObject("Areas").AddComponent<Controller>();
            c.iterations = iterations;
            c.areaSound = Host.Clip("area");
            // Every drawing uses ids 0, 1, -1, 0: three paintable areas over two colours, plus one
            // area that takes no paint.
            c.items = Enumerable.Range(0, items).Select(i => Drawing(0, 1, -1, 0)).ToArray();
            c.hand = Game.Hand(canvas);
            c.progressBar = Game.Bar(canvas);
            c.colorsButtons = new GameObject[3];
            c.textButtons = new Text[3];
            c.colorsAreas = new Image[3];
            c.colorsSelection = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                c.colorsButtons[i] = Host.UI("Color" + i, canvas, typeof(Image), typeof(Button));
                c.colorsAreas[i] = c.colorsButtons[i].GetComponent<Image>();
                c.textButtons[i] = Host.UI<Text>("Text", c.colorsButtons[i].transform);
                c.colorsSelection[i] = Host.UI("Selected", c.colorsButtons[i].transform);
            }
            c.areaAnimator = c.gameObject.AddComponent<Animator>();
            c.itemParent = canvas;
        });
        return c;
    }

    // Taps each unpainted area after choosing the colour its label shows.
    static void Paint(Controller c)
    {
        foreach (var a in c.currentDraw.GetComponentsInChildren<Area>().Where(a => !a.painted))
        {
            // Labels count from 1, so a label of 2 selects palette slot 1.
            c.SelectColor(int.Parse(a.text.text) - 1);
            a.button.GetComponent<Button>().onClick.Invoke();
        }
    }

    [Fact]
    public void PaintingEachDrawingLoadsTheNextUntilIterationsEndTheLevel()
    {
        var c = Build(2, 3);
        var fs = Host.FinishScreen;
        Engine.Run(1.1f);
        Assert.True(c.hand.gameObject.activeSelf);
        Assert.Equal(Color.blue, c.colorsAreas[1].color);
        // With two colours in the drawing, the third palette button is expected to stay hidden.
        Assert.False(c.colorsButtons[2].activeSelf);
        var first = c.currentDraw;
        var areas = first.GetComponentsInChildren<Area>();
        int stars = Host.Wallet.stars.emitted;
        Paint(c);
        Assert.True(c.hand == null);
        // 126 stars: 42 for each of the three paintable areas.
        Assert.Equal(3 * 42, Host.Wallet.stars.emitted - stars);
        Assert.All(areas, a => Assert.Equal(Color.white, a.image.color));
        Assert.All(areas.Where(a => a.paintable), a => Assert.False(a.button.activeSelf));
        Engine.Run(3.5f);
        Assert.True(first == null && c.currentDraw != null);
        // One of two iterations done gives a bar filled to 0.5.
        Assert.Equal(0.5f, c.progressBar.contentMask.fillAmount, 3);
        Assert.Equal("in", c.areaAnimator.lastState);
        Paint(c);
        // Two iterations end the level even though three drawings were built.
        Assert.True(Engine.RunUntil(() => c.gameFinished, 4));
        Assert.Equal("out", c.areaAnimator.lastState);
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != fs, 2));
        Assert.Equal("TicketWilson", Host.FinishScreen.ticketAnimator.lastState);
    }

    [Fact]
    public void AWrongColourPaintsNothingAndTheLastItemEndsTheLevel()
    {
        // Five iterations over one drawing: the level ends once that drawing is painted.
        var c = Build(5, 1);
        Engine.Run(1.1f);
        var a = c.currentDraw.GetComponentsInChildren<Area>().First(x => x.colorId == 1);
        a.OnButtonDown();
        c.SelectColor(0);
        // Slot 2 is hidden for a two-colour drawing; the selection mark staying on slot 0 shows
        // that this call is ignored.
        c.SelectColor(2);
        a.OnButtonDown();
        Assert.False(a.painted);
        Assert.Equal(ManagerPalette.TransparentWhite, a.image.color);
        Assert.True(a.button.activeSelf);
        // The label still shows colorId 1 plus one.
        Assert.Equal("2", a.text.text);
        Assert.True(c.colorsSelection[0].activeSelf);
        Paint(c);
        Assert.True(MenuTests.Plays(Host.Main.goodAnswer) && MenuTests.Plays(c.currentDraw.sound));
        Assert.True(Engine.RunUntil(() => c.gameFinished, 4));
    }
}
