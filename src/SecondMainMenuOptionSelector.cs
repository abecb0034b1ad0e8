/*
 * Drives the second main menu page, where players pick a co-op or versus mode on top of the
 * OptionSelector base. Start looks up the scene loader and other persistent objects, keeps them
 * across scene loads, starts the menu music and shows the co-op list. SetUpVersusOptions and
 * SetUpCoOpOptions swap which sign and option group is visible and rebuild options. Choosing a
 * mode stores its scene index and fades to player select, while Back hands control to
 * firstOptionSelector; options tinted lockedColor are skipped when moving the selection.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using FMODUnity;
using FMOD.Studio;
using UnityEngine.PostProcessing;

public class SecondMainMenuOptionSelector : OptionSelector
{
    private SceneLoader loader;
    public FirstMainMenuOptionSelector firstOptionSelector;
    public MainMenuDogController doggo;
    public PostProcessingProfile postProcessor;
    public EventInstance music;
    public List<GameObject> CoOpOptions;
    public List<GameObject> VersusOptions;
    public GameObject CoOpSign;
    public GameObject VersusSign;
    ExpoModeController expoMode;
    /// <summary>
    /// Also works as a marker: ChangeSelected skips any option whose text colour equals this one.
    /// </summary>
    Color lockedColor = new Color(0.15294118f, 0.2f, 0.20784314f);

    // initialisation
    void Start()
    {
        defaultColor = new Color(0.5803922f, 0.4392157f, 0.25882354f, 1f);
        selectedColor = new Color(0.99215686f, 0.87058824f, 0.9804878f);

        loader = GameObject.Find("SceneLoader").GetComponent<SceneLoader>();
        ScoresPersister scores = GameObject.Find("ScoresPersister").GetComponent<ScoresPersister>();
        SingletonManager singletons = GameObject.Find("SingletonManager").GetComponent<SingletonManager>();
        music = RuntimeManager.CreateInstance(FMODPaths.MUSIC_MENU);

        music.start();

        // These objects are kept alive across scene loads, including the fade to player select.
        DontDestroyOnLoad(scores.gameObject);
        DontDestroyOnLoad(loader.gameObject);
        DontDestroyOnLoad(singletons.gameObject);

        GameObject expoObj = GameObject.Find("ExpoMode");
        // ExpoMode is optional; without it expoMode stays null, and SetUpCoOpOptions checks for
        // that.
        if (expoObj != null)
        {
            expoMode = expoObj.GetComponent<ExpoModeController>();
        }

        // Options are filled before base.Start runs.
        SetUpCoOpOptions();

        base.Start();
    }

    void Update()
    {
        base.Update();

        // Back from either of the first two Rewired players leaves this page.
        if (rewiredPlayers[0].GetButtonDown("Back") || rewiredPlayers[1].GetButtonDown("Back"))
        {
            GoBack();
        }
    }

    // select current option
    protected override void Select()
    {
        base.Select();
        // Options are matched by GameObject name; a name that matches none of these loads nothing.
        if (options[currentSelectedIndex].name == "PlayTimeTrialOption")
        {
            LoadLevel(SceneLoader.CO_OP_SURVIVAL_SCENE);
        }
        else if (options[currentSelectedIndex].name == "PlayEndlessOption")
        {
            LoadLevel(SceneLoader.CO_OP_ENDLESS_SCENE);
        }

        else if (options[currentSelectedIndex].name == "PlayKingOfTheHillOption")
        {
            LoadLevel(SceneLoader.VERSUS_KOTH_SCENE);
        }
        else if (options[currentSelectedIndex].name == "PlayVsSurvivalOption")
        {
            LoadLevel(SceneLoader.VERSUS_SURVIVAL_SCENE);
        }
        else if (options[currentSelectedIndex].name == "PlayFootballOption")
        {
            LoadLevel(SceneLoader.VERSUS_FOOTBALL_SCENE);
        }

        // BackOption plays the back sound and leaves; every other option, mode or not, plays the
        // confirm sound.
        if (options[currentSelectedIndex].name == "BackOption")
        {
            RuntimeManager.PlayOneShot(FMODPaths.MENU_BACK);
            GoBack();
        }
        else
        {
            RuntimeManager.PlayOneShot(FMODPaths.MENU_CONFIRM);
        }
    }

    // change currently selected option
    protected override void ChangeSelected(int change)
    {
        // turn off previous selection
        options[currentSelectedIndex].GetComponentInChildren<TextMeshPro>().color = defaultColor;
        // Toggling pauses the outgoing option's pulse tween rather than killing it, so the tween
        // resumes if that option is selected again.
        DOTween.TogglePause(options[currentSelectedIndex].transform);

        int sign = change;
        // Locked options are jumped over by repeating the original step. Example: at index 0 with
        // change +1 and option 1 locked, change becomes 2 and index 2 is selected.
        while (options[currentSelectedIndex + change].GetComponentInChildren<TextMeshPro>().color == lockedColor)
        {
            change += sign;
        }

        currentSelectedIndex += change;

        // TogglePause returns how many tweens it toggled. A result of 0 means no tween exists on
        // this option yet, so its looping yoyo scale tween to 0.42 over 1.2 seconds is created
        // once here.
        int status = DOTween.TogglePause(options[currentSelectedIndex].transform);
        if (status == 0)
        {
            options[currentSelectedIndex].transform.DOScale(0.42f, 1.2f).SetLoops(-1, LoopType.Yoyo);
        }
        remainingRepeatCooldown = 0.5f;
        prevDir = change;

        // set new selected colour
        options[currentSelectedIndex].GetComponentInChildren<TextMeshPro>().color = selectedColor;
    }

    /// <summary>
    /// Load mode scene
    /// </summary>
    /// <param name="level">Scene index of the chosen mode</param>
    private void LoadLevel(int level)
    {
        // The chosen mode's scene index is saved under GAME_SCENE before fading to the player
        // select scene.
        PlayerPrefs.SetInt(PlayerPrefsKeys.GAME_SCENE, level);

        // load player select with sceneloader script
        loader.FadeLoadScene(SceneLoader.PLAYER_SELECT_SCENE, 1.0f);
        // The music parameter is set to 1 as the fade starts.
        music.setParameterByName(FMODPaths.PARAM_MUSIC_OUT, 1.0f, false);
    }

    /// <summary>
    /// Back button toggled
    /// </summary>
    private void GoBack()
    {
        // play sound
        RuntimeManager.PlayOneShot(FMODPaths.MENU_WHOOSH);

        // turn off current option
        ChangeSelected(-1 * currentSelectedIndex);

        // animate camera
        Camera.main.transform.DORotate(new Vector3(0.257f, 116.2f, 0.0f), 0.6f);

        // switch option selector
        enabled = false;
        // Disabling this component stops its Update, so from here on only firstOptionSelector
        // reads input.
        firstOptionSelector.enabled = true;
    }

    public void OnEnable()
    {
        // Runs on every enable, so returning to this page reapplies its post-processing profile to
        // the main camera.
        Camera.main.GetComponent<PostProcessingBehaviour>().profile = postProcessor;
    }

    public void SetUpVersusOptions()
    {
        VersusSign.SetActive(true);
        CoOpSign.SetActive(false);
        CoOpOptions[0].transform.parent.gameObject.SetActive(false);
        VersusOptions[0].transform.parent.gameObject.SetActive(true);
        // Sized for four versus entries, filled in VersusOptions order.
        options = new GameObject[4];

        for (int i = 0; i < VersusOptions.Count; i++)
        {
            options[i] = VersusOptions[i];
            options[i].GetComponent<TextMeshPro>().outlineWidth = 0.35f;
            options[i].GetComponent<TextMeshPro>().outlineColor = new Color(64.0f / 255, 58.0f / 255, 47.0f / 255);

        }
        // A change of 0 re-highlights the current index in the new list without stepping.
        ChangeSelected(0);
    }

    public void SetUpCoOpOptions()
    {
        CoOpSign.SetActive(true);
        VersusSign.SetActive(false);
        CoOpOptions[0].transform.parent.gameObject.SetActive(true);
        VersusOptions[0].transform.parent.gameObject.SetActive(false);

        options = new GameObject[3];

        for (int i = 0; i < CoOpOptions.Count; i++)
        {
            options[i] = CoOpOptions[i];
            options[i].GetComponent<TextMeshPro>().outlineWidth = 0.35f;
            options[i].GetComponent<TextMeshPro>().outlineColor = new Color(64.0f / 255, 58.0f / 255, 47.0f / 255);
        }

        // A missing key counts as unlocked, since the default is 1.
        if (PlayerPrefs.GetInt(PlayerPrefsKeys.ENDLESS_UNLOCKED, 1) == 1)
        {
            GameObject element = GameObject.Find("PlayEndlessOption");
            element.transform.Find("Lock").gameObject.SetActive(false);
        }
        else
        {
            GameObject element = GameObject.Find("PlayEndlessOption");
            element.transform.Find("Lock").gameObject.SetActive(true);
            // The locked tint is what makes ChangeSelected skip this option.
            GameObject.Find("PlayEndlessOption").GetComponent<TextMeshPro>().color = lockedColor;
        }

        // In expo mode, options[1] is tinted locked and the endless lock shows, whatever the saved
        // flag says.
        if (expoMode && expoMode.expoMode)
        {
            options[1].GetComponent<TextMeshPro>().color = lockedColor;
            GameObject element = GameObject.Find("PlayEndlessOption");
            element.transform.Find("Lock").gameObject.SetActive(true);
        }

        ChangeSelected(0);
    }
}
