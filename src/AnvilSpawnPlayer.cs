/*
 * Lets one player drop random items from the sky and push a Rigidbody around. Pressing Activate
 * while the cooldown is zero spawns a random prefab from items at world height 50, above the
 * current x and z, and then waits two seconds. While it is ready, the Renderer child spins and the
 * player's fire indicator shows. FixedUpdate pushes the body with a force taken from the two move
 * axes.
 */
using Rewired;
using UnityEngine;
using FMODUnity;

public class AnvilSpawnPlayer : MonoBehaviour
{
    public int player;
    Rigidbody rb;
    public GameObject[] items;
    float cooldown = 0.0f;
    GameObject cooldownUIIndicator;
    Player rewiredPlayer;
    Transform renderer;

    // Start is called before the first frame update
    void Start()
    {
        // player is 1-based while Rewired ids start at 0, so player 1 reads Rewired player 0.
        rewiredPlayer = ReInput.players.GetPlayer(player - 1);
        rb = GetComponent<Rigidbody>();
        renderer = transform.Find("Renderer");
        cooldownUIIndicator = GameObject.Find("p" + player + "FireIndicator");
    }

    // Update is called once per frame
    void Update()
    {
        if (rewiredPlayer.GetButton("Activate") && cooldown == 0.0f)
        {
            GameObject item = items[Random.Range(0, items.Length)];
            Instantiate(item, new Vector3(transform.position.x, 50f, transform.position.z),
                Quaternion.Euler(-85f, Random.insideUnitCircle.x * 360, Random.insideUnitCircle.y * 360f));
            cooldown = 2.0f;
        }

        if (cooldown == 0.0f)
        {
            renderer.Rotate(0, 0, 200 * Time.deltaTime);
            cooldownUIIndicator.SetActive(true);
        }
        else
        {
            cooldownUIIndicator.SetActive(false);
        }
        // Clamping at zero keeps the exact == 0 checks reachable once the two seconds have passed.
        cooldown = Mathf.Max(cooldown - Time.deltaTime, 0);
    }

    private void FixedUpdate()
    {
        Vector2 pointingDir = new Vector2(200, 200);
        Vector3 dir = new Vector3(rewiredPlayer.GetAxis("Move Horizontal") * pointingDir.x, 0, rewiredPlayer.GetAxis("Move Vertical") * pointingDir.y);
        rb.AddForce(dir);
    }
}
