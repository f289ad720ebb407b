/*
 * Checks the card album for one train: which panels it shows, a first-visit narration that plays
 * once, and cards that only press while locked but play their sound once the item is owned.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AlbumTests
{
    [Fact]
    public void AlbumOpensPerTrainPlaysItsFirstVisitOnceAndCardsPlayOnlyWhenOwned()
    {
        MenuTests.Fresh(() =>
        {
            Game.Load("Menu", null);
            Menu.CardMenu album = Host.CardMenu;
            album.firstTimeAudioKoko = Host.Clip("koko_first");
            album.OpenMenu(1);
            Assert.True(album.show.activeSelf && album.koko.activeSelf && !album.wilson.activeSelf && !album.brewster.activeSelf);
            Assert.False(Host.Desplegable.groupDisplay.gameObject.activeSelf);
            Assert.True(MenuTests.Plays(album.firstTimeAudioKoko));
            Assert.False(MenuTests.Saved().FirstTimeKoko);
            // Stops the narration so the next Plays check cannot pass on the clip that is still
            // playing.
            ManagerSound.StopType(ManagerSound.SoundType.NARRATION);
            album.OpenMenu(1);
            Assert.False(MenuTests.Plays(album.firstTimeAudioKoko));

            Menu.CardButton locked = album.cards[0];
            locked.OnPointerDown(null);
            Assert.Equal("Press", locked.cardAnimator.lastState);
            Assert.Null(locked.audio);
            ManagerUser.AddItem(8);
            // Reopening after AddItem(8) is what lets the first card play, and the test expects
            // item 8's reward sound.
            album.OpenMenu(1);
            locked.OnPointerDown(null);
            Assert.True(MenuTests.Plays(Host.Menu.rewardCards[8].sound));

            album.CloseMenu();
            Assert.False(album.show.activeSelf);
            Assert.True(Host.Desplegable.groupDisplay.gameObject.activeSelf);
        });
    }
}
