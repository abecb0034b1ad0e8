using UnityEngine;
using UnityEngine.UI;
using Rewired;

/// <summary>
/// Attached to images to display a sprite based on what type of joystick
/// is plugged into it (like show xbox_A image for pressing A on an Xbox).
/// </summary>
public class JoystickDependentImage : MonoBehaviour
{
    public int playerNum;

    public Sprite[] xboxSprite;
    public Sprite[] ps4Sprite;
    public Sprite[] keyboardSprite;
    public Sprite disabledSprite;
    public Sprite hackyPs4LastMinuteFourControllerOverrideSprite;
    public Sprite hackyXboxLastMinuteFourControllerOverrideSprite;

    private Image _image;

    private JoystickManager _joystickManager;
    private JoystickManager.JoystickType? _currentType;
    private string _currentCategory;
    private bool isHackyOverriden = false;

    private void Start()
    {
        _joystickManager = FindObjectOfType<JoystickManager>();
    }

    // Update is called once per frame
    public void Update()
    {
        // Sprites are swapped only when the reported controller type or the player's map category
        // changes, not every frame.
        JoystickManager.JoystickType type = _joystickManager.getJoystickTypeByPlayer(playerNum);
        string category = _joystickManager.playerCategories[playerNum - 1];

        if (type != _currentType || category != _currentCategory)
        {
            updateJoystickType(type);
            _currentType = type;
            _currentCategory = category;
        }

        // The four-controller override is applied once and the flag stops it reapplying; both
        // override sprites must be assigned for either branch to run.
        if (_joystickManager.allFourControllers && !isHackyOverriden
            && hackyPs4LastMinuteFourControllerOverrideSprite != null 
            && hackyXboxLastMinuteFourControllerOverrideSprite != null)
        {
            insertHackyOverrideSprite(type);
        }
        else if (!_joystickManager.allFourControllers && isHackyOverriden
            && hackyPs4LastMinuteFourControllerOverrideSprite != null 
            && hackyXboxLastMinuteFourControllerOverrideSprite != null)
        {
            // Falling back to the normal sprite when the four-controller mode ends.
            updateJoystickType(type);
            isHackyOverriden = false;

        }
    }

    /// <summary>
    /// This is called whenever the Joystick type is changed.  This allows the lab to put in disabled images and change
    /// to new controller types without changing any code.
    /// </summary>
    private void updateJoystickType(JoystickManager.JoystickType type)
    {
        _image = GetComponent<Image>();

        Sprite finalImage = null;

        // Index 0 picks the team-one sprite and 1 the team-two sprite in each per-controller
        // array, so each array needs at least two entries.
        int spriteIndex = 0; //player 0 is team 1, 1 is team 2
        if (_joystickManager.playerCategories[playerNum - 1] == "Player Two") {
             spriteIndex = 1;
        }

        if (type == JoystickManager.JoystickType.XBOX)
        {
            finalImage = xboxSprite[spriteIndex];
        }
        else if (type == JoystickManager.JoystickType.PS4)
        {
            finalImage = ps4Sprite[spriteIndex];
        }
        else if (type == JoystickManager.JoystickType.KEYBOARD)
        {
            finalImage = keyboardSprite[spriteIndex];
        }
        else if (type == JoystickManager.JoystickType.DISABLED)
        {
            finalImage = disabledSprite;
        }

        // Types with no matching sprite, or an unassigned one, hide the image rather than show a
        // stale sprite.
        if (finalImage == null)
        {
            _image.enabled = false;
        }
        else
        {
            _image.enabled = true;
            _image.sprite = finalImage;
        }

    }

    private void insertHackyOverrideSprite(JoystickManager.JoystickType type)
    {
        isHackyOverriden = true;
        _image = GetComponent<Image>();

        Sprite finalImage = null;

        if (type == JoystickManager.JoystickType.XBOX)
        {
            finalImage = hackyXboxLastMinuteFourControllerOverrideSprite;
        }
        else if (type == JoystickManager.JoystickType.PS4)
        {
            finalImage = hackyPs4LastMinuteFourControllerOverrideSprite;
        }

        if (finalImage == null)
        {
            _image.enabled = false;
        }
        else
        {
            _image.enabled = true;
            _image.sprite = finalImage;
        }

    }

}
