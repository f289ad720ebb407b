/*
 * Plays the Washing level's six cleaning steps in order. Build gives each step a tool, a drag
 * area, a brush and a sound. It wires each area's begin and end events to shared controller
 * callbacks and its drag event to that step's own callback. The test then drags each area for
 * simulated time and checks which area, tool and particles are shown and how the stain, dirt and
 * mate images fade, until the level finishes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Washing;
using Xunit;

public class WashingTests
{
    static Controller c;
    static readonly PointerEventData P = new PointerEventData(null);

    static void Build()
    {
        Host.Camera();
        c = new GameObject("Washing").AddComponent<Controller>();
        // dragDuration is 3, and the test finishes each step with about 3 s of dragging split in
        // two, so progress must survive a pause between drags.
        c.dragDuration = 3;
        Transform ui = Host.UI("Canvas", null, typeof(Canvas)).transform;
        c.dirtImage = Host.UI<Image>("Dirt", ui);
        c.stainsImage = Host.UI<Image>("Stains", ui);
        c.mateImage = Host.UI<Image>("Mate", ui);
        c.handAnimator = Host.UI<Animator>("Hand", ui);
        var steps = new Action<DragArea>[] { c.CallbackAreaManguera1, c.CallbackAreaEnjabonar, c.CallbackAreaCepillar, c.CallbackAreaManguera2, c.CallbackAreaAbrillantar, c.CallbackAreaFrotar };
        c.tools = new Tool[6]; c.goAreas = new GameObject[6]; c.goParticles = new GameObject[6];
        c.transformTools = new RectTransform[6]; c.toolParticles = new Transform[6]; c.audiosActions = new AudioClip[6];
        for (int i = 0; i < 6; i++)
        {
            GameObject t = Host.UI("Tool" + i, ui, typeof(Animator));
            (c.tools[i] = t.AddComponent<Tool>()).animator = t.GetComponent<Animator>();
            var a = Host.UI("Area" + i, ui, typeof(Image)).AddComponent<DragArea>();
            c.goAreas[i] = a.gameObject;
            a.methodBegin = new UnityEvent(); a.methodDrag = new UnityEvent(); a.methodEnd = new UnityEvent();
            a.methodBegin.AddListener(c.CallbackAreaBegin);
            a.methodEnd.AddListener(c.CallbackAreaEnd);
            // Copying the callback into a loop-local is needed: a lambda that captured the for
            // variable i would see its final value 6 when the drag fires and index past the array.
            Action<DragArea> step = steps[i];
            a.methodDrag.AddListener(() => step(a));
            // Particles exist only for even steps; the odd entries stay null.
            if (i % 2 == 0) c.goParticles[i] = new GameObject("Drops" + i);
            c.transformTools[i] = (RectTransform)Host.UI("Brush" + i, ui, typeof(Image)).transform;
            c.toolParticles[i] = new GameObject("ToolParticles" + i).transform;
            c.audiosActions[i] = Host.Clip("action" + i);
        }
    }

    static DragArea Area(int i) { return c.goAreas[i].GetComponent<DragArea>(); }

    // Drags over the step's area, one OnDrag a frame, while it is shown; returns the seconds it took.
    static float Drag(int i, float seconds = 9)
    {
        float t = 0;
        // The 1e-3 slack stops rounding in repeated 1/30 additions from adding an extra frame; for
        // example, 45 frames should reach 1.5 s.
        for (; t < seconds - 1e-3f && c.goAreas[i].activeSelf; t += 1 / 30f)
        {
            Engine.Step(1 / 30f);
            Area(i).OnDrag(P);
        }
        return t;
    }

    [Fact]
    public void ScrubbingEachStepInTurnCleansTheTrainAndEndsTheLevel()
    {
        Game.Load("Washing", Build);
        Assert.Equal(1f, c.stainsImage.color.a);
        Assert.True(c.goAreas[0].activeSelf && c.goParticles[0].activeSelf && c.transformTools[0].gameObject.activeSelf);
        Assert.False(c.goAreas[1].activeSelf || c.transformTools[1].gameObject.activeSelf);
        Assert.Equal("Select", c.tools[0].animator.lastState);
        Assert.Equal("Frotar", c.handAnimator.lastState);
        Input.mousePosition = new Vector3(700, 300);
        Area(0).OnBeginDrag(P);
        Assert.True(c.toolParticles[0].gameObject.activeSelf);
        Drag(0, 1.5f);
        // Half of the drag time brings the stains down to 0.3 alpha.
        Assert.Equal(0.3f, c.stainsImage.color.a, 2);
        Assert.Equal(Input.mousePosition, c.transformTools[0].position);
        Area(0).OnPointerUp(P);
        Assert.False(c.toolParticles[0].gameObject.activeSelf);
        Engine.Run(1);
        // After a one-second pause the remaining drag takes 1.4 to 1.5 s, so the earlier progress
        // was kept.
        Assert.InRange(Drag(0), 1.4f, 1.5f);
        Assert.Equal(0f, c.stainsImage.color.a);
        Assert.True(c.goAreas[1].activeSelf);
        Assert.False(c.goAreas[0].activeSelf || c.goParticles[0].activeSelf || c.transformTools[0].gameObject.activeSelf);
        Assert.Equal("Unselect", c.tools[0].animator.lastState);
        Assert.Equal("Select", c.tools[1].animator.lastState);
        for (int i = 1; i < 6; i++)
        {
            Drag(i, 1.5f);
            // At each step's half-way point, dirt stays at 1 through step 1, is 0.3 in step 2 and
            // 0 from step 3 on; mate stays at 1 until step 5, where it is 0.3.
            Assert.Equal(i < 2 ? 1f : i == 2 ? .3f : 0f, c.dirtImage.color.a, 2);
            Assert.Equal(i < 5 ? 1f : .3f, c.mateImage.color.a, 2);
            Assert.InRange(Drag(i), 1.4f, 1.5f);
        }
        Assert.InRange(c.mateImage.color.a, 0f, 0.011f);
        Assert.False(c.goAreas[5].activeSelf);
        // The level reports finished between 1.4 and 1.6 s after the last step.
        Engine.Run(1.4f);
        Assert.False(c.gameFinished);
        Engine.Run(0.2f);
        Assert.True(c.gameFinished);
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != null && Menu.FinishScreen.level == c, 3));
    }
}
