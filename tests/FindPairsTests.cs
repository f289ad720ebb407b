/*
 * Tests the pairs game by building a controller with six cards in a row, three images and one
 * camera setting per level. Cards are flipped by sending the mouse-up message each card handles.
 * Pairs groups the active cards by their front sprite, so it only finds pairs after a deal. Flip
 * waits half a second after each click so a flip finishes before the next one. One test clears two
 * levels to the finish; the other checks that a mismatch is undone and that the level restarts.
 */
using System;
using System.Linq;
using FindPairs;
using UnityEngine;
using Xunit;

public class FindPairsTests
{
    /// <summary>
    /// Set by Load's builder on each load; Pairs and the tests read it.
    /// </summary>
    static Controller c;

    /// <summary>
    /// Each entry is the number of cards a level deals, and its camera size is set to the same
    /// number.
    /// </summary>
    static void Load(params int[] levels)
    {
        Game.Load("FindPairs", () =>
        {
            Host.Camera();
            c = new GameObject("Controller").AddComponent<Controller>();
            // One effect prefab with an Animator, shared by every card.
            GameObject fx = Engine.Prefab(new GameObject("Effect"));
            fx.AddComponent<Animator>();
            c.levels = levels;
            c.cameraValues = levels.Select(n => new Controller.CameraValues { size = n, position = new Vector3(0, 0, -10) }).ToArray();
            c.finalCameraValues = new Controller.CameraValues { size = 8, position = new Vector3(0, 0, -10) };
            c.zoomOutTime = c.finalZoomOutTime = 0.5f;
            c.images = new[] { Host.Sprite(), Host.Sprite(), Host.Sprite() };
            c.cards = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                var card = c.cards[i] = new GameObject("Card" + i);
                // Cards sit at x = -5, -3, …, 5, two units apart.
                card.transform.position = new Vector3(i * 2 - 5, 0);
                var k = card.AddComponent<Card>();
                k.effectPrefab = fx;
                (k.front = new GameObject("Front", typeof(SpriteRenderer))).transform.SetParent(card.transform);
                (k.back = new GameObject("Back")).transform.SetParent(card.transform);
            }
            // With levels of 4 and 6 cards there are 2 + 3 = 5 pairs, so the expected score is 5 ×
            // 10 + 2 × 50 = 150.
            c.pointsPair = 10;
            c.pointsLevel = 50;
            c.waitTimeOnError = 1;
            c.cardFlipSound = Host.Clip("flip");
            c.bar = Game.Bar();
            c.hand = Game.Hand();
        });
    }

    // The dealt cards grouped by the image on their front.
    static Card[][] Pairs() => c.cards.Where(g => g.activeSelf).Select(g => g.GetComponent<Card>())
        .GroupBy(k => k.front.GetComponent<SpriteRenderer>().sprite).Select(g => g.ToArray()).ToArray();

    static void Flip(Card k)
    {
        k.SendMessage("OnMouseUp");
        Engine.Run(0.5f);
    }

    [Fact]
    public void FindingEveryPairOfEachLevelEndsTheLevel()
    {
        Load(4, 6);
        // Wallet points and money are read before play, so the later checks compare against them.
        int points = Wallet.instance.points, money = ManagerMoney.Money;
        foreach (int n in c.levels)
        {
            Engine.Run(1.5f);
            Card[][] pairs = Pairs();
            // A level of n cards deals n / 2 pairs of exactly two face-down cards.
            Assert.Equal(n / 2, pairs.Length);
            foreach (Card[] p in pairs)
            {
                Assert.Equal(2, p.Length);
                Assert.False(p[0].front.activeSelf);
                Flip(p[0]);
                Flip(p[1]);
                // A found pair fires the "action" trigger on its first card's animator.
                Assert.Equal("action", p[0].anim.lastTrigger);
            }
        }
        Assert.Equal(5 * 10 + 2 * 50, c.score);
        // The test expects the wallet to grow by 100, not by the full score of 150.
        Assert.Equal(points + 100, Wallet.instance.points);
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != null, 3));
        Assert.True(c.gameFinished);
        Assert.True(Engine.RunUntil(() => c.bar.contentMask.fillAmount == 1f, 1));
        Assert.All(c.cards.Where(g => g.activeSelf), g => Assert.True(g.GetComponent<Card>().front.activeSelf));
        // One coin is paid, and the result is capped at the maximum.
        Assert.Equal(Math.Min(money + 1, ManagerMoney.MaximumMoney), ManagerMoney.Money);
        // Depending on the profile's progress, the finish either returns to the menu or opens the
        // replay popup.
        Assert.True(Engine.RunUntil(() => ManagerScenes.activeScene == "Menu" || Host.FinishScreen.replayTransform.activeSelf, 10));
    }

    [Fact]
    public void MismatchFlipsBothBackAfterTheWait()
    {
        Load(4);
        Engine.Run(1);
        Card[][] p = Pairs();
        Flip(p[0][0]);
        // The first cards of two different pairs, which makes a mismatch.
        Flip(p[1][0]);
        // The 0.5 s after the flip plus 0.4 s is still inside the one-second waitTimeOnError, so
        // both cards stay face up.
        Engine.Run(0.4f);
        Assert.True(p[0][0].front.activeSelf && p[1][0].front.activeSelf);
        Engine.Run(1);
        Assert.False(p[0][0].front.activeSelf || p[1][0].front.activeSelf);
        Assert.Equal(0, c.score);
        Flip(p[0][0]);
        Flip(p[0][1]);
        // A right pair after the mismatch still scores the full 10.
        Assert.Equal(10, c.score);
        var old = c;
        old.Restart();
        Engine.Step();
        // Restart reloads the scene: the old controller is destroyed (== null) and the builder's
        // new one becomes the level instance.
        Assert.True(old == null && Level.instance == c);
    }
}
