/*
 * Drives the Sums level without a player. Build wires a Controller to generated UI objects, clips
 * and animators. Each test then fires the cannon with AddOne or presses number buttons, and
 * advances simulated time with Engine.Run before it checks texts, active objects, hand position,
 * animator states and bar fill. Listen ties static counters to the Level answer events so that
 * good and wrong answers can be counted.
 */
using System.Linq;
using Sums;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SumsTests
{
    static Sums.Controller c;
    static Number[] buttons;

    static GameObject[] Objects(string name, int n, Transform parent)
    {
        return Enumerable.Range(0, n).Select(i => Host.UI(name + i, parent)).ToArray();
    }

    static void Build()
    {
        Host.Camera();
        Transform ui = Host.UI("Canvas", null, typeof(Canvas)).transform;
        c = new GameObject("Sums").AddComponent<Sums.Controller>();
        // Three iterations, so the bar is expected to fill by a third with each correct answer.
        c.iterations = 3;
        c.x_Text = Host.UI<Text>("X", ui); c.y_Text = Host.UI<Text>("Y", ui);
        c.z_Text = Host.UI<Text>("Z", ui); c.accumulatedT = Host.UI<Text>("Count", ui);
        // Nine dots and nine rocks cover the largest count used, since every sum is asserted to
        // lie between 4 and 9.
        c.x_Visual = Host.UI<VisualNumber>("XDots", ui); c.x_Visual.dotsGameObjects = Objects("Dot", 9, c.x_Visual.transform);
        c.y_Visual = Host.UI<VisualNumber>("YDots", ui); c.y_Visual.dotsGameObjects = Objects("Dot", 9, c.y_Visual.transform);
        c.rocks = Objects("Rock", 9, ui);
        foreach (GameObject r in c.rocks) r.SetActive(false);
        c.bar = Game.Bar(ui);
        c.hand = Game.Hand(ui);
        c.canonTransform = Host.UI("Cannon", ui).transform;
        c.checkTransform = Host.UI("Check", ui).transform;
        c.resetTransform = Host.UI("Reset", ui).transform;
        c.checkTransform.position = new Vector3(600, 100); c.resetTransform.position = new Vector3(900, 100);
        c.numbers = Enumerable.Range(0, 10).Select(i => Host.Clip("n" + i)).ToArray();
        c.canonSound = Host.Clip("cannon"); c.trainGoodSound = Host.Clip("good_train");
        c.canonAnimator = c.canonTransform.gameObject.AddComponent<Animator>(); c.canonAddAnimation = "Shoot";
        c.trainAnimator = new GameObject("Train").AddComponent<Animator>();
        c.trainAddTrigger = "Add"; c.trainResetAnimation = "Reset"; c.trainGoodAnimation = "Good";
        Transform pad = Host.UI("Numbers", ui).transform;
        buttons = Enumerable.Range(0, 10).Select(i =>
        {
            var n = Host.UI("Number" + i, pad, typeof(Button)).AddComponent<Number>();
            Host.UI<Text>("Text", n.transform);
            n.GetComponent<Button>().onClick.AddListener(n.ButtonCallback);
            return n;
        }).ToArray();
    }

    /// <summary>
    /// Reads the current question back from the screen; for example, texts "3" and "4" give 7.
    /// </summary>
    static int Sum() { return int.Parse(c.x_Text.text) + int.Parse(c.y_Text.text); }

    static void Shoot(int n) { for (int i = 0; i < n; i++) { c.AddOne(); Engine.Run(2.1f); } }

    static int good, wrong;
    static void Good(Level l) { good++; }
    static void Wrong(Level l) { wrong++; }
    static void Listen(bool on)
    {
        // Removing first keeps a second Listen(true) from subscribing the handlers twice and
        // doubling every count; Listen(false) leaves both removed.
        Level.OnAnswerGood -= Good; Level.OnAnswerWrong -= Wrong;
        if (on) { Level.OnAnswerGood += Good; Level.OnAnswerWrong += Wrong; good = wrong = 0; }
    }

    [Fact]
    public void CannonSumsFillTheBarToTheEnd()
    {
        Game.Load("Sums", Build);
        Listen(true);
        for (int k = 0; k < 3; k++)
        {
            int z = Sum();
            Assert.InRange(z, 4, 9);
            Assert.Equal(int.Parse(c.x_Text.text), c.x_Visual.dotsGameObjects.Count(d => d.activeSelf));
            Shoot(z);
            Assert.Equal("" + z, c.accumulatedT.text);
            if (k == 0)
            {
                Assert.Equal(z, c.rocks.Count(r => r.activeSelf));
                Assert.Equal(c.checkTransform.position, c.hand.transform.position);
            }
            c.CheckAnswer();
            Engine.Run(1.1f);
            Assert.Equal("Good", c.trainAnimator.lastState);
            // After round k the bar is at (k + 1) / 3, for example about 0.667 after the second
            // round, compared to three decimals.
            Assert.Equal((k + 1) / 3f, c.bar.contentMask.fillAmount, 3);
        }
        Listen(false);
        Assert.Equal(3, good);
        // Unity's overloaded equality reports the destroyed hand as null once the level ends.
        Assert.True(c.hand == null);
        Assert.True(c.gameFinished);
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != null && Host.FinishScreen.ticketAnimator.lastState == "TicketWilson", 3));
    }

    [Fact]
    public void CannonCapsWrongChecksResetsAndNumberButtonsAnswer()
    {
        Game.Load("Sums", Build);
        Listen(true);
        int z = Sum();
        // Two shots and a reset happen before any time passes, and the count is asserted to be 1
        // afterwards; checking 1 against a sum of at least 4 is a wrong answer.
        c.AddOne(); c.AddOne(); c.ResetAnswer();
        Engine.Run(2.1f);
        Assert.Equal(1, c.accumulatedAnswer);
        c.CheckAnswer();
        Assert.Equal(1, wrong);
        // Nine more shots would pass 9, but the count is asserted to stop at 9 with every rock
        // shown.
        Shoot(9);
        Assert.Equal(9, c.accumulatedAnswer);
        Assert.Equal("9", c.accumulatedT.text);
        Assert.All(c.rocks, r => Assert.True(r.activeSelf));
        // At the cap the hand points at reset, unless the sum is exactly 9, in which case it
        // points at check.
        Assert.Equal((z < 9 ? c.resetTransform : c.checkTransform).position, c.hand.transform.position);
        c.ResetAnswer();
        Engine.Run(1.1f);
        Assert.Equal(0, c.accumulatedAnswer);
        Assert.Equal("Reset", c.trainAnimator.lastState);
        Assert.Equal(c.canonTransform.position, c.hand.transform.position);
        Assert.Equal(0f, c.bar.contentMask.fillAmount);

        Assert.Equal("3", buttons[3].text.text);
        // Picks a wrong answer: 5 when the sum is 4, otherwise 4.
        buttons[z == 4 ? 5 : 4].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(2, wrong);
        Assert.Equal(0, good + c.score);
        // Each correct press raises score by one, and a new question is read after 1.1 s; the loop
        // stops as soon as the level reports finished.
        for (int k = 1; k < 9 && !c.gameFinished; k++)
        {
            buttons[z].GetComponent<Button>().onClick.Invoke();
            Assert.Equal("" + z, c.z_Text.text);
            Assert.Equal(k, c.score);
            Engine.Run(1.1f);
            z = Sum();
        }
        Listen(false);
        Assert.Equal(3, good);
        Assert.True(c.gameFinished);
    }
}
