using UnityEngine;

/// <summary>Adds the ability to change the random seed as a test property.</summary>
public class RandomSeed : MonoBehaviour
{
    public int seed;

        // Use this for initialization
    void Awake()
    {
        // This runs in Awake so that Start-time random placement can be repeated with the same
        // seed.
        Random.InitState(seed);
    }
}
