/*
 * Checks the train race, in which choosing the body that pairs with the shown face gives the
 * player a boost. Build sets the enemy at speed 2, the player at a chosen speed, a boost of 5 for
 * 1 second, and the finish line at x = 12. Right finds the correct button by the test's own
 * pairing of body i with face i. One test answers right until the player wins and the score is
 * paid into the wallet. The other answers wrong once, then lets the faster rival win, and checks
 * the lose screen and the scene reload.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RacingTests
{
    static Racing.Controller c;
    static Sprite[] bodies, faces;

    static void Build(float playerSpeed)
    {
        Host.Camera();
        c = new GameObject("Racing").AddComponent<Racing.Controller>();
        c.enemySpeed = 2; c.playerSpeed = playerSpeed; c.boostSpeed = 5; c.boostDuration = 1;
        c.player = new GameObject("Player").AddComponent<Racing.RacingTrain>();
        c.enemy = new GameObject("Enemy").AddComponent<Racing.RacingTrain>();
        c.finishLine = new GameObject("Finish").transform;
        c.finishLine.position = new Vector3(12, 0);
        bodies = new[] { Host.Sprite(), Host.Sprite(), Host.Sprite() };
        faces = new[] { Host.Sprite(), Host.Sprite(), Host.Sprite() };
        // Copies leave the test's own arrays, with body i paired to face i, apart from whatever
        // the controller does with its own copies.
        c.bodySprites = (Sprite[])bodies.Clone();
        c.faceSprites = (Sprite[])faces.Clone();
        Transform ui = Host.UI("Canvas", null, typeof(Canvas)).transform;
        c.answerImages = new Image[3];
        for (int i = 0; i < 3; i++)
            (c.answerImages[i] = Host.UI<Image>("Answer" + i, ui)).transform.position = new Vector3(300 + 300 * i, 100);
        c.answerHolder = Host.UI<Image>("Face", ui);
        c.correctAnswerStars = 10; c.correctAnswerPoints = 5;
        c.trainSound = Host.Clip("train", 3); c.sadTrumpet = Host.Clip("sad"); c.boostSound = Host.Clip("boost");
        c.hand = Game.Hand(ui);
        c.loseScreen = Host.UI("Lose", ui);
    }

    // The answer button whose body pairs with the face shown, by the designer's pairs.
    static int Right() { return Array.FindIndex(c.answerImages, im => im.sprite == bodies[Array.IndexOf(faces, c.answerHolder.sprite)]); }

    [Fact]
    public void RightFacesWinTheRace()
    {
        Game.Load("Racing", () => Build(1));
        int points = Wallet.instance.points;
        Assert.False(c.loseScreen.activeSelf);
        // At the start, the tutorial hand points at the right answer.
        Assert.Equal(c.answerImages[Right()].transform.position, c.hand.transform.position);
        c.NewAnswer(Right());
        Engine.Step();
        // The first right answer boosts the player to 5 and removes the hand.
        Assert.Equal(5, c.player.speed);
        Assert.Equal(2, c.enemy.speed);
        Assert.True(c.hand == null);
        // At most 20 answers, half a second apart, are given before the win is checked.
        for (int n = 0; n < 20 && !c.gameFinished; n++)
        {
            c.NewAnswer(Right());
            Engine.Run(0.5f);
        }
        Assert.True(c.gameFinished);
        Assert.True(c.player.transform.position.x > 12 && c.enemy.transform.position.x < 12);
        Assert.Equal(0, c.player.speed);
        Assert.Equal(c.score, Wallet.instance.points - points);
        // Points come in steps of correctAnswerPoints, 5.
        Assert.True(c.score >= 10 && c.score % 5 == 0);
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != null && Host.FinishScreen.ticketAnimator.lastState == "TicketWilson", 3));
        Assert.False(c.loseScreen.activeSelf);
    }

    [Fact]
    public void WrongFaceWaitsAndRivalFirstLosesAndReloads()
    {
        Game.Load("Racing", () => Build(0.5f));
        int wrong = 0;
        Level.LevelEvent w = l => wrong++;
        Level.OnAnswerWrong += w;
        // Any other index is a wrong answer; it must stop nothing and start nothing.
        c.NewAnswer((Right() + 1) % 3);
        Level.OnAnswerWrong -= w;
        Engine.Run(1);
        Assert.Equal(1, wrong);
        Assert.Equal(0, c.player.speed + c.enemy.speed + c.score);
        c.NewAnswer(Right());
        Engine.Run(1.5f);
        // After the 1-second boost the player drops back to its own 0.5, below the enemy's 2, so
        // the enemy wins.
        Assert.Equal(0.5f, c.player.speed);
        Racing.Controller first = c;
        Assert.True(Engine.RunUntil(() => first.loseScreen.activeSelf, 10));
        Assert.False(first.gameFinished);
        Assert.Equal(0, first.enemy.speed);
        // The lose screen leads to a reload: the old controller is destroyed and a new one takes
        // its place.
        Assert.True(Engine.RunUntil(() => first == null && c != null, 4));
        Assert.Equal("Racing", ManagerScenes.activeScene);
        Assert.False(c.loseScreen.activeSelf);
    }
}
