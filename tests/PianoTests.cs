/*
 * Checks the piano minigame by building its scene in code: eight keys, each with a line, zone,
 * color and sound, plus a note prefab. Build fills the shared controller that every helper reads,
 * so each test builds first and, outside free mode, calls StartSong. Press waits for the oldest
 * falling note to reach a height band and taps that note's key. Lose plays one failed attempt and
 * counts the notes it dealt. The tests cover restart after a loss, playback after a good run, the
 * timing bands, and free play.
 */
using System.Linq;
using Menu;
using Piano;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PianoTests
{
    /// <summary>
    /// Set by Build and replaced on every build, so helpers always act on the latest scene.
    /// </summary>
    static Piano.Controller c;

    static void Build(bool free = false)
    {
        Game.Load("Piano", () =>
        {
            Host.Camera();
            c = new GameObject("Piano").AddComponent<Piano.Controller>();
            var ui = Host.UI("Canvas", null, typeof(Canvas)).transform;
            c.keys = new Key[8]; c.lines = new Image[8]; c.noteZones = new Image[8];
            c.noteColors = new Color[8]; c.noteSounds = new AudioClip[8];
            for (int i = 0; i < 8; i++)
            {
                var k = Host.UI("Key" + i, ui, typeof(Image), typeof(Animator));
                // Keys sit 150 apart from x = 100, so key 0 is at 100 and key 7 at 1150.
                k.transform.position = new Vector3(100 + 150 * i, 72);
                Host.UI<Image>("Highlight", k.transform);
                c.keys[i] = k.AddComponent<Key>();
                c.lines[i] = Host.UI<Image>("Line", ui);
                c.noteZones[i] = Host.UI<Image>("Zone", ui);
                // The red channel rises with the index: key 4 gets (0.5, 1, 0).
                c.noteColors[i] = new Color(i / 8f, 1, 0);
                c.noteSounds[i] = Host.Clip("note" + i);
            }
            var p = c.notePrefab = Engine.Prefab(new GameObject("Note"));
            p.AddComponent<SpriteRenderer>();
            p.AddComponent<Note>().noteSprites = new[] { Host.Sprite() };
            new GameObject("Face").AddComponent<SpriteRenderer>().transform.SetParent(p.transform);
            c.startPosition = new GameObject("Start").transform;
            c.startPosition.position = new Vector3(0, 4);
            c.progressBar = Game.Bar(ui);
            c.loseScreen = Host.UI("Lose", ui);
            c.freeMode = free;
            c.noteSpeed = 4; c.goodDistance = 0.3f; c.soonDistance = 1;
            c.gameNegraDuration = 0.25f; c.playSongNegraDuration = 0.1f; c.correctNoteStars = 2;
        });
    }

    /// <summary>
    /// Height of the oldest active note above the first key's stored position, positive while the
    /// note is still above it.
    /// </summary>
    static float Y() { return c.activeNotes[0].transform.position.y - c.keyPositions[0].y; }

    static bool Press(float below, float above = -1)
    {
        // Waits up to 10 seconds for a note strictly between above and below. It returns false on
        // timeout or once the game is finished, which ends the while loop in the first test at
        // song end. Press(2, 1.2f) fires while the note is 1.2 to 2 units up.
        if (!Engine.RunUntil(() => c.gameFinished || c.activeNotes.Count > 0 && Y() < below && Y() > above, 10) || c.gameFinished) return false;
        // The key comes from the note's id, so the right key is always pressed and only the timing
        // varies.
        var k = c.keys[c.activeNotes[0].id];
        k.KeyDown(); k.KeyUp();
        return true;
    }

    // Waits out a lose screen, hits the first notes of the song, lets the rest fall and waits for
    // the lose screen; the number of notes dealt.
    static int Lose(int hits)
    {
        // Each "Creating note" line logged during the attempt counts as one note dealt.
        return Game.Logged(() =>
        {
            Assert.True(Engine.RunUntil(() => !c.loseScreen.activeSelf, 4));
            for (int i = 0; i < hits; i++) Assert.True(Press(0.25f));
            Assert.True(Engine.RunUntil(() => c.loseScreen.activeSelf, 15));
        }).Count(l => l.StartsWith("Creating note"));
    }

    /// <summary>
    /// Total Key_Anim plays over all keys.
    /// </summary>
    static int Anims() { return c.keys.Sum(k => k.GetComponent<Animator>().played.Count(s => s == "Key_Anim")); }

    [Fact]
    public void LostSongRestartsAndWellPlayedSongIsPlayedBackThenEnds()
    {
        Build();
        c.StartSong();
        int first = Lose(2), notes;
        // Failed attempts repeat until one deals a different number of notes from the first.
        do notes = Lose(1); while (notes == first);
        Assert.Equal(5f / notes, c.progressBar.contentMask.fillAmount, 3);
        // After 3.1 seconds the lose screen must be gone and new notes must start falling.
        Engine.Run(3.1f);
        Assert.False(c.loseScreen.activeSelf);
        Assert.True(Engine.RunUntil(() => c.activeNotes.Count > 0, 2));

        // Kept so a new finish screen can be told apart by reference.
        FinishScreen f = Host.FinishScreen;
        int hits = 0, anims = Anims();
        while (Press(0.25f)) hits++;
        Assert.True(hits > 10);
        Assert.False(c.loseScreen.activeSelf);
        // Each hit must add exactly two Key_Anim plays over all keys.
        Assert.Equal(anims + 2 * hits, Anims());
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != f, 5));
    }

    [Fact]
    public void TooSoonIsWrongAndNearHitsEarnHalfOfFullCredit()
    {
        Build();
        int wrong = 0;
        Level.LevelEvent w = l => wrong++;
        Level.OnAnswerWrong += w;
        c.StartSong();
        // Between 1.2 and 2 units above is too soon and must count one wrong answer.
        Press(2, 1.2f);
        Assert.Equal(1, wrong);
        // Between 0.4 and 0.9 units is a near hit; it scores but is not wrong.
        Press(0.9f, 0.4f);
        Engine.Run(1);
        float half = c.progressBar.contentMask.fillAmount;
        Press(0.25f);
        Engine.Run(1);
        Level.OnAnswerWrong -= w;
        Assert.Equal(1, wrong);
        Assert.True(half > 0);
        // A full hit on top of the near hit gives three times its fill: half + 2 × half.
        Assert.Equal(3 * half, c.progressBar.contentMask.fillAmount, 3);
    }

    [Fact]
    public void FreeModeKeysPlayTheirNotesUnjudged()
    {
        Build(true);
        int wrong = 0;
        Level.LevelEvent w = l => wrong++;
        Level.OnAnswerWrong += w;
        // One frame lets the controller start before the keys are pressed.
        Engine.Step();
        c.keys[0].KeyDown(); c.keys[4].KeyDown();
        Level.OnAnswerWrong -= w;
        Assert.Equal(0, wrong);
        Assert.True(MenuTests.Plays(c.noteSounds[0]) && MenuTests.Plays(c.noteSounds[4]));
    }
}
