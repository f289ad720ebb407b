/*
 * Checks small components used across scenes. The background fitter picks the mobile ratio at 1280
 * × 720 and the tablet ratio at 1024 × 768. A grid sizes itself to its cells. A hand on a
 * one-point path lets the frame end. A narration sound is stopped by type. A click plays a
 * reaction and then queues idle. The ratios are set again after each resolution change, since the
 * fitter reads them.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SharedPartsTests
{
    [Fact]
    public void PartsTheScenesShareDoTheirWork()
    {
        BackgroundFitter fitter = null;
        AnimationSoundEvent voice = null;
        SpineAnimationOnClick spine = null;
        GridLayoutResize grid = null;
        Screen.SetResolution(1280, 720, false);
        Ratios.Initialize();
        Game.Load("Parts", () =>
        {
            Host.Camera();
            fitter = new GameObject("Background").AddComponent<BackgroundFitter>();
            voice = new GameObject("Event").AddComponent<AnimationSoundEvent>();
            voice.type = AnimationSoundEvent.Type.Narration;
            voice.sound = Host.Clip("event_voice");
            spine = Host.UI("Spine", null, typeof(SkeletonGraphic)).AddComponent<SpineAnimationOnClick>();
            spine.graphicUI = spine.GetComponent<SkeletonGraphic>();
            spine.reaction = "jump";
            spine.idle = "idle";
            GameObject layout = Host.UI("Grid", null, typeof(GridLayoutGroup));
            for (int i = 0; i < 5; i++) Host.UI("Cell", layout.transform);
            grid = layout.AddComponent<GridLayoutResize>();
            grid.resizeWidthChildren = grid.vertical = true;
            grid.cols = 2;
        });
        Engine.Step();

        Assert.Equal(Ratios.MobileRatio, fitter.aspectRatio);
        Screen.SetResolution(1024, 768, false);
        Ratios.Initialize();
        // A new copy made after the tablet resolution is set must report the tablet ratio.
        fitter = Object.Instantiate(fitter);
        Engine.Step();
        Assert.Equal(Ratios.TabletRatio, fitter.aspectRatio);
        Screen.SetResolution(1280, 720, false);
        Ratios.Initialize();
        Assert.True(grid.finished);
        // Five cells in two columns make three rows, and the grid's height must come out at 300.
        Assert.Equal(300f, ((RectTransform)grid.transform).sizeDelta.y);

        // A tutorial hand parked on a one-point path lets the frame end.
        Hand hand = Game.Hand();
        // Run on a task with a 5-second wait, so a hand that never lets the frame end fails the
        // test instead of hanging it.
        Assert.True(System.Threading.Tasks.Task.Run(() =>
        {
            hand.HoldAndTrace(new[] { new Hand.Pair { pos = new Vector2(1, 1) } });
            Engine.Step();
        }).Wait(5000));
        Assert.Equal(new Vector3(1, 1, 0), hand.transform.position);

        voice.PlaySound();
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == voice.sound && s.isPlaying);
        ManagerSound.StopType(ManagerSound.SoundType.NARRATION);
        // Stopping the narration type removes the source playing the clip.
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.clip == voice.sound);

        spine.OnPointerDown(null);
        Assert.Equal("jump", spine.graphicUI.AnimationState.GetCurrent(0).Animation.Name);
        // The click plays the reaction on track 0 and queues idle right after it.
        Assert.Equal("idle", spine.graphicUI.AnimationState.Queue(0)[0].Animation.Name);
    }
}
