/*
 * After the frame's Update calls, moves this object to the target's position on the axes flagged
 * in axisLock and keeps its own coordinate on the other axes.
 */
using UnityEngine;

public class FixedRotation : MonoBehaviour
{
    public GameObject target;
    private Transform _target;
    private Vector3 offset;
    public bool[] axisLock;
    public bool[] rotationLock;

    // Start is called before the first frame update
    void Start()
    {
        _target = target.transform;

    }

    void LateUpdate()
    {
        Vector3 position = transform.position;
        Vector3 goalPosition = _target.position;

        // axisLock needs at least three entries, read in x, y, z order.
        if (axisLock[0])
        {
            position.x = goalPosition[0];
        }
        if (axisLock[1])
        {
            position.y = goalPosition[1];
        }
        if (axisLock[2])
        {
            position.z = goalPosition[2];
        }
        transform.position = position;
    }
}
