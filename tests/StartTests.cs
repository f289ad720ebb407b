/*
 * Checks start-up. Booting writes a new profile with the initial money and Spanish as the
 * language. The lobby's play button leads to the menu through a transition that plays "In". When
 * free memory is at or under the limit, scene changes go through the fade.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewProfileIsSavedAndPlayGoesToMenu()
    {
        Game.Boot();
        User boot;
        using (FileStream file = File.OpenRead(Game.BootProfileFile))
            boot = (User)new BinaryFormatter().Deserialize(file);
        Assert.Equal(Main.InitialMoney, boot.Money);
        Assert.Equal("es", boot.Language);

        Game.Load("Lobby", null);
        Engine.Run(0.5f);
        Host.Lobby.PlayCallback();
        Assert.True(Engine.RunUntil(() => ManagerScenes.activeScene == "Menu", 5f));
        Assert.True(Host.Transition.canUseTransitions);
        Assert.Equal("In", Host.Transition.transitionsAnimator.played[0]);
    }

    [Fact]
    public void WithTooLittleFreeMemoryTheSceneIsReachedThroughTheFade()
    {
        Game.Load("Lobby", null);
        Transition t = Host.Transition;
        int keep = t.maxMemoryTransition;
        // Setting the limit to the device's own memory makes free memory count as too little.
        t.maxMemoryTransition = t.systemMemorySize;
        try
        {
            // MemoryRoutine is restarted so it reads the new limit.
            t.StartCoroutine("MemoryRoutine");
            Engine.Step();
            var log = Game.Logged(() =>
            {
                t.GoToScene("Menu");
                Assert.True(Engine.RunUntil(() => ManagerScenes.activeScene == "Menu", 5f));
                Assert.False(t.transitionsPanel.activeSelf);
            });
            Assert.Contains("Transition: GoToScene FADE", log);
        }
        finally
        {
            // The old limit is restored and the routine restarted, so later tests get normal
            // transitions.
            t.maxMemoryTransition = keep;
            t.StartCoroutine("MemoryRoutine");
            Engine.Step();
        }
    }
}
