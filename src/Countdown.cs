using UnityEngine;

/// <summary>
/// Counts value down from a start to an end value by scaled time, e.g. 1 to 0 over one second.
/// </summary>
public class Countdown : MonoBehaviour
{
    public float value;
    public bool isRunning;
    private float to;

    public void StartCountdown(float from, float to)
    {
        value = from;
        this.to = to;
        isRunning = true;
    }

    void Update()
    {
        if (!isRunning)
        {
            return;
        }
        value -= Time.deltaTime;
        if (value <= to)
        {
            value = to;
            isRunning = false;
        }
    }
}
