/*
 * Holds the helpers other test classes share: clicking buttons, reading the saved profile, running
 * on a fresh profile, and building a minimal Sums level. It also has tests for the card reward and
 * for buying all levels. The static fields carry state between SumsScene and its callers: Sums
 * sets timed before the load, the builder reads it, and the builder leaves its controller and
 * number button for later asserts and for Finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Menu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// The level's background music; tests find it playing by comparing this clip by reference.
    /// </summary>
    internal static AudioClip music = Host.Clip("music", 30);
    internal static Sums.Controller sums;
    internal static Sums.Number two;
    static bool timed;

    /// <summary>
    /// True when any audio source is playing this exact clip.
    /// </summary>
    internal static bool Plays(AudioClip clip) { return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip == clip); }

    /// <summary>
    /// Invokes the button's onClick directly, without pointer events; the object must carry a
    /// Button.
    /// </summary>
    internal static void Click(GameObject button) { button.GetComponent<Button>().onClick.Invoke(); }

    internal static User Saved()
    {
        // Deserializes the profile file from disk, so the asserts see only what was saved.
        using (FileStream file = File.OpenRead(Game.ProfileFile)) return (User)new BinaryFormatter().Deserialize(file);
    }

    /// <summary>Runs body on a new profile, then loads back the one saved before. The last test's
    /// scene is first left for the Lobby, so nothing it left running writes to the new profile.</summary>
    internal static void Fresh(Action body)
    {
        Game.Load("Lobby", null);
        string keep = Game.ProfileFile + ".keep";
        // The copy overwrites any earlier backup.
        File.Copy(Game.ProfileFile, keep, true);
        // The culture is set to es-ES, as Boot does, before the profile is erased and built again.
        System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("es-ES");
        ManagerUser.DataErase();
        ManagerUser.DataLoad();
        try { body(); }
        finally { File.Copy(keep, Game.ProfileFile, true); ManagerUser.DataLoad(); }
    }

    // Sums with one sum, 1 + 1, two rounds (lifes), congratulations every 2 points.
    internal static void SumsScene()
    {
        Host.Camera();
        var c = sums = new GameObject("Sums").AddComponent<Sums.Controller>();
        // Each level names its train; Sums uses this one, and LevelTests expects its animation and
        // its finish ticket.
        c.train = Level.Train.Koko;
        c.gameTimeMode = timed;
        c.gameTime = 0.2f;
        // A gap of 2, one sum value of 2 and 2 rounds: each right answer scores 1, and two right
        // answers finish the level.
        c.congratsGap = c.minSumValue = c.maxSumValue = c.iterations = 2;
        c.canonAddDuration = c.trainAddDuration = c.trainGoodDuration = 0.1f;
        c.backgroundSound = music;
        c.x_Text = Host.UI<Text>("X", null);
        c.y_Text = Host.UI<Text>("Y", null);
        c.z_Text = Host.UI<Text>("Z", null);
        c.accumulatedT = Host.UI<Text>("Acc", null);
        // Both operands share one visual that has no dots.
        c.x_Visual = c.y_Visual = new GameObject("Dots").AddComponent<Sums.VisualNumber>();
        c.x_Visual.dotsGameObjects = new GameObject[0];
        c.rocks = new[] { new GameObject("Rock1"), new GameObject("Rock2") };
        c.bar = Game.Bar();
        c.hand = Game.Hand();
        // The three transforms all point at the controller's own transform.
        c.canonTransform = c.checkTransform = c.resetTransform = c.transform;
        c.numbers = new[] { Host.Clip("n0"), Host.Clip("n1"), Host.Clip("n2") };
        c.canonAnimator = c.trainAnimator = c.gameObject.AddComponent<Animator>();
        // The answer button for 2, wired to its callback so that Click submits 2.
        two = Host.UI("Two", null, typeof(Text), typeof(Button)).AddComponent<Sums.Number>();
        two.value = 2;
        two.GetComponent<Button>().onClick.AddListener(two.ButtonCallback);
    }

    internal static Sums.Controller Sums(bool inTime = false)
    {
        // SumsScene reads timed during the load, so it must be set first.
        timed = inTime;
        Game.Load("Sums", SumsScene);
        return sums;
    }

    // Two right answers: the second ends the two rounds and the level.
    internal static void Finish()
    {
        for (int i = 0; i < 2; i++) Click(two.gameObject);
    }

    [Fact]
    public void FinishedLevelGivesItsCardAndTheAlbumShowsIt()
    {
        Fresh(() =>
        {
            Sums();
            Finish();
            Assert.True(Engine.RunUntil(() => ManagerScenes.activeScene == "Menu", 8f));
            // Finishing this level gives the card with id 16, which the menu animates and shows.
            Assert.Contains(16, ManagerUser.UserInfo.Items);
            Assert.Equal("GiveCard", Host.Menu.animator.lastState);
            Assert.Same(Host.Menu.rewardCards[16].image, Host.Menu.cardImage.sprite);

            Host.CardMenu.OpenMenu(2);
            Assert.True(Host.CardMenu.cards[0].activated && Host.CardMenu.cards[0].front.activeSelf);
            Assert.False(Host.CardMenu.cards[1].activated || Host.CardMenu.mainCard.activated);
            // With ids 16 to 23 owned, the page's main card is expected to turn on.
            for (int id = 17; id < 24; id++) ManagerUser.AddItem(id);
            Host.CardMenu.OpenMenu(2);
            Assert.True(Host.CardMenu.mainCard.activated);
            Assert.False(Host.CardMenu.starTrain.gameObject.activeSelf);
        });
    }

    [Fact]
    public void BuyAllLevelsAnimatesInTheMenuElseAtTheNextMenuStart()
    {
        Fresh(() =>
        {
            Game.Load("Menu", null);
            ManagerUser.BuyAllLevels();
            // Buying in the menu animates at once and is saved.
            Assert.Equal("UnlockAll", Host.Menu.animator.lastState);
            Assert.True(Saved().AllGamesUnlocked);

            Game.Load("Lobby", null);
            // Buying while in the lobby is expected to animate at the next menu load.
            ManagerUser.BuyAllLevels();
            Game.Load("Menu", null);
            Assert.Equal("UnlockAll", Host.Menu.animator.lastState);
        });
    }
}
