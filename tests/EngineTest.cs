using UnityEngine;
using Xunit;

// The stand-ins hold static state: tests run one at a time, each on a fresh engine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest
{
    protected EngineTest()
    {
        Host.Reset();
    }

    // Holds the key down for the given frames, then lets it go for one.
    protected static void Press(KeyCode key, int frames = 1)
    {
        Host.SetKey(key, true);
        for (int i = 0; i < frames; i++) Host.Step();
        Host.SetKey(key, false);
        Host.Step();
    }
}
