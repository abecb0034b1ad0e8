using UnityEngine;

/**
 * Object follows a path defined by a list of game objects.
 */
public class PathFollower : MonoBehaviour
{   
    public GameObject[] path;
    public bool consumePath;
    private GameObject current;
    private GameObject next;
    private int index;
    public float speed;

    
    private float journeyLength;
    private float segmentTime;
    
    private void Start()
    {
        segmentTime = Time.time;
        // The path needs at least two points.
        current = path[0];
        transform.position = current.transform.position;
        next = path[1];
        journeyLength = Vector3.Distance(current.transform.position, next.transform.position);
    }

    void Update()
    {
        var distCovered = (Time.time - segmentTime)*speed;
        var fracJourney = distCovered / journeyLength;
        // When a segment ends, the follower moves on to the next pair. At the last point the
        // follower destroys itself, but it still writes a position this frame.
        if (fracJourney >= 1)
        {
            if (consumePath)
            {
                // With consumePath set, each waypoint is destroyed once it has been passed.
                Destroy(current);
            }

            index += 1;
            if (index == path.Length - 1)
            {
                Destroy(gameObject);
            }
            else
            {
                segmentTime = Time.time;
                current = path[index];
                next = path[index + 1];
                journeyLength = Vector3.Distance(current.transform.position, next.transform.position);
                // The new leg starts at its beginning.
                fracJourney = 0;
            }
        }
        // Lerp clamps, so on the last frame the follower stops on the last point.
        transform.position = Vector3.Lerp(current.transform.position, next.transform.position, fracJourney);
    }
}
