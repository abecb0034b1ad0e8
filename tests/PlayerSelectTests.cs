/*
 * Covers the player select screen: language and font choice, how keyboard and pads are shared out
 * over four seats, joining, dog choice, readying and the load of the game scene. Select builds the
 * seats, the input and the fading scene loader, and records the scene index the select screen will
 * load. Images adds one device icon per player. Types, Shown and Joined read back the device per
 * player, the sprite per icon and which seats have joined. Match subscribes to sceneLoaded before
 * the seats ready, so the game scene is populated as soon as it loads and the returned dogs can be
 * steered.
 */
using System;
using System.Collections.Generic;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using JT = JoystickManager.JoystickType;

public class PlayerSelectTests : EngineTest
{
    /// <summary>
    /// The seat controllers, index 0 for player one, shared by Select, Joined and the assertions.
    /// </summary>
    QuadPlayerSelectScreenController[] seats = new QuadPlayerSelectScreenController[4];
    Image fade;

    // The player select scene: input, loader with its fade, the how-to-play overlay and four seat panels.
    JoystickManager Select(int gameScene)
    {
        // GAME_SCENE must be set before the select screen starts, because it is the scene loaded
        // once the seats are ready.
        PlayerPrefs.SetInt(PlayerPrefsKeys.GAME_SCENE, gameScene);
        var input = Scenes.Input();
        fade = new GameObject("Fade").AddComponent<Image>();
        new GameObject("SceneLoader").AddComponent<SceneLoader>().fadeImage = fade;
        new GameObject("HowToPlay").AddComponent<Image>();
        new GameObject("SheepSpinner");
        for (int p = 1; p <= 4; p++) {
            var s = new GameObject("P" + p + "Panel");
            // Each panel gets the named children its UI controller looks up, plus a Doggo and a
            // Rex choice in that order, so stepping right from Doggo gives Rex.
            foreach (var n in new[] { "JoinWrapper", "BackgroundMask", "PlayerNumHelperText", "ReadyButton", "ReadyHelperText" }) Scenes.Child(s.transform, n);
            Scenes.Child(s.transform, "BigReadyText", typeof(RectTransform));
            var a = Scenes.Child(s.transform, "Arrows").transform;
            Scenes.Child(a, "Right");
            Scenes.Child(a, "Left");
            s.AddComponent<QuadPlayerSelectScreenUIController>();
            var c = seats[p - 1] = s.AddComponent<QuadPlayerSelectScreenController>();
            c.player = p;
            c.doggos = new[] { Scenes.Child(s.transform, "Doggo", typeof(Doggo)).GetComponent<Doggo>(), Scenes.Child(s.transform, "Rex", typeof(Doggo)).GetComponent<Doggo>() };
        }
        new GameObject("PlayerSelect").AddComponent<QuadPlayerSelectScreenManager>().controllers = seats;
        Host.Step();
        return input;
    }

    static (Localization.LanguageCode, string) Lang(string saved, SystemLanguage sys)
    {
        // Each case resets the host so the previous saved language does not carry over. A null
        // saved value leaves the key unset.
        Host.Reset();
        if (saved != null) PlayerPrefs.SetString(PlayerPrefsKeys.LANGUAGE, saved);
        Application.systemLanguage = sys;
        var sm = new GameObject("SingletonManager").AddComponent<SingletonManager>();
        // The fonts are named so the result can be compared by name: en, latin, cyr and zh.
        var f = Array.ConvertAll(new[] { "en", "latin", "cyr", "zh" }, n => new TMP_FontAsset { name = n });
        (sm.englishFont, sm.latinFont, sm.cyrillicFont, sm.chineseFont) = (f[0], f[1], f[2], f[3]);
        Host.Step();
        return (sm.textLocalizer.language, sm.textLocalizer.font.name);
    }

    static JoystickDependentImage[] Images()
    {
        // Each icon gets two-sprite sets per device type, one per half of a shared device, plus a
        // disabled sprite and one override per pad type.
        Func<string, Sprite> s = n => new Sprite { name = n };
        return Array.ConvertAll(new[] { 1, 2, 3, 4 }, p => {
            var i = new GameObject("Icon", typeof(Image), typeof(JoystickDependentImage)).GetComponent<JoystickDependentImage>();
            i.playerNum = p;
            i.xboxSprite = new[] { s("x1"), s("x2") };
            i.ps4Sprite = new[] { s("p1"), s("p2") };
            i.keyboardSprite = new[] { s("k1"), s("k2") };
            i.disabledSprite = s("off");
            i.hackyPs4LastMinuteFourControllerOverrideSprite = s("p4");
            i.hackyXboxLastMinuteFourControllerOverrideSprite = s("x4");
            return i;
        });
    }

    static string Shown(JoystickDependentImage[] im) => string.Join(",", Array.ConvertAll(im, i => i.GetComponent<Image>().sprite.name));
    static JT[] Types(JoystickManager jm) => Array.ConvertAll(new[] { 1, 2, 3, 4 }, jm.getJoystickTypeByPlayer);
    /// <summary>
    /// One digit per seat in seat order, 1 when the seat has joined; "1010" means seats one and
    /// three.
    /// </summary>
    string Joined() => string.Concat(Array.ConvertAll(seats, s => s.isPlayerActive() ? 1 : 0));

    // Seats 1 and 2 ready with ready(); the game scene loads once and its two dogs are returned after the countdown.
    List<PlayerController> Match(int scene, GameManager.GameMode mode, int teams, Action ready)
    {
        PlayerManager pm = null;
        int loads = 0;
        // Every game object is created inside the load callback, after the scene switch. Counting
        // loads shows the scene loaded exactly once. The end score of -1 is set on the new
        // GameManager.
        SceneManager.sceneLoaded += (s, m) =>
        {
            loads++;
            Scenes.Game(mode).GAME_END_SCORE = -1;
            pm = Scenes.Players(teams, Scenes.Dog("Doggo"), Scenes.Dog("Rex"));
        };
        ready();
        Assert.True(seats[0].isReady() && seats[1].isReady());
        // By 1.2 s after readying, the fade has run and the scene has loaded. 3.1 s more covers
        // the countdown, so the dogs can move.
        Host.Run(1.2f);
        Assert.Equal((1, scene), (loads, SceneManager.GetActiveScene().buildIndex));
        Host.Run(3.1f);
        var dogs = pm.GetPlayers();
        Assert.Equal(("Doggo(Clone)", "Rex(Clone)"), (dogs[0].name, dogs[1].name));
        return dogs;
    }

    [Fact]
    public void TheSavedLanguageElseTheSystemLanguagePicksTheLocalizerAndItsFont()
    {
        // A saved code wins over the system language. With none saved, the system language
        // decides: French gives fr with the Latin font and Traditional Chinese gives zh. An
        // unknown saved code gives English, not the German system language.
        Assert.Equal((Localization.LanguageCode.ru, "cyr"), Lang("ru", SystemLanguage.French));
        Assert.Equal((Localization.LanguageCode.fr, "latin"), Lang(null, SystemLanguage.French));
        Assert.Equal((Localization.LanguageCode.zh, "zh"), Lang(null, SystemLanguage.ChineseTraditional));
        Assert.Equal((Localization.LanguageCode.en, "en"), Lang("klingon", SystemLanguage.German));
    }

    [Fact]
    public void TheKeyboardStartsOnPlayersOneAndTwoAndAPadTakesTheirPair()
    {
        var jm = Select(SceneLoader.CO_OP_SURVIVAL_SCENE);
        var im = Images();
        Host.Step();
        // With no pads the keyboard's two halves serve players one and two, and three and four
        // have no device.
        Assert.Equal(new[] { JT.KEYBOARD, JT.KEYBOARD, JT.DISABLED, JT.DISABLED }, Types(jm));
        Assert.Equal("k1,k2,off,off", Shown(im));

        var pad = ReInput.ConnectJoystick("Xbox One Controller");
        Host.Step();
        // One pad takes players one and two as its left and right halves and pushes the keyboard
        // to three and four, whose icons show k1 and k2.
        Assert.Equal(new[] { JT.XBOX, JT.XBOX, JT.KEYBOARD, JT.KEYBOARD }, Types(jm));
        Assert.Equal("x1,x2,k1,k2", Shown(im));
        // Button 4 joins seat one, button 0 seat two, and Space, now on player three's keyboard
        // half, joins seat three.
        pad.SetButton(4, true);
        pad.SetButton(0, true);
        Press(KeyCode.Space);
        Assert.Equal("1110", Joined());

        // Unplugging the only pad hands the keyboard back to players one and two alone.
        ReInput.DisconnectJoystick(pad);
        Host.Step();
        Assert.Equal(new[] { JT.KEYBOARD, JT.KEYBOARD, JT.DISABLED, JT.DISABLED }, Types(jm));
        Assert.Equal("k1,k2,off,off", Shown(im));
        // After the unplug Escape is player one's again and removes seat one. Seat three stays
        // joined without a device.
        Press(KeyCode.Escape);
        Assert.Equal("0110", Joined());
    }

    [Fact]
    public void WithoutSharingEachPadHasOnePlayerAndTheKeyboardFillsIn()
    {
        PlayerPrefs.SetInt(PlayerPrefsKeys.CONTROLLER_SHARE, 0);
        var jm = Select(SceneLoader.CO_OP_SURVIVAL_SCENE);
        var im = Images();
        Host.Step();
        Assert.Equal("k1,k2,off,off", Shown(im));
        var pad = ReInput.ConnectJoystick("Sony DualShock 4");
        Host.Step();
        // With sharing off, a PS4 pad serves only player one. The keyboard halves move to two and
        // three, and four is left without a device.
        Assert.Equal(new[] { JT.PS4, JT.KEYBOARD, JT.KEYBOARD, JT.DISABLED }, Types(jm));
        Assert.Equal("p1,k1,k2,off", Shown(im));
        pad.SetButton(0, true);
        // Return is the keyboard's second half, now player three, so seats one and three have
        // joined.
        Press(KeyCode.Return);
        Assert.Equal("1010", Joined());

        // Sharing back on: the pad's right half is player two's alone again.
        pad.SetButton(0, false);
        // Sharing back on, button 0 is the pad's right half. Seat two joins, and seat one's
        // earlier join does not make it ready.
        jm.setControllerShare(true);
        Host.Step();
        pad.SetButton(0, true);
        Host.Step();
        Assert.Equal((false, true), (seats[0].isReady(), seats[1].isPlayerActive()));
    }

    [Fact]
    public void FourPadsGiveEachPlayerItsOwnAndTheOverrideSpritesUntilOneLeaves()
    {
        var jm = Select(SceneLoader.CO_OP_SURVIVAL_SCENE);
        var im = Images();
        var pads = Array.ConvertAll(new[] { "Xbox", "Sony DualShock 4", "Xbox", "Xbox" }, ReInput.ConnectJoystick);
        Host.Step();
        // Four pads give one pad per player and switch every icon to the override sprite of its
        // pad type.
        Assert.True(jm.allFourControllers);
        Assert.Equal(new[] { JT.XBOX, JT.PS4, JT.XBOX, JT.XBOX }, Types(jm));
        Assert.Equal("x4,p4,x4,x4", Shown(im));
        // The third pad's button 0 joins only seat three, since nothing is shared.
        pads[2].SetButton(0, true);
        Host.Step();
        Assert.Equal("0010", Joined());

        ReInput.DisconnectJoystick(pads[3]);
        Host.Step();
        Assert.False(jm.allFourControllers);
        // Dropping to three pads goes back to pairs. The first pad serves one and two, the PS4 pad
        // three and four, and the plain sprites return.
        Assert.Equal(new[] { JT.XBOX, JT.XBOX, JT.PS4, JT.PS4 }, Types(jm));
        Assert.Equal("x1,x2,p1,p2", Shown(im));

        // The third pad, now unused, leaves the pairs as they are.
        ReInput.DisconnectJoystick(pads[2]);
        Host.Step();
        Assert.Equal(new[] { JT.XBOX, JT.XBOX, JT.PS4, JT.PS4 }, Types(jm));
    }

    [Fact]
    public void WhenTheFirstOfTwoSharedPadsLeavesTheSecondPadsHalvesDrivePlayersOneAndTwoAndTheKeyboardThreeAndFour()
    {
        var jm = Select(SceneLoader.CO_OP_SURVIVAL_SCENE);
        var pads = Array.ConvertAll(new[] { "Xbox", "Xbox" }, ReInput.ConnectJoystick);
        Host.Step();
        // No step follows the unplug, so the new assignment is read straight after the disconnect.
        ReInput.DisconnectJoystick(pads[0]);
        Assert.Equal(new[] { JT.XBOX, JT.XBOX, JT.KEYBOARD, JT.KEYBOARD }, Types(jm));
        // Button 4 is the left half, now player one's, and button 0 the right half, player two's.
        pads[1].SetButton(4, true);
        Host.Step();
        Assert.Equal("1000", Joined());
        pads[1].SetButton(0, true);
        Host.Step();
        Assert.Equal("1100", Joined());
    }

    [Fact]
    public void PadsPastTheFourthGetNoPlayerWithSharingOnOrOff()
    {
        var jm = Select(SceneLoader.CO_OP_SURVIVAL_SCENE);
        Array.ConvertAll(new[] { "Xbox", "Xbox", "Xbox", "Xbox", "Sony DualShock 4" }, ReInput.ConnectJoystick);
        // Five pads with sharing turned off: the call must log no exception, and players one to
        // four keep the first four pads.
        jm.setControllerShare(false);
        Assert.Empty(Debug.log.FindAll(l => l.Contains("Exception")));
        Assert.Equal(new[] { JT.XBOX, JT.XBOX, JT.XBOX, JT.XBOX }, Types(jm));
    }

    [Fact]
    public void APadPluggedAfterTheSelectSceneIsLeftReachesNoneOfItsManagers()
    {
        var jm = Select(SceneLoader.CO_OP_SURVIVAL_SCENE);
        // After the menu loads, a new pad must leave the select scene's manager and seat three as
        // they were.
        SceneManager.LoadScene(SceneLoader.MENU_SCENE);
        Host.Step();
        ReInput.ConnectJoystick("Xbox");
        Assert.Equal(new[] { JT.KEYBOARD, JT.KEYBOARD, JT.DISABLED, JT.DISABLED }, Types(jm));
        Assert.False(seats[2].joystickEnabled);
    }

    [Fact]
    public void OneSharedPadGivesItsLeftHalfToSeatOneAndItsRightHalfToSeatTwoInTheMatch()
    {
        Select(SceneLoader.CO_OP_SURVIVAL_SCENE);
        var pad = ReInput.ConnectJoystick("Xbox");
        // A tap presses and releases a button with a step each, so the seat sees a single press
        // rather than a held button.
        Action<int> tap = b => { pad.SetButton(b, true); Host.Step(); pad.SetButton(b, false); Host.Step(); };
        Host.Step();
        tap(4);
        Assert.Equal("1000", Joined());
        tap(0);
        Assert.Equal("1100", Joined());
        // Axis 2 is read as seat two's choice, and a full push moves it from Doggo to Rex while
        // seat one keeps Doggo.
        pad.SetAxis(2, 1);
        Host.Step();
        pad.SetAxis(2, 0);
        Assert.Equal(("Doggo", "Rex"), (seats[0].getSelectedDoggo().getModelName(), seats[1].getSelectedDoggo().getModelName()));
        var dogs = Match(SceneLoader.CO_OP_SURVIVAL_SCENE, GameManager.GameMode.TIME_TRIAL, 1, () => { tap(4); tap(0); });
        // In the match axis 1 drives dog one and axis 3 dog two. Half a second must move them more
        // than 4 units forward and back from z = -20.
        pad.SetAxis(1, 1);
        pad.SetAxis(3, -1);
        Host.Run(0.5f);
        Assert.True(dogs[0].transform.position.z > -20f + 4);
        Assert.True(dogs[1].transform.position.z < -20f - 4);
    }

    [Fact]
    public void ASeatJoinsPicksADogReadiesAndTheGameSceneMakesThatPlayer()
    {
        Select(SceneLoader.CO_OP_SURVIVAL_SCENE);
        PlayerManager pm = null;
        SceneManager.sceneLoaded += (s, m) =>
        {
            Scenes.Game(GameManager.GameMode.TIME_TRIAL);
            pm = Scenes.Players(1, Scenes.Dog("Doggo"), Scenes.Dog("Rex"));
        };
        // Return is the keyboard's second half, player two: join, step right to Rex, then ready.
        Press(KeyCode.Return);
        Assert.True(seats[1].isPlayerActive());
        Press(KeyCode.RightArrow);
        Assert.Equal("Rex", seats[1].getSelectedDoggo().getModelName());
        Press(KeyCode.Return);
        Assert.True(seats[1].isReady());
        Host.Run(1.1f);
        Assert.Equal(SceneLoader.CO_OP_SURVIVAL_SCENE, SceneManager.GetActiveScene().buildIndex);
        // The game scene is active by 1.1 s and NUM_PLAYERS counts only the joined seat. The one
        // dog is Rex with player number 2, not 1.
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefsKeys.NUM_PLAYERS));
        Host.Step();
        var dog = Assert.Single(pm.GetPlayers());
        Assert.Equal(("Rex(Clone)", 2), (dog.name, dog.player));
    }

    [Fact]
    public void VersusWaitsForASecondSeatRefusesItATakenDogAndStartsOnce()
    {
        Select(SceneLoader.VERSUS_SURVIVAL_SCENE);
        // Space joins seat one and readies it. The first Escape only un-readies and the second
        // leaves.
        Press(KeyCode.Space);
        Press(KeyCode.Space);
        Press(KeyCode.Escape);
        Assert.Equal((true, false), (seats[0].isPlayerActive(), seats[0].isReady()));
        Press(KeyCode.Escape);
        Assert.False(seats[0].isPlayerActive());
        Press(KeyCode.Space);
        Press(KeyCode.Space);
        // Versus does not start with one ready seat, so 2 s later the scene is still 0.
        Host.Run(2);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        Press(KeyCode.Return);
        Press(KeyCode.Return);
        // Seat two's second Return asks for Doggo, which seat one holds, so it stays unready until
        // RightArrow moves it to Rex.
        Assert.False(seats[1].isReady());
        Press(KeyCode.RightArrow);
        Press(KeyCode.Return);
        Host.Run(0.5f);
        // Half a second after both are ready the count and both models are saved. 0.6 s later the
        // versus scene is active behind a black fade.
        Assert.Equal((2, "Doggo", "Rex"), (PlayerPrefs.GetInt(PlayerPrefsKeys.NUM_PLAYERS),
            PlayerPrefs.GetString(PlayerPrefsKeys.PLAYER_ONE_MODEL), PlayerPrefs.GetString(PlayerPrefsKeys.PLAYER_TWO_MODEL)));
        Host.Run(0.6f);
        Assert.Equal((SceneLoader.VERSUS_SURVIVAL_SCENE, Color.black), (SceneManager.GetActiveScene().buildIndex, fade.color));
    }

    [Fact]
    public void TwoUnsharedPadsJoinPickDogsByTheStickAndSteerTheirOwnDogInTheMatch()
    {
        PlayerPrefs.SetInt(PlayerPrefsKeys.CONTROLLER_SHARE, 0);
        Select(SceneLoader.VERSUS_SURVIVAL_SCENE);
        var pads = Array.ConvertAll(new[] { "Xbox", "Xbox" }, ReInput.ConnectJoystick);
        Action<Joystick> tap = pad => { pad.SetButton(0, true); Host.Step(); pad.SetButton(0, false); Host.Step(); };
        Host.Step();
        tap(pads[0]);
        tap(pads[1]);
        Assert.Equal("1100", Joined());
        // A half push on axis 0 leaves seat two on Doggo; a full push moves it to Rex.
        pads[1].SetAxis(0, 0.5f);
        Host.Step();
        Assert.Equal("Doggo", seats[1].getSelectedDoggo().getModelName());
        pads[1].SetAxis(0, 1);
        Host.Step();
        pads[1].SetAxis(0, 0);
        Assert.Equal("Rex", seats[1].getSelectedDoggo().getModelName());
        var dogs = Match(SceneLoader.VERSUS_SURVIVAL_SCENE, GameManager.GameMode.SPLIT_VS, 2, () => { tap(pads[0]); tap(pads[1]); });
        // Only pad two's stick moves, so dog one stays at z = -20 while dog two goes more than 4
        // units forward.
        pads[1].SetAxis(1, 1);
        Host.Run(0.5f);
        Assert.Equal(-20f, dogs[0].transform.position.z, 3);
        Assert.True(dogs[1].transform.position.z > -20f + 4);
    }

    [Fact]
    public void SeatsThreeAndFourFollowTheDevicesAndTheOverlayHidesAfterTenAndAHalfSeconds()
    {
        Select(SceneLoader.CO_OP_SURVIVAL_SCENE);
        var ui = seats[2].GetComponent<QuadPlayerSelectScreenUIController>();
        Host.Step();
        // Before any pad, seat three has no device, so its join prompt and JoinWrapper are hidden.
        Assert.False(seats[2].joystickEnabled);
        Assert.False(ui.getActiveJoinText());
        Assert.False(ui.transform.Find("JoinWrapper").gameObject.activeSelf);

        var pad = ReInput.ConnectJoystick("Xbox");
        Host.Step();
        // A pad moves the keyboard halves to seats three and four, showing their join prompt.
        // Space then joins seat three.
        Assert.True(seats[2].joystickEnabled && seats[3].joystickEnabled);
        Assert.True(ui.getActiveJoinText());
        Press(KeyCode.Space);
        Assert.True(seats[2].isPlayerActive());

        ReInput.DisconnectJoystick(pad);
        Host.Step();
        Assert.False(seats[2].joystickEnabled || seats[3].joystickEnabled);

        // The spinner is still there at 10.2 s and gone by 10.6 s, when the how-to-play image has
        // faded to alpha 0.
        Host.Run(10.2f);
        Assert.NotNull(GameObject.Find("SheepSpinner"));
        Host.Run(0.4f);
        Assert.Null(GameObject.Find("SheepSpinner"));
        Assert.Equal(0, GameObject.Find("HowToPlay").GetComponent<Image>().color.a);
    }
}
