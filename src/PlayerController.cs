using AssemblyCSharp;
using Rewired;
using UnityEngine;

// Moves a dog with its Rewired player's stick while the game is PLAYING.
public class PlayerController : MonoBehaviour {
    // 1-based; Rewired player ids are player - 1.
    public int player = 1;
    public Team team;
    public float maxVelocity = 10;
    // The velocity the dog moves with this frame.
    public Vector3 updateDir;
    public Transform sheepRelativePosition;

    private float stunSeconds;
    private Player rewiredPlayer;
    private Rigidbody rb;
    private GameManager gameManager;

    void Awake() {
        rb = GetComponent<Rigidbody>();
        sheepRelativePosition = transform.Find("SheepRelativePosition");
    }

    void Start() {
        rewiredPlayer = ReInput.players.GetPlayer(player - 1);
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    void Update() {
        stunSeconds = Mathf.Max(stunSeconds - Time.deltaTime, 0);
        updateDir = new Vector3(0, 0, 0);
        if (gameManager.GetGameState() == GameManager.State.PLAYING && !IsStunned()) {
            Vector3 dir = new Vector3(rewiredPlayer.GetAxis("Move Horizontal"), 0, rewiredPlayer.GetAxis("Move Vertical"));
            // Diagonals are no faster than straight moves.
            if (dir.magnitude > 1) {
                dir = dir.normalized;
            }
            updateDir = dir * maxVelocity;
        }
        rb.velocity = updateDir;
    }

    public void Stun(float seconds) {
        stunSeconds = seconds;
    }

    public bool IsStunned() {
        return stunSeconds > 0;
    }
}
