/*
 * Checks the saved profile: money is clamped between zero and the maximum and written on each
 * change, and items, bought levels and best scores survive a save and load. Erasing the profile
 * deletes its file, and the next load recreates it with defaults.
 */
using System.IO;
using Xunit;

public class ProfileTests
{
    [Fact]
    public void MoneyIsCappedAndFlooredAndEachChangeIsSaved()
    {
        Game.Boot();
        int money = ManagerMoney.Money;
        ManagerMoney.Money = 5;
        // Subtracting the maximum from 5 floors at 0 rather than going negative.
        ManagerMoney.substract(Main.MaximumMoney);
        Assert.Equal(0, ManagerMoney.Money);
        Assert.Equal(0, MenuTests.Saved().Money);
        ManagerMoney.Add(Main.MaximumMoney + 1);
        Assert.Equal(Main.MaximumMoney, ManagerMoney.Money);
        Assert.Equal(Main.MaximumMoney, MenuTests.Saved().Money);
        // The starting money is restored through Add so the saved file matches it again.
        ManagerMoney.Money = 0;
        ManagerMoney.Add(money);
    }

    [Fact]
    public void ProfileKeepsBestScoresCountersItemsAndLevelsThroughSaveLoadAndErase()
    {
        MenuTests.Fresh(() =>
        {
            Assert.True(ManagerUser.AddItem(7));
            // A duplicate item or level is refused with false.
            Assert.False(ManagerUser.AddItem(7));
            Assert.True(ManagerUser.BuyLevel("Piano"));
            Assert.False(ManagerUser.BuyLevel("Piano"));
            ManagerUser.ScoreLevel(5, "Piano");
            Score score = ManagerUser.ScoreLevel(3, "Piano");
            // The best score stays 5 after a lower 3, while the counter counts both attempts.
            Assert.True(score.score == 5 && score.counter == 2);
            Assert.Equal(8, ManagerUser.ScoreLevel(8, "Piano").score);
            // A level never scored has no entry.
            Assert.Null(ManagerUser.GetScoreLevel("Safari"));

            User loaded = ManagerUser.DataLoad();
            Assert.Equal(new[] { 7 }, loaded.Items);
            Assert.Equal(new[] { "Piano" }, loaded.UnlockedGames);
            Assert.True(ManagerUser.GetScoreLevel("Piano").score == 8 && ManagerUser.GetScoreLevel("Piano").counter == 3);

            ManagerUser.DataErase();
            Assert.False(File.Exists(Game.ProfileFile));
            User fresh = ManagerUser.DataLoad();
            Assert.True(fresh.Items.Count == 0 && fresh.Money == Main.InitialMoney && fresh.Language == "es");
            // Loading after an erase writes a new file.
            Assert.True(File.Exists(Game.ProfileFile));
        });
    }
}
