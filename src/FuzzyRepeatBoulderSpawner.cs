/*
 * Fires each spawned boulder across the arena from a random edge. Half the time it travels along
 * z, from the top at z 90 or the bottom at z 20, with a whole-number x from -20 to 19. Otherwise
 * it travels along x, from the left at x -38 or the right at x 38, with a whole-number z from 40
 * to 57. prevDir and prevPos remember the last boulder, so a boulder coming the opposite way
 * re-rolls lanes too close to it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FuzzyRepeatBoulderSpawner : FuzzyRepeatSpawner
{
    Vector3 centre = new Vector3(0, 0, 55.5f);
    Vector3 prevPos = Vector2.zero;
    Dir prevDir;

    private enum Dir {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    };

    protected override void Spawn()
    {
        // Above 0.75 spawns top-to-bottom, above 0.5 bottom-to-top, below 0.25 left-to-right, and
        // anything else right-to-left.
        float randomFloat = Random.value;
        GameObject spawnedBoulder = Instantiate(GetItemToSpawn());
        ParticleSystem.MainModule ps;
        ParticleSystem.ShapeModule psShape;
        Vector3 direction;
        Vector3 spawnPosition;

        // If randomFloat > 0.5f, boulder will travel on the z-plane
        // Top and bottom
        if (randomFloat > 0.5f)
        {

            float randomNum = Random.Range(-20, 20);
            ps = spawnedBoulder.transform.GetChild(1).GetComponent<ParticleSystem>().main;
            ParticleSystem dust = spawnedBoulder.transform.GetChild(2).GetComponent<ParticleSystem>();
            psShape = dust.shape;
            // Only z-travelling boulders get child 1's particle start rotation set to 90 degrees,
            // in radians, and child 2's dust shape x rotation set to zero.
            ps.startRotationZMultiplier = 90 * Mathf.Deg2Rad;
            psShape.rotation = new Vector3(0, psShape.rotation.y, psShape.rotation.z);

            if (randomFloat > 0.75f)
            {
                // Whole-number lanes under 1 apart means the same lane: after a bottom-to-top
                // boulder at x 4, a roll of 4 is drawn again and 5 is kept.
                while (prevDir == Dir.BottomToTop && Mathf.Abs(prevPos.x - randomNum) < 1)
                {
                    randomNum = Random.Range(-20, 20);
                }
                spawnPosition = new Vector3(randomNum, 2, 90);
                direction = new Vector3(0, 0, -1);
                prevDir = Dir.TopToBottom;
            }
            else
            {

                // The 1.5 limit also rejects neighbouring lanes: after a top-to-bottom boulder at
                // x 4, rolls of 3, 4 and 5 are drawn again. Because prevDir starts as TopToBottom
                // and prevPos as zero, a first boulder from the bottom avoids x -1 to 1.
                while (prevDir == Dir.TopToBottom && Mathf.Abs(prevPos.x - randomNum) < 1.5f)
                {
                    randomNum = Random.Range(-20, 20);
                }
                spawnPosition = new Vector3(randomNum, 2, 20);
                direction = new Vector3(0, 0, 1);
                prevDir = Dir.BottomToTop;
            }
            
        }
        // Left and right
        else
        {
            float randomNumber = Random.Range(40, 58);
            if (randomFloat < 0.25f)
            {
                while (prevDir == Dir.RightToLeft && Mathf.Abs(prevPos.z - randomNumber) < 1.5f)
                {
                    randomNumber = Random.Range(40, 58);
                }
                spawnPosition = new Vector3(-38, 2, randomNumber);
                direction = new Vector3(1, 0, 0);
                prevDir = Dir.LeftToRight;
                

            }
            else
            {
                while (prevDir == Dir.LeftToRight && Mathf.Abs(prevPos.z - randomNumber) < 1.5f)
                {
                    randomNumber = Random.Range(40, 58);
                }
                spawnPosition = new Vector3(38, 2, randomNumber);
                direction = new Vector3(-1, 0, 0);
                prevDir = Dir.RightToLeft;         
            }
        }
 
        // The whole spawn point is kept: x is compared for the top and bottom lanes, z for the
        // left and right ones.
        prevPos = spawnPosition;
        spawnedBoulder.transform.position = spawnPosition;

        spawnedBoulder.GetComponentInChildren<Boulder>().Fire(direction, 3);
    }


}
