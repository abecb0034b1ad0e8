using UnityEngine;

/// <summary>
/// Fills a five-second meter while players of its own team stand in the goal area, and drains it
/// when the area is empty.
/// </summary>
public class FootballGoalHogDissuasionController : MonoBehaviour
{
    public int team;
    /// <summary>
    /// This is a count rather than a flag, so several players can overlap. It relies on every enter
    /// being matched by an exit.
    /// </summary>
    private int playersInArea = 0;
    private float currentHogtime = 0;
    private int hogTriggerTime = 5;

    public void Update()
    {
        if (playersInArea > 0)
        {
            // If there's a player in the area, increment charge of the hog trigger
            currentHogtime = Mathf.Min(currentHogtime + Time.deltaTime, hogTriggerTime);
            // When the meter is full it is reset to zero. Nothing else happens here besides a log
            // line.
            if (currentHogtime >= hogTriggerTime)
            {
                Debug.Log("Spawning an anvil....");
                currentHogtime = 0;
            }
        } else
        {
            // If player isn't in goal area and meter is not 0, reduce it back down until it's 0
            currentHogtime = Mathf.Max(currentHogtime - Time.deltaTime, 0);
        }
    }


    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Players from other teams are ignored, so only a team's own players charge the meter
            // for its goal.
            if (other.GetComponent<PlayerController>().team.GetTeamNumber() == team)
            {
                Debug.Log("Confirming: " + other.gameObject.name);
                playersInArea++;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (other.GetComponent<PlayerController>().team.GetTeamNumber() == team)
            {
                playersInArea--;
            }
        }
    }

}
