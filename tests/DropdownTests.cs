/*
 * Tests the lobby's drop-down menu through its buttons' click handlers: expanding and collapsing,
 * the sound toggle and its saved setting, Escape inside a level, and the language and shop
 * entries. Each test loads a scene with Game.Load and reaches the menu through Host.
 */
using Menu;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DropdownTests
{
    [Fact]
    public void CallbackExpandsAndCollapses()
    {
        Game.Load("Lobby", null);
        Desplegable d = Host.Desplegable;
        for (int i = 0; i < 2; i++)
        {
            // The direction is read from the current state, so two passes check both opening and
            // closing, whatever the menu starts in.
            bool open = !d.expandedPos[0].activeSelf;
            MenuTests.Click(d.optionsDisplay);
            // Half a second lets the expand or collapse finish.
            Engine.Run(0.5f);
            Assert.Equal(!open, d.collapsed);
            foreach (GameObject g in d.expandedPos) Assert.Equal(open, g.activeSelf);
            foreach (GameObject g in d.expandedDisplay) Assert.Equal(open, g.activeSelf);
        }
    }

    [Fact]
    public void SoundButtonMutesAndUnmutesAndSavesIt()
    {
        Game.Load("Lobby", null);
        Desplegable d = Host.Desplegable;
        for (int i = 0; i < 2; i++)
        {
            // The expected value is the opposite of the current one, so the two passes mute and
            // unmute and leave the setting as it was found.
            bool mute = !ManagerUser.UserInfo.Muted;
            MenuTests.Click(d.expandedDisplay[1]);
            // Saved reads the profile file, so this checks that the setting was written to disk
            // and not only changed in memory.
            Assert.Equal(mute, MenuTests.Saved().Muted);
            Assert.Same(mute ? d.soundOff : d.soundOn, d.soundImage.sprite);
            // The lobby's background music source must carry the same mute flag.
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == Host.Lobby.BackgroundClip && s.mute == mute);
        }
    }

    [Fact]
    public void EscapeInALevelStopsSoundsAndGoesToMenu()
    {
        // Loads the small Sums level, whose background music is MenuTests.music.
        MenuTests.Sums();
        Assert.True(MenuTests.Plays(MenuTests.music));
        Input.PressKey(KeyCode.Escape);
        Engine.Step();
        // Inside a level the menu shows its options entry, not its return entry.
        Assert.True(Host.Desplegable.optionsDisplay.activeSelf && !Host.Desplegable.returnDisplay.activeSelf);
        Assert.True(Engine.RunUntil(() => ManagerScenes.activeScene == "Menu" && !MenuTests.Plays(MenuTests.music), 5f));
    }

    [Fact]
    public void LanguageButtonOpensLenguageButShopDoesNothingWhenFree()
    {
        bool shop = false;
        // The Shop scene's builder only sets a flag, so any load of that scene would show up.
        SceneManager.Register("Shop", () => shop = true);
        Game.Load("Menu", null);
        Assert.False(Host.Lenguage);
        MenuTests.Click(Host.Desplegable.expandedDisplay[0]);
        Engine.Step();
        Assert.True(Host.Lenguage);
        Host.Lenguage.CallbackClose();

        // The shop entry is only expected to do nothing while Main reports the game as free.
        Assert.True(Host.Main.Free);
        MenuTests.Click(Host.Desplegable.expandedDisplay[2]);
        Engine.Run(0.5f);
        Assert.False(shop);
        Assert.Equal("Menu", ManagerScenes.activeScene);
    }
}
