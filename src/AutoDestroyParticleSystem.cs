using UnityEngine;

/// <summary>Destroys particle effect when it is no longer playing.</summary>
public class AutoDestroyParticleSystem : MonoBehaviour {

    private ParticleSystem ps;
    private bool started;

    public void Start() {
        ps = GetComponent<ParticleSystem>();
    }

    public void Update() {
        // The object is only destroyed after the system has been alive at least once, so a system
        // that has not started yet is kept.
        if (ps && ps.IsAlive()) {
            started = true;
        } 
        if (ps && !ps.IsAlive() && started) {
            Destroy(gameObject);
        }
    }
}
