using UnityEngine;

// A thrown bomb: once landed it waits in the ExplosionQueuer, and when its fuse has run out every
// queued bomb blows together.
public class Bomb : MonoBehaviour
{
    public float blastRadius = 10f;
    public float blastForce = 10f;
    public float fuse = 3f;
    private bool landed;

    void OnCollisionEnter(Collision collision)
    {
        if (!landed)
        {
            landed = true;
            ExplosionQueuer.AddBomb(this);
        }
    }

    void Update()
    {
        if (landed)
        {
            fuse -= Time.deltaTime;
            if (fuse <= 0)
            {
                ExplosionQueuer.BlowBombs();
            }
        }
    }

    // The sheep within blastRadius die, their ragdolls thrown away from the bomb; those within
    // twice blastRadius run from it.
    public void Blow()
    {
        FlockManager flockManager = GameObject.Find("FlockManager").GetComponent<FlockManager>();
        foreach (GameObject sheep in flockManager.flock.Values)
        {
            // The flock keeps destroyed sheep as null entries; a marked sheep is already dying.
            if (sheep == null || sheep.GetComponent<SheepController>().markedForDeath)
            {
                continue;
            }
            SheepController sc = sheep.GetComponent<SheepController>();
            float distance = Vector3.Distance(sheep.transform.position, transform.position);
            if (distance <= blastRadius)
            {
                GameObject ragdoll = sc.Die(sc.RagdollPrefab);
                if (ragdoll != null)
                {
                    Vector3 away = (ragdoll.transform.position - transform.position).normalized;
                    ragdoll.GetComponentInChildren<Rigidbody>().AddForce(away * blastForce, ForceMode.Impulse);
                }
            }
            else if (distance <= 2 * blastRadius)
            {
                // A magnitude of 1.5 fully spooks the sheep, for one second.
                sc.RunFrom(transform.position, 1.5f, 1f);
            }
        }
        Destroy(gameObject);
    }
}
