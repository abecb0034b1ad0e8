using UnityEngine;

/// <summary>
/// Destroys the ragdoll once it has spent 8 seconds in a row inside a despawn volume, or 8 seconds
/// from spawn if it never entered one.
/// </summary>
public class SheepRagdollController : MonoBehaviour
{

    private float currentWaitTime = 0f;
    private float maxWaitTime = 8f;
    private bool shouldDestroy = true;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The wait is clamped to exactly maxWaitTime, so the equality check below can succeed.
        currentWaitTime = Mathf.Min(currentWaitTime + Time.deltaTime, maxWaitTime);
        if (currentWaitTime == maxWaitTime && shouldDestroy)
        {
            Destroy(gameObject);
        }
    }

    public void StartDestroy()
    {
        // Entering restarts the wait, so a ragdoll always gets a full 8 seconds each time it
        // enters again.
        currentWaitTime = 0;
        shouldDestroy = true;
    }

    public void StopDestroy()
    {
        currentWaitTime = 0;
        shouldDestroy = false;
    }
    
}
