/*
 * Makes endless mode harder in 25-second waves by switching which hazard spawners run and lowering
 * values on their probability curves. Update adds up elapsed time and acts only on the frame the
 * wave index changes. It first eases the anvil curve, then applies that wave's spawner mix: bombs
 * in wave 1, anvils back in waves 2 and 4, boulders from wave 3, boulders and bombs taking turns
 * through wave 9, and both together with shrinking curves from wave 10.
 */
using System.Runtime.ConstrainedExecution;
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;
using DG.Tweening;

public class EndlessPaceManager : MonoBehaviour
{
    public FuzzyRepeatSpawner anvilSpawner;
    public FuzzyRepeatBombSpawner bombSpawner;
    public FuzzyRepeatBoulderSpawner boulderSpawner;
    public FuzzyRepeatSpawner[] sheepInABoxSpawners;
    
    public GameManager gm;

    private int waveSecs = 25;
    private float expiredSeconds = 0;
    private int wave = 0;

    // Start is called before the first frame update
    void Start()
    {
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        // Only anvils can spawn in wave 0; the anvil spawner keeps whatever enabled state it has
        // in the scene.
        bombSpawner.enabled = false;
        boulderSpawner.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {

        expiredSeconds += Time.deltaTime;
        // Integer division gives the wave: 60 seconds is wave 2. If one frame jumps past several
        // waves, only the newest wave's branch runs.
        int nextWave = (int)expiredSeconds / waveSecs;
        if (nextWave != wave) {
            wave = (int)expiredSeconds / waveSecs;
            Keyframe anvilInitialKeyframeAfterChange = anvilSpawner.probabilityCurve.keys[1];
            // Key 0 drops by 0.2 but not below 1 and takes key 1's tangents. Key 1 then drops by
            // 0.7 but not below the new key 0. With keys 3 and 5, they become 2.8 and 4.3.
            anvilSpawner.probabilityCurve.MoveKey(0, new Keyframe(anvilSpawner.probabilityCurve.keys[0].time, Mathf.Max(anvilSpawner.probabilityCurve.keys[0].value - 0.2f, 1), anvilInitialKeyframeAfterChange.inTangent, anvilInitialKeyframeAfterChange.outTangent));
            anvilSpawner.probabilityCurve.MoveKey(1, new Keyframe(anvilInitialKeyframeAfterChange.time, Mathf.Max(anvilSpawner.probabilityCurve.keys[0].value, anvilInitialKeyframeAfterChange.value-0.7f), anvilInitialKeyframeAfterChange.inTangent, anvilInitialKeyframeAfterChange.outTangent));
            if (wave == 1) {
                anvilSpawner.enabled = false;
                bombSpawner.enabled = true;
                bombSpawner.ForceSpawnIn(3f);
            } else if (wave == 2 || wave == 4) {
                anvilSpawner.enabled = true;
            } else if (wave == 3) {
                anvilSpawner.enabled = false;
                bombSpawner.enabled = false;
                boulderSpawner.enabled = true;
                boulderSpawner.ForceSpawnIn(3f);
            } else if (wave >= 10) {
                boulderSpawner.enabled = true;
                Keyframe boulderInitialKeyframeAfterChange = boulderSpawner.probabilityCurve.keys[1];
                // From wave 10, each new wave lowers key 1 of the boulder and bomb curves by 2,
                // stopping at each curve's key 0 value.
                boulderSpawner.probabilityCurve.MoveKey(1, new Keyframe(boulderInitialKeyframeAfterChange.time, Mathf.Max(boulderSpawner.probabilityCurve.keys[0].value, boulderInitialKeyframeAfterChange.value-2), boulderInitialKeyframeAfterChange.inTangent, boulderInitialKeyframeAfterChange.outTangent));
                bombSpawner.enabled = true;
                Keyframe bombInitialKeyframeAfterChange = bombSpawner.probabilityCurve.keys[1];
                bombSpawner.probabilityCurve.MoveKey(1, new Keyframe(bombInitialKeyframeAfterChange.time, Mathf.Max(bombSpawner.probabilityCurve.keys[0].value, bombInitialKeyframeAfterChange.value-2), bombInitialKeyframeAfterChange.inTangent, bombInitialKeyframeAfterChange.outTangent));
            } else if (wave % 2 == 0) {
                boulderSpawner.enabled = true;
                bombSpawner.enabled = false;         
            } else {
                boulderSpawner.enabled = false;
                bombSpawner.enabled = true;      
            }
        }
    }
}
