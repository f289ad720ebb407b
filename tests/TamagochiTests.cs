/*
 * Plays the Tamagochi level with three dogs, three action steps and three tool buttons. Hold
 * presses a tool and sends OnMouseEnter to its step, Move shakes the mouse, and Engine.Run
 * advances time. stepOrder makes step 2 come first, then 0, then 1, and the tests check which step
 * is shown, how each one completes and when the level ends.
 */
using Spine.Unity;
using Tamagochi;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TamagochiTests
{
    static Controller c;
    static readonly PointerEventData P = new PointerEventData(null);

    static void Build()
    {
        Host.Camera();
        c = new GameObject("Tamagochi").AddComponent<Controller>();
        c.tool = new GameObject("Tool", typeof(SpriteRenderer));
        c.dogParent = new GameObject("Dogs");
        Transform ui = Host.UI("Canvas", null, typeof(Canvas)).transform;
        c.actionSteps = new ActionStep[3];
        c.tools = new ToolSelectionItem[3];
        for (int i = 0; i < 3; i++)
        {
            new GameObject("Dog" + i, typeof(SkeletonAnimation)).transform.SetParent(c.dogParent.transform);
            var s = c.actionSteps[i] = new GameObject("Step" + i, typeof(BoxCollider2D)).AddComponent<ActionStep>();
            // As the tests show, step 2 completes by staying over its target for stayNeeded
            // seconds, step 0 by a press and release, and step 1 by mouse movement.
            s.actionType = (ActionType)i; s.id = i; s.dogIndex = i; s.dragNeeded = 400; s.stayNeeded = 2; s.endWait = 1;
            s.GetComponent<BoxCollider2D>().size = new Vector2(4, 2);
            s.toolSprite = Host.Sprite(); s.dogAnimation = "Happy" + i; s.idleDog = "Idle" + i; s.dogLoop = "";
            GameObject t = Host.UI("Tool" + i, ui, typeof(Image));
            Host.UI<Image>("Icon", t.transform);
            c.tools[i] = t.AddComponent<ToolSelectionItem>();
        }
        c.stepOrder = new[] { 2, 0, 1 };
    }

    /// <summary>
    /// Name of the animation on track 0 of dog i's skeleton, for example "Happy2" after step 2
    /// completes.
    /// </summary>
    static string Dog(int i) { return c.dogParent.transform.GetChild(i).GetComponent<SkeletonAnimation>().AnimationState.GetCurrent(0).Animation.Name; }
    static bool Done(int i) { return !c.actionSteps[i].gameObject.activeSelf; }
    static void Hold(int i) { c.tools[i].OnPointerDown(P); c.actionSteps[i].SendMessage("OnMouseEnter"); }
    static void Move(int frames)
    {
        // Each frame moves the mouse 80 px by alternating x between 600 and 680; in these tests
        // five such frames leave step 1 unfinished and the sixth completes it.
        for (int n = 0; n < frames; n++) { Input.mousePosition = new Vector3(Input.mousePosition.x == 600 ? 680 : 600, 360); Engine.Step(); }
    }

    [Fact]
    public void CaringInStepOrderPutsTheDogToSleepAndEndsTheLevel()
    {
        Game.Load("Tamagochi", Build);
        // The first step is still hidden at 9.2 s and is shown by 9.5 s, with its tool opaque and
        // the others at 0.7 alpha.
        Engine.Run(9.2f);
        Assert.False(c.actionSteps[2].gameObject.activeSelf);
        Engine.Run(0.3f);
        Assert.True(c.actionSteps[2].gameObject.activeSelf);
        Assert.Equal(1f, c.tools[2].GetComponent<Image>().color.a);
        Assert.Equal(.7f, c.tools[0].GetComponent<Image>().color.a);
        Input.mousePosition = new Vector3(712, 360);
        Hold(2);
        // With stayNeeded at 2, the step is not done at 1.9 s and is done at 2.1 s.
        Engine.Run(1.9f);
        Assert.Equal(c.actionSteps[2].toolSprite, c.tool.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(1f, c.tool.transform.position.x, 3);
        Assert.False(Done(2));
        Engine.Run(0.2f);
        Assert.True(Done(2));
        Assert.Equal("Happy2", Dog(2));
        c.tools[2].OnPointerUp(P);
        Engine.Run(1.1f);
        Hold(0);
        c.tools[0].OnPointerUp(P);
        Assert.True(Done(0));
        Engine.Run(1.1f);
        Input.mousePosition = new Vector3(680, 360);
        Hold(1);
        Move(5);
        Assert.False(Done(1));
        Move(1);
        Assert.True(Done(1));
        Assert.Equal("Happy1", Dog(1));
        c.tools[1].OnPointerUp(P);
        Engine.Run(1.1f);
        // After the last step, dog 2 plays "Dog03 Sleep", and the level finishes between 6.7 and
        // 7.1 s later.
        Assert.Equal("Dog03 Sleep", Dog(2));
        Assert.True(c.dogParent.transform.GetChild(2).gameObject.activeSelf);
        Engine.Run(6.7f);
        Assert.False(c.gameFinished);
        Engine.Run(0.4f);
        Assert.True(c.gameFinished);
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != null && Menu.FinishScreen.level == c, 3));
    }

    [Fact]
    public void StepsCountOnlyOverTheirTargetWhileHeld()
    {
        Game.Load("Tamagochi", Build);
        Engine.Run(9.5f);
        c.tools[0].OnPointerDown(P);
        // Pressing the tool of a step that is not current starts no drag.
        Assert.False(c.dragging);
        Input.mousePosition = new Vector3(680, 360);
        Hold(2);
        Engine.Run(1.5f);
        c.tools[2].OnPointerUp(P);
        // Releasing and holding again restarts the count: another 1.5 s is still not enough, and
        // the step needs 2.1 s in all.
        Engine.Run(1);
        Assert.False(Done(2));
        Hold(2);
        Engine.Run(1.5f);
        Assert.False(Done(2));
        Engine.Run(0.6f);
        Assert.True(Done(2));
        Engine.Run(1.1f);
        Hold(0);
        // Leaving the target before release keeps step 0 from completing.
        c.actionSteps[0].SendMessage("OnMouseExit");
        c.tools[0].OnPointerUp(P);
        Assert.False(Done(0));
        Hold(0);
        c.tools[0].OnPointerUp(P);
        Engine.Run(1.1f);
        Hold(1);
        Move(3);
        // Moves made after leaving the target do not count, and releasing puts the dog back on its
        // idle animation; a fresh hold needs six frames again.
        c.actionSteps[1].SendMessage("OnMouseExit");
        Move(4);
        c.tools[1].OnPointerUp(P);
        Assert.Equal("Idle1", Dog(1));
        Hold(1);
        Move(3);
        Assert.False(Done(1));
        Move(3);
        Assert.True(Done(1));
    }
}
