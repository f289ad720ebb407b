/*
 * Drives the ad flow through the menu: interstitials before a game and the gap between them,
 * rewarded-video payouts against the money cap, and the cross-promotion banner on Menu loads. The
 * tests advance time with Engine.Run, switch ads off with ManagerMoney.buyFreeAd and back on with
 * ManagerUser.UserInfo.Advertisment.
 */
using System.Linq;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AdsTests
{
    /// <summary>
    /// After LoadGame, true means no interstitial was shown and false means one was.
    /// </summary>
    static bool Interstitial() { return Appodeal.isLoaded(Appodeal.INTERSTITIAL); }

    [Fact]
    public void InterstitialShowsBeforeTheGameThenWaitsInterstitialTime()
    {
        // Registers a scene that only makes an empty object, so PlayGame has something to load.
        SceneManager.Register("AdGame", () => new GameObject("AdGame"));
        Game.Load("Menu", null);
        ManagerUser.UserInfo.Advertisment = true;
        Engine.Run(61f, 0.5f);
        // With no interstitial ready, the game loads straight away and the more-apps panel stays
        // hidden.
        Appodeal.SetLoadedForTest(Appodeal.INTERSTITIAL, false);
        Host.Menu.PlayGame("AdGame");
        Assert.False(Host.MoreApps.showObject.activeSelf);
        Assert.True(Engine.RunUntil(() => ManagerScenes.activeScene == "AdGame", 5f));

        Game.Load("Menu", null);
        Assert.True(Host.MoreApps.showObject.activeSelf);
        Appodeal.SetLoadedForTest(Appodeal.INTERSTITIAL, true);
        var log = Game.Logged(() => Host.Menu.PlayGame("AdGame"));
        float shown = Time.time;
        // Keeps only the ad-close and loading messages; their order shows the ad closed before the
        // scene load began.
        Assert.Equal(new[] { "Interstitial closed", "Loading: AdGame" }, log.Where(s => s == "Interstitial closed" || s.StartsWith("Loading")));
        Assert.True(Engine.RunUntil(() => ManagerScenes.activeScene == "AdGame", 5f));

        Appodeal.SetLoadedForTest(Appodeal.INTERSTITIAL, true);
        // Brings Time.time to 57 seconds after the shown ad, and LoadGame leaves that ad waiting;
        // four seconds later buyFreeAd still holds it back.
        Engine.Run(shown + 57f - Time.time);
        ManagerAds.LoadGame("AdGame");
        Assert.True(Interstitial());
        Engine.Run(4f);
        ManagerMoney.buyFreeAd();
        ManagerAds.LoadGame("AdGame");
        Assert.True(Interstitial());
        ManagerUser.UserInfo.Advertisment = true;
        Engine.Run(3f);
        ManagerAds.LoadGame("AdGame");
        Assert.False(Interstitial());
    }

    static void Video()
    {
        Appodeal.SetLoadedForTest(Appodeal.REWARDED_VIDEO, true, 3, "coins");
        Assert.True(ManagerAds.ShowRewardedVideo());
        Engine.Step();
    }

    [Fact]
    public void RewardedVideoPaysVideoRewardUpToTheCap()
    {
        Game.Boot();
        int money = ManagerMoney.Money, points = Wallet.instance.points, max = ManagerMoney.MaximumMoney;
        // From max - 15 the first video adds 10; the second would pass max but is capped there,
        // while points still rise by 20 over both videos.
        ManagerMoney.Money = max - 15;
        Video();
        Assert.Equal(max - 5, ManagerMoney.Money);
        ManagerMoney.buyFreeAd();
        Video();
        Assert.Equal(max, ManagerMoney.Money);
        Assert.Equal(points + 20, Wallet.instance.points);
        Assert.Equal((points + 20).ToString(), Wallet.instance.pointsText.text);
        // Restores money and ads, which the other tests share.
        ManagerMoney.Money = ManagerUser.UserInfo.Money = money;
        ManagerUser.UserInfo.Advertisment = true;
    }

    [Fact]
    public void MenuShowsTheBannerWithAdsOnceCrossPromotionTimeHasPassed()
    {
        Game.Load("Menu", null);
        GameObject banner = Host.MoreApps.bannerObject;
        Engine.Run(31f, 0.5f);
        ManagerMoney.buyFreeAd();
        // The banner is hidden before each Menu load, so activeSelf afterwards shows what that
        // load decided.
        banner.SetActive(false);
        Game.Load("Menu", null);
        Assert.False(banner.activeSelf);
        ManagerUser.UserInfo.Advertisment = true;
        Game.Load("Menu", null);
        Assert.True(banner.activeSelf);
        banner.SetActive(false);
        Engine.Run(24f, 0.5f);
        Game.Load("Menu", null);
        Assert.False(banner.activeSelf);
        Game.Load("Menu", null);
        Assert.True(banner.activeSelf);
        banner.SetActive(false);
    }
}
