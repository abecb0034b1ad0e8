using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using DG.Tweening;

/// <summary>
/// Base class for objects dropped from the sky. It shows a growing ground marker under the drop
/// and, on impact, stuns a player or runs Spawn, then explodes.
/// </summary>
public class FallingObject : MonoBehaviour
{
    public GameObject target;
    public ParticleSystem dustRing;
    protected Rigidbody _rigidbody;
    private bool spawned = false;
    public GameObject floaterPrefab;

    [EventRef]
    public string targetSound = "event:/game/target/red";

    /// <summary>
    /// Filled in Start but never read.
    /// </summary>
    private List<GameManager.State> pausedStates;

    // Start is called before the first frame update
    protected void Start()
    {
        pausedStates = new List<GameManager.State>();
        pausedStates.Add(GameManager.State.PAUSED);
        pausedStates.Add(GameManager.State.END);

        _rigidbody = GetComponent<Rigidbody>();

        if (target != null)
        {
            // Replaces the prefab reference with a live instance on the ground, so Explode
            // destroys the instance and not the prefab.
            target = Instantiate(target, new Vector3(transform.position.x, 0.1f, transform.position.z),
                Quaternion.Euler(90, 0, 0));
            RuntimeManager.PlayOneShot(targetSound, target.transform.position);
        }
    }

    // Update is called once per frame
    protected void Update()
    {
        if (target != null)
        {
            Vector3 scale = target.transform.localScale;

            float increaseSpeed = 0.15f * Time.deltaTime;
            // The y scale is built from scale.z and the z scale from scale.x. The marker is
            // rotated 90 degrees about x, so its visible size changes in x and y.
            target.transform.localScale = new Vector3(scale.x + increaseSpeed, scale.z + increaseSpeed,
                scale.x + increaseSpeed);
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            collision.gameObject.GetComponent<PlayerController>().Stun(3);
        } else
        {
            Spawn();
        }
        // Turns off the collider after the first hit, so no second collision is handled before
        // the object is destroyed.
        GetComponent<BoxCollider>().enabled = false;
        
        // Runs on every collision, whatever was hit.
        Explode();
    }

    protected virtual void Spawn()
    {
        //gets overridden by sub class
    }

    protected virtual void Explode()
    {
        //gets overridden by sub class
        // responsible for spawning anything in explosion and destroying dart & target

        ParticleSystem newObject = Instantiate(dustRing, new Vector3(transform.position.x, 0, transform.position.z),
            Quaternion.identity);
        newObject.Play();

        Camera.main.GetComponent<CameraController>().Shake(0.7f, 5, 0.5f);

        Destroy(gameObject);
        // target can be null here if none was assigned. Destroy accepts null.
        Destroy(target);
    }
}
