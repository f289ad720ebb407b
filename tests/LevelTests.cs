/*
 * Tests what levels share, using MenuTests' Sums scene: one sum of 1 + 1, two lifes, and
 * congratulations every 2 points. It covers the congratulation on scoring, the flash on a wrong
 * answer, the end on the last life, the timed mode that pays a coin and counts it up, and the
 * replay popup after a third finish. Tests that touch money or cards run inside MenuTests.Fresh on
 * a new profile.
 */
using Menu;
using UnityEngine;
using Xunit;

public class LevelTests
{
    [Fact]
    public void ScoreCongratulatesWrongAnswerFlashesAndLastLifeEnds()
    {
        var c = MenuTests.Sums();
        Animator train = Host.Congratulations.areaAnimator;
        // Plays are counted before the clicks, so only new ones are compared.
        int played = train.played.Count;
        MenuTests.Click(MenuTests.two.gameObject);
        // The first right answer scores 1 with no congratulation.
        Assert.Equal(1, c.score);
        Assert.Equal(played, train.played.Count);
        MenuTests.Click(MenuTests.two.gameObject);
        // The second reaches the gap of 2, plays the train's animation and the first
        // congratulation voice, and ends both rounds.
        Assert.True(train.played.Count == played + 1 && train.lastState == "Koko");
        Assert.True(MenuTests.Plays(Host.Main.congratLevelVoice[0]));
        Assert.True(c.gameFinished);

        c = MenuTests.Sums();
        // Checking before anything is added is a wrong answer: the wrong sound plays, and 0.2 s
        // later the additive fade image shows the wrong colour.
        c.CheckAnswer();
        Assert.True(MenuTests.Plays(Host.Main.wrongAnswer));
        Engine.Run(0.2f);
        var flash = Singleton<Fade>.Instance.imageAdditive;
        Assert.True(flash.enabled);
        Assert.Equal(Host.Main.wrongColor, flash.color);

        // Each pass adds 1 twice and checks 2; the wrong check above cost no life, so two passes
        // are still needed to use both lifes.
        for (int i = 0; i < 2; i++)
        {
            Assert.False(c.gameFinished);
            c.AddOne();
            Engine.Run(0.3f);
            c.AddOne();
            Engine.Run(0.3f);
            c.CheckAnswer();
            Engine.Run(0.3f);
        }
        Assert.Equal(0, c.lifes);
        Assert.True(c.gameFinished);
    }

    [Fact]
    public void TimedLevelEndsPaysACoinCountsItUpAndGoesToMenu()
    {
        MenuTests.Fresh(() =>
        {
            // A coin is taken first to leave room for the coin the level pays.
            ManagerMoney.substract(1);
            int money = ManagerMoney.Money;
            // Timed mode with a 0.2 s game time ends the level with no input.
            var c = MenuTests.Sums(true);
            Assert.True(Engine.RunUntil(() => Host.FinishScreen, 2f));
            Assert.True(c.gameFinished);
            Assert.Equal(money + 1, ManagerMoney.Money);
            // On a fresh profile, one finish leaves the level's play counter at 1.
            Assert.Equal(1, ManagerUser.GetScoreLevel("Sums").counter);
            Assert.Equal(ManagerMoney.Money, MenuTests.Saved().Money);

            Engine.Step();
            FinishScreen f = Host.FinishScreen;
            // The finish screen first shows the old total; AddOneToMoney then counts it up to the
            // new one.
            Assert.Equal(ManagerMoney.Money - 1 + "", f.moneyText.text);
            f.AddOneToMoney();
            Assert.Equal(ManagerMoney.Money + "", f.moneyText.text);
            Assert.Equal("TicketKoko", f.ticketAnimator.lastState);
            Assert.True(Engine.RunUntil(() => ManagerScenes.activeScene == "Menu", 5f));
        });
    }

    [Fact]
    public void ThirdFinishGivesNoCardButTheReplayPopupWhichRestartsOrReturns()
    {
        MenuTests.Fresh(() =>
        {
            for (int i = 0; i < 3; i++)
            {
                MenuTests.Sums();
                MenuTests.Finish();
            }
            // Three finishes give only two cards, so the third finish gives none.
            Assert.Equal(2, ManagerUser.UserInfo.Items.Count);
            FinishScreen f = null;
            // f is assigned inside the condition so it keeps the screen; Unity's bool conversion
            // stands for "exists".
            Assert.True(Engine.RunUntil(() => (f = Host.FinishScreen) && f.replayTransform.activeSelf, 5f));
            Assert.Equal("ReplayIn", f.GetComponent<Animator>().lastState);

            // Restart reloads Sums: the new controller starts at 0 points, and 2.5 s later the old
            // finish screen is gone.
            f.RestartCallback();
            var c = MenuTests.sums;
            Assert.True(c.score == 0 && !c.gameFinished);
            Engine.Run(2.5f);
            Assert.False(f);

            MenuTests.Finish();
            Assert.True(Engine.RunUntil(() => (f = Host.FinishScreen) && f.replayTransform.activeSelf, 5f));
            f.ReturnCallback();
            Assert.True(Engine.RunUntil(() => ManagerScenes.activeScene == "Menu", 5f));
            // Returning to the menu from the popup gives no further card.
            Assert.Equal(2, ManagerUser.UserInfo.Items.Count);
        });
    }
}
