/*
 * Starts the game from the singleton's awake callback: it loads saved user data, seeds money and
 * sound from it, sets up screen ratios, scenes and analytics, then subscribes handlers to the
 * static level and drop-down menu events. Those handlers stop and start sound channels and send
 * analytics. At level end they also award money, record the score and open the finish screen. The
 * clips and the four volume sliders are read from this object, so they must be set up before the
 * callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System;
using System.Xml.Serialization;

public class Main : Singleton<Main>
{
    [Header("Game")]
    public static string GameName = "Chuggington";

    [Header("Config")]
    public bool AnalyticsEnabled;
    public bool AdvertismentEnabled;
    public bool StoreEnabled;

    [Header("Money")]
    public static int InitialMoney = 30;
    public static int MaximumMoney = 99;

    [Header("Audios")]
    public AudioClip scorePointsSound;
    public AudioClip goodAnswer;
    public AudioClip wrongAnswer;
    public AudioClip levelUp;
    public AudioClip crowd;
    public AudioClip[] endLevelVoice;
    public AudioClip[] congratLevelVoice;
    public AudioClip coins;
    public AudioClip clickButtonMenu;

    [Header("Languages")]
    public static string[] Languages = { "br", "es", "en", "it", "de", "fr", "ru", "pt", "la", "pl" };
    
    [Space(26f)]
    public User UserInfo;
    public GameObject SoundSource;

    [Header("Master Volumes")]
    [Range(0f, 1f)]
    public float globalSound = 1f;
    [Range(0f, 1f)]
    public float backgroundMusic = 1f;
    [Range(0f, 1f)]
    public float narrations = 1f;
    [Range(0f, 1f)]
    public float effects = 1f;

    Color wrongColorStart;
    /// <summary>
    /// Flash color for wrong answers; StartLevelEvents takes a fully transparent copy of it as the
    /// fade start.
    /// </summary>
    public Color wrongColor = Color.red;

    /// <summary>
    /// Read once at awake: when false, the shop click handler is subscribed, and changing it later
    /// has no effect.
    /// </summary>
    public bool Free = true;

    protected override void OnAwakeCallback()
    {
        // User data loads first because money, mute state and the ad flag come from it. The ad
        // flag can only go from on to off here: a saved true takes AdvertismentEnabled, and a
        // saved false stays false.
        UserInfo = ManagerUser.DataLoad();

        // Check free overwriting
        if (UserInfo.Advertisment)
            UserInfo.Advertisment = AdvertismentEnabled;

        // Initialize money
        ManagerMoney.Money = UserInfo.Money;
        ManagerMoney.MaximumMoney = MaximumMoney;

        // Initialize audio
        ManagerSound.Init(SoundSource, backgroundMusic, narrations, effects, globalSound);

        // Check mute
        if (UserInfo.Muted)
        {
            ManagerSound.Mute();
        }

        // Initialize screen ratios
        Ratios.Initialize();

        // Initalize managers
        ManagerScenes.Initialize();

        // Analytics
        AnalyticsEvent.debugMode = !AnalyticsEnabled;
        AnalyticsEvent.GameStart();

        // Start level events
        StartLevelEvents();

        // Start desplegable events
        StartDesplegableEvents();
    }

    void StartLevelEvents()
    {
        wrongColorStart = wrongColor;
        wrongColorStart.a = 0f;

        // Subscriptions are on static Level events, so any Level can raise them without holding a
        // reference to this object.
        Level.OnStart += OnStartLevel;
        Level.OnRestart += OnRestartLevel;
        Level.OnScore += OnScoreLevel;
        Level.OnCongrats += OnCongratsLevel;
        Level.OnEnd += OnEndLevel;
        Level.OnAnswerGood += OnAnswerGoodLevel;
        Level.OnAnswerWrong += OnAnswerWrongLevel;
    }

    public void OnStartLevel(Level level)
    {
        if (level == null)
            return;
        
        ManagerSound.StopType(ManagerSound.SoundType.BACKGROUND, 0f);
        ManagerSound.StopType(ManagerSound.SoundType.NARRATION, 0f);

        ManagerSound.PlayBackground(level.backgroundSound);
        ManagerSound.PlayNarration(level.instructionSound);

        AnalyticsEvent.LevelStart(ManagerScenes.activeScene);
    }

    /// <summary>
    /// Unlike a start, a restart replays only the background, not the instruction narration.
    /// </summary>
    public void OnRestartLevel(Level level)
    {
        if (level == null)
            return;
        
        ManagerSound.StopType(ManagerSound.SoundType.BACKGROUND, 0f);
        ManagerSound.StopType(ManagerSound.SoundType.NARRATION, 0f);

        ManagerSound.PlayBackground(level.backgroundSound);
        
        AnalyticsEvent.LevelStart(ManagerScenes.activeScene);
    }

    public void OnScoreLevel(Level level)
    {
        ManagerSound.PlayEffect(scorePointsSound);
    }

    public void OnCongratsLevel(Level level)
    {
        // Picks a random clip; integer Random.Range excludes its upper bound, so every index is
        // valid, but the array needs at least one clip.
        ManagerSound.PlayNarration(congratLevelVoice[UnityEngine.Random.Range(0, congratLevelVoice.Length)]);
    }

    public void OnEndLevel(Level level)
    {
        if (level == null)
            return;
        
        ManagerSound.StopType(ManagerSound.SoundType.BACKGROUND, 0f);
        // Effects and narrations fade over one second while the background stops immediately.
        ManagerSound.StopType(ManagerSound.SoundType.EFFECT, 1f);
        ManagerSound.StopType(ManagerSound.SoundType.NARRATION, 1f);

        ManagerSound.PlayNarration(endLevelVoice[UnityEngine.Random.Range(0, endLevelVoice.Length)]);
        AnalyticsEvent.LevelComplete(ManagerScenes.activeScene);

        // One coin per finished level, clamped to the maximum inside ManagerMoney.
        ManagerMoney.Add(1);
        Score levelScore = ManagerUser.ScoreLevel(1, ManagerScenes.activeScene);

        ManagerScenes.LoadSceneAdditiveMerge("FinishScreen");

        // A card is granted only while the returned score's counter is below 3. The controller is
        // given the score and the level before the finish screen is told to show the card.
        if (levelScore.counter < 3)
        {
            Menu.Controller.hasToGiveCard = true;
            Menu.Controller.score = levelScore;
            Menu.Controller.lastLevel = level;
            Menu.FinishScreen.OnEndLevel(true, level);
        }
        else
        {
            Menu.FinishScreen.OnEndLevel(false, level);
        }
    }

    public void OnAnswerGoodLevel(Level level)
    {
        ManagerSound.PlayEffect(goodAnswer);
    }

    public void OnAnswerWrongLevel(Level level)
    {
        ManagerSound.PlayEffect(wrongAnswer);

        // Fades from the transparent copy of wrongColor to wrongColor in 0.05 seconds as an
        // additive overlay.
        Singleton<Fade>.Instance.FadeTo(wrongColorStart, wrongColor, Fade.Option.Additive, 0.05f);
    }

    void StartDesplegableEvents()
    {
        Desplegable.ClickLenguage += OnClickLenguage;
        if (!Free)
        {
            Desplegable.ClickShop += OnClickShop;
        }
    }

    public void OnClickLenguage(Desplegable desplegable)
    {
        ManagerScenes.LoadSceneAdditiveMerge("Lenguage");
    }

    public void OnClickShop(Desplegable desplegable)
    {
        ManagerScenes.LoadSceneAdditiveMerge("Shop");
    }
}
