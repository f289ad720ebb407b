/*
 * Builds a counting level from code and answers it: trains with passengers in their windows
 * arrive, and the player taps the one of three answer buttons whose number sprite matches the
 * count. The tests check scoring and lives on right taps, the hint hand, progress, and what a
 * wrong tap does.
 */
using System.Linq;
using Counting;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CountingTests
{
    static Sprite[] Sprites(int n) => Enumerable.Range(0, n).Select(i => Host.Sprite()).ToArray();

    static Controller Build(int lifes)
    {
        Controller c = null;
        Game.Load("Counting", () =>
        {
            Host.Camera();
            var canvas = Host.UI("Canvas", null, typeof(Canvas)).transform;
            c = new GameObject("Counting").AddComponent<Controller>();
            c.lifes = lifes;
            c.maxCount = 4;
            // Five number sprites cover counts 0 to 4, since maxCount is 4 and the train has four
            // windows.
            c.numberSprites = Sprites(5);
            c.peopleSprites = Sprites(4);
            c.raceTrain = new GameObject("Train").transform;
            c.raceTrain.position = new Vector3(-10, 0);
            c.windowFields = Enumerable.Range(0, 4).Select(i => new GameObject("Window", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()).ToArray();
            foreach (var w in c.windowFields) w.transform.SetParent(c.raceTrain);
            c.answerButtons = Enumerable.Range(0, 3).Select(i => Host.UI<Button>("Answer" + i, canvas)).ToArray();
            c.answerFields = c.answerButtons.Select(b => Host.UI<Image>("Number", b.transform)).ToArray();
            for (int i = 0; i < 3; i++) c.answerButtons[i].transform.position = new Vector3(400 + 200 * i, 100);
            c.trainSpeed = 10;
            c.trainWaitTime = 1;
            c.waitTimeBetweenTrains = 0.5f;
            c.correctAnswerPoints = 10;
            c.trainSound = Host.Clip("train");
            c.progressBar = Game.Bar(canvas);
            c.hand = Game.Hand(canvas);
        });
        return c;
    }

    // Waits for the next train to stop, counts its passengers and returns the field showing that number.
    static int Arrive(Controller c)
    {
        // Ready once the first answer button is enabled and the train, which starts at x -10, has
        // reached x 0.
        Assert.True(Engine.RunUntil(() => c.answerButtons[0].interactable && c.raceTrain.position.x >= 0, 5));
        int count = c.windowFields.Count(w => w.sprite != null);
        // Assert.Single also fails if two fields show the count, so the right answer must be
        // unique.
        return Assert.Single(Enumerable.Range(0, 3), i => c.answerFields[i].sprite == c.numberSprites[count]);
    }

    [Fact]
    public void CountingEachTrainsPassengersScoresUntilTheLifesRunOut()
    {
        var c = Build(3);
        var fs = Host.FinishScreen;
        int points = Host.Wallet.points;
        for (int k = 1; k <= 3; k++)
        {
            int right = Arrive(c);
            // On the first train, the hand is expected on the right answer's field.
            if (k == 1) Assert.Equal(c.answerFields[right].transform.position, c.hand.transform.position);
            c.Answer(right);
            Assert.Equal(10 * k, c.score);
            // Each right answer adds 10 points and spends one life: score 10, 20, 30 and lives 2,
            // 1, 0.
            Assert.Equal(3 - k, c.lifes);
            Assert.False(c.answerButtons[right].interactable);
        }
        Assert.True(c.hand == null);
        Assert.True(c.gameFinished);
        Engine.Run(1);
        Assert.Equal(30, Host.Wallet.points - points);
        Assert.Equal(1f, c.progressBar.contentMask.fillAmount, 3);
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != fs, 2));
        Assert.Equal("TicketWilson", Host.FinishScreen.ticketAnimator.lastState);
    }

    [Fact]
    public void AWrongTapOnlyAnswersWrongAndTheNextTrainComes()
    {
        var c = Build(2);
        int wrong = 0;
        // Counts OnAnswerWrong calls; the static handler is removed before the asserts so it does
        // not stay attached.
        Level.LevelEvent count = l => wrong++;
        Level.OnAnswerWrong += count;
        int right = Arrive(c);
        // (right + 1) % 3 is always another of the three buttons; for example, 2 gives 0.
        c.Answer((right + 1) % 3);
        c.Answer(right);
        Level.OnAnswerWrong -= count;
        Assert.Equal(1, wrong);
        Assert.Equal(0, c.score);
        // The right tap after the wrong one neither scores nor spends a life, and the right button
        // is switched off.
        Assert.Equal(2, c.lifes);
        Assert.False(c.answerButtons[right].interactable);
        Arrive(c);
        Assert.False(c.gameFinished);
        // With no right answer given, the bar is still empty.
        Assert.Equal(0f, c.progressBar.contentMask.fillAmount);
    }
}
