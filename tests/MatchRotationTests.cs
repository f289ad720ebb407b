/*
 * Tests the rotation puzzle with a 4×2 model, two textures, a cut of three columns by two rows and
 * one level. Each piece is turned by sending the mouse-down message until it stands upright. For
 * each of the two pictures the test checks the model's texture and its six distinct pieces. It
 * also checks that the picture's 30 points land only once every piece is upright, and that the
 * level then pays 60 and finishes.
 */
using System;
using System.Linq;
using MatchRotation;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchRotationTests
{
    static Controller c;

    // Quarter turns of a piece, 0 when upright.
    static int Turns(GameObject g) => (Mathf.RoundToInt(g.transform.rotation.eulerAngles.z / 90) % 4 + 4) % 4;

    [Fact]
    public void TurningEveryPieceUprightScoresEachPictureUntilTheLevelEnds()
    {
        Game.Load("MatchRotation", () =>
        {
            Host.Camera();
            c = new GameObject("Controller").AddComponent<Controller>();
            c.backgroundSprite = new GameObject("Background").AddComponent<SpriteRenderer>();
            c.bar = Game.Bar();
            c.hand = Game.Hand();
            c.model = new GameObject("Model", typeof(MeshRenderer), typeof(BoxCollider2D), typeof(Division));
            c.model.GetComponent<Renderer>().sharedMaterial = new Material();
            c.model.transform.localScale = new Vector3(4, 2, 1);
            // Neither texture is 2:1, yet the test expects the model's texture to be twice as wide
            // as it is tall, like the 4×2 model.
            c.textures = new[] { Host.Sprite(10, 10), Host.Sprite(40, 10) };
            c.cols = 3;
            c.rows = 2;
            c.levels = 1;
            c.levelCompletedTime = 0.5f;
            c.fillColor = Color.blue;
            c.pieceSound = Host.Clip("turn");
        });
        int points = Wallet.instance.points;
        for (int k = 0; k < 2; k++)
        {
            var t = (Texture2D)c.model.GetComponent<Renderer>().material.mainTexture;
            Assert.Equal(2 * t.height, t.width);
            // A corner is filled with fillColor, and the middle is expected to be white.
            Assert.Equal(Color.blue, t.GetPixel(0, 0));
            Assert.Equal(Color.white, t.GetPixel(t.width / 2, t.height / 2));
            // The pieces are the active root objects that carry a Division.
            GameObject[] d = SceneManager.GetActiveScene().GetRootGameObjects().Where(g => g.activeSelf && g.GetComponent<Division>() != null).ToArray();
            Assert.Equal(6, d.Length);
            // Six distinct texture offsets mean each piece shows a different part of the picture.
            Assert.Equal(6, d.Select(g => g.GetComponent<Renderer>().material.mainTextureOffset).Distinct().Count());
            // At least three pieces must start turned, so a picture never starts solved.
            Assert.True(d.Count(g => Turns(g) != 0) >= 3);
            // The first piece goes once more around after it is upright.
            foreach (GameObject g in d)
                for (int n = (4 - Turns(g)) % 4 + (g == d[0] ? 4 : 0); n > 0; n--)
                {
                    // The loop runs (4 − turns) % 4 clicks to reach upright, for example 3 clicks
                    // from 1 turn. The first piece gets 4 more, which is a full turn. Because
                    // other pieces are still turned meanwhile, passing upright early scores
                    // nothing.
                    int before = Turns(g);
                    g.SendMessage("OnMouseDown");
                    Engine.Run(0.2f);
                    // Each click, given 0.2 s, adds exactly one quarter turn.
                    Assert.Equal((before + 1) % 4, Turns(g));
                    // The score rises by 30 only on the click that leaves every piece upright.
                    Assert.Equal(d.Any(x => Turns(x) != 0) ? 30 * k : 30 * k + 30, c.score);
                }
            // A second is enough, past levelCompletedTime, for the next picture to be set up.
            Engine.Run(1);
        }
        // Two pictures at 30 each make the 60 paid into the wallet.
        Assert.Equal(points + 60, Wallet.instance.points);
        Assert.Equal(1f, c.bar.contentMask.fillAmount);
        Assert.True(c.gameFinished);
        Assert.True(Engine.RunUntil(() => Host.FinishScreen != null, 3));
        Assert.True(Engine.RunUntil(() => ManagerScenes.activeScene == "Menu" || Host.FinishScreen.replayTransform.activeSelf, 10));
    }
}
