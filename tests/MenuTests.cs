/*
 * Drives the splash screen and the main menu's option selectors through keyboard and simulated pad
 * input, checking which panels are active, which option is selected, which PlayerPrefs are written
 * and which scene loads. BuildCore makes the input, singleton and scene-loader objects that both
 * screens need. BuildMenu then wires the two menu stages, the settings list and its panels to each
 * other by hand and hides them before the first step. OpenSetting relies on the order in which
 * BuildMenu creates the option names. BuildSplash connects the optional pad before the splash
 * controller exists, so the splash sees it on its first frame.
 */
using System;
using FMODUnity;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static PlayerPrefsKeys;
using static SceneLoader;
using static UnityEngine.KeyCode;

public class MenuTests : EngineTest
{
    FirstMainMenuOptionSelector firstStage;
    SecondMainMenuOptionSelector secondStage;
    SettingsOptionSelector settings;
    graphicsOptionSelector graphics;
    GameplayOptionSelector accessibility;
    GameplayOptionSelector misc;
    CreditsController credits;
    SingletonManager singletons;
    JoystickManager joysticks;
    Joystick pad;

    static readonly Type ImageType = typeof(Image);
    static readonly Type TextType = typeof(TextMeshProUGUI);
    static readonly Type RectType = typeof(RectTransform);

    /// <summary>
    /// Each option is a RectTransform with TextMeshProUGUI text, parented under the selector, in
    /// the order given; that order is the order the arrow keys move through.
    /// </summary>
    static GameObject[] NewOptions(Transform parent, params string[] names)
    {
        return Array.ConvertAll(names, name => Scenes.Child(parent, name, RectType, TextType));
    }

    /// <summary>
    /// Mode options use world-space TextMeshPro under a loose "List" object, unlike the UI text of
    /// the other menus.
    /// </summary>
    static GameObject[] NewModeList(params string[] names)
    {
        var list = new GameObject("List").transform;
        return Array.ConvertAll(names, name => Scenes.Child(list, name, typeof(TextMeshPro)));
    }

    static void AddChildren(GameObject parent, params string[] names)
    {
        foreach (var name in names)
        {
            Scenes.Child(parent.transform, name, TextType, ImageType);
        }
    }

    static bool IsActive(Component component) => component.gameObject.activeSelf;

    static bool IsActive(GameObject obj) => obj.activeSelf;

    /// <summary>
    /// Counts menu-back one-shots in the FMOD log since the last reset, so tests can check that
    /// each back action sounds exactly once.
    /// </summary>
    static int BackSounds => RuntimeManager.log.FindAll(line => line == "PlayOneShot " + FMODPaths.MENU_BACK).Count;

    static int ActiveScene => SceneManager.GetActiveScene().buildIndex;

    static string Selected(OptionSelector selector) => selector.GetCurrentSelected().name;

    static void PressEach(params KeyCode[] keys)
    {
        foreach (var key in keys)
        {
            Press(key);
        }
    }

    /// <summary>
    /// Panels start inactive under the shared "Posts" parent; the settings selector is expected to
    /// activate the one chosen.
    /// </summary>
    static T NewPost<T>(Transform posts, params string[] optionNames) where T : OptionSelector
    {
        var post = Scenes.Child(posts, typeof(T).Name).AddComponent<T>();
        post.options = NewOptions(post.transform, optionNames);
        post.gameObject.SetActive(false);
        return post;
    }

    /// <summary>
    /// The scene loader's fade image sits on the loader's own object; every scene change in these
    /// tests fades through it.
    /// </summary>
    void BuildCore()
    {
        joysticks = new GameObject("Rewired Input Manager").AddComponent<JoystickManager>();
        singletons = new GameObject("SingletonManager").AddComponent<SingletonManager>();
        // Language changes compare the localizer's font against this asset.
        singletons.latinFont = new TMP_FontAsset();
        var loader = new GameObject("SceneLoader", ImageType);
        loader.AddComponent<SceneLoader>().fadeImage = loader.GetComponent<Image>();
    }

    void BuildMenu()
    {
        BuildCore();
        new GameObject("ScoresPersister").AddComponent<ScoresPersister>();
        new GameObject("Main Camera", typeof(Camera), typeof(PostProcessingBehaviour)).tag = "MainCamera";
        new GameObject("ModalFade", ImageType);

        // The two stages point at each other; only the first starts enabled, so keys reach one
        // stage at a time.
        firstStage = new GameObject("First").AddComponent<FirstMainMenuOptionSelector>();
        firstStage.options = NewOptions(firstStage.transform, "CoOp", "Versus", "Settings");
        secondStage = new GameObject("Second").AddComponent<SecondMainMenuOptionSelector>();
        firstStage.secondOptionSelector = secondStage;
        secondStage.enabled = false;
        secondStage.firstOptionSelector = firstStage;
        secondStage.CoOpSign = new GameObject("CoOpSign");
        secondStage.VersusSign = new GameObject("VersusSign");
        secondStage.CoOpOptions = new(NewModeList("PlayTimeTrialOption", "PlayEndlessOption", "BackOption"));
        // The "Lock" child marks the second co-op mode, the endless option, and the modes test
        // expects it shown while endless is locked.
        Scenes.Child(secondStage.CoOpOptions[1].transform, "Lock");
        secondStage.VersusOptions = new(NewModeList("PlayKingOfTheHillOption", "PlayVsSurvivalOption", "PlayFootballOption", "BackOption"));

        firstStage.settingsPanel = new GameObject("SettingsPanel");
        settings = Scenes.Child(firstStage.settingsPanel.transform, "Settings").AddComponent<SettingsOptionSelector>();
        settings.options = NewOptions(settings.transform, "Sound", "Video", "Access", "Misc", "Credits", "Back");
        settings.firstMainMenuOptionSelector = firstStage;
        settings.gameLogo = new GameObject("Logo", ImageType).GetComponent<Image>();

        var posts = new GameObject("Posts").transform;
        settings._soundPost = Scenes.Child(posts, "Sound");
        settings._soundPost.SetActive(false);

        // Option order matters for key counts: Res, Windowed, Apply, Back. The arrow and checkbox
        // children are what the panel toggles.
        graphics = NewPost<graphicsOptionSelector>(posts, "Res", "Windowed", "Apply", "Back");
        settings._videoPost = graphics.gameObject;
        AddChildren(graphics.options[0], "LeftArrow", "RightArrow");
        AddChildren(graphics.options[1], "CheckboxTicked", "CheckboxEmpty");

        accessibility = NewPost<GameplayOptionSelector>(posts, "Speed", "Back");
        settings._accessibilityPost = accessibility.gameObject;
        var slider = new GameObject("Slider", typeof(Slider)).GetComponent<Slider>();
        accessibility.gameSpeedSlider = slider;
        // The speed slider's range is 0.5 to 2; the speed test expects about 1.5 after its
        // presses.
        slider.minValue = 0.5f;
        slider.maxValue = 2;

        misc = NewPost<GameplayOptionSelector>(posts, "Language", "Share", "Back");
        settings._miscPost = misc.gameObject;
        misc.languageContainer = misc.options[0];
        AddChildren(misc.languageContainer, "text", "LeftArrow", "RightArrow");
        misc.controllerShareContainer = misc.options[1];
        AddChildren(misc.controllerShareContainer, "CheckboxTicked", "CheckboxEmpty");

        // Credits get their own two option holders, next and back, and three pages of which only
        // the first starts visible.
        credits = NewPost<CreditsController>(posts);
        credits.options = Array.ConvertAll(new[] { "nextHolder", "backHolder" }, name => Scenes.Child(credits.transform, name, RectType));
        settings._credits = credits.gameObject;
        foreach (var option in credits.options)
        {
            AddChildren(option, "t");
        }
        credits.pages = new(NewOptions(credits.transform, "P0", "P1", "P2"));
        credits.pages[1].SetActive(false);
        credits.pages[2].SetActive(false);

        // Every panel is told which settings selector to hand control back to when it closes.
        graphics.settingsMenuPost = settings;
        accessibility.settingsMenuPost = settings;
        misc.settingsMenuPost = settings;
        credits._settingsPost = settings;

        // Hidden before the first step, so the menu opens on the first stage alone.
        firstStage.settingsPanel.SetActive(false);
        posts.gameObject.SetActive(false);
        Host.Step();
    }

    /// <summary>
    /// From the first stage, S S Space opens Settings, the third option. After 0.3 s, index more
    /// presses of S move down Sound, Video, Access, Misc, Credits, Back. For example, 1 opens
    /// Video, 2 Access and 4 Credits.
    /// </summary>
    void OpenSetting(int index)
    {
        PressEach(S, S, Space);
        Host.Run(0.3f);
        for (int i = 0; i < index; i++)
        {
            Press(S);
        }
        Press(Space);
    }

    SplashScreenController BuildSplash(bool withPad)
    {
        BuildCore();
        Host.Step();
        // The pad is connected before the splash is created, so keyboard-only and pad runs differ
        // from the splash's first frame.
        if (withPad)
        {
            pad = ReInput.ConnectJoystick("Xbox");
        }
        var splash = new GameObject("Splash").AddComponent<SplashScreenController>();
        splash.ControllerIcon = new GameObject("Icon");
        splash.leftIcon = new GameObject("Left", RectType, ImageType);
        splash.leftIcon.SetActive(false);
        splash.rightIcon = new GameObject("Right", RectType, ImageType);
        splash.rightIcon.SetActive(false);
        splash.middleControls = new GameObject("MiddleControlsCanvas");
        AddChildren(splash.middleControls, "HeaderText", "BarkText", "MoveText", "Player1Text", "Player2Text");
        splash.fadeImage = new GameObject("Fade", ImageType).GetComponent<Image>();
        splash.fadeImage.color = Color.black;
        splash.sheepSpinner = new GameObject("Spinner");
        splash.pressAButton = new GameObject("PressA");
        splash.pressAButton.SetActive(false);
        Host.Step();
        return splash;
    }

    [Fact]
    public void SplashSplitsPromptsAndLoadsMenu()
    {
        // A Russian saved language is expected to change the bark prompt's colour from white and
        // set its size to 40.
        PlayerPrefs.SetString(LANGUAGE, "ru");
        var splash = BuildSplash(true);
        // After 4 s the controls split into left and right icons, the single controller icon hides
        // and the fade is fully clear.
        Host.Run(4);
        Assert.True(IsActive(splash.leftIcon) && IsActive(splash.rightIcon) && !IsActive(splash.ControllerIcon) && splash.fadeImage.color.a == 0);
        var bark = splash.middleControls.transform.Find("BarkText").GetComponent<TextMeshProUGUI>();
        Assert.True(bark.color != Color.white && bark.fontSize == 40);

        // At 9.1 s the spinner is replaced by the press-A prompt; button 4 then loads the menu
        // within 0.4 s.
        Host.Run(5.1f);
        Assert.True(IsActive(splash.pressAButton) && !IsActive(splash.sheepSpinner));
        pad.SetButton(4, true);
        Host.Run(0.4f);
        Assert.Equal(MENU_SCENE, ActiveScene);
    }

    [Fact]
    public void SplashSkipsForKeyboardOrLoadsAfter25s()
    {
        // Without a pad the splash is skipped: the menu scene is already active after building.
        BuildSplash(false);
        Assert.Equal(MENU_SCENE, ActiveScene);

        Host.Reset();
        BuildSplash(true);
        // With a pad and no input, the scene is still 0 at 25 s and becomes the menu 0.4 s later,
        // once the fade has run.
        Host.Run(25);
        Assert.Equal(0, ActiveScene);
        Host.Run(0.4f);
        Assert.Equal(MENU_SCENE, ActiveScene);
    }

    [Fact]
    public void FirstStageHandsVersusAndSettingsOn()
    {
        BuildMenu();
        // S then Space picks Versus. The second stage takes over with the versus sign shown and
        // its first mode selected.
        PressEach(S, Space);
        Host.Step();
        Assert.True(secondStage.enabled && !firstStage.enabled && IsActive(secondStage.VersusSign) && Selected(secondStage) == "PlayKingOfTheHillOption");

        // Escape returns to the first stage, still on Versus, so one S reaches Settings.
        PressEach(Escape, S, Space);
        Assert.True(IsActive(firstStage.settingsPanel) && settings.enabled && !firstStage.enabled);
    }

    [Fact]
    public void ModesSkipLockedEndlessBackAndFadeLoad()
    {
        PlayerPrefs.SetInt(ENDLESS_UNLOCKED, 0);
        BuildMenu();
        Press(Space);
        Host.Step();
        // With endless locked, one S from the time-trial option skips it and lands on Back.
        Press(S);
        Assert.Equal("BackOption", Selected(secondStage));
        Press(Space);
        Assert.True(firstStage.enabled && !secondStage.enabled && BackSounds == 1);

        // Space on CoOp again, then on its first mode, saves the survival scene index as the game
        // scene. The fade keeps scene 0 for 0.9 s, and player select is active by 1.1 s.
        Press(Space);
        Host.Step();
        Press(Space);
        Assert.Equal(CO_OP_SURVIVAL_SCENE, PlayerPrefs.GetInt(GAME_SCENE));
        Host.Run(0.9f);
        Assert.Equal(0, ActiveScene);
        Host.Run(0.2f);
        Assert.Equal(PLAYER_SELECT_SCENE, ActiveScene);

        Host.Reset();
        // Expo mode set before the menu is built still skips endless and keeps its lock shown.
        new GameObject("ExpoMode").AddComponent<ExpoModeController>().expoMode = true;
        BuildMenu();
        Press(Space);
        Host.Step();
        Press(S);
        Assert.True(Selected(secondStage) == "BackOption" && IsActive(secondStage.CoOpOptions[1].transform.Find("Lock").gameObject));
    }

    [Fact]
    public void SettingsReopensAfterAPanelAndWindsDown()
    {
        BuildMenu();
        // Opening a panel disables the settings selector; Escape and 0.3 s close the panel and
        // enable settings again.
        OpenSetting(1);
        Assert.True(IsActive(graphics) && !settings.enabled);
        Press(Escape);
        Host.Run(0.3f);
        Assert.True(!IsActive(graphics) && settings.enabled);

        // Settings is still on Video, so one S reaches Access. The two Escapes then close Access
        // and the whole settings panel, giving control back to the first stage with the logo
        // shown.
        PressEach(S, Space);
        Assert.True(IsActive(accessibility));
        Press(Escape);
        Host.Run(0.3f);
        Press(Escape);
        Assert.True(!IsActive(firstStage.settingsPanel) && firstStage.enabled && settings.gameLogo.enabled);
    }

    [Fact]
    public void GraphicsCyclesTogglesAndApplies()
    {
        BuildMenu();
        OpenSetting(1);
        var text = graphics.options[0].GetComponent<TextMeshProUGUI>();
        Press(D);
        Assert.Equal("1280 x 720", text.text);
        PressEach(A, D);
        Assert.Equal("1920 x 1080", text.text);

        // S Space toggles Windowed off fullscreen, and S Space presses Apply. The screen must then
        // be 1920 wide and windowed, and the panel closes 0.3 s later.
        PressEach(S, Space, S, Space);
        Assert.True(Screen.currentResolution.width == 1920 && !Screen.fullScreen);
        Host.Run(0.3f);
        Assert.False(IsActive(graphics));
        // Settings is still on Video, so Space reopens the same panel.
        Press(Space);
        Host.Run(0.3f);
        Assert.True(IsActive(graphics));
    }

    [Fact]
    public void GameplaySpeedLanguageShareSavedAndUsed()
    {
        BuildMenu();
        OpenSetting(2);
        // Thirty D presses move the speed slider; closing the panel writes the value, expected
        // between 1.4 and 1.6.
        Press(D, 30);
        Press(Escape);
        Host.Run(0.3f);
        float speed = PlayerPrefs.GetFloat(GAMEPLAY_SPEED);
        Assert.InRange(speed, 1.4f, 1.6f);

        PressEach(S, Space);
        var text = misc.options[0].transform.Find("text").GetComponent<TextMeshProUGUI>();
        // One D on the language row is expected to pick French, store "fr", switch the localizer
        // and show "Français" in the Latin font.
        Press(D);
        Assert.True(PlayerPrefs.GetString(LANGUAGE) == "fr" && singletons.textLocalizer.language == Localization.LanguageCode.fr);
        Assert.True(text.text == "Français" && text.font == singletons.latinFont);

        // With a pad connected, turning sharing off stores 0 and leaves player two on the
        // keyboard.
        ReInput.ConnectJoystick("Xbox");
        PressEach(S, Space);
        Assert.True(PlayerPrefs.GetInt(CONTROLLER_SHARE, 1) == 0 && joysticks.getJoystickTypeByPlayer(2) == JoystickManager.JoystickType.KEYBOARD);

        // A later game scene reads the saved speed into Time.timeScale.
        Scenes.Game(GameManager.GameMode.TIME_TRIAL);
        Scenes.Players(1);
        Host.Step();
        Assert.Equal(speed, Time.timeScale);
    }

    [Fact]
    public void CreditsPageAndBackOneSoundAPress()
    {
        BuildMenu();
        OpenSetting(4);
        Assert.True(IsActive(credits) && !IsActive(settings));

        // Two presses of next show the last page, hide the next holder and select back.
        PressEach(Space, Space);
        Assert.True(IsActive(credits.pages[2]) && !IsActive(credits.options[0]) && Selected(credits) == "backHolder");
        Press(Escape);
        // Back from the last page goes one page back, shows next again and sounds once.
        Assert.True(IsActive(credits.pages[1]) && IsActive(credits.options[0]) && BackSounds == 1);

        // The next two presses raise the back sounds from 1 to 3 and return to an enabled settings
        // list.
        PressEach(Space, Escape);
        Assert.True(BackSounds == 3 && !IsActive(credits) && IsActive(settings) && settings.enabled);
    }
}
