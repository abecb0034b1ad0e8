using UnityEngine;

/// <summary>Destroys the gameObject when contacting the killVolume with a specific tag.</summary>
public class KillVolume : MonoBehaviour
{
    public string tag;
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(tag))
        {
            // Only the object named "Boulder" is a child of its root, so its parent is destroyed
            // to remove the whole boulder.
            if (other.name == "Boulder")
            {
                Destroy(other.transform.parent.gameObject);
            }
            else if (other.GetComponent<SheepController>() != null)
            {
                // A sheep dies, so its team loses the point.
                other.GetComponent<SheepController>().Die(null);
            }
            else
            {
                Destroy(other.gameObject);   
            }
        }
    }
}
