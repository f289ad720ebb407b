/*
 * Tests the crossword level by building its scene in code: a 3×3 grid of cells, a four-slot word
 * cloud, a progress bar, a hand and an animated character. It then drives the cells' pointer
 * callbacks the way a finger drag would. Build keeps the cells, letters and background in static
 * fields that the helpers read later, so each helper needs a Build to have run first. Lines lists
 * every straight three-cell run, IsWord picks the run that matches the visible letters in the
 * cloud, and Drag replays down, enter and up over a path. One test plays two right words through
 * to the finish screen; the other checks wrong drags and the restart.
 */
using System.Collections.Generic;
using System.Linq;
using Crosswords;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CrosswordsTests
{
    /// <summary>
    /// Indexed [row, column]. Build's scene builder fills it again on each load, so it always holds
    /// the current scene's cells.
    /// </summary>
    static Grid[,] cells;
    /// <summary>
    /// The cloud's four letter slots; IsWord only counts the active ones, so a three-letter word
    /// leaves the fourth hidden.
    /// </summary>
    static Image[] letters;
    static Background background;

    /// <summary>
    /// The controller is assigned inside the builder, and the tests rely on Game.Load having run
    /// that builder before it returns.
    /// </summary>
    static Controller Build(int lifes)
    {
        Controller c = null;
        Game.Load("Crosswords", () =>
        {
            Host.Camera();
            // The controller sits on a Canvas root, and the rest of the UI below is parented under
            // it.
            c = Host.UI("Crosswords", null, typeof(Canvas)).AddComponent<Controller>();
            c.lifes = lifes;
            // Two separate sprites, so the tests can tell a highlighted cell from a normal one by
            // reference.
            c.normalGridItem = Host.Sprite();
            c.highlightedGridItem = Host.Sprite();
            background = Host.UI("Background", c.transform, typeof(Image)).AddComponent<Background>();
            c.gridParent = Host.UI("Grid", background.transform).transform;
            cells = new Grid[3, 3];
            for (int r = 0; r < 3; r++)
            {
                // Each row is its own child of the grid parent, holding three cells.
                var row = Host.UI("Row", c.gridParent).transform;
                for (int k = 0; k < 3; k++)
                {
                    var g = cells[r, k] = Host.UI("Cell", row, typeof(Image)).AddComponent<Grid>();
                    // Every cell starts on the normal sprite, the state the wrong-drag test
                    // expects every cell to return to.
                    g.GetComponent<Image>().sprite = c.normalGridItem;
                    // The controller puts a letter in this symbol image; Shown and IsWord read it
                    // from here.
                    g.simbol = Host.UI<Image>("Simbol", g.transform);
                }
            }
            c.solutionLayout = Host.UI("Word", c.transform).transform;
            // Four slots, while every run in a 3×3 grid has three cells, so the first test expects
            // the fourth slot to be hidden.
            letters = Enumerable.Range(0, 4).Select(i => Host.UI<Image>("Letter", c.solutionLayout)).ToArray();
            c.progressBar = Game.Bar(c.transform);
            c.hand = Game.Hand(c.transform);
            c.skelWilson = Host.UI<SkeletonGraphic>("Wilson", c.transform);
            c.idleAnimation = "idle";
            c.jumpAnimation = "jump";
            c.gridImage = Enumerable.Range(0, 4).Select(i => Host.Sprite()).ToArray();
            c.levelGridSize = new[] { new Vector2(0, 3) };
            // Each word is worth 10, which is where the asserted scores of 10 and 20 come from.
            c.pointsWord = 10;
        });
        return c;
    }

    /// <summary>
    /// Each start cell is tried with all eight unit steps. The uint cast turns a negative index
    /// into a huge value, so one compare against 3 rejects both ends: r = 0 with dr = -1 gives r +
    /// 2·dr = -2, which fails. A line is yielded once in each reading direction, giving 16 in all
    /// (6 across, 6 down, 4 diagonal).
    /// </summary>
    static IEnumerable<Grid[]> Lines()
    {
        for (int r = 0; r < 3; r++) for (int k = 0; k < 3; k++)
            for (int dr = -1; dr <= 1; dr++) for (int dk = -1; dk <= 1; dk++)
                if ((dr != 0 || dk != 0) && (uint)(r + 2 * dr) < 3 && (uint)(k + 2 * dk) < 3)
                    yield return new[] { cells[r, k], cells[r + dr, k + dk], cells[r + 2 * dr, k + 2 * dk] };
    }

    // Whether the cells show the word the cloud shows.
    static bool IsWord(Grid[] line) =>
        line.Select(g => g.simbol.sprite).SequenceEqual(letters.Where(l => l.gameObject.activeSelf).Select(l => l.sprite));

    /// <summary>
    /// Cast&lt;Grid&gt; flattens the grid row by row, giving a snapshot that shows whether a new
    /// grid was dealt.
    /// </summary>
    static Sprite[] Shown() => cells.Cast<Grid>().Select(g => g.simbol.sprite).ToArray();

    /// <summary>
    /// The path must not be empty; a one-cell path gets down and up on the same cell.
    /// </summary>
    static void Drag(params Grid[] path)
    {
        path[0].PointerDownCallback();
        foreach (var g in path.Skip(1)) g.PointerEnterCallback();
        path[^1].PointerUpCallback();
    }

    [Fact]
    public void DraggingEachWordScoresAndDealsAGridUntilTheLifesRunOut()
    {
        // Two lifes, so two right words end the level.
        var c = Build(2);
        var fs = Host.FinishScreen;
        // The wallet total is read before play, so the final check sees only what this level paid.
        int points = Host.Wallet.points;
        Assert.Equal(2, c.lifes);
        // Gives the controller time to deal the first grid and fill the cloud.
        Engine.Run(1.5f);
        Assert.False(letters[3].gameObject.activeSelf);
        var grid = Shown();
        // IsWord compares the sequence in order, so only the run read in the word's direction
        // matches.
        Drag(Lines().First(IsWord));
        Assert.Equal(10, c.score);
        Assert.Equal(1, c.lifes);
        // A right word switches the character's track 0 to the jump animation.
        Assert.Equal("jump", c.skelWilson.AnimationState.GetCurrent(0).Animation.Name);
        Engine.Run(1.5f);
        // xUnit compares the two arrays element by element, so this asserts that a different grid
        // of symbols was dealt.
        Assert.NotEqual(grid, Shown());
        // One word out of two fills the bar to half, checked to three decimal places.
        Assert.Equal(1 / 2f, c.progressBar.contentMask.fillAmount, 3);
        var word = Lines().First(IsWord);
        // The drag is done by hand so that it can be released over the background instead of on
        // the last cell.
        word[0].PointerDownCallback();
        foreach (var g in word.Skip(1)) g.PointerEnterCallback();
        // The dragged cells stay highlighted until the pointer is released.
        Assert.All(word, g => Assert.Equal(c.highlightedGridItem, g.GetComponent<Image>().sprite));
        // Releasing over the background still submits the dragged cells as an answer.
        background.PointerUpCallback();
        Assert.All(word, g => Assert.Equal(c.normalGridItem, g.GetComponent<Image>().sprite));
        Assert.Equal(20, c.score);
        Assert.Equal(0, c.lifes);
        // The second word uses the last life and finishes the game.
        Assert.True(c.gameFinished);
        Engine.Run(1);
        // Unity's == reports the destroyed hand as null.
        Assert.True(c.hand == null);
        // Both words are paid into the wallet: 2 × 10 points.
        Assert.Equal(20, Host.Wallet.points - points);
        Assert.Equal(1f, c.progressBar.contentMask.fillAmount, 3);
        // Waits up to two seconds for a finish screen other than the one captured at the start.
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != fs, 2));
        Assert.Equal("TicketWilson", Host.FinishScreen.ticketAnimator.lastState);
    }

    [Fact]
    public void ADragNotStraightOrNotTheWordAnswersWrong()
    {
        // One life, so the single right word at the end finishes the level.
        var c = Build(1);
        Engine.Run(1.5f);
        int wrong = 0;
        Level.LevelEvent count = l => wrong++;
        // Counts wrong-answer events; the handler is removed before the asserts so later tests do
        // not feed the counter.
        Level.OnAnswerWrong += count;
        // A straight run that is not the word.
        Drag(Lines().First(l => !IsWord(l)));
        // The word's first two cells only, which is too short.
        Drag(Lines().First(IsWord).Take(2).ToArray());
        // Three cells that bend, so they do not form a straight line.
        Drag(cells[0, 0], cells[0, 1], cells[1, 2]);
        // A bare release with nothing dragged; the expected count of 3 shows it does not count as
        // a wrong answer.
        background.PointerUpCallback();
        Level.OnAnswerWrong -= count;
        Assert.Equal(3, wrong);
        Assert.Equal(0, c.score);
        Assert.Equal(1, c.lifes);
        Assert.All(cells.Cast<Grid>(), g => Assert.Equal(c.normalGridItem, g.GetComponent<Image>().sprite));
        // Wrong answers cost no life here, so this word still ends the game.
        Drag(Lines().First(IsWord));
        Assert.True(c.gameFinished);
        c.Restart();
        Engine.Step();
        // Restart destroys the old controller (Unity's == makes it null) and a new Controller
        // becomes the level instance.
        Assert.True(c == null && Level.instance is Controller);
    }
}
