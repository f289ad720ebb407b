/*
 * Runs a train race driven by a matching quiz: a face is shown and the player taps the matching
 * body among the answer images. Each correct answer adds a timed speed boost and deals a new
 * round. The first correct answer also starts the enemy train and the engine sound and removes the
 * tutorial hand. Each frame Update2 checks both trains against the finish line and ends the game
 * with a win, or with a lose screen that reloads the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvraTro;
using UnityEngine.SceneManagement;

namespace Racing{
public class Controller : Level {

    [Header("Configure Game")]
    public float enemySpeed;
    public float playerSpeed;
    public float boostSpeed;
    public float boostDuration;
    public RacingTrain enemy;
    public RacingTrain player;

    public Sprite[] bodySprites;
    public Sprite[] faceSprites;
    public Image[] answerImages;
    public Image answerHolder;
    public Transform finishLine;
    public int correctAnswerStars;
    public int correctAnswerPoints;
    public AudioClip trainSound;
    public Hand hand;
    public GameObject loseScreen;
    public AudioClip sadTrumpet;
    public AudioClip boostSound;
    int answerIndex = -1;
    int correctAnswers;
    float boostTimer;
    bool endGame;
    bool firstAnswer;
    ManagerSoundSource trainSoundSource;

    void Awake()
    {
        RacingTrain.controller = this;
    }
    
    protected override void Start2()
    {
        loseScreen.SetActive(false);
        correctAnswers = 0;
        // Layout is forced first so the answer images have their final positions when NextGame
        // puts the hand on one of them.
        Canvas.ForceUpdateCanvases();
        NextGame();
    }

    protected override void Restart2()
    {
        print("__ Restart2 stub! __");
        ManagerScenes.LoadScene("Racing");
    }

    protected override void Update2()
    {
        if(endGame)
            return;

        // Past x 20 the camera is unparented, so from then on it stays put instead of moving with
        // its parent.
        if(Camera.main.transform.position.x > 20)
        {
            Camera.main.transform.parent = null;
        }

        if(Input.GetKeyDown(KeyCode.P))
        {
            print("Hand: " + hand.transform.position);
            print("Answer: " + answerImages[answerIndex].transform.position);
        }

        // The player is checked first, so if both trains cross in the same frame it counts as a
        // win.
        if(player.transform.position.x > finishLine.position.x)
        {
            EndGame(true);
            return;
        }

        if(enemy.transform.position.x > finishLine.position.x)
        {
            EndGame(false);
            return;
        }

        // Boost time counts down. Once it is spent, and only after the first correct answer, the
        // player is set back to normal speed every frame.
        if(boostTimer > 0)
        {
            boostTimer -= Time.deltaTime;
        }
        else
        {
            if(firstAnswer)
            {
                player.speed = playerSpeed;
                boostTimer = 0;
            }
        }
    }

    void NextGame()
    {
        Utils.ShuffleArray2(bodySprites, faceSprites);
        for(int i = 0; i < answerImages.Length; i++)
        {
            answerImages[i].sprite = bodySprites[i];
        }
        // answerIndex picks both the correct body and the shown face, so the two sprite arrays
        // must stay paired index by index. Only the first answerImages.Length bodies are offered.
        answerIndex = UnityEngine.Random.Range(0, answerImages.Length);
        answerHolder.sprite = faceSprites[answerIndex];
        if(hand != null)
        {
            hand.transform.position = answerImages[answerIndex].transform.position;
            hand.ClickStatic();
        }
    }

    void SpeedBoost()
    {
        if(endGame)
            return;
        ManagerSound.PlayEffect(boostSound);
        // Boosts stack: with boostDuration 2, two quick correct answers give about 4 seconds of
        // boost.
        boostTimer += boostDuration;
        player.speed = boostSpeed;
    }

    public void NewAnswer(int i)
    {
        if(endGame)
            return;
        if(i == answerIndex)
        {
            CorrectAnswer();
        }
        else
        {
            WrongAnswer();
        }
    }

    void CorrectAnswer()
    {
        print("Correct answer");
        // Nothing here gives either train a speed before this first correct answer, so the race
        // starts on it.
        if(!firstAnswer)
        {
            ManagerSound.StopType(ManagerSound.SoundType.BACKGROUND);
            firstAnswer = true;
            enemy.speed = enemySpeed;
            trainSoundSource = ManagerSound.PlaySound(trainSound, true, 1, 1, ManagerSound.SoundType.EFFECT);
            if(hand != null)
            {
                print("destroy hand");
                Destroy(hand.gameObject);
                hand = null;
            }
        }
        Vector3 v =  Utils.UI2world(answerImages[answerIndex].rectTransform);
        Wallet.instance.StarsExplosion(correctAnswerStars, v);
        Wallet.instance.ScorePoints(player.transform.position, correctAnswerPoints);
        AddScore(correctAnswerPoints);
        SpeedBoost();
        correctAnswers++;
        NextGame();
    }

    void WrongAnswer()
    {
        print("Wrong answer");
        Answer(false);
    }

    void EndGame(bool win)
    {
        endGame = true;
        player.speed = 0;
        enemy.speed = 0;
        trainSoundSource.Stop(0);
        Destroy(trainSoundSource);
        if(win)
        {
            Debug.Log("WIN!");
            End();
        }
        else
        {
            Debug.Log("LOSE!");
            // The coroutine is started by name. After three seconds Restart2 reloads the Racing
            // scene.
            StartCoroutine("LoseScreen");
        }
    }

    IEnumerator LoseScreen()
    {
        ManagerSound.PlayEffect(sadTrumpet);
        loseScreen.SetActive(true);
        yield return new WaitForSeconds(3);
        Restart2();
    }
}
}
