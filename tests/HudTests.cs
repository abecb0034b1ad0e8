/*
 * Checks the in-game HUD, the modal fade, the damage flash, score floaters and the pause and
 * game-over menus against a match built by Match. That match has input, a game of the given mode
 * and end value, one dog, six sheep and a camera with a post-processing profile. Hud and Ui create
 * a controller whose first child holds its text, and Text and Shown read that child. Each
 * controller's renderStates list names the states it shows in. Menu gives an OptionSelector its
 * options, each with an image and a label child. Pick plays a fresh match up to the menu's state,
 * moves down and selects.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using S = GameManager.State;

public class HudTests : EngineTest
{
    static GameManager Match(GameManager.GameMode mode = GameManager.GameMode.TIME_TRIAL, int end = 0)
    {
        Scenes.Input();
        var gm = Scenes.Game(mode, end);
        Scenes.Players(1);
        Scenes.Flock(6);
        Scenes.Camera().gameObject.AddComponent<PostProcessingBehaviour>().profile = new PostProcessingProfile { name = "Post" };
        return gm;
    }

    static T Hud<T>(params S[] states) where T : UIController
    {
        // Text and Shown read child 0, so the "Text" child must be added first.
        var ui = new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
        ui.renderStates = states;
        Scenes.Child(ui.transform, "Text", typeof(TextMeshProUGUI));
        return ui;
    }

    static T Ui<T>() where T : Component => new GameObject(typeof(T).Name, typeof(RectTransform), typeof(Image), typeof(T)).GetComponent<T>();
    static string Text(Component ui) => ui.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text;
    static bool Shown(Component ui) => ui.transform.GetChild(0).gameObject.activeSelf;
    /// <summary>
    /// Team 0's score controller is found through the object named PlayerManager.
    /// </summary>
    static ScoreController Score() => GameObject.Find("PlayerManager").GetComponent<PlayerManager>().GetTeams()[0].scoreController;

    static T Menu<T>(S state, params string[] names) where T : OptionSelector
    {
        var ui = new GameObject("Menu", typeof(RectTransform)).AddComponent<UIController>();
        ui.renderStates = new[] { state };
        var menu = ui.gameObject.AddComponent<T>();
        menu.options = Array.ConvertAll(names, n =>
        {
            var o = Scenes.Child(ui.transform, n, typeof(RectTransform), typeof(Image));
            // Each option needs an image sprite and a Label child holding the TextMeshPro text the
            // selection colours.
            o.GetComponent<Image>().sprite = new Sprite { name = "shroomie" };
            Scenes.Child(o.transform, "Label", typeof(RectTransform), typeof(TextMeshProUGUI));
            return o;
        });
        return menu;
    }

    [Fact]
    public void TheHudShowsScoreTimeAndSheepLeftOnlyWhilePlaying()
    {
        Match(end: 125);
        var score = Hud<TimeTrialScoreUIController>(S.PLAYING);
        var time = Hud<CountdownTimeUIController>(S.PLAYING);
        var left = Hud<RemainingSheepSliderUIController>(S.PLAYING);
        var slider = Scenes.Child(left.transform, "Slider", typeof(Slider)).GetComponent<Slider>();
        Host.Run(1);
        // At 1 s the match is still counting down, so nothing shows yet.
        Assert.False(Shown(score) || Shown(time) || Shown(left));
        Host.Run(3.5f);
        Assert.True(Shown(score) && Shown(time) && Shown(left));
        // The score starts at the six flock sheep, which also sets the slider's maximum.
        Assert.Equal("6", Text(score));
        Assert.Equal("2:04", Text(time));
        Assert.Equal(6, slider.maxValue);
        Score().SetScore(4);
        Host.Step();
        Assert.Equal("4", Text(score));
        Assert.Equal(4, slider.value);
        // Pausing hides the play-only score and slider.
        Press(KeyCode.Escape);
        Assert.False(Shown(score) || Shown(left));
    }

    [Fact]
    public void EndlessShowsItsTimeFillsStarsAndSavesTheBest()
    {
        PlayerPrefs.SetInt(PlayerPrefsKeys.ENDLESS_HIGH_SCORE, 2);
        Match(GameManager.GameMode.ENDLESS);
        var time = Hud<EndlessScoreUIController>(S.PLAYING);
        var best = Hud<EndlessHighScoreController>(S.PLAYING);
        var star = Ui<EndlessScoreStarsUIController>();
        star.threshold = 2;
        star.filledSprite = new Sprite { name = "Full" };
        var img = star.GetComponent<Image>();
        // With the stored best at 2, the best reads 0:02 while the time is 1, and the star's
        // threshold of 2 is not yet met.
        Host.Run(4.5f);
        Assert.Equal("1", Text(time));
        Assert.Equal("0:02", Text(best));
        Assert.Null(img.sprite);
        Host.Run(1.6f);
        Assert.Equal("3", Text(time));
        Assert.Equal("0:03", Text(best));
        // Once the time passes the best, the best shows and saves 3, and the star takes the filled
        // sprite.
        Assert.Equal(3, PlayerPrefs.GetInt(PlayerPrefsKeys.ENDLESS_HIGH_SCORE, 0));
        Assert.Equal("Full", img.sprite.name);
    }

    [Fact]
    public void TheFadeDimsAndBlursByStateWithCountdownPauseAndEndFades()
    {
        var gm = Match(end: 7);
        var img = Ui<ModalFadeOutController>().GetComponent<Image>();
        var dof = Camera.main.GetComponent<PostProcessingBehaviour>().profile.depthOfField;
        Host.Run(1.5f);
        Assert.True(img.enabled && dof.enabled);
        // During the countdown the overlay is partly dark and the depth of field is on.
        Assert.InRange(img.color.a, 100f / 255, 190f / 255);
        Assert.InRange(dof.settings.aperture, 1, 9);
        Host.Run(2);
        Assert.False(img.enabled || dof.enabled);
        Press(KeyCode.Escape);
        Host.Run(0.5f);
        Assert.True(img.enabled && dof.enabled);
        // A pause settles the overlay at 185/255 alpha, and unpausing turns it off again.
        Assert.Equal(185f / 255, img.color.a);
        Press(KeyCode.Escape);
        Assert.False(img.enabled);
        while (gm.GetGameState() != S.ENDING) Host.Step();
        Host.Run(0.3f);
        Assert.True(img.enabled);
        // At the end the overlay fades in, partial at 0.3 s and settled at 185/255 with an
        // aperture of 0.1 by 1.8 s.
        Assert.InRange(img.color.a, 0.01f, 0.6f);
        Assert.InRange(dof.settings.aperture, 1, 31);
        Host.Run(1.5f);
        Assert.Equal(185f / 255, img.color.a, 3);
        Assert.Equal(0.1f, dof.settings.aperture);
    }

    [Fact]
    public void ForceFadeLeavesTheOverlayAsItIs()
    {
        Match();
        var fade = Ui<ModalFadeOutController>();
        Host.Run(4);
        // After forceFade, a pause no longer turns the overlay on.
        fade.forceFade();
        Press(KeyCode.Escape);
        Assert.False(fade.GetComponent<Image>().enabled);
    }

    [Fact]
    public void DamageFlashPeaksByTheSquashCountThenFades()
    {
        var flash = Ui<DamageFlash>();
        var img = flash.GetComponent<Image>();
        float Peak(Action go)
        {
            go();
            float p = 0;
            // Tracks the highest alpha over 300 steps, and the flash must have faded below 1e-4 by
            // the end.
            for (int i = 0; i < 300; i++) { Host.Step(); p = Mathf.Max(p, img.color.a); }
            Assert.True(img.color.a < 1e-4f);
            return p;
        }
        Host.Step();
        Assert.Equal(0, img.color.a);
        // A count of 3 peaks at 0.6, no count at 0.5 and 9 at 0.65.
        Assert.Equal(0.6f, Peak(() => flash.Animate(3)), 3);
        Assert.Equal(0.5f, Peak(() => flash.Animate()), 3);
        Assert.Equal(0.65f, Peak(() => flash.Animate(9)), 3);
    }

    [Fact]
    public void FloatiesShowTheirSignedCountAndDriftInTheirTeamColour()
    {
        SheepDeathUIFloaty Floaty(int num, int team)
        {
            var f = new GameObject("Floaty", typeof(Rigidbody), typeof(TextMeshPro), typeof(SheepDeathUIFloaty)).GetComponent<SheepDeathUIFloaty>();
            Host.Step();
            f.num = num;
            f.DoColorForTeam(team);
            return f;
        }
        var gold = Floaty(-2, 0);
        var purple = Floaty(3, 1);
        Host.Run(2);
        TextMeshPro T(Component f) => f.GetComponent<TextMeshPro>();
        Assert.Equal("-2", T(gold).text);
        Assert.Equal("+3", T(purple).text);
        // The negative gold floater drifts left and up, and the positive purple one drifts right.
        Assert.True(gold.transform.position.x < -1 && purple.transform.position.x > 1 && gold.transform.position.y > 1);
        Assert.Equal(189f / 255, T(gold).color.r, 3);
        // After 2 s the purple floater has partly faded.
        Assert.InRange(T(purple).color.a, 0.6f, 0.85f);
    }

    [Fact]
    public void TheScoreTabShakesWhenTheScoreChanges()
    {
        Match();
        var tab = Ui<SheepScoreImageTweenController>().transform;
        Host.Step();
        // The tab tweens on start, rests at unit scale within 1 s, and tweens again after a score
        // change.
        Assert.True(DOTween.IsTweening(tab));
        Host.Run(1);
        Assert.False(DOTween.IsTweening(tab));
        Assert.Equal(Vector3.one, tab.localScale);
        Score().SetScore(5);
        Host.Step();
        Assert.True(DOTween.IsTweening(tab));
    }

    // A fresh match whose menu is brought to its state (pause key, or the end of a 1 s round); moves down `pick` options and selects.
    static void Pick<T>(S state, int pick, params string[] names) where T : OptionSelector
    {
        // Resets the host first, so each call starts from an empty scene.
        Host.Reset();
        var gm = Match(end: 1);
        var menu = Menu<T>(state, names);
        Host.Run(3.5f);
        // Space while playing must not select anything, and the options stay hidden.
        Press(KeyCode.Space);
        Assert.True(gm && gm.GetGameState() == S.PLAYING);
        Assert.False(menu.options[0].activeSelf);
        if (state == S.PAUSED) Press(KeyCode.Escape); else Host.Run(2);
        Assert.True(menu.options[0].activeSelf);
        for (int i = 0; i < pick; i++) Press(KeyCode.S);
        Assert.Equal(names[pick], menu.GetCurrentSelected().name);
        // The highlighted option's label turns white.
        Assert.Equal(Color.white, menu.GetCurrentSelected().GetComponentInChildren<TextMeshProUGUI>().color);
        Press(KeyCode.Space);
    }

    [Fact]
    public void ThePauseMenuResumesRestartsAndLeaves()
    {
        string[] names = { "ResumeBackground", "RestartBackground", "MenuBackground" };
        Pick<PauseMenuOptionSelector>(S.PAUSED, 0, names);
        Assert.Equal(S.PLAYING, GameObject.Find("GameManager").GetComponent<GameManager>().GetGameState());
        // Resuming returns to play and removes the menu's options.
        Assert.Null(GameObject.Find("ResumeBackground"));
        for (int pick = 1; pick < 3; pick++)
        {
            Pick<PauseMenuOptionSelector>(S.PAUSED, pick, names);
            Assert.Null(GameObject.Find("GameManager"));
            // Restart reloads build index 0 and leaving loads the menu scene; either way the
            // GameManager is gone.
            Assert.Equal(pick == 1 ? 0 : SceneLoader.MENU_SCENE, SceneManager.GetActiveScene().buildIndex);
        }
    }

    [Fact]
    public void TheGameOverMenuRestartsAndLeavesOnlyAtTheEnd()
    {
        for (int pick = 0; pick < 2; pick++)
        {
            Pick<GameOverMenuOptionSelector>(S.END, pick, "RestartBackground", "MenuBackground");
            Assert.Null(GameObject.Find("GameManager"));
            // Game-over options appear only once the 1 s round has ended.
            Assert.Equal(pick == 0 ? 0 : SceneLoader.MENU_SCENE, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
