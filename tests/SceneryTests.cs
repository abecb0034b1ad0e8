/*
 * Exercises scene components under xUnit by building game objects, advancing the engine host with
 * Host.Step or Host.Run, and then asserting on transforms, lifetimes, counters and files. Make
 * creates a positioned object that carries one component, Near compares vectors within a
 * tolerance, and Send delivers trigger callbacks by hand with another object's collider. Score
 * tests wrap their bodies in InTemp so the save and log files land in a throwaway directory.
 * Sprinkle and Body build the fixtures that the sprinkler, ragdoll and trigger tests share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SceneryTests : EngineTest
{
    /// <summary>
    /// Ring is private and is reached only by name through SendMessage from a TriggerVolume, so
    /// rung counts each broadcast that arrives.
    /// </summary>
    public class Bell : MonoBehaviour { public int rung; void Ring() => rung++; }

    /// <summary>
    /// Returns the added component, not the object, so callers reach the object through gameObject
    /// or transform.
    /// </summary>
    static T Make<T>(string name, float x = 0, float y = 0, float z = 0) where T : Component
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The failure message prints got as comma-separated x, y and z.
    /// </summary>
    static void Near(Vector3 want, Vector3 got, float tol = 0.05f) => Assert.True((want - got).magnitude < tol, got.x + "," + got.y + "," + got.z);

    /// <summary>
    /// Every component on vol's object gets the named callback, with the other object's Collider as
    /// argument; Body gives test objects a BoxCollider for this.
    /// </summary>
    static void Send(Component vol, string msg, GameObject other) => vol.gameObject.SendMessage(msg, other.GetComponent<Collider>());

    // ScoresPersister's files sit in the working directory: run in a fresh temp one.
    static void InTemp(Action run)
    {
        // The old directory is captured before switching, so the finally block can restore it.
        string old = Directory.GetCurrentDirectory(), dir = Directory.CreateTempSubdirectory("scores").FullName;
        Directory.SetCurrentDirectory(dir);
        // The directory is restored before the temp directory is deleted, so the process is not
        // sitting inside the directory being removed.
        try { run(); }
        finally { Directory.SetCurrentDirectory(old); Directory.Delete(dir, true); }
    }

    [Fact]
    public void ALevelsScoreIsSavedAndLoggedUnderThatLevel() => InTemp(() =>
    {
        var sp = Make<ScoresPersister>("ScoresPersister");
        // One step runs the component's startup before anything is read; a level with no saved
        // score reads as 0.
        Host.Step();
        Assert.Equal(0, sp.GetScore(2));
        sp.SaveIfBetter(2, 40);
        sp.WriteToScoreLog(2, 40);
        Assert.Equal(40, sp.GetScore(2));
        // Each log line has the form "lvl<level>: <score>".
        Assert.Equal(new[] { "lvl2: 40" }, File.ReadAllLines("scoresLog.txt"));
    });

    [Fact]
    public void OnlyABetterScoreReplacesTheBestForceSaveOverwritesAndTheLogAppends() => InTemp(() =>
    {
        var sp = Make<ScoresPersister>("ScoresPersister");
        sp.SaveIfBetter(1, 30);
        // 10 does not beat the stored 30, so level 1 keeps 30.
        sp.SaveIfBetter(1, 10);
        sp.SaveIfBetter(3, 5);
        // Levels are 1-based: level 1 is index 0, level 2 was never saved and reads 0. This is
        // also why GetScore(0) throws below.
        Assert.Equal(new[] { 30, 0, 5 }, sp.loadScores());
        // ForceSave replaces every best, even when lower, and stores them as one comma-separated
        // line.
        sp.ForceSave(new[] { 1, 2, 3 });
        Assert.Equal(new[] { "1,2,3" }, File.ReadAllLines("scores.sav"));
        Assert.Equal(new[] { 1, 2, 3 }, sp.loadScores());
        // Each call appends one line, in call order.
        sp.WriteToScoreLog(1, 30);
        sp.WriteToScoreLog(3, 5);
        Assert.Equal(new[] { "lvl1: 30", "lvl3: 5" }, File.ReadAllLines("scoresLog.txt"));
        Assert.Throws<IndexOutOfRangeException>(() => sp.GetScore(0));
    });

    [Fact]
    public void SceneryFollowsTheCameraTheClockAndItsTarget()
    {
        Scenes.Game(GameManager.GameMode.TIME_TRIAL, 60).GAME_END_SCORE = -1;
        Scenes.Players(1);
        var cam = Scenes.Camera();
        // A tilted camera makes the billboard's copy of its rotation a meaningful check.
        cam.transform.rotation = Quaternion.Euler(50, 30, 0);
        var board = Make<CameraFacingBillboard>("Billboard", 5, 0, 5);
        var blade = Make<WindmillBladeController>("Blade");
        var sun = Make<SunController>("Sun");
        var dawn = sun.transform.rotation = Quaternion.Euler(5, 120, 0);
        var spin = Make<SheepSpinner>("SheepImage");
        var dog = new GameObject("Dog").transform;
        var shadow = Make<FixedRotation>("Shadow", 1, 2, 3);
        shadow.target = dog.gameObject;
        // Locked x and z follow the target while y stays at the shadow's own 2, so the dog at
        // (7,8,9) gives (7,2,9).
        shadow.axisLock = new[] { true, false, true };
        Host.Step();
        dog.position = new Vector3(7, 8, 9);
        Host.Run(0.75f);
        Assert.True(cam.transform.rotation == board.transform.rotation);
        Near(new Vector3(7, 2, 9), shadow.transform.position);
        Assert.InRange(blade.transform.rotation.eulerAngles.x, 22, 24);
        Assert.InRange(spin.transform.rotation.eulerAngles.z, 150, 300);
        // After 0.75 s the sun has left its dawn rotation, but by less than 10 degrees.
        Assert.InRange(Quaternion.Angle(dawn, sun.transform.rotation), 0.1f, 10);
        Host.Run(29.2f);
        // Total time is now 29.95 s, about halfway through the 60-second trial. At 59.95 s the
        // next check expects a different rotation.
        Assert.True(Quaternion.Angle(Quaternion.Euler(68.745f, 19.661f, 0), sun.transform.rotation) < 0.5f);
        Host.Run(30);
        Assert.True(Quaternion.Angle(Quaternion.Euler(21.6f, 69, 0), sun.transform.rotation) < 0.5f);
        // Nothing may have been written to Debug.log during the whole run.
        Assert.Empty(Debug.log);
    }

    [Fact]
    public void APathFollowerWalksItsPointsConsumingThemAndIsGoneAtTheEnd()
    {
        var pts = new GameObject[3];
        for (int i = 0; i < 3; i++) pts[i] = new GameObject("Point" + i);
        pts[1].transform.position = new Vector3(10, 0, 0);
        pts[2].transform.position = new Vector3(10, 0, 5);
        // The points lie at (0,0,0), (10,0,0) and (10,0,5); the cart starts far away at
        // (50,50,50).
        var cart = Make<PathFollower>("Cart", 50, 50, 50);
        cart.path = pts;
        cart.speed = 5;
        cart.consumePath = true;
        Host.Run(1);
        // One second at speed 5 puts the cart 5 units from point 0 along x, so it walks from the
        // first point rather than from its own start.
        Near(new Vector3(5, 0, 0), cart.transform.position, 0.2f);
        float step = 0;
        // The largest single-step move must stay under 0.1, so the turn at point 1 happens without
        // a jump.
        for (int i = 0; i < 90; i++) {
            var was = cart.transform.position;
            Host.Step();
            step = Mathf.Max(step, Vector3.Distance(was, cart.transform.position));
        }
        Assert.True(step < 0.1f);
        Assert.True(pts[0] == null && pts[1] != null);
        // 12.5 units of path gives 10 along x and then 2.5 along z. By then the passed point 0 has
        // been destroyed.
        Near(new Vector3(10, 0, 2.5f), cart.transform.position, 0.3f);
        Host.Run(1);
        // At the end the cart and point 1 are destroyed, while the last point stays.
        Assert.True(cart == null && pts[1] == null && pts[2] != null);
    }

    /// <summary>
    /// Sprinkler at (10,2,0) scatters four rocks at radius 5 with scale 2.
    /// </summary>
    static List<Transform> Sprinkle(PrefabSprinkler.Type type)
    {
        var s = Make<PrefabSprinkler>("Sprinkler", 10, 2, 0);
        s.numObjects = 4;
        s.prefabs = new[] { Host.Prefab(new GameObject("Rock")) };
        s.radius = 5;
        s.scale = Vector3.one * 2;
        s.type = type;
        Host.Step();
        var made = new List<Transform>();
        // Each clone found is renamed, so the next Find returns one not yet collected; the list
        // order is the order Find returned them.
        for (GameObject g; (g = GameObject.Find("Rock(Clone)")) != null; g.name = "Rock" + made.Count) made.Add(g.transform);
        return made;
    }

    [Fact]
    public void SprinklersFillTheCircleEdgeOrDiscTheSameWayForTheSameSeed()
    {
        Make<RandomSeed>("Seed").seed = 7;
        var edge = Sprinkle(PrefabSprinkler.Type.CIRCLE_EDGE);
        // Rock i sits at angle i·90°: rock 0 at (10,2,5), rock 1 at (15,2,0).
        for (int i = 0; i < 4; i++) Near(new Vector3(10 + 5 * MathF.Sin(i * MathF.PI / 2), 2, 5 * MathF.Cos(i * MathF.PI / 2)), edge[i].position);
        Assert.True(edge[0].localScale == Vector3.one * 2);
        var disc = Sprinkle(PrefabSprinkler.Type.CIRCLE_VOLUME);
        // Volume placement keeps every rock at the sprinkler's height and within its radius.
        Assert.All(disc, t => Assert.True(t.position.y == 2 && Vector3.Distance(t.position, new Vector3(10, 2, 0)) <= 5));

        Host.Reset();
        // One draw disturbs the generator before re-seeding with 7. Repeating the same two
        // sprinkles must still give identical disc positions, so the seed alone decides placement.
        UnityEngine.Random.Range(0, 9);
        Make<RandomSeed>("Seed").seed = 7;
        Sprinkle(PrefabSprinkler.Type.CIRCLE_EDGE);
        var again = Sprinkle(PrefabSprinkler.Type.CIRCLE_VOLUME);
        for (int i = 0; i < 4; i++) Assert.True(disc[i].position == again[i].position);
    }

    static GameObject Body(string tag)
    {
        // The tag decides whether the despawn volume treats the body as a ragdoll.
        var go = new GameObject("Ragdoll") { tag = tag };
        go.AddComponent<BoxCollider>();
        go.AddComponent<SheepRagdollController>();
        return go;
    }

    [Fact]
    public void RagdollsGoAfterEightSecondsUnlessTheyLeftADespawnVolume()
    {
        var vol = Make<sheepRadgolDespawnVolume>("DespawnVolume");
        vol.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        // lone never meets the volume, left exits it, and other has the tag "Sheep", not
        // "sheepRagdoll".
        GameObject lone = Body("sheepRagdoll"), left = Body("sheepRagdoll"), other = Body("Sheep");
        Host.Step();
        Send(vol, "OnTriggerExit", left);
        Send(vol, "OnTriggerExit", other);
        Host.Run(7.9f);
        Assert.True(lone != null);
        Host.Run(0.2f);
        // other goes at eight seconds although it exited, because of its tag; left, which exited,
        // survives.
        Assert.True(lone == null && other == null && left != null);
        Host.Run(10);
        // Re-entering restarts the eight-second count: left survives 7.9 s more and is gone by 8.1
        // s.
        Send(vol, "OnTriggerEnter", left);
        Host.Run(7.9f);
        Assert.True(left != null);
        Host.Run(0.2f);
        Assert.True(left == null);
    }

    [Fact]
    public void TriggerVolumesCountTheirTagAndBroadcastOnceOrAfterTheCooldown()
    {
        // The pen counts only "Sheep"-tagged bodies, so dog is ignored.
        GameObject a = Body("Sheep"), b = Body("Sheep"), dog = Body("Player");
        var gate = Make<Bell>("Gate");
        var pen = Make<TriggerVolume>("Pen");
        pen.triggerObject = gate.gameObject;
        pen.triggerFunction = "Ring";
        pen.triggerCount = 2;
        pen.targetTag = "Sheep";
        var timer = Make<Bell>("Timer");
        var clock = Make<TriggerVolume>("Clock");
        clock.triggerObject = timer.gameObject;
        clock.triggerFunction = "Ring";
        // clock is given no tag or count and is never entered; it must stay silent for 0.4 s and
        // then ring 50 to 60 times by 1.4 s.
        clock.triggerCooldown = 0.5f;
        Host.Step();
        Send(pen, "OnTriggerEnter", a);
        Send(pen, "OnTriggerEnter", dog);
        Host.Run(0.4f);
        Assert.Equal(0, gate.rung + timer.rung);
        // The second sheep brings the count to 2, and the gate rings exactly once over the
        // following second.
        Send(pen, "OnTriggerEnter", b);
        Host.Run(1);
        Assert.Equal(1, gate.rung);
        Assert.InRange(timer.rung, 50, 60);
        Send(pen, "OnTriggerExit", a);
        // An exit lowers the count from 2 to 1.
        Assert.Equal(1, pen.GetCount());
    }

    [Fact]
    public void AParticleEffectIsDestroyedOnceItHasPlayedOut()
    {
        var dust = Make<ParticleSystem>("Dust");
        // dust plays on awake and idle never plays. dust must go between 0.9 s and 1.1 s, while
        // idle stays.
        dust.playOnAwake = true;
        dust.gameObject.AddComponent<AutoDestroyParticleSystem>();
        var idle = Make<ParticleSystem>("Idle");
        idle.gameObject.AddComponent<AutoDestroyParticleSystem>();
        Host.Run(0.9f);
        Assert.True(dust != null);
        Host.Run(0.2f);
        Assert.True(dust == null && idle != null);
    }
}
