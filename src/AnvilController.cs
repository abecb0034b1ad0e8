using UnityEngine;

// A falling anvil; anchors are turned upright by the Spawner. Its landing squashes the sheep around it.
public class AnvilController : FallingObject
{
    public bool isAnchor;
    public float squashRadius = 2f;

    protected override void Spawn()
    {
        int squashed = 0;
        foreach (GameObject sheep in GameObject.Find("FlockManager").GetComponent<FlockManager>().flock.Values)
        {
            // The flock keeps destroyed sheep as null entries; a marked sheep is already dying.
            if (sheep == null || sheep.GetComponent<SheepController>().markedForDeath
                || Vector3.Distance(sheep.transform.position, transform.position) > squashRadius)
            {
                continue;
            }
            SheepController sc = sheep.GetComponent<SheepController>();
            sc.Flatten();
            sc.Die(sc.SquashedPrefab);
            squashed++;
        }
        if (squashed > 0)
        {
            Instantiate(floaterPrefab, transform.position, Quaternion.identity).GetComponent<SheepDeathUIFloaty>().num = -squashed;
            FindObjectOfType<DamageFlash>().Animate(squashed);
        }
    }
}
