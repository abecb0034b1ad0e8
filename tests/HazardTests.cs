/*
 * Exercises falling drops, repeat spawners, pace managers, bombs, boulders and kill volumes in the
 * engine test host. Prefab helpers build minimal prefabs, such as a drop with a target and dust
 * ring, or a boulder group of three children. They also build spawners whose probability curve
 * runs linearly from a wait to twice that wait. Round builds one dog and no sheep, while Field
 * builds two dogs, six sheep and the objects hazards reach. Collisions and triggers are delivered
 * by SendMessage, and TakeNext walks through spawned clones by renaming each one it finds. Sheep
 * deaths are counted from logged FMOD one-shots.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = GameManager.GameMode;

public class HazardTests : EngineTest
{
    FlockManager flock;
    PlayerManager players;

    static GameObject Prefab(string name, params System.Type[] types) => Host.Prefab(new GameObject(name, types));

    static FallingPowerupContainer Crate() => DropPrefab<FallingPowerupContainer>("Crate");

    static T DropPrefab<T>(string name) where T : FallingObject
    {
        // The drop carries a rigidbody, box collider and the hazard component, with its target and
        // dust ring set before it is returned.
        var drop = Prefab(name, typeof(Rigidbody), typeof(BoxCollider), typeof(T)).GetComponent<T>();
        drop.target = Prefab("Target");
        drop.dustRing = Prefab("Dust", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // Boost is content 0 and Lure content 1, which the loot check in the drop test relies on.
        if (drop is FallingPowerupContainer crate) crate.powerupPrefabs = new[] { Prefab("Boost"), Prefab("Lure") };
        return drop;
    }

    static GameObject BoulderPrefab()
    {
        // Tests find the clone by the root name "Boulders" and reach the rigidbody of the
        // "Boulder" child through GetComponentInChildren.
        var root = Prefab("Boulders");
        var parts = new[]
        {
            new GameObject("Boulder", typeof(Rigidbody), typeof(BoxCollider), typeof(Boulder)) { tag = "boulder" },
            new GameObject("Trail", typeof(ParticleSystem)),
            new GameObject("Dust", typeof(ParticleSystem)),
        };
        foreach (var part in parts) part.transform.parent = root.transform;
        return root;
    }

    static S FuzzySpawner<S>(float wait, params Component[] items) where S : FuzzyRepeatSpawner
    {
        var spawner = new GameObject("S").AddComponent<S>();
        spawner.items = items.Select(item => item.gameObject).ToArray();
        spawner.zMax = 10;
        spawner.xMax = 10;
        // Both sides span 10, and the wait curve goes from wait to 2 × wait; a wait of 2 gives
        // draws between 2 and 4 s.
        spawner.probabilityCurve = AnimationCurve.Linear(0, wait, 1, wait * 2);
        return spawner;
    }

    // A round with a dog and no sheep, which its score does not end.
    static GameManager Round(Mode mode, float countdown = 3)
    {
        var gm = Scenes.Game(mode);
        gm.countdownSeconds = countdown;
        gm.GAME_END_SCORE = -1;
        Scenes.Players(1);
        return gm;
    }

    // A round of two dogs and six sheep, three a team, with what hazards reach: the bomb queue, the damage flash, the camera.
    GameManager Field(Mode mode, float countdown = 0)
    {
        PlayerPrefs.SetInt(PlayerPrefsKeys.PLAYER_TWO_ACTIVE, 1);
        Scenes.Input();
        var gm = Scenes.Game(mode);
        gm.countdownSeconds = countdown;
        players = Scenes.Players(2);
        flock = Scenes.Flock(6);
        Scenes.Camera();
        new GameObject("ExplosionQueuer", typeof(ExplosionQueuer));
        new GameObject("DamageFlash", typeof(Image), typeof(DamageFlash));
        Host.Step();
        return gm;
    }

    /// <summary>
    /// Places a flock sheep on the ground plane at y = 0 and returns it.
    /// </summary>
    GameObject Sheep(int id, float x, float z = 0)
    {
        flock.flock[id].transform.position = new Vector3(x, 0, z);
        return flock.flock[id];
    }

    int Score(int team) => players.GetTeams()[team].scoreController.GetScore();
    /// <summary>
    /// Counts every exact SHEEP_DEATH one-shot logged since the last host reset.
    /// </summary>
    static int Deaths => FMODUnity.RuntimeManager.log.FindAll(line => line == "PlayOneShot " + FMODPaths.SHEEP_DEATH).Count;
    /// <summary>
    /// A collision with a fresh object named Ground stands in for the drop hitting the floor.
    /// </summary>
    static void Land(Component drop) => drop.gameObject.SendMessage("OnCollisionEnter", new Collision(new GameObject("Ground")));

    static Bomb NewBomb(float x, float fuse)
    {
        var bomb = new GameObject("Bomb").AddComponent<Bomb>();
        bomb.transform.position = new Vector3(x, 0, 0);
        bomb.blastRadius = 2;
        bomb.fuse = fuse;
        return bomb;
    }

    // The oldest live object of that name, renamed so the next call finds a newer one.
    static Transform TakeNext(string name)
    {
        var found = GameObject.Find(name);
        if (found) found.name = "seen";
        return found?.transform;
    }

    [Fact]
    public void FuzzyWaitsCountWhilePlayingDebugKeysForce()
    {
        Round(Mode.ENDLESS);
        var anvil = DropPrefab<AnvilController>("Anvil");
        var anvils = FuzzySpawner<FuzzyRepeatSpawner>(2, anvil);
        // A 3 s countdown plus a first wait of 2 to 4 s means nothing by 4.9 s and one anvil by
        // 7.1 s.
        Host.Run(4.9f);
        Assert.Null(GameObject.Find("Anvil(Clone)"));
        Host.Run(2.2f);
        Assert.NotNull(TakeNext("Anvil(Clone)"));

        var debug = new GameObject("D").AddComponent<EndlessDebugDropSpawner>();
        debug.anvilSpawner = anvils;
        anvils.enabled = false;
        Host.SetKey(KeyCode.I, true);
        Host.Run(0.03f);
        Assert.NotNull(GameObject.Find("Anvil(Clone)"));
    }

    [Fact]
    public void SpawnersKeepTableRingSpacingAndTimes()
    {
        var anchor = DropPrefab<AnvilController>("Anchor");
        anchor.isAnchor = true;
        var timed = new GameObject("S").AddComponent<FixedTimeSpawner>();
        timed.items = new[] { anchor.gameObject, Crate().gameObject };
        timed.itemSpawnProb = new[] { 0.3f, 0.7f };
        timed.minRadius = 5;
        timed.maxRadius = 10;
        timed.minDistFromLast = 4;
        timed.lookBack = 3;
        // Sixty zero spawn times are all due at once, and the loop expects one drop in each step.
        timed.SpawnTimes = new float[60];
        var repeat = new GameObject("R").AddComponent<RepeatSpawner>();
        repeat.transform.position = new Vector3(5, 0, 7);
        repeat.items = new[] { Prefab("Box") };
        repeat.RepeatEvery = 0.41f;
        repeat.ShouldSpawnAtZero = true;

        var seen = new Vector3[60];
        int anchors = 0, lastContains = -1;
        for (int i = 0; i < 60; i++) {
            Host.Step();
            var dropped = TakeNext("Anchor(Clone)");
            // A missing clone converts to false, so the branch falls back to finding a crate.
            bool isAnchor = dropped;
            if (isAnchor) anchors++;
            else
            {
                dropped = TakeNext("Crate(Clone)");
                int contains = dropped.GetComponent<FallingPowerupContainer>().GetContains();
                // A crate never holds the same content as the crate before it.
                Assert.NotEqual(lastContains, contains);
                lastContains = contains;
            }
            // Anchors are expected to face level, and crates almost straight up.
            Assert.Equal(isAnchor ? 0 : 0.996f, dropped.forward.y, 2);
            // Offsets are taken from the point 60 above the origin, which must lie within the 5 to
            // 10 ring, with float tolerance.
            var offset = dropped.position - 60 * Vector3.up;
            seen[i] = offset;
            Assert.InRange(offset.magnitude, 4.99f, 9.01f);
            // lookBack 3 means each drop stays at least 4 from the previous three.
            for (int j = Mathf.Max(0, i - 3); j < i; j++) Assert.True((seen[j] - offset).magnitude >= 4);
        }
        // Sixty draws at 0.3 average 18 anchors; the range allows for chance.
        Assert.InRange(anchors, 10, 26);
        // The repeat spawner parents its spawns under itself at its own position, with three by
        // the end of the loop.
        Assert.Equal(3, repeat.transform.childCount);
        Assert.Equal(new Vector3(5, 0, 7), repeat.transform.GetChild(2).position);
    }

    [Fact]
    public void BombsFlyInBouldersAvoidOpposingLanes()
    {
        Round(Mode.ENDLESS, 0);
        // A wait of 0 makes both curves flat at 0, so after the first 0.03 s each step yields one
        // bomb and one boulder group.
        FuzzySpawner<FuzzyRepeatBombSpawner>(0, Prefab("Bomb", typeof(Rigidbody), typeof(Bomb)).transform);
        FuzzySpawner<FuzzyRepeatBoulderSpawner>(0, BoulderPrefab().transform);
        var centre = new Vector3(0, 1.5f, 55.6f);
        Vector3 lastStart = default, lastVelocity = default;
        Host.Run(0.03f);
        for (int i = 0; i < 300; i++) {
            Host.Step();
            var bomb = TakeNext("Bomb(Clone)");
            var bombVelocity = bomb.GetComponent<Rigidbody>().velocity;
            var flight = new Vector3(bombVelocity.x, 0, bombVelocity.z).normalized;
            // A bomb's horizontal velocity points straight at the centre (0, 1.5, 55.6).
            Assert.Equal(1, Vector3.Dot(flight, (centre - bomb.position).normalized), 3);

            var boulders = TakeNext("Boulders(Clone)");
            var start = boulders.position;
            var velocity = boulders.GetComponentInChildren<Rigidbody>().velocity;
            bool alongZ = velocity.z != 0;
            // A boulder starts on the edge it rolls away from: z = 90 moving -z, z = 20 moving +z,
            // x = -38 moving +x, x = 38 moving -x.
            float edge = velocity.z < 0 ? 90f : velocity.z > 0 ? 20f : velocity.x > 0 ? -38f : 38f;
            Assert.Equal(edge, alongZ ? start.z : start.x);
            // Two boulders in a row on the same axis, moving opposite ways, start at least 1 apart
            // across the lane.
            if (velocity == -lastVelocity) Assert.True(Mathf.Abs(alongZ ? start.x - lastStart.x : start.z - lastStart.z) >= 1);
            lastStart = start;
            lastVelocity = velocity;
        }

        // Predators land on the ring of radius 50 around the centre, at its height.
        FuzzySpawner<FuzzyRepeatPredatorSpawner>(0, Prefab("Predator").transform);
        Host.Run(0.03f);
        for (int i = 0; i < 30; i++) {
            Host.Step();
            var predator = TakeNext("Predator(Clone)").position;
            var offset = predator - centre;
            Assert.Equal(50f, new Vector2(offset.x, offset.z).magnitude, 3);
            Assert.Equal(1.5f, predator.y);
        }
    }

    /// <summary>
    /// One digit per spawner in order, e.g. "110" for anvils and bombs on with boulders off.
    /// </summary>
    static string Enabled(FuzzyRepeatSpawner[] spawners) => string.Concat(spawners.Select(spawner => spawner.enabled ? 1 : 0));

    /// <summary>
    /// Rounds to three places so the expected curve values can be compared exactly.
    /// </summary>
    static float CurveKey(FuzzyRepeatSpawner spawner, int index) => (float)System.Math.Round(spawner.probabilityCurve.keys[index].value, 3);

    [Fact]
    public void PaceManagersSwitchAndTightenByWave()
    {
        // The huge countdown keeps the round from reaching its playing state during the test.
        Round(Mode.ENDLESS, 1e6f);
        var endless = new GameObject("E").AddComponent<EndlessPaceManager>();
        var timeTrial = new GameObject("T").AddComponent<TimeTrialPaceManager>();
        endless.anvilSpawner = FuzzySpawner<FuzzyRepeatSpawner>(3);
        endless.bombSpawner = FuzzySpawner<FuzzyRepeatBombSpawner>(4);
        endless.boulderSpawner = FuzzySpawner<FuzzyRepeatBoulderSpawner>(4);
        timeTrial.anvilSpawner = FuzzySpawner<FuzzyRepeatSpawner>(3);
        timeTrial.bombSpawner = FuzzySpawner<FuzzyRepeatBombSpawner>(4);
        timeTrial.boulderSpawner = FuzzySpawner<FuzzyRepeatBoulderSpawner>(4);
        var endlessSet = new FuzzyRepeatSpawner[] { endless.anvilSpawner, endless.bombSpawner, endless.boulderSpawner };
        var trialSet = new FuzzyRepeatSpawner[] { timeTrial.anvilSpawner, timeTrial.bombSpawner, timeTrial.boulderSpawner };
        string[] endlessWaves = "100 010 110 001 101 110 101 110 101 110 111".Split();
        string[] timeTrialWaves = "100 010 110 001 101 110 101 110 111".Split();

        for (int i = 1; i < 56; i++) {
            Host.Run(5, 0.5f);
            // Each pass adds 5 s: the endless row moves every 5 passes (25 s) up to entry 10, the
            // trial row every 3 passes (15 s) up to entry 8; at i = 6 that gives "010" + "110".
            string expected = endlessWaves[Mathf.Min(i / 5, 10)] + timeTrialWaves[Mathf.Min(i / 3, 8)];
            Assert.Equal(expected, Enabled(endlessSet) + Enabled(trialSet));
            // By 30 s the endless anvil curve has tightened from 3 to 6 down to 2.8 to 5.3, and
            // the trial anvil curve's end to 4.4.
            if (i == 6) Assert.Equal(new[] { 2.8f, 5.3f, 4.4f }, new[] { CurveKey(endlessSet[0], 0), CurveKey(endlessSet[0], 1), CurveKey(trialSet[0], 1) });
            if (i == 50) Assert.Equal(new[] { 1f, 6f, 4f }, new[] { CurveKey(endlessSet[0], 1), CurveKey(endlessSet[2], 1), CurveKey(trialSet[1], 1) });
        }
    }

    [Fact]
    public void ADropMarksItsSpotAnAnvilStunsADogSparingItsSheepOrLootDrops()
    {
        Field(Mode.SPLIT_VS, 1e6f);
        var cam = Camera.main.transform;
        var dog = players.GetPlayers()[0].gameObject;
        // Placing a sheep 1 to the dog's side checks that a hit on the dog spares it.
        var sheep = Sheep(0, dog.transform.position.x + 1, dog.transform.position.z);
        var onDog = Object.Instantiate(DropPrefab<AnvilController>("Anvil"), new Vector3(2, 60, 3), Quaternion.identity);
        var onGround = Object.Instantiate(Crate(), new Vector3(-4, 60, 0), Quaternion.identity);
        Host.Run(1);
        var mark = onDog.target.transform;
        // The mark is placed under the drop at y = 0.1, and its scale is checked with the red
        // target sound.
        Assert.Equal(new Vector3(2, 0.1f, 3), mark.position);
        Assert.Equal(1.15f, mark.localScale.x, 3);
        Assert.Contains("PlayOneShot event:/game/target/red", FMODUnity.RuntimeManager.log);

        onDog.transform.position = dog.transform.position;
        onDog.gameObject.SendMessage("OnCollisionEnter", new Collision(dog));
        Host.Step();
        Assert.True(dog.GetComponent<PlayerController>().IsStunned());
        // Team 0 still has all three sheep, so its score stays 3, while the anvil and its mark are
        // both gone.
        Assert.True(sheep && Score(0) == 3);
        Assert.False(onDog || mark);
        Assert.True(GameObject.Find("Dust(Clone)").GetComponent<ParticleSystem>().isPlaying);
        // The camera has moved off the origin on impact and is expected back at zero 1 s after the
        // crate lands.
        Assert.NotEqual(Vector3.zero, cam.position);

        Land(onGround);
        Host.Step();
        string loot = onGround.GetContains() == 0 ? "Boost(Clone)" : "Lure(Clone)";
        Assert.Equal(new Vector3(-4, 0, 0), GameObject.Find(loot).transform.position);
        Host.Run(1);
        Assert.Equal(Vector3.zero, cam.position);
    }

    [Fact]
    public void BoulderCarriesFlatSheepKillVolumesTakeTags()
    {
        var rock = Object.Instantiate(BoulderPrefab()).transform;
        var ball = rock.Find("Boulder");
        rock.position = new Vector3(1.5f, 1, 50);
        ball.localScale = new Vector3(2, 2, 2);
        var sheep = new GameObject("Flat", typeof(BoxCollider), typeof(MeshFilter), typeof(FlatSheepController));
        sheep.transform.position = new Vector3(0, 1, 50);
        var mesh = new Mesh();
        var rolled = Prefab("R", typeof(MeshFilter));
        sheep.GetComponent<FlatSheepController>().rolledMesh = rolled;
        rolled.GetComponent<MeshFilter>().sharedMesh = mesh;
        var bush = new GameObject("Bush", typeof(BoxCollider)) { tag = "foliage" }.GetComponent<Collider>();
        var kill = new GameObject("Kill").AddComponent<KillVolume>();
        kill.tag = "boulder";
        Host.Step();

        sheep.SendMessage("OnTriggerEnter", bush);
        sheep.SendMessage("OnCollisionEnter", new Collision(ball.gameObject));
        Host.Step();
        // The bush is destroyed on contact, and the boulder hit turns off the sheep's collider and
        // swaps in the rolled mesh.
        Assert.False(bush || sheep.GetComponent<BoxCollider>().enabled);
        Assert.Same(mesh, sheep.GetComponent<MeshFilter>().mesh);
        Assert.Equal(0.41f, sheep.transform.position.x, 3);
        ball.GetComponent<Boulder>().Fire(Vector3.forward * 2, 3);
        Host.Run(1);
        // After firing, the carried sheep has moved 3 along z with the boulder.
        Assert.Equal(53, sheep.transform.position.z, 3);

        // A kill volume tagged boulder destroys the whole group and the sheep on it; retagged
        // Sheep, it destroys a collider tagged Sheep.
        kill.gameObject.SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
        Host.Step();
        Assert.False(rock || sheep);
        var other = new GameObject("Sheep", typeof(BoxCollider)) { tag = "Sheep" }.GetComponent<Collider>();
        kill.tag = "Sheep";
        kill.gameObject.SendMessage("OnTriggerEnter", other);
        Host.Step();
        Assert.False(other);
    }

    [Fact]
    public void HazardsKillATeamsSheepUntilItsScoreEndsASplitRound()
    {
        var gm = Field(Mode.SPLIT_VS);
        var anvil = Object.Instantiate(DropPrefab<AnvilController>("Anvil"), new Vector3(-10, 1, 0), Quaternion.identity);
        anvil.floaterPrefab = Prefab("Floaty", typeof(Rigidbody), typeof(TextMeshPro), typeof(SheepDeathUIFloaty));
        var bomb = NewBomb(-20, 0);
        Host.Step();
        Assert.Equal(GameManager.State.PLAYING, gm.GetGameState());
        // Sheep 0, 2 and 4 are all team 0's, so losing them drops its score from 3 to 0 and ends
        // the split round.
        Sheep(0, -10);
        Sheep(2, -11);
        Sheep(4, -19);
        Land(anvil);
        Land(bomb);
        Host.Step();
        Host.Step();
        Assert.Equal(GameManager.State.ENDING, gm.GetGameState());
        Assert.Equal((0, 3, 3), (Score(0), Score(1), Deaths));
        // The anvil's floater shows -2 for the two sheep it squashed.
        Assert.Equal("-2", GameObject.Find("Floaty(Clone)").GetComponent<TextMeshPro>().text);
        Assert.True(GameObject.Find("DamageFlash").GetComponent<Image>().color.a > 0);
        Assert.Equal(new Vector3(-10, 0, 0), TakeNext("Squashed(Clone)").position);
        Assert.Equal(new Vector3(-11, 0, 0), TakeNext("Squashed(Clone)").position);
        // The bomb at x = -20 throws the ragdoll of the sheep at -19 toward +x.
        Assert.True(TakeNext("Ragdoll(Clone)").GetComponent<Rigidbody>().velocity.x > 1);
    }

    [Fact]
    public void ASheepDiesOnceAndInFootballItsTeamKeepsTheScore()
    {
        Field(Mode.SPLIT_VS);
        var boulder = Object.Instantiate(BoulderPrefab()).transform.Find("Boulder").gameObject;
        var kill = new GameObject("Kill").AddComponent<KillVolume>();
        kill.tag = "sheep";
        Host.Step();
        var sheep = flock.flock[0];
        // Sheep 0 is hit by a boulder and reaches the kill volume in the same frame, yet only one
        // death counts, plus one for sheep 2.
        boulder.SendMessage("OnCollisionEnter", new Collision(sheep));
        kill.gameObject.SendMessage("OnTriggerEnter", sheep.GetComponent<Collider>());
        kill.gameObject.SendMessage("OnTriggerEnter", flock.flock[2].GetComponent<Collider>());
        Host.Step();
        Assert.Equal((1, 2), (Score(0), Deaths));
        Assert.False(sheep);
        Assert.NotNull(TakeNext("Squashed(Clone)"));
        Assert.Contains("PlayOneShot " + FMODPaths.SHEEP_BOULDERISE, FMODUnity.RuntimeManager.log);

        // Host.Reset clears the first scene so the football field starts fresh.
        Host.Reset();
        Field(Mode.FOOTBALL);
        kill = new GameObject("Kill").AddComponent<KillVolume>();
        kill.tag = "sheep";
        Host.Step();
        sheep = flock.flock[1];
        kill.gameObject.SendMessage("OnTriggerEnter", sheep.GetComponent<Collider>());
        Host.Step();
        Assert.False(sheep);
        // In football a killed sheep leaves both scores at 0 and logs no death sound.
        Assert.Equal((0, 0, 0), (Score(0), Score(1), Deaths));
    }

    [Fact]
    public void LandedBombsWaitForTheFuseThenBlowTogether()
    {
        Field(Mode.SPLIT_VS, 1e6f);
        // With a blast radius of 2, sheep 0 is 1 from the early bomb, sheep 1 is 0.5 from the late
        // one, and sheep 2 is 3 away.
        GameObject near = Sheep(0, -9), shaken = Sheep(2, -13), other = Sheep(1, 10.5f);
        Bomb early = NewBomb(-10, 1), late = NewBomb(10, 1);
        Land(early);
        Host.Run(0.5f);
        Land(late);
        Host.Run(0.45f);
        Assert.True(early && late && near && other);
        // Both bombs go off between 0.95 and 1.05 s, the early one's fuse, though the late one
        // landed 0.5 s after.
        Host.Run(0.1f);
        Assert.False(early || late || near || other);
        Assert.True(shaken && shaken.GetComponent<SheepController>().spooked > 0);
        Assert.NotNull(TakeNext("Ragdoll(Clone)"));
    }

    [Fact]
    public void AnvilDropperDropsOnCooldownStickPushes()
    {
        Scenes.Input();
        var ready = new GameObject("p1FireIndicator");
        var dropper = new GameObject("D", typeof(Rigidbody), typeof(AnvilSpawnPlayer)).GetComponent<AnvilSpawnPlayer>();
        dropper.transform.position = new Vector3(4, 0, 6);
        dropper.player = 1;
        dropper.items = new[] { Prefab("Anvil") };
        new GameObject("Renderer").transform.parent = dropper.transform;
        Host.Step();
        Assert.True(ready.activeSelf);

        Host.SetKey(KeyCode.Space, true);
        Host.Step();
        Assert.False(ready.activeSelf);
        // The anvil appears 50 above the dropper.
        Assert.Equal(new Vector3(4, 50, 6), TakeNext("Anvil(Clone)").position);
        // Holding Space for 1.95 s more drops nothing; the indicator returns 0.1 s after release.
        Host.Run(1.95f);
        Assert.Null(GameObject.Find("Anvil(Clone)"));
        Host.SetKey(KeyCode.Space, false);
        Host.Run(0.1f);
        Assert.True(ready.activeSelf);

        Host.SetKey(KeyCode.D, true);
        Host.Run(1);
        Assert.Equal(200, dropper.GetComponent<Rigidbody>().velocity.x, 3);
    }
}
