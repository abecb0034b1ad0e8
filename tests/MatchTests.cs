/*
 * Runs game scenes through the engine host and checks the round state machine, scoring, pause,
 * reload, seat loading and stun. Each test builds a scene from the Scenes helpers, moves simulated
 * time with Host.Run or Host.Step, feeds keys, then reads GameManager, PlayerManager and
 * PlayerController. PlayerPrefs are written before the scene is built so the first step can read
 * them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchTests : EngineTest
{
    /// <summary>
    /// Builds input, a time-trial GameManager with endSeconds, one team with the Doggo and Rex
    /// prefabs, six sheep and a camera, and returns the manager.
    /// </summary>
    static GameManager CoOpScene(int endSeconds)
    {
        Scenes.Input();
        var gm = Scenes.Game(GameManager.GameMode.TIME_TRIAL, endSeconds);
        Scenes.Players(1, Scenes.Dog("Doggo"), Scenes.Dog("Rex"));
        Scenes.Flock(6);
        Scenes.Camera();
        return gm;
    }

    [Fact]
    public void ACoOpRoundRunsFromCountdownToEnd()
    {
        PlayerPrefs.SetInt(PlayerPrefsKeys.PLAYER_ONE_ACTIVE, 1);
        PlayerPrefs.SetString(PlayerPrefsKeys.PLAYER_ONE_MODEL, "Rex");
        var gm = CoOpScene(5);
        Host.Step();
        Assert.Equal(GameManager.State.COUNTDOWN, gm.GetGameState());
        var dog = GameObject.Find("Rex(Clone)").GetComponent<PlayerController>();
        // The team's score starts at 6, the number of sheep from Flock(6).
        Assert.Equal(6, GameObject.Find("PlayerManager").GetComponent<PlayerManager>().GetTeams()[0].scoreController.GetScore());

        // 3.1 s in, the countdown is over and the game clock has just started, so it reads 0 to
        // 0.2.
        Host.Run(3.1f);
        Assert.Equal(GameManager.State.PLAYING, gm.GetGameState());
        Assert.InRange(gm.GetGameSeconds(), 0f, 0.2f);

        Host.SetKey(KeyCode.D, true);
        Host.Run(0.5f);
        Host.SetKey(KeyCode.D, false);
        // Half a second of D must carry the dog more than 4 units right of x = -15.
        Assert.True(dog.transform.position.x > -15 + 4);

        Press(KeyCode.Escape);
        Assert.Equal(GameManager.State.PAUSED, gm.GetGameState());
        float paused = gm.GetGameSeconds();
        // Paused, the clock must not move: two host seconds leave it unchanged.
        Host.Run(2);
        Assert.Equal(paused, gm.GetGameSeconds());
        Press(KeyCode.Escape);
        Assert.Equal(GameManager.State.PLAYING, gm.GetGameState());

        // With endSeconds 5, about 0.5 s of movement plus 4.5 s here, not counting the paused 2 s,
        // brings the clock to about 5 and the round to ENDING; 1.1 s more reaches END.
        Host.Run(4.5f);
        Assert.Equal(GameManager.State.ENDING, gm.GetGameState());
        Host.Run(1.1f);
        Assert.Equal(GameManager.State.END, gm.GetGameState());
        Assert.Empty(Debug.log.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void ReloadLoadsTheSameSceneAtFullSpeed()
    {
        var gm = CoOpScene(0);
        Host.Run(3.5f);
        Press(KeyCode.Escape);
        // Pausing sets Time.timeScale to 0, and the reload must restore it to 1.
        Assert.Equal(0, Time.timeScale);
        gm.Reload();
        Host.Step();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheRoundEndsWhenATeamRunsOutOfSheepExceptInFootball()
    {
        var gm = CoOpScene(0);
        Host.Run(3.5f);
        var score = GameObject.Find("PlayerManager").GetComponent<PlayerManager>().GetTeams()[0].scoreController;
        // In FOOTBALL an empty score must leave the round PLAYING; back in TIME_TRIAL the next
        // step ends it.
        gm.gameMode = GameManager.GameMode.FOOTBALL;
        score.SetScore(0);
        Host.Step();
        Assert.Equal(GameManager.State.PLAYING, gm.GetGameState());
        gm.gameMode = GameManager.GameMode.TIME_TRIAL;
        Host.Step();
        Assert.Equal(GameManager.State.ENDING, gm.GetGameState());
    }

    [Fact]
    public void PlayersComeFromTheSavedSeatsInTeamsWithTheGameSpeed()
    {
        PlayerPrefs.SetFloat(PlayerPrefsKeys.GAMEPLAY_SPEED, 1.5f);
        PlayerPrefs.SetInt(PlayerPrefsKeys.PLAYER_ONE_ACTIVE, 0);
        PlayerPrefs.SetInt(PlayerPrefsKeys.PLAYER_TWO_ACTIVE, 1);
        PlayerPrefs.SetInt(PlayerPrefsKeys.PLAYER_THREE_ACTIVE, 1);
        PlayerPrefs.SetInt(PlayerPrefsKeys.PLAYER_FOUR_ACTIVE, 1);
        PlayerPrefs.SetString(PlayerPrefsKeys.PLAYER_TWO_MODEL, "Rex");
        // Seat three's model matches no prefab and seat four has none, so both get Doggo, as the
        // names check expects.
        PlayerPrefs.SetString(PlayerPrefsKeys.PLAYER_THREE_MODEL, "Nobody");
        Scenes.Game(GameManager.GameMode.SPLIT_VS);
        var pm = Scenes.Players(2, Scenes.Dog("Doggo"), Scenes.Dog("Rex"));
        Host.Step();

        Assert.Equal(1.5f, Time.timeScale);
        var players = pm.GetPlayers();
        Assert.Equal(new[] { 2, 3, 4 }, players.ConvertAll(p => p.player));
        // Seats 2, 3 and 4 land on teams 1, 0 and 1.
        Assert.Equal(new[] { 1, 0, 1 }, players.ConvertAll(p => p.team.GetTeamNumber()));
        Assert.Equal(new[] { "Rex(Clone)", "Doggo(Clone)", "Doggo(Clone)" }, players.ConvertAll(p => p.name));
        Assert.Equal(pm.spawnPoints[2].position, players[1].transform.position);
    }

    [Fact]
    public void AStunnedDogStaysPutUntilTheStunWearsOff()
    {
        CoOpScene(0);
        Host.Run(3.5f);
        var dog = GameObject.Find("Doggo(Clone)").GetComponent<PlayerController>();
        // At 0.9 s of a one-second stun the dog has not left z = -20 despite W; by 1.4 s it is
        // free and moves forward.
        dog.Stun(1);
        Host.SetKey(KeyCode.W, true);
        Host.Run(0.9f);
        Assert.True(dog.IsStunned());
        Assert.Equal(-20f, dog.transform.position.z, 3);
        Host.Run(0.5f);
        Assert.False(dog.IsStunned());
        Assert.True(dog.transform.position.z > -20f);
    }
}
