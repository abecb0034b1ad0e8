using UnityEngine;

// This script just holds onto a simple boolean which some listeners may check
public class ExpoModeController : MonoBehaviour
{
    public bool expoMode;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
