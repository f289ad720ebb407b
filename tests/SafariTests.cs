/*
 * Checks the safari minigame. Animals pop out of three spots, and tapping the one that matches the
 * target photo fills the next album slot. Build sets up five animals, three spots, four album
 * slots, three rounds and at most two wrong animals in a row. Showing finds a shown spot whose
 * animal matches the target photo, or one that doesn't. One test taps three targets and checks the
 * album, the stars and the finish. The other watches how often non-targets pop up and checks that
 * tapping one changes nothing.
 */
using System.Linq;
using Safari;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SafariTests
{
    static Safari.Controller c;

    static void Build()
    {
        Host.Camera();
        c = new GameObject("Safari").AddComponent<Safari.Controller>();
        // Three targets finish the game; maxWrongAnimals caps non-targets shown in a row.
        c.iterations = 3; c.maxWrongAnimals = 2;
        c.spotFreqTime = 1; c.spotStartTime = 1.5f; c.gameStartDelayTime = 1;
        // Animal 1 is flipped and the others are not.
        c.animals = Enumerable.Range(0, 5).Select(i => new Animal { foto = Host.Sprite(), skeletonDataAsset = new SkeletonDataAsset(), flipped = i == 1 }).ToList();
        Transform ui = Host.UI("Canvas", null, typeof(Canvas)).transform;
        c.spots = Enumerable.Range(0, 3).Select(i =>
        {
            var s = Host.UI("Spot" + i, ui, typeof(Button)).AddComponent<Spot>();
            s.transform.position = new Vector3(300 + 300 * i, 200);
            s.outPosition = Host.UI("Out", s.transform).transform;
            s.outPosition.localPosition = new Vector3(0, 100);
            s.hidePosition = Host.UI("Hide", s.transform).transform;
            s.graphic = Host.UI<SkeletonGraphic>("Animal", s.transform);
            s.animalTransform = s.graphic.transform;
            s.GetComponent<Button>().onClick.AddListener(s.Callback);
            return s;
        }).ToList();
        c.targetImage = Host.UI<Image>("Target", ui);
        c.fotosParent = Host.UI("Fotos", ui).transform;
        c.fotosFoto = Enumerable.Range(0, 4).Select(i =>
        {
            var f = Host.UI("Foto" + i, c.fotosParent, typeof(CanvasGroup)).AddComponent<Foto>();
            f.canvasGroup = f.GetComponent<CanvasGroup>();
            f.foto = Host.UI<Image>("Image", f.transform);
            return f;
        }).ToArray();
    }

    /// <summary>
    /// The shown spot whose animal does (true) or does not (false) match the target photo.
    /// </summary>
    static Spot Showing(bool target) { return c.spots.Find(s => s.shown && (s.animal.foto == c.targetImage.sprite) == target); }

    [Fact]
    public void TappingTheTargetsFillsTheAlbum()
    {
        Game.Load("Safari", Build);
        int stars = Wallet.instance.stars.emitted;
        for (int k = 0; k < 3; k++)
        {
            // The tap waits until the target has fully risen to its out position.
            Assert.True(Engine.RunUntil(() => Showing(true) is Spot s && s.animalTransform.position == s.outPosition.position, 20));
            Sprite foto = c.targetImage.sprite;
            Showing(true).GetComponent<Button>().onClick.Invoke();
            Engine.Run(1);
            Assert.Equal(1, c.fotosFoto[k].canvasGroup.alpha);
            Assert.Equal(foto, c.fotosFoto[k].foto.sprite);
        }
        Assert.True(c.gameFinished);
        // Only three rounds are played, so the fourth album slot stays hidden.
        Assert.Equal(0, c.fotosFoto[3].canvasGroup.alpha);
        Assert.Equal(3, c.fotosFoto.Select(f => f.foto.sprite).Distinct().Count(s => s != null));
        // Each photographed target emits 42 stars.
        Assert.Equal(3 * 42, Wallet.instance.stars.emitted - stars);
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != null && Host.FinishScreen.ticketAnimator.lastState == "TicketWilson", 3));
    }

    [Fact]
    public void TargetPopsWithinMaxWrongAndOthersDoNothing()
    {
        Game.Load("Safari", Build);
        var was = new bool[3];
        int run = 0, most = 0, targets = 0;
        // Over 40 seconds, each spot's change from hidden to shown counts once. A target resets
        // the run, and each non-target lengthens it, so most is the longest streak of non-targets.
        Engine.RunUntil(() =>
        {
            for (int i = 0; i < 3; i++)
            {
                Spot s = c.spots[i];
                if (s.shown && !was[i])
                    if (s.animal.foto == c.targetImage.sprite) { targets++; run = 0; }
                    else most = Mathf.Max(most, ++run);
                was[i] = s.shown;
            }
            return false;
        }, 40);
        // The longest streak must be one or two, within maxWrongAnimals.
        Assert.InRange(most, 1, 2);
        Assert.True(targets > 3);

        int stars = Wallet.instance.stars.emitted;
        Sprite target = c.targetImage.sprite;
        Assert.True(Engine.RunUntil(() => Showing(false) != null, 10));
        // Tapping a non-target must leave the target, the stars and the album unchanged.
        Showing(false).Callback();
        Engine.Run(1);
        Assert.Equal(target, c.targetImage.sprite);
        Assert.Equal(stars, Wallet.instance.stars.emitted);
        Assert.All(c.fotosFoto, f => Assert.Equal(0, f.canvasGroup.alpha));
    }
}
