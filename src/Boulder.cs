using UnityEngine;

// On the child "Boulder" of the boulder prefab: rolls it across the arena, flattening the sheep it hits.
public class Boulder : MonoBehaviour
{
    public void Fire(Vector3 direction, float speed)
    {
        GetComponent<Rigidbody>().velocity = direction.normalized * speed;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("sheep"))
        {
            SheepController sheep = collision.gameObject.GetComponent<SheepController>();
            if (!sheep.markedForDeath)
            {
                // The flat sheep left behind sticks to the boulder (FlatSheepController).
                sheep.Boulderise();
                sheep.Die(sheep.SquashedPrefab);
            }
        }
    }
}
