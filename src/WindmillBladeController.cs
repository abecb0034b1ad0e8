/*
 * Spins the object about its local x axis at 30 degrees per second.
 */
using UnityEngine;

public class WindmillBladeController : MonoBehaviour
{
    void Update()
    {
        transform.Rotate(new Vector3(30, 0, 0) * Time.deltaTime);
    }
}
