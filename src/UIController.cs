using UnityEngine;

/// <summary>
/// Base of the HUD and menu panels: shows its children and renders only in the listed game states.
/// </summary>
public class UIController : MonoBehaviour
{
    public GameManager.State[] renderStates = { };
    protected GameManager gameManager;

    protected void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    // Subclasses that declare their own private Update hide this one.
    protected void Update()
    {
        bool rendering = isRendering();
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (child.activeSelf != rendering)
            {
                child.SetActive(rendering);
            }
        }
        if (rendering)
        {
            Render();
        }
    }

    protected virtual void Render()
    {
    }

    public bool isRendering()
    {
        return System.Array.IndexOf(renderStates, gameManager.GetGameState()) >= 0;
    }
}
