using UnityEngine;

/// <summary>
/// Does special select things for the pause menu.
/// </summary>
public class PauseMenuOptionSelector : OptionSelector
{

    private UIController _uiController;
    private GameManager _gameManager;

    // Use this for initialization
    void Start()
    {
        _gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        _uiController = GetComponent<UIController>();
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {

        // Menu input is processed only while the UIController says the HUD is rendering, so the
        // pause menu ignores input during play.
        if (!_uiController.isRendering())
        {
            //no need to try to render things the HUD isn't supposed to in this gamestate
            return;
        }

        base.Update();
    }

    protected override void Select()
    {
        base.Select();
        // Actions are chosen by option GameObject name, so renaming these objects in the scene
        // breaks them.
        if (options[currentSelectedIndex].name == "ResumeBackground")
        {
            _gameManager.TogglePause();
        }
        else if (options[currentSelectedIndex].name == "RestartBackground")
        {
            _gameManager.Reload();
        }
        else if (options[currentSelectedIndex].name == "MenuBackground")
        {
            _gameManager.BackToMenu();
        }
    }
}
