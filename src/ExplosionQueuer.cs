/*
 * Bombs wait in one static queue, created in Awake, until BlowBombs detonates them in the order
 * they were added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosionQueuer : MonoBehaviour
{
    private static Queue<Bomb> bombsToBlow;

    void Awake()
    {
        bombsToBlow = new Queue<Bomb>();
    }

    public static void AddBomb(Bomb bomb) {
        bombsToBlow.Enqueue(bomb);
    }

    public static void BlowBombs() {
        // Only bombs queued before the loop starts are blown in this call.
        int count = bombsToBlow.Count;
        for (int i = 0; i < count; i++) {
            Bomb bomb = bombsToBlow.Dequeue();
            bomb.Blow();
        }
    }
}
