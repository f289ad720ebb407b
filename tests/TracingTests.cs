/*
 * Tests the Tracing level with two iterations of shapes, each made of four segments 100 px apart
 * plus an outline. Paint sends a pointer-enter to a segment of the current Form.instance, and Tint
 * reads its colour, which is white while unpainted and green once painted. The tests follow the
 * guiding hand, the area animator and the bar as shapes are completed and replaced.
 */
using Tracing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TracingTests
{
    static Controller c;

    static void Build()
    {
        Host.Camera();
        c = new GameObject("Tracing").AddComponent<Controller>();
        c.iterations = 2;
        c.handCycleDelay = 1;
        Transform ui = Host.UI("Canvas", null, typeof(Canvas)).transform;
        c.bar = Game.Bar(ui);
        c.areaAnimator = Host.UI<Animator>("Area", ui);
        c.itemParent = c.areaAnimator.transform;
        c.itemParent.position = new Vector3(640, 360);
        c.handPrefab = Engine.Prefab(new GameObject("Hand"));
        c.handPrefab.AddComponent<Image>();
        c.items = new GameObject[3];
        for (int n = 0; n < 3; n++)
        {
            GameObject f = c.items[n] = Engine.Prefab(new GameObject("Shape" + n));
            f.AddComponent<RectTransform>();
            f.AddComponent<Form>();
            for (int i = 0; i < 4; i++)
                Host.UI("Segment" + i, f.transform, typeof(Image), typeof(Segment)).transform.localPosition = new Vector3(100 * i, 0);
            Host.UI<Image>("Outline", f.transform);
        }
    }

    static void Paint(int i) { Form.instance.transform.GetChild(i).GetComponent<Segment>().OnPointerEnter(new PointerEventData(null)); }
    static Color Tint(int i) { return Form.instance.transform.GetChild(i).GetComponent<Image>().color; }

    [Fact]
    public void PaintingEachShapeInOrderLoadsTheNextAndEndsTheLevel()
    {
        Game.Load("Tracing", Build);
        Form first = Form.instance;
        Assert.Equal("in", c.areaAnimator.lastState);
        Assert.Equal(Color.white, Tint(0));
        // The test takes the last child of itemParent to be the guiding hand, which must appear
        // within 2.5 s on the first segment.
        Transform hand = c.itemParent.GetChild(c.itemParent.childCount - 1);
        Assert.True(Engine.RunUntil(() => hand.gameObject.activeSelf, 2.5f));
        Assert.Equal(first.transform.GetChild(0).position, hand.position);
        for (int i = 0; i < 4; i++) Paint(i);
        Assert.Equal(Color.green, Tint(3));
        Assert.False(hand.gameObject.activeSelf);
        Engine.Run(1.9f);
        // One of two iterations done gives a half-full bar, and the shape stays until about 2 s
        // after its last segment.
        Assert.Equal(0.5f, c.bar.contentMask.fillAmount);
        Assert.Same(first, Form.instance);
        Engine.Run(0.2f);
        Assert.True(first == null);
        Assert.NotNull(Form.instance);
        // The finished shape is destroyed, so Unity reports it as null, and the area plays out and
        // then in again for the next shape.
        Assert.Equal(new[] { "in", "out", "in" }, c.areaAnimator.played);
        for (int i = 0; i < 4; i++) Paint(i);
        Engine.Run(1.9f);
        Assert.Equal(1f, c.bar.contentMask.fillAmount);
        Assert.False(c.gameFinished);
        Engine.Run(0.2f);
        Assert.True(c.gameFinished);
        Assert.Equal(2, c.areaAnimator.played.FindAll(s => s == "out").Count);
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != null && Menu.FinishScreen.level == c, 3));
    }

    [Fact]
    public void PaintingReachesOnlyPaintGapAhead()
    {
        Game.Load("Tracing", Build);
        Form first = Form.instance;
        // With nothing painted, segment 2 is too far ahead and stays white; segment 1 is within
        // reach and fills segment 0 along with it.
        Paint(2);
        Assert.Equal(Color.white, Tint(2));
        Assert.Equal(Color.white, Tint(0));
        Paint(1);
        Assert.Equal(Color.green, Tint(0));
        Assert.Equal(Color.green, Tint(1));
        // Segment 3 likewise fills the skipped segment 2.
        Paint(3);
        Assert.Equal(Color.green, Tint(2));
        Engine.Run(2.1f);
        Assert.True(first == null);
        Assert.Equal(0.5f, c.bar.contentMask.fillAmount);
    }
}
