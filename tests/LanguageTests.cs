/*
 * Tests choosing a language from the drop-down. The test checks that the buttons list the
 * supported languages and that a choice is saved, shown in the menu and narrated. It also checks
 * that the lobby reloads and that text and images in a newly loaded scene pick up their
 * translations. The finally block goes back to Spanish, the culture Boot sets, so later tests see
 * what they expect.
 */
using EvraTro;
using Menu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void ChosenLanguageIsSavedShownNarratedAndTheSceneReloads()
    {
        Game.Load("Lobby", null);
        Lobby lobby = Host.Lobby;
        MenuTests.Click(Host.Desplegable.expandedDisplay[0]);
        Engine.Step();
        LenguageButton[] buttons = Host.Lenguage.lenguageButtons;
        for (int i = 0; i < buttons.Length; i++)
        {
            // Buttons past Main.Languages stay hidden; each shown button carries the name Dict
            // gives for its code.
            Assert.Equal(i < Main.Languages.Length, buttons[i].gameObject.activeSelf);
            if (i < Main.Languages.Length) Assert.Equal(Dict.FromCode(Main.Languages[i]), buttons[i].text.text);
        }
        try
        {
            // The third button is expected to select English.
            MenuTests.Click(buttons[2].gameObject);
            Assert.Equal("en", MenuTests.Saved().Language);
            Assert.Equal("Language", Host.Desplegable.lenguageText.text);
            Engine.Step();
            // A new Lobby instance shows that the scene was reloaded.
            Assert.NotSame(lobby, Host.Lobby);
            Assert.True(MenuTests.Plays(Resources.Load<AudioClip>("Narrations/en/lobby_welcome")));

            Text text = null;
            Image image = null;
            Sprite en = Host.Sprite();
            Game.Load("Words", () =>
            {
                text = Host.UI<Text>("Text", null);
                text.gameObject.AddComponent<AutotranslatedText>().translations = new[]
                {
                    new AutotranslatedText.Translation { Language = "es", Text = "Hola" },
                    new AutotranslatedText.Translation { Language = "en", Text = "Hello" },
                };
                image = Host.UI<Image>("Image", null);
                // The image has an English entry only, which is enough while English is selected.
                image.gameObject.AddComponent<AutotranslatedImage>().translations = new[] { new AutotranslatedImage.Translation { Language = "en", sprite = en } };
            });
            Assert.Equal("Hello", text.text);
            Assert.Same(en, image.sprite);

            // An unknown code is ignored: English stays selected both in memory and in the saved
            // file.
            ManagerUser.ChangeLanguage("xx");
            Assert.Equal("en", ManagerUser.UserInfo.Language);
            Assert.Equal("en", MenuTests.Saved().Language);
        }
        finally
        {
            ManagerUser.ChangeLanguage("es");
            Host.Desplegable.OnLanguageChange("es");
        }
    }
}
