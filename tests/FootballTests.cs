/*
 * Runs football-mode scenes in the engine test host and checks what a goal does. Scene builds two
 * dogs, four flock sheep and a cart at x = 30 with three hidden seat sheep, wheels, a trigger
 * catchment and two gates. Tests push sheep in by calling the trigger handlers by message rather
 * than through physics. They then step the host and check score, seat animation, floating score
 * text, logged FMOD events, and where the cart, gates and catchment are over time. The hog test
 * uses the same scene only for its two dogs, counting anvil spawns in the debug log.
 */
using FMODUnity;
using TMPro;
using UnityEngine;
using Xunit;

public class FootballTests : EngineTest
{
    /// <summary>
    /// Set by Scene, so every test calls Scene before using them.
    /// </summary>
    FootballCart cart;
    GameObject catchment;
    FlockManager fm;
    PlayerManager pm;

    /// <summary>
    /// The offset is taken from the parent's position at creation time, so the cart is moved to x =
    /// 30 before any children are made.
    /// </summary>
    static GameObject Kid(Transform parent, string name, float x = 0, float y = 0)
    {
        var go = Scenes.Child(parent, name);
        go.transform.position = parent.position + new Vector3(x, y, 0);
        return go;
    }

    void Scene(int team)
    {
        Scenes.Game(GameManager.GameMode.FOOTBALL);
        PlayerPrefs.SetInt(PlayerPrefsKeys.PLAYER_TWO_ACTIVE, 1);
        pm = Scenes.Players(2);
        fm = Scenes.Flock(4);
        cart = new GameObject("Cart").AddComponent<FootballCart>();
        var t = cart.transform;
        t.position = new Vector3(30, 0, 0);
        // Seat i sits at (30 + i, 2, 0) with an Animator and starts hidden; seat 1's home is the
        // (31, 2, 0) checked after the first goal.
        for (int i = 1; i <= 3; i++) { var s = Kid(t, "Sheep" + i, i, 2); s.AddComponent<Animator>(); s.SetActive(false); }
        Kid(t, "Wheel_L"); Kid(t, "Wheel_R"); Kid(t, "JumpSpot", 0, 3);
        // The catchment sits 5 units toward -x, at (25, 0, 0), with a trigger box and the counter
        // that scores.
        catchment = Kid(t, "Catchment", -5);
        catchment.AddComponent<BoxCollider>().isTrigger = true;
        catchment.AddComponent<SheepCounterVolume>();
        cart.gates = new[] { Kid(t, "GateL", -2), Kid(t, "GateR", 2) };
        cart.middleBlocker = new GameObject("MiddleBlocker");
        cart.teamNum = team;
        // The seat jump rises to 2 at half time and ends at 1.
        cart.sheepJumpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 2), new Keyframe(1, 1));
        var f = new GameObject("Floaty");
        f.AddComponent<Rigidbody>(); f.AddComponent<TextMeshPro>(); f.AddComponent<SheepDeathUIFloaty>();
        // Clones of this prefab are found by the name "Floaty(Clone)".
        cart.floatyScorePrefab = Host.Prefab(f);
        Host.Step();
    }

    int Score(int team) => pm.GetTeams()[team].scoreController.GetScore();
    /// <summary>
    /// Calls the named handler directly with the other object's collider, so the trigger fires
    /// wherever the objects stand.
    /// </summary>
    static void Send(GameObject to, string msg, GameObject other) => to.SendMessage(msg, other.GetComponent<Collider>());
    void Enter(params int[] ids) { foreach (var i in ids) Send(catchment, "OnTriggerEnter", fm.flock[i]); }
    void Goal(params int[] ids) { Enter(ids); Host.Step(); Host.Step(); } // caught, then the floater shows
    GameObject Seat(int i) => cart.transform.Find("Sheep" + i).gameObject;
    /// <summary>
    /// Renaming the found clone keeps the next call from returning it again.
    /// </summary>
    static TextMeshPro Floaty(string rename = null)
    {
        var f = GameObject.Find("Floaty(Clone)");
        if (rename != null) f.name = rename;
        return f.GetComponent<TextMeshPro>();
    }

    [Fact]
    public void ThreeSheepScoreThenTheCartDrivesOutAndBack()
    {
        Scene(1);
        // Two sheep in one frame score 2 for the cart's team, destroy flock sheep 0 and set the
        // seat animators running.
        Goal(0, 1);
        Assert.Equal(2, Score(1));
        Assert.False(fm.flock[0]);
        Assert.Equal("Base Layer.Run", Seat(2).GetComponent<Animator>().state);
        Assert.Equal(100, Seat(1).GetComponent<Animator>().GetFloat("Speed"));
        var first = Floaty("First");
        Assert.Equal("+2", first.text);
        // Team 1's floater is tinted with a red channel of 150/255.
        Assert.Equal(150f / 255, first.color.r, 3);

        // After 1.5 s the first seat is idle at its home and the floater has drifted past x = 30.
        Host.Run(1.5f);
        Assert.Equal("Base Layer.Idle", Seat(1).GetComponent<Animator>().state);
        Assert.Equal(new Vector3(31, 2, 0), Seat(1).transform.position);
        Assert.True(first.transform.position.x > 30);
        Goal(2);
        Assert.Equal(3, Score(1));
        Assert.Equal("+1", Floaty().text);
        Assert.True(Seat(3).activeSelf);
        // Team 1's goals log the team_two sounds, one per sheep, then the cart and gate sounds, in
        // that order.
        Assert.Equal(new[] { "PlayOneShot event:/game/football/goal_team_two_1", "PlayOneShot event:/game/football/goal_team_two_2",
            "PlayOneShot event:/game/football/goal_team_two_3", "PlayOneShotAttached event:/game/football/cart",
            "PlayOneShot event:/game/football/gate" }, RuntimeManager.log.FindAll(l => l.Contains("football")));
        // While the cart is away the middle blocker is tagged bounds and the catchment is switched
        // off.
        Assert.Equal("bounds", cart.middleBlocker.tag);
        Assert.False(catchment.activeSelf);

        // 7.9 s later the cart is at x = 5, 25 units out, with turned wheels and the first gate at
        // 270 degrees.
        Host.Run(7.9f);
        Assert.Equal(5, cart.transform.position.x, 1);
        Assert.NotEqual(0, cart.transform.Find("Wheel_L").rotation.eulerAngles.z, 1);
        Assert.Equal(270, cart.gates[0].transform.rotation.eulerAngles.y, 1);
        // 4 s on the seats are hidden again and the gate and blocker are restored, but the
        // catchment stays off until the cart is back at x = 30.
        Host.Run(4);
        Assert.False(Seat(1).activeSelf);
        Assert.Equal("Untagged", cart.middleBlocker.tag);
        Assert.Equal(0, cart.gates[0].transform.rotation.eulerAngles.y, 1);
        Assert.False(catchment.activeSelf);
        Host.Run(3.6f);
        Assert.True(catchment.activeSelf);
        Assert.Equal(30, cart.transform.position.x, 2);
        Assert.Empty(Debug.log.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void AFourthSheepInOneFrameWaitsForTheCartToComeBack()
    {
        Scene(0);
        // Only three seats exist, so the fourth sheep stays alive and unscored while the cart is
        // out.
        Goal(0, 1, 2, 3);
        Assert.Equal(3, Score(0));
        Assert.True(fm.flock[3]);
        var f = Floaty();
        Assert.Equal("+3", f.text);
        Assert.Equal(189f / 255, f.color.r, 3);
        Assert.Contains("PlayOneShot event:/game/football/goal_team_one_3", RuntimeManager.log);
        Host.Run(7.9f);
        // Team 0's cart goes the other way, 25 units out to x = 55.
        Assert.Equal(55, cart.transform.position.x, 1);
        Assert.True(f.transform.position.x < 30);
        // Once the cart has returned the waiting sheep is caught, scoring 4 and filling only the
        // first seat.
        Host.Run(7.6f);
        Assert.Equal(4, Score(0));
        Assert.False(fm.flock[3]);
        Assert.True(Seat(1).activeSelf);
        Assert.False(Seat(2).activeSelf);
    }

    [Fact]
    public void TheCatchmentCountsSheepBodiesThatStayIn()
    {
        Scene(0);
        var vol = catchment.GetComponent<SheepCounterVolume>();
        var sheep = fm.flock[0].GetComponent<SheepController>();
        fm.flock[1].GetComponent<SheepController>().SetTeam(pm.GetTeams()[1]);
        fm.flock[2].GetComponent<Collider>().isTrigger = true;
        Send(catchment, "OnTriggerEnter", pm.GetPlayers()[0].gameObject);
        Enter(0, 1, 2);
        Assert.Equal(1, vol.GetCount(0));
        Assert.Equal(1, vol.GetCount(1));
        Assert.True(sheep.inGrassZone);
        Assert.Equal(2, vol.getTheSheep().Count);
        // A sheep leaving before the next frame is taken off the count and out of the grass zone,
        // so it survives while sheep 1 scores 1 for the cart's team 0.
        Send(catchment, "OnTriggerExit", fm.flock[0]);
        Assert.Equal(0, vol.GetCount(0));
        Assert.False(sheep.inGrassZone);
        Host.Step();
        Assert.True(fm.flock[0]);
        Assert.Equal(1, Score(0));
        Assert.Equal(0, vol.GetCount(1));

        var rb = fm.flock[0].GetComponent<Rigidbody>();
        var v = rb.velocity;
        // OnTriggerStay leaves the velocity alone until shouldAddForce is set, then pushes the
        // sheep toward -x.
        Send(catchment, "OnTriggerStay", fm.flock[0]);
        Assert.Equal(v, rb.velocity);
        vol.shouldAddForce = true;
        Send(catchment, "OnTriggerStay", fm.flock[0]);
        Assert.True(rb.velocity.x < v.x);
    }

    [Fact]
    public void TheHogMeterFillsOnlyForItsTeamAndDrainsWhenLeft()
    {
        Scene(0);
        var hog = new GameObject("Goal0").AddComponent<FootballGoalHogDissuasionController>();
        GameObject own = pm.GetPlayers()[0].gameObject, other = pm.GetPlayers()[1].gameObject;
        Host.Step();
        int Anvils() => Debug.log.FindAll(l => l == "Spawning an anvil....").Count;
        // The other team's dog stays 6 s without an anvil.
        Send(hog.gameObject, "OnTriggerEnter", other);
        Host.Run(6);
        Assert.Equal(0, Anvils());
        Send(hog.gameObject, "OnTriggerEnter", own);
        Host.Run(3);
        // The own dog's first 3 s are lost after 1 s away, since the re-entry again needs between
        // 2.9 and 3.1 s for the first anvil, and a further 4.8 to 5.1 s for the second.
        Send(hog.gameObject, "OnTriggerExit", own);
        Send(hog.gameObject, "OnTriggerExit", other);
        Host.Run(1);
        Send(hog.gameObject, "OnTriggerEnter", own);
        Host.Run(2.9f);
        Assert.Equal(0, Anvils());
        Host.Run(0.2f);
        Assert.Equal(1, Anvils());
        Host.Run(4.8f);
        Assert.Equal(1, Anvils());
        Host.Run(0.3f);
        Assert.Equal(2, Anvils());
    }
}
