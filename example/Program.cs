// The start. It does the host's part (shared/DESIGN.md): builds each scene's objects with the
// game's components and the values a designer would set in the inspector, registers the scenes by
// name, and steps frames. Every result comes from the game's code and the stand-ins in stubs/.
using System;
using System.IO;
using Menu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // The first argument, if given, is the data folder; otherwise a ".trains-game" folder in
        // the user's profile is used, and the Saves path printed below lies under it.
        string data = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".trains-game");
        // Boot returns at once when Main is already set, so a second call keeps the scenes and
        // objects of the first.
        Host.Boot(data);

        SceneManager.LoadScene("Lobby");
        Engine.Run(1f);
        Console.WriteLine("== Scene shown: " + ManagerScenes.activeScene);

        // Integer division puts the pointer at the screen's centre, e.g. 1920x1080 gives (960,
        // 540), before the lobby's play handler is called directly rather than through a button.
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2);
        Host.Lobby.PlayCallback();
        // The transition panel starts inactive (see BuildBoot), so this waits for the Menu to be
        // the active scene and for the panel to be hidden again, stepping frames for at most the
        // given 10f.
        Engine.RunUntil(() => ManagerScenes.activeScene == "Menu" && !Host.Transition.transitionsPanel.activeSelf, 10f);

        Console.WriteLine("== Scene shown: " + ManagerScenes.activeScene);
        Console.WriteLine("== Animated transition used: " + Host.Transition.canUseTransitions + " (" + Host.Transition.freeMemory + " MB free)");
        Console.WriteLine("== Profile saved in: " + Path.Combine(Application.persistentDataPath, "Saves"));
        Console.WriteLine("== Money: " + ManagerMoney.Money + ", language: " + ManagerUser.UserInfo.Language);
        // The exit code is 0 only when the Menu was reached, 1 when the wait ran out elsewhere.
        return ManagerScenes.activeScene == "Menu" ? 0 : 1;
    }
}

/// <summary>The host's part: the objects the game keeps across scenes and the scenes it loads by name.</summary>
public static class Host
{
    /// <summary>
    /// Each field is set by the builder of the scene that creates it and stays null until that
    /// scene loads; Boot uses Main being non-null as its run-once guard.
    /// </summary>
    public static Main Main;
    public static Transition Transition;
    public static Desplegable Desplegable;
    public static Wallet Wallet;
    public static ManagerAds Ads;
    public static MoreAppsButton MoreApps;
    public static Congratulations Congratulations;
    /// <summary>
    /// The boot canvas under the Game root; every overlay built in BuildBoot, and MoreApps, is
    /// parented to it.
    /// </summary>
    public static Transform Canvas;
    public static Lobby Lobby;
    public static Menu.Controller Menu;
    public static CardMenu CardMenu;
    public static FinishScreen FinishScreen;
    public static Lenguage Lenguage;

    /// <summary>Once per process, as on a phone: registers the scenes and loads the boot scene.</summary>
    public static void Boot(string persistentDataPath)
    {
        if (Main != null) return;
        // Set before any scene is built, so components created in Boot already see the data
        // folder.
        Application.persistentDataPath = persistentDataPath;
        Application.identifier = "com.example.trains";
        // Each name is tied to the builder that creates that scene's objects; the names match
        // those passed to LoadScene.
        SceneManager.Register("Boot", BuildBoot);
        SceneManager.Register("Lobby", BuildLobby);
        SceneManager.Register("Menu", BuildMenu);
        SceneManager.Register("FinishScreen", BuildFinishScreen);
        SceneManager.Register("Lenguage", BuildLenguage);
        // Loading Boot and stepping once happens before the caller loads Lobby, so the objects
        // kept across scenes come first.
        SceneManager.LoadScene("Boot");
        Engine.Step();
    }

    /// <summary>
    /// The clip is mono at 8000 Hz, so its length in samples is seconds times 8000, e.g. 0.5 s
    /// gives 4000 and 30 s gives 240000. The name is set because ManagerSound.PlayNarration looks
    /// up replacements by clip name.
    /// </summary>
    public static AudioClip Clip(string name, float seconds = 0.5f)
    {
        AudioClip clip = AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);
        clip.name = name;
        return clip;
    }

    /// <summary>
    /// A blank texture of the given size, with a sprite over all of it and its pivot at the centre.
    /// </summary>
    public static Sprite Sprite(int width = 8, int height = 8)
    {
        return UnityEngine.Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>A UI element (RectTransform) with the given components.</summary>
    public static GameObject UI(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    public static T UI<T>(string name, Transform parent) where T : Component
    {
        return UI(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// The MainCamera tag is what lets Camera.main find this camera, which Utils.UI2world relies
    /// on.
    /// </summary>
    public static Camera Camera()
    {
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(0, 0, -10);
        return go.AddComponent<Camera>();
    }

    /// <summary>
    /// ManagerSound.PlaySound instantiates this prefab and uses its ManagerSoundSource's source, so
    /// the AudioSource is wired into that field here.
    /// </summary>
    public static GameObject SoundSourcePrefab()
    {
        GameObject prefab = Engine.Prefab(new GameObject("SoundSource"));
        prefab.AddComponent<ManagerSoundSource>().source = prefab.AddComponent<AudioSource>();
        return prefab;
    }

    static void BuildBoot()
    {
        var root = new GameObject("Game");
        Main = root.AddComponent<Main>();
        Main.AdvertismentEnabled = true;
        Main.SoundSource = SoundSourcePrefab();
        Main.scorePointsSound = Clip("score");
        Main.goodAnswer = Clip("good");
        Main.wrongAnswer = Clip("wrong");
        Main.levelUp = Clip("levelup");
        Main.crowd = Clip("crowd");
        Main.coins = Clip("coins");
        Main.clickButtonMenu = Clip("click");
        Main.endLevelVoice = new[] { Clip("end_voice") };
        Main.congratLevelVoice = new[] { Clip("congrats_voice") };
        // The EventSystem is parented under the Game root.
        new GameObject("EventSystem", typeof(EventSystem)).transform.SetParent(root.transform);

        Canvas = UI("Canvas", root.transform, typeof(Canvas)).transform;
        var fade = UI("Fade", Canvas).AddComponent<Fade>();
        fade.imageStandard = UI<Image>("Standard", fade.transform);
        fade.imageAdditive = UI<Image>("Additive", fade.transform);

        Transition = UI("Transition", Canvas).AddComponent<Transition>();
        // The panel begins inactive; Main's wait for the Menu requires it to be inactive once
        // more.
        Transition.transitionsPanel = UI("Panel", Transition.transform, typeof(Image));
        Transition.transitionsAnimator = Transition.transitionsPanel.AddComponent<Animator>();
        Transition.transitionsPanel.SetActive(false);

        // Must follow the assignment of Canvas, which BuildDesplegable parents its root to.
        BuildDesplegable();

        Wallet = UI("Wallet", Canvas).AddComponent<Wallet>();
        Wallet.pointsText = UI<Text>("Points", Wallet.transform);
        // Wallet.StarsExplosion moves this particle system to a position and emits one star per
        // point.
        Wallet.stars = new GameObject("Stars").AddComponent<ParticleSystem>();
        Wallet.stars.transform.SetParent(Wallet.transform);

        Congratulations = UI("Congratulations", Canvas).AddComponent<Congratulations>();
        Congratulations.areaAnimator = Congratulations.gameObject.AddComponent<Animator>();

        Ads = new GameObject("Ads").AddComponent<ManagerAds>();
        Ads.transform.SetParent(root.transform);
        Ads.interstitialTime = 60f;
        Ads.crossPromotionTime = 30f;
        Ads.videoReward = 10;
        // The chained assignment stores the same button in Ads.moreApps and in Host.MoreApps.
        Ads.moreApps = MoreApps = BuildMoreApps();
    }

    /// <summary>
    /// Two parallel groups are built: under Pos, the layout placeholders; under Display, the
    /// visible buttons. Index i of expandedPos and of expandedDisplay is the same button.
    /// </summary>
    static void BuildDesplegable()
    {
        GameObject go = UI("Desplegable", Canvas);
        Desplegable d = Desplegable = go.AddComponent<Desplegable>();
        GameObject pos = UI("Pos", go.transform, typeof(GridLayoutGroup));
        d.groupPos = pos.transform;
        d.gridLayoutResize = pos.AddComponent<GridLayoutResize>();
        d.optionsPos = UI("OptionsPos", pos.transform);
        d.returnPos = UI("ReturnPos", pos.transform);
        GameObject display = UI("Display", go.transform);
        d.groupDisplay = display.transform;
        d.backgroundDisplay = UI("Background", display.transform, typeof(Image)).transform;
        d.optionsDisplay = UI("Options", display.transform, typeof(Button));
        d.returnDisplay = UI("Return", display.transform, typeof(Button));
        // The order fixes the indexes used below: 0 is Lenguage, 1 Sound and 2 Shop.
        string[] buttons = { "Lenguage", "Sound", "Shop" };
        d.expandedPos = new GameObject[buttons.Length];
        d.expandedDisplay = new GameObject[buttons.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            d.expandedPos[i] = UI(buttons[i] + "Pos", pos.transform);
            // Each placeholder sits 110 lower than the previous one: y is -110, -220 and -330.
            d.expandedPos[i].transform.localPosition = new Vector3(0, -110 * (i + 1));
            d.expandedDisplay[i] = UI(buttons[i], display.transform, typeof(Image), typeof(Button));
        }
        d.optionsDisplay.GetComponent<Button>().onClick.AddListener(d.Callback);
        d.returnDisplay.GetComponent<Button>().onClick.AddListener(d.CallbackReturn);
        d.expandedDisplay[0].GetComponent<Button>().onClick.AddListener(d.CallbackLenguage);
        d.expandedDisplay[1].GetComponent<Button>().onClick.AddListener(d.CallbackSound);
        d.expandedDisplay[2].GetComponent<Button>().onClick.AddListener(d.CallbackShop);
        // The Shop entries, index 2, double as the shop's position and display.
        d.shopPosition = d.expandedPos[2];
        d.shopDisplay = d.expandedDisplay[2];
        d.soundImage = d.expandedDisplay[1].GetComponent<Image>();
        d.soundOn = Sprite();
        d.soundOff = Sprite();
        d.lenguageText = UI<Text>("Text", d.expandedDisplay[0].transform);
        d.lenguageText.text = "Language";
        var translated = d.lenguageText.gameObject.AddComponent<AutotranslatedText>();
        // Translations exist for the en, es and br codes only.
        translated.translations = new[]
        {
            new AutotranslatedText.Translation { Language = "en", Text = "Language" },
            new AutotranslatedText.Translation { Language = "es", Text = "Idioma" },
            new AutotranslatedText.Translation { Language = "br", Text = "Idioma (BR)" },
        };
    }

    static MoreAppsButton BuildMoreApps()
    {
        GameObject go = UI("MoreApps", Canvas);
        // The object stays inactive while its components are added and wired, and is activated at
        // the end, so Awake on an inactive object is deferred until every field below is set.
        go.SetActive(false);
        var more = go.AddComponent<MoreAppsButton>();
        more.uriButton = "file:moreapps/buttons.xml";
        more.uriPopup = "file:moreapps/apps.xml";
        more.showTime = 3f;
        more.showObject = UI("Button", go.transform, typeof(Image), typeof(Button));
        more.showImage = more.showObject.GetComponent<Image>();
        more.showObject.GetComponent<Button>().onClick.AddListener(more.OpenPanel);
        more.moreAppsPanel = UI("Panel", go.transform);
        GameObject grid = UI("Grid", more.moreAppsPanel.transform, typeof(GridLayoutGroup));
        more.grid = grid.AddComponent<GridLayoutResize>();
        // The chained assignment sets both resizeWidthChildren and vertical to true.
        more.grid.resizeWidthChildren = more.grid.vertical = true;
        // The template holds a Holder with an Icon image and a Title text.
        more.appHolderTemplate = UI("App", grid.transform, typeof(Button));
        GameObject holder = UI("Holder", more.appHolderTemplate.transform);
        UI("Icon", holder.transform, typeof(Image));
        UI("Title", holder.transform, typeof(Text));
        more.bannerObject = UI("Banner", go.transform, typeof(Button));
        UI("Image", UI("Frame", more.bannerObject.transform).transform, typeof(Image));
        go.SetActive(true);
        return more;
    }

    static void BuildLobby()
    {
        Camera();
        Lobby = new GameObject("Lobby").AddComponent<Lobby>();
        Lobby.BackgroundClip = Clip("lobby_music", 30f);
        Lobby.LocutionClip = Clip("lobby_welcome", 2f);
    }

    static void BuildMenu()
    {
        Camera();
        Menu = new GameObject("Menu").AddComponent<Menu.Controller>();
        Menu.animator = Menu.gameObject.AddComponent<Animator>();
        GameObject canvas = UI("MenuCanvas", null, typeof(Canvas));
        Menu.cardPanel = UI("CardPanel", canvas.transform);
        Menu.cardImage = UI<Image>("Card", Menu.cardPanel.transform);
        string[] levels = { "Areas", "Counting", "Crosswords", "FindPairs", "MatchRotation", "Piano", "Racing", "Safari", "Sums", "Tamagochi", "Tracing", "Washing" };
        // Twelve levels give 24 cards, two per level: level is levels[i / 2], so ids 0 and 1 are
        // Areas and 22 and 23 are Washing. The id equals the index, as Controller expects, and
        // GiveCard picks the first card of the level that the user still lacks.
        Menu.rewardCards = new Card[levels.Length * 2];
        for (int i = 0; i < Menu.rewardCards.Length; i++)
            Menu.rewardCards[i] = new Card { id = i, level = levels[i / 2], image = Sprite(), sound = Clip("card" + i) };

        CardMenu = UI("Album", canvas.transform).AddComponent<CardMenu>();
        CardMenu.animator = CardMenu.gameObject.AddComponent<Animator>();
        CardMenu.show = UI("Show", CardMenu.transform);
        CardMenu.wilson = UI("Wilson", CardMenu.show.transform);
        CardMenu.koko = UI("Koko", CardMenu.show.transform);
        CardMenu.brewster = UI("Brewster", CardMenu.show.transform);
        CardMenu.starTrain = UI<Image>("Star", CardMenu.show.transform);
        CardMenu.background = UI<Image>("Background", CardMenu.show.transform);
        CardMenu.mainCard = CardButton("Main", CardMenu.show.transform);
        CardMenu.cards = new CardButton[8];
        // Eight card buttons and four symbol images, matching the eight cardIds and four symbols
        // of each setup.
        for (int i = 0; i < 8; i++) CardMenu.cards[i] = CardButton("Card" + i, CardMenu.show.transform);
        CardMenu.symbols = new Image[4];
        for (int i = 0; i < 4; i++) CardMenu.symbols[i] = UI<Image>("Symbol" + i, CardMenu.show.transform);
        for (int s = 0; s < 3; s++)
        {
            // The loop value s is cast to the Train enum, one setup for each of 0, 1 and 2.
            var setup = new Setup { id = s, train = (CardMenu.Train)s, voiceAudio = Clip("album" + s), cardBack = Sprite(), centerCard = Sprite(), background = Sprite(), starTrain = Sprite() };
            // Main card ids are 100 to 102, outside the 0 to 23 range of reward cards.
            setup.mainCard = new Card { id = 100 + s, image = Sprite(), sound = Clip("main" + s) };
            for (int i = 0; i < 4; i++) setup.symbols[i] = Sprite();
            setup.cardIds = new int[8];
            // Setup s takes ids s*8 to s*8+7, so the three setups cover 0-7, 8-15 and 16-23, every
            // reward card once.
            for (int i = 0; i < 8; i++) setup.cardIds[i] = s * 8 + i;
            CardMenu.setups[s] = setup;
        }
        CardMenu.show.SetActive(false);
    }

    static CardButton CardButton(string name, Transform parent)
    {
        var card = UI(name, parent).AddComponent<CardButton>();
        card.cardAnimator = card.gameObject.AddComponent<Animator>();
        card.front = UI("Front", card.transform);
        card.back = UI("Back", card.transform);
        // Both faces name their child Image; the differing parents keep the two apart.
        card.imageFront = UI<Image>("Image", card.front.transform);
        card.imageBack = UI<Image>("Image", card.back.transform);
        card.imageCenter = UI<Image>("Center", card.back.transform);
        return card;
    }

    static void BuildFinishScreen()
    {
        GameObject go = UI("FinishScreen", null, typeof(Canvas), typeof(Animator));
        // UI has already added the Canvas and the Animator before FinishScreen is added; the
        // ticket gets an Animator of its own below.
        FinishScreen = go.AddComponent<FinishScreen>();
        FinishScreen.replayInAnimationName = "ReplayIn";
        FinishScreen.replayOutAnimationName = "ReplayOut";
        FinishScreen.ticketAnimationWilson = "TicketWilson";
        FinishScreen.ticketAnimationKoko = "TicketKoko";
        FinishScreen.ticketAnimationBrewster = "TicketBrewster";
        FinishScreen.replayTransform = UI("Replay", go.transform);
        FinishScreen.ticketTransform = UI("Ticket", go.transform);
        FinishScreen.confetisParent = UI("Confetti", go.transform);
        FinishScreen.moneyText = UI<Text>("Money", FinishScreen.ticketTransform.transform);
        FinishScreen.ticketAnimator = FinishScreen.ticketTransform.AddComponent<Animator>();
    }

    static void BuildLenguage()
    {
        GameObject go = UI("Lenguage", null, typeof(Canvas));
        Lenguage = go.AddComponent<Lenguage>();
        Lenguage.lenguageButtons = new LenguageButton[12];
        for (int i = 0; i < Lenguage.lenguageButtons.Length; i++)
        {
            var button = UI("Button" + i, go.transform, typeof(Button)).AddComponent<LenguageButton>();
            button.text = UI<Text>("Text", button.transform);
            // button is declared inside the loop, so each lambda captures its own button instead
            // of the last one.
            button.GetComponent<Button>().onClick.AddListener(() => Lenguage.CallbackLenguageButton(button));
            Lenguage.lenguageButtons[i] = button;
        }
    }
}
