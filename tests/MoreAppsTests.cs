/*
 * Tests the more-apps button. After boot it loads a feed of two other apps and rotates their icons
 * on the button. It also fills a panel and a banner from the feed and opens each app's store page.
 * A missing feed is retried and leaves everything empty and hidden.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MoreAppsTests
{

    /// <summary>
    /// The title is the second child of the item's first child, which depends on the template's
    /// hierarchy.
    /// </summary>
    static string Title(Transform t) { return t.GetChild(0).GetChild(1).GetComponent<Text>().text; }

    [Fact]
    public void ButtonRotatesAndPanelAndBannerShowTheOtherApps()
    {
        Game.Boot();
        MoreAppsButton m = Host.MoreApps;
        // Waits up to five seconds for the feed to fill both lists.
        Assert.True(Engine.RunUntil(() => m.appsPanel.Count == 2 && m.appsButton.Count == 2, 5f));
        var sprites = m.appsButton.Select(b => b.sprite).ToList();
        int i = sprites.IndexOf(m.showImage.sprite);
        Assert.True(i >= 0);
        // The icon changes within 3.1 s, stays for another 2.9 s, and changes back 0.2 s later, so
        // each icon shows for about three seconds.
        Assert.True(Engine.RunUntil(() => m.showImage.sprite != sprites[i], 3.1f));
        Engine.Run(2.9f);
        Assert.Same(sprites[1 - i], m.showImage.sprite);
        Engine.Run(0.2f);
        Assert.Same(sprites[i], m.showImage.sprite);

        m.showObject.GetComponent<Button>().onClick.Invoke();
        Assert.True(m.moreAppsPanel.activeSelf);
        // Keyed by name, and only active children count, which leaves out the hidden template.
        var items = m.grid.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToDictionary(t => t.name);
        Assert.Equal(new[] { "farmfriends", "spacepuzzles" }, items.Keys.OrderBy(k => k));
        Assert.Equal("Farm Friends", Title(items["farmfriends"]));
        // The Spanish title is shown because Boot sets an es-ES culture.
        Assert.Equal("Puzles del Espacio", Title(items["spacepuzzles"]));

        m.ShowBanner();
        Assert.True(m.bannerObject.activeSelf);
        // The banner shows the second app's banner.
        Assert.Same(m.appsPanel[1].banner, m.bannerObject.GetComponentInChildren<Image>().sprite);
        var log = Game.Logged(() =>
        {
            m.bannerObject.GetComponent<Button>().onClick.Invoke();
            items["farmfriends"].GetComponent<Button>().onClick.Invoke();
        });
        // Opening the banner and then the panel item logs the two store addresses in that order.
        Assert.Equal(new[] { "spacepuzzles", "farmfriends" }.Select(a => "Application.OpenURL: https://play.google.com/store/apps/details?id=com.example." + a), log);
        // Both are closed so later tests start with them hidden.
        m.ClosePanel();
        m.bannerObject.SetActive(false);
    }

    [Fact]
    public void MissingFeedIsRetriedAndNothingShows()
    {
        MoreAppsButton m = null;
        var log = Game.Logged(() =>
        {
            Game.Load("MoreAppsMissing", () =>
            {
                m = Host.UI<MoreAppsButton>("MoreApps", null);
                // Both feed addresses point at a file that does not exist.
                m.uriButton = m.uriPopup = "file:moreapps/missing.xml";
                m.showTime = 3f;
                m.showObject = Host.UI("Button", m.transform, typeof(Image));
                m.showImage = m.showObject.GetComponent<Image>();
                m.moreAppsPanel = Host.UI("Panel", m.transform);
                m.appHolderTemplate = Host.UI("App", m.moreAppsPanel.transform);
                m.bannerObject = Host.UI("Banner", m.transform);
            });
            // Nine seconds leave room for at least two logged download errors.
            Engine.Run(9f);
        });
        Assert.True(log.Count(s => s.StartsWith("Error downloading more apps")) >= 2);
        Assert.Empty(m.appsButton);
        Assert.Empty(m.appsPanel);
        Assert.Null(m.showImage.sprite);
        // Only the template stays under the panel.
        Assert.Equal(1, m.moreAppsPanel.transform.childCount);
        Assert.False(m.showObject.activeSelf || m.moreAppsPanel.activeSelf || m.bannerObject.activeSelf);
    }
}
