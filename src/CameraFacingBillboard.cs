using UnityEngine;

/// <summary>Orientates the images to keep them facing the player.</summary>
public class CameraFacingBillboard : MonoBehaviour
{
    private Camera camera;

    private void Start()
    {
        camera = Camera.main;
    }

    private void LateUpdate()
    {
        // The object takes the camera's rotation, not a look toward the camera position, so every
        // billboard stays parallel to the screen.
        transform.LookAt(transform.position + camera.transform.rotation * Vector3.forward,
            camera.transform.rotation * Vector3.up);
    }
}
