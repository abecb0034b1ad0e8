using UnityEngine;

/*
 * Purpose: Spawn sheep immedeatly - pen sheep falling out of the sky
 */
public class ImmediateSheepSpawner : MonoBehaviour
{
    /// <summary>
    /// Adds one sheep, adds one point to its team, then removes the spawner itself.
    /// </summary>
    private void Start()
    {
        FlockManager flockManager = GameObject.Find("FlockManager").GetComponent<FlockManager>();
        GameObject sheep = flockManager.AddSheep(transform.position, Quaternion.identity);
        sheep.GetComponent<SheepController>().GetTeam().scoreController.IncrementScore();
        Destroy(gameObject);
    }
}
