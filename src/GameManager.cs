using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

// Runs a round: START, a countdown, PLAYING (pausable), then ENDING and END one second later.
public class GameManager : MonoBehaviour {
    public enum State { START, COUNTDOWN, PLAYING, PAUSED, ENDING, END }
    public enum GameMode { TIME_TRIAL, ENDLESS, SPLIT_VS, CUTTHROAT_3, FOOTBALL }

    public GameMode gameMode;
    // The round ends when this many game seconds have passed; 0 means no time limit.
    public int GAME_END_SECONDS;
    // Outside football, the round ends when a team's score falls to this.
    public int GAME_END_SCORE;
    public float countdownSeconds = 3;

    private State state = State.START;
    private float gameSeconds;
    private float stateSeconds;
    private float gameSpeed;
    private PlayerManager playerManager;
    private Player[] rewiredPlayers;

    void Awake() {
        gameSpeed = PlayerPrefs.GetFloat(PlayerPrefsKeys.GAMEPLAY_SPEED, 1f);
        Time.timeScale = gameSpeed;
    }

    void Start() {
        playerManager = GameObject.Find("PlayerManager").GetComponent<PlayerManager>();
        rewiredPlayers = new Player[4];
        for (int i = 0; i < rewiredPlayers.Length; i++) {
            rewiredPlayers[i] = ReInput.players.GetPlayer(i);
        }
    }

    void Update() {
        // GetButtonDown works on frames, so a paused game (timeScale 0) still sees the button.
        for (int i = 0; i < rewiredPlayers.Length; i++) {
            if (rewiredPlayers[i].GetButtonDown("Pause")) {
                TogglePause();
                break;
            }
        }

        stateSeconds += Time.deltaTime;
        if (state == State.START) {
            SetState(State.COUNTDOWN);
        } else if (state == State.COUNTDOWN && stateSeconds >= countdownSeconds) {
            SetState(State.PLAYING);
        } else if (state == State.PLAYING) {
            gameSeconds += Time.deltaTime;
            if (IsRoundOver()) {
                SetState(State.ENDING);
            }
        } else if (state == State.ENDING && stateSeconds >= 1) {
            SetState(State.END);
        }
    }

    private void SetState(State newState) {
        state = newState;
        stateSeconds = 0;
    }

    private bool IsRoundOver() {
        if (GAME_END_SECONDS > 0 && gameSeconds >= GAME_END_SECONDS) {
            return true;
        }
        // Football scores only rise, so only the time can end it.
        if (gameMode == GameMode.FOOTBALL) {
            return false;
        }
        foreach (AssemblyCSharp.Team team in playerManager.GetTeams()) {
            if (team.scoreController.GetScore() <= GAME_END_SCORE) {
                return true;
            }
        }
        return false;
    }

    public void TogglePause() {
        if (state == State.PLAYING) {
            state = State.PAUSED;
            Time.timeScale = 0;
        } else if (state == State.PAUSED) {
            state = State.PLAYING;
            Time.timeScale = gameSpeed;
        }
    }

    public State GetGameState() {
        return state;
    }

    public GameMode getGameMode() {
        return gameMode;
    }

    // Counts only while PLAYING.
    public float GetGameSeconds() {
        return gameSeconds;
    }

    // Both leave with the time scale back at 1, so a paused game does not stay frozen.
    public void Reload() {
        Time.timeScale = 1;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void BackToMenu() {
        Time.timeScale = 1;
        SceneManager.LoadScene(SceneLoader.MENU_SCENE);
    }
}
