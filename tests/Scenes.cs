/*
 * Static builders create named objects with the components and field values each test scene needs,
 * and return the main component or object. Dog and Sheep register their objects through
 * Host.Prefab, so managers instantiate copies. Players and Flock call those builders when given no
 * prefabs. Child attaches the named sub-objects that components look up.
 */
using System;
using UnityEngine;

// Lays out the objects a game scene holds, with their inspector values, as Unity's scene load would.
public static class Scenes
{
    public static GameManager Game(GameManager.GameMode mode, int endSeconds = 0)
    {
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.gameMode = mode;
        gm.GAME_END_SECONDS = endSeconds;
        return gm;
    }

    // The menus' JoystickManager, which hands the keyboard to players one and two.
    public static JoystickManager Input() => new GameObject("JoystickManager").AddComponent<JoystickManager>();

    public static GameObject Dog(string name = "Doggo")
    {
        var dog = new GameObject(name) { tag = "Player" };
        dog.AddComponent<Rigidbody>();
        dog.AddComponent<CapsuleCollider>();
        dog.AddComponent<PlayerController>();
        Child(dog.transform, "SheepRelativePosition");
        // The result of Host.Prefab is returned, not the object built above.
        return Host.Prefab(dog);
    }

    public static PlayerManager Players(int numTeams, params GameObject[] dogs)
    {
        var pm = new GameObject("PlayerManager").AddComponent<PlayerManager>();
        pm.numTeams = numTeams;
        // With no dogs passed, one default Dog prefab is used.
        pm.playerPrefabs = dogs.Length > 0 ? dogs : new[] { Dog() };
        pm.spawnPoints = new Transform[4];
        // Four spawn points are always made, at x = -15, -5, 5 and 15 with z = -20, whatever
        // numTeams is.
        for (int i = 0; i < 4; i++) {
            pm.spawnPoints[i] = new GameObject("Spawn" + i).transform;
            pm.spawnPoints[i].position = new Vector3(-15 + 10 * i, 0, -20);
        }
        return pm;
    }

    public static GameObject Sheep()
    {
        // The tag is lowercase "sheep", while the layer is looked up by the name "Sheep".
        var sheep = new GameObject("Sheep") { tag = "sheep", layer = LayerMask.NameToLayer("Sheep") };
        sheep.AddComponent<Rigidbody>();
        sheep.AddComponent<CapsuleCollider>();
        sheep.AddComponent<CapsuleCollider>();
        sheep.AddComponent<Animator>();
        sheep.AddComponent<LoopingSound>();
        var sc = sheep.AddComponent<SheepController>();
        sc.SquashedPrefab = Host.Prefab(new GameObject("Squashed", typeof(BoxCollider), typeof(MeshFilter), typeof(FlatSheepController)));
        // The ragdoll copy is tagged "sheepRagdoll", which is the tag the despawn volume tests
        // use.
        sc.RagdollPrefab = Host.Prefab(new GameObject("Ragdoll", typeof(Rigidbody), typeof(SheepRagdollController)) { tag = "sheepRagdoll" });
        // The main module is a struct that writes through to its ParticleSystem, so setting loop
        // on this local changes the child's system.
        var main = Child(sheep.transform, "AttractParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>().main;
        main.loop = true;
        var blob = Child(sheep.transform, "ShadowBlob").transform;
        Child(blob, "Blob");
        Child(blob, "Blob");
        return Host.Prefab(sheep);
    }

    public static FlockManager Flock(int numSheep, float spread = 10)
    {
        var fm = new GameObject("FlockManager").AddComponent<FlockManager>();
        fm.sheepPrefabs = new[] { Sheep() };
        fm.numNeighbours = 4;
        fm.minTeamFlockSplit = 1;
        var spawner = Child(fm.transform, "Spawner", typeof(SheepSpawner)).GetComponent<SheepSpawner>();
        spawner.numSheep = numSheep;
        // spread is used for both axes of the spawn distance.
        spawner.maxDistFromSpawn = new Vector2(spread, spread);
        spawner.minDistFromOtherSheep = new Vector2(1, 1);
        return fm;
    }

    public static Camera Camera()
    {
        // The "MainCamera" tag lets Camera.main find this camera.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<CameraController>();
        return cam.AddComponent<Camera>();
    }

    // A new object under parent (none when null).
    public static GameObject Child(Transform parent, string name, params Type[] components)
    {
        var go = new GameObject(name, components);
        // A null parent leaves the object at the scene root.
        go.transform.parent = parent;
        return go;
    }
}
