/*
 * Keeps four Rewired players bound to the keyboard and joysticks, recording each slot's device
 * type in playerJoys and the map category it loaded in playerCategories. With sharing on, players
 * pair up on one device that is split into Player One and Player Two halves: the keyboard serves
 * players 1-2 until joystick 0 arrives and pushes it to 3-4, joystick 0 serves players 1-2 and
 * joystick 1 serves players 3-4. With sharing off, or once four joysticks are present, each player
 * gets its own joystick. Awake subscribes to Rewired's static connect and disconnect events and
 * OnDestroy removes them; setControllerShare rebuilds every binding from scratch.
 */
using System;
using UnityEngine;
using Rewired;

public class JoystickManager : MonoBehaviour {
    /// <summary>
    /// Slots 0-3 hold Rewired players 0-3 and are filled in Awake; every method here indexes them
    /// by slot.
    /// </summary>
    private Player[] _players;
    /// <summary>
    /// Set when a connect leaves four or more joysticks, and cleared when joystick id 3
    /// disconnects.
    /// </summary>
    public bool allFourControllers = false;
    private int connectedControllers = 0;

    /// <summary>
    /// Device type per slot 0-3; Awake reassigns these same defaults before probing joysticks.
    /// </summary>
    private JoystickType[] playerJoys = new JoystickType[]
        { JoystickType.KEYBOARD, JoystickType.KEYBOARD, JoystickType.DISABLED, JoystickType.DISABLED };

    /// <summary>
    /// Map category each slot loaded; in a shared pair the first slot uses Player One and the
    /// second Player Two.
    /// </summary>
    public string[] playerCategories;
    // N.B. all player joystick type/category data lost between scenes and must be restored

    public enum JoystickType { PS4, XBOX, KEYBOARD, DISABLED }; //available joystick types

    /// <summary>
    /// Replaced in Awake by the saved preference, which defaults to 1 (sharing on).
    /// </summary>
    private bool _controllerShare = true;

    /// <summary>
    /// Setup objects/variables, checking for conflicts in children.
    /// </summary>
    void Awake()
    {
        // Check for duplicates

        if (FindObjectOfType<JoystickManager>() != this)
        {
            // Only the instance that FindObjectOfType returns goes on; any other copy stops here
            // without subscribing to events or filling _players.
            return;
        }

        // Setup ControllerConnected callback
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

        // Get Rewired Player objects
        _players = new Player[4]; // the four controller slots

        for (int i = 0; i < _players.Length; i++) {
            _players[i] = ReInput.players.GetPlayer(i);
        }

        // Enable KB+M for first two Players
        _players[0].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player One", "Default", true);
        // Both keyboard maps go on keyboard id 0, so players 1 and 2 split the one keyboard by
        // category.
        _players[1].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player Two", "Default", true);

        playerJoys[0] = JoystickType.KEYBOARD;
        playerJoys[1] = JoystickType.KEYBOARD;
        playerJoys[2] = JoystickType.DISABLED;
        playerJoys[3] = JoystickType.DISABLED;

        // In case joysticks already connected
        PopulatePlayerJoys(0);
        // Only slots 0 and 1 are probed: a joystick Rewired already gave to player 1 or 2 turns
        // that slot's KEYBOARD into PS4 or XBOX.
        PopulatePlayerJoys(1);

        // setControllerShare, called next, clears these maps and rebuilds them for the saved
        // sharing mode.
        playerCategories = new string[4];
        playerCategories[0] = "Player One";
        playerCategories[1] = "Player Two";
        playerCategories[2] = "Player One";
        playerCategories[3] = "Player Two";

        // set based off of PlayerPref
        setControllerShare(Convert.ToBoolean(PlayerPrefs.GetInt(PlayerPrefsKeys.CONTROLLER_SHARE, 1)));
    }

    /// <summary>
    /// The Rewired events are static, so the callbacks are removed when the scene ends.
    /// </summary>
    void OnDestroy()
    {
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
    }

    public JoystickType getJoystickTypeByPlayer(int playerId) {
        // playerId is 1-based: player 1 reads slot 0, and 0 or anything above 4 throws
        // IndexOutOfRangeException.
        return playerJoys[playerId - 1];
    }

    /// <summary>
    /// For setting up which players should be XBOX and which KB using Rewired.
    /// </summary>
    /// <param name="idx">The index of player pair.</param>
    private void PopulatePlayerJoys(int idx)
    {
        // Walks every joystick assigned to the slot's player. With several, the last one decides;
        // with none, the slot keeps its current type. Either DualShock 4 name gives PS4, and any
        // other name gives XBOX.
        foreach (Joystick joy in _players[idx].controllers.Joysticks)
        {
            if (joy.name == "DUALSHOCK 4 Wireless Controller" || joy.name == "Sony DualShock 4")
            {
                playerJoys[idx] = JoystickType.PS4;
            }
            else
            {
                playerJoys[idx] = JoystickType.XBOX;
            }
        }
    }

    /// <summary>
    /// Called when Rewired detects a new controller is connected.
    /// N.B. Only XBOX controllers work with current dynamic assignment setup.
    /// </summary>
    /// <param name="args">Status of the connected controller</param>
    private void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller was connected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);

        // Every connect hides the cursor; the disconnect handler shows it again when players 3 and
        // 4 fall back to DISABLED.
        Cursor.visible = false;

        int idx = args.controllerId;

        // With sharing off, the whole one-joystick-per-player layout is rebuilt instead of adding
        // this controller alone.
        if (!_controllerShare) {
            HandleAllControllersSharingDisabled();
            return;
        }


        // Only joystick ids 0 and 1 join shared pairs: id 0 goes to slots 0 and 1, and id 1 goes
        // to slots 2 and 3 (i = 2).
        if (args.controllerType == ControllerType.Joystick && idx < 2) // because > 4 joys on Linux
        // idx is build-specific
        {
            int i = 0;

            if (idx == 1)
            {
                i = 2;
            }

            // Move keyboard to players three and four
            if (i == 0 && playerJoys[2] == JoystickType.DISABLED)
            {
                // Reached when joystick 0 arrives while players 3 and 4 are off: the keyboard maps
                // move from players 1-2 to 3-4 so the pad can take 1-2. In every other case the
                // keyboard stays where it is.
                playerJoys[2] = JoystickType.KEYBOARD;
                playerJoys[3] = JoystickType.KEYBOARD;

                _players[0].controllers.maps.RemoveMap(ControllerType.Keyboard, 0, "Player One", "Default");
                _players[1].controllers.maps.RemoveMap(ControllerType.Keyboard, 0, "Player Two", "Default");

                _players[2].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player One", "Default", true);
                _players[3].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player Two", "Default", true);

                playerCategories[0] = "Player One";
                playerCategories[1] = "Player Two";
                playerCategories[2] = "Player One";
                playerCategories[3] = "Player Two";
            }


            // removeFromOtherPlayers is false, so the same joystick stays on both players of the
            // pair; the two maps loaded on its id then split it by category.
            _players[i].controllers.AddController(ReInput.controllers.GetJoystick(idx), false);
            _players[i + 1].controllers.AddController(ReInput.controllers.GetJoystick(idx), false);

            _players[i].controllers.maps.LoadMap(ControllerType.Joystick, idx, "Player One", "Default", true);
            _players[i + 1].controllers.maps.LoadMap(ControllerType.Joystick, idx, "Player Two", "Default", true);

            playerCategories[i] = "Player One";
            playerCategories[i + 1] = "Player Two";

            // Make sure checks updated for all procedure calls (button presses included)
            PopulatePlayerJoys(i);
            // Re-deriving both slots from their assigned joysticks turns them from KEYBOARD into
            // PS4 or XBOX.
            PopulatePlayerJoys(i + 1);
        }

        // With four or more joysticks every player gets its own, replacing the shared setup. Only
        // the first four are assigned, since _players has only four slots.
        if (ReInput.controllers.joystickCount >= 4) {
            allFourControllers = true;
            for (int i = 0; i < Math.Min(ReInput.controllers.joystickCount, _players.Length); i++) {
                // Passing true takes joystick i off every other player and ends its shared pair;
                // both category maps load on player i so that player gets both halves.
                _players[i].controllers.AddController(ReInput.controllers.GetJoystick(i), true);
                _players[i].controllers.maps.LoadMap(ControllerType.Joystick, i, "Player One", "Default", true);
                _players[i].controllers.maps.LoadMap(ControllerType.Joystick, i, "Player Two", "Default", true);
                playerCategories[i] = "Player One";

                PopulatePlayerJoys(i);
            }

        }
    }

    private bool isController(JoystickType t) {
        // True only for the two pad types, so KEYBOARD and DISABLED slots count as having no pad.
        return t == JoystickType.PS4 || t == JoystickType.XBOX;
    }

    /// <summary>
    /// Callback Method for when a Controller is Disconnected
    /// </summary>
    /// <param name="args">Status of the disconnected controller</param>
    private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller was disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
        int idx = args.controllerId;

        // As on connect, with sharing off the whole layout is rebuilt.
        if (!_controllerShare) {
            HandleAllControllersSharingDisabled();
            return;
        }

        // Ids 0 and 1 undo a shared pair, id 3 leaves four-joystick mode, and any other id changes
        // nothing here.
        if (args.controllerType == ControllerType.Joystick && idx < 2)
        {
            int i = 0;

            if (idx == 1) {
                i = 2;
            }

            // When both pairs have pads and the first one goes, the joystick at id + 1 moves into
            // slots 0 and 1, which take on the type stored for slot 2, and players 3 and 4 get the
            // keyboard back.
            if (isController(playerJoys[0]) && isController(playerJoys[2]) && i == 0) {
                // Saved first because removeJoystick below resets slot 2 to KEYBOARD.
                JoystickType type = playerJoys[2];
                _players[i].controllers.AddController(ReInput.controllers.GetJoystick(idx + 1), true);
                // Player 1's add with true pulls joystick idx + 1 off players 3 and 4, and player
                // 2 then joins it with false. Example: pad 0 is unplugged while pad 1 serves
                // players 3-4; pad 1 now serves players 1-2, players 3-4 get the keyboard, and
                // slots 0-1 take pad 1's type.
                _players[i + 1].controllers.AddController(ReInput.controllers.GetJoystick(idx + 1), false);
                removeJoystick(idx + 1);
                playerJoys[0] = type;
                playerJoys[1] = type;
            }
            else {
                // Only this pair falls back to the keyboard: id 0 frees slots 0-1, and id 1 frees
                // slots 2-3.
                removeJoystick(idx);
            }

            // Both pairs on keyboard would mean one keyboard shared twice, so players 3 and 4 are
            // turned off again. Example: the only pad, id 0, is unplugged after it had moved the
            // keyboard to players 3-4.
            if (playerJoys[0] == JoystickType.KEYBOARD && playerJoys[2] == JoystickType.KEYBOARD) {
                playerJoys[2] = JoystickType.DISABLED;
                playerJoys[3] = JoystickType.DISABLED;
                _players[2].controllers.maps.RemoveMap(ControllerType.Keyboard, 0, "Player One", "Default");
                _players[3].controllers.maps.RemoveMap(ControllerType.Keyboard, 0, "Player Two", "Default");
                Cursor.visible = true;
            }
        }
        else if (args.controllerType == ControllerType.Joystick && idx == 3) {
            // Returns to shared pairs, with joystick 0 serving players 1-2 and joystick 1 serving
            // players 3-4. Slot 0's old type goes to the first pair and slot 1's to the second.
            allFourControllers = false;
            JoystickType[] tempJoys = new JoystickType[2];

            tempJoys[0] = playerJoys[0];
            tempJoys[1] = playerJoys[1];

            for (int i = 0; i < _players.Length; i++)
            {
                // Drops each player's own joystick and its Player One map before the pairs are
                // rebuilt.
                _players[i].controllers.RemoveController(ControllerType.Joystick, i);
                _players[i].controllers.maps.RemoveMap(ControllerType.Joystick, i, "Player One", "Default");
            }

            _players[0].controllers.AddController(ReInput.controllers.GetJoystick(0), true);
            // As in the connect handler, adding with true and then false leaves each joystick on
            // exactly its two players.
            _players[1].controllers.AddController(ReInput.controllers.GetJoystick(0), false);
            _players[2].controllers.AddController(ReInput.controllers.GetJoystick(1), true);
            _players[3].controllers.AddController(ReInput.controllers.GetJoystick(1), false);

            _players[0].controllers.maps.LoadMap(ControllerType.Joystick, 0, "Player One", "Default", true);
            _players[1].controllers.maps.LoadMap(ControllerType.Joystick, 0, "Player Two", "Default", true);
            _players[2].controllers.maps.LoadMap(ControllerType.Joystick, 1, "Player One", "Default", true);
            _players[3].controllers.maps.LoadMap(ControllerType.Joystick, 1, "Player Two", "Default", true);


            playerJoys[0] = tempJoys[0];
            playerJoys[1] = tempJoys[0];
            playerJoys[2] = tempJoys[1];
            playerJoys[3] = tempJoys[1];

            playerCategories = new string[4];
            playerCategories[0] = "Player One";
            playerCategories[1] = "Player Two";
            playerCategories[2] = "Player One";
            playerCategories[3] = "Player Two";

            for (int i = 0; i < _players.Length; i++)
            {
                // Types are then re-read from the joysticks actually assigned, overriding the
                // copied values wherever a slot has one.
                PopulatePlayerJoys(i);
            }
        }
    }

    /// <summary>
    /// Id 1 maps to slots 2-3 and every other id to slots 0-1; callers here pass only 0 or 1.
    /// </summary>
    private void removeJoystick(int id) {
        int i = 0;

        if (id == 1)
        {
            i = 2;
        }

        _players[i].controllers.RemoveController(ControllerType.Joystick, id);
        _players[i + 1].controllers.RemoveController(ControllerType.Joystick, id);

        _players[i].controllers.maps.RemoveMap(ControllerType.Joystick, id, "Player One", "Default");
        _players[i + 1].controllers.maps.RemoveMap(ControllerType.Joystick, id, "Player Two", "Default");

        // The pair gets the keyboard maps back, split by category as in Awake.
        _players[i].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player One", "Default", true);
        _players[i + 1].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player Two", "Default", true);

        playerJoys[i] = JoystickType.KEYBOARD;
        playerJoys[i + 1] = JoystickType.KEYBOARD;
    }

    /// <summary>
    /// Callback method when a Controller is about to be disconnected.
    /// </summary>
    /// <param name="args">Status of the controller being disconnected</param>
    private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller is being disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
    }

    /// <summary>
    /// Setter for controller share options, allows external config
    /// </summary>
    /// <param name="enabled">Bool: to allow sharing or not</param>
    public void setControllerShare(bool enabled) {
        // The flag is stored before either handler runs, because the connect and disconnect
        // callbacks branch on it.
        _controllerShare = enabled;
        if (_controllerShare) {
            HandleAllControllersSharingEnabled();
        }
        else {
            HandleAllControllersSharingDisabled();
        }
    }

    private void HandleAllControllersSharingDisabled() {

        // Before the one-per-player layout is built, every player loses its keyboard maps, the
        // listed joystick maps and joysticks 0-3.
        for (int i = 0; i < _players.Length; i++) {
            _players[i].controllers.maps.RemoveMap(ControllerType.Joystick, 0, "Player One", "Default");
            _players[i].controllers.maps.RemoveMap(ControllerType.Joystick, 1, "Player Two", "Default");
            _players[i].controllers.maps.RemoveMap(ControllerType.Joystick, 2, "Player Two", "Default");
            _players[i].controllers.maps.RemoveMap(ControllerType.Joystick, 3, "Player Two", "Default");

            _players[i].controllers.maps.RemoveMap(ControllerType.Keyboard, 0, "Player One", "Default");
            _players[i].controllers.maps.RemoveMap(ControllerType.Keyboard, 0, "Player Two", "Default");

            _players[i].controllers.RemoveController(ControllerType.Joystick, 0);
            _players[i].controllers.RemoveController(ControllerType.Joystick, 1);
            _players[i].controllers.RemoveController(ControllerType.Joystick, 2);
            _players[i].controllers.RemoveController(ControllerType.Joystick, 3);
        }

        // Only the first four joysticks are assigned, since _players has only four slots.
        for (int i = 0; i < Math.Min(ReInput.controllers.joystickCount, _players.Length); i++) {
            // Passing true strips joystick i from every other player, so each pad has a single
            // owner.
            _players[i].controllers.AddController(ReInput.controllers.GetJoystick(i), true);
            _players[i].controllers.maps.LoadMap(ControllerType.Joystick, i, "Player One", "Default", true);
            _players[i].controllers.maps.LoadMap(ControllerType.Joystick, i, "Player Two", "Default", true);
            playerCategories[i] = "Player One";

            PopulatePlayerJoys(i);
        }

        // Leftover players get the keyboard. With 3 joysticks, player 4 has it alone; with 2,
        // players 3 and 4 split it by category; with 1, players 2 and 3 split it and player 4 is
        // DISABLED; with 0, players 1 and 2 split it and players 3-4 are DISABLED; with 4 or more,
        // nobody gets it.
        if (ReInput.controllers.joystickCount == 3) {
            // Passing true takes the keyboard from every other player.
            _players[3].controllers.AddController(ReInput.controllers.Keyboard, true);
            _players[3].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player One", "Default", true);
            playerJoys[3] = JoystickType.KEYBOARD;
            playerCategories[3] = "Player One";
        }
        else if (ReInput.controllers.joystickCount == 2) {
            _players[2].controllers.AddController(ReInput.controllers.Keyboard, false);
            _players[3].controllers.AddController(ReInput.controllers.Keyboard, false);

            _players[2].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player One", "Default", true);
            _players[3].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player Two", "Default", true);

            playerCategories[2] = "Player One";
            playerCategories[3] = "Player Two";

            playerJoys[2] = JoystickType.KEYBOARD;
            playerJoys[3] = JoystickType.KEYBOARD;
        }
        else if (ReInput.controllers.joystickCount == 1) {
            _players[1].controllers.AddController(ReInput.controllers.Keyboard, false);
            _players[2].controllers.AddController(ReInput.controllers.Keyboard, false);

            _players[1].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player One", "Default", true);
            _players[2].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player Two", "Default", true);

            playerCategories[1] = "Player One";
            playerCategories[2] = "Player Two";

            playerJoys[1] = JoystickType.KEYBOARD;
            playerJoys[2] = JoystickType.KEYBOARD;
            playerJoys[3] = JoystickType.DISABLED;
        }
        else if (ReInput.controllers.joystickCount == 0) {
            _players[0].controllers.AddController(ReInput.controllers.Keyboard, false);
            _players[1].controllers.AddController(ReInput.controllers.Keyboard, false);

            _players[0].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player One", "Default", true);
            _players[1].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player Two", "Default", true);

            playerCategories[0] = "Player One";
            playerCategories[1] = "Player Two";

            playerJoys[0] = JoystickType.KEYBOARD;
            playerJoys[1] = JoystickType.KEYBOARD;
            playerJoys[2] = JoystickType.DISABLED;
            playerJoys[3] = JoystickType.DISABLED;
        }
    }

    /// <summary>
    /// Assuming all 4 controllers, but regress if less
    /// </summary>
    private void HandleAllControllersSharingEnabled() {

        // Clears the same maps and joysticks as the sharing-off path, then restores Awake's
        // baseline of the keyboard on players 1-2.
        for (int i = 0; i < _players.Length; i++) {
            _players[i].controllers.maps.RemoveMap(ControllerType.Joystick, 0, "Player One", "Default");
            _players[i].controllers.maps.RemoveMap(ControllerType.Joystick, 0, "Player Two", "Default");
            _players[i].controllers.maps.RemoveMap(ControllerType.Joystick, 1, "Player Two", "Default");
            _players[i].controllers.maps.RemoveMap(ControllerType.Joystick, 2, "Player Two", "Default");
            _players[i].controllers.maps.RemoveMap(ControllerType.Joystick, 3, "Player Two", "Default");

            _players[i].controllers.maps.RemoveMap(ControllerType.Keyboard, 0, "Player One", "Default");
            _players[i].controllers.maps.RemoveMap(ControllerType.Keyboard, 0, "Player Two", "Default");

            _players[i].controllers.RemoveController(ControllerType.Joystick, 0);
            _players[i].controllers.RemoveController(ControllerType.Joystick, 1);
            _players[i].controllers.RemoveController(ControllerType.Joystick, 2);
            _players[i].controllers.RemoveController(ControllerType.Joystick, 3);
        }

        _players[0].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player One", "Default", true);
        _players[1].controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Player Two", "Default", true);
        playerJoys[0] = JoystickType.KEYBOARD;
        playerJoys[1] = JoystickType.KEYBOARD;
        playerJoys[2] = JoystickType.DISABLED;
        playerJoys[3] = JoystickType.DISABLED;

        // Replays the connect handler for each joystick in id order, so the pairs are rebuilt as
        // if the pads had been plugged in one by one. _controllerShare is already true, so the
        // replay does not bounce back to the sharing-off path. With four or more joysticks, every
        // replayed call also runs the one-per-player block.
        for (int i = 0; i < ReInput.controllers.joystickCount; i++) {
            Joystick joy = ReInput.controllers.GetJoystick(i);
            ControllerStatusChangedEventArgs args = new ControllerStatusChangedEventArgs(joy.name, i, joy.type);
            OnControllerConnected(args);
        }
    }




}
