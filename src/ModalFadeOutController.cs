using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.PostProcessing;

/// <summary>
/// Controls the full screen fade on certain game states.
/// </summary>
public class ModalFadeOutController : MonoBehaviour
{
    /// <summary>
    /// Resting overlay opacity, 185 of 255, about 73% black.
    /// </summary>
    float targetAlpha = 185f / 255;
    GameManager gameManager;
    Image fadeImage;
    HashSet<GameManager.State> activeStates = new HashSet<GameManager.State>();
    bool forceFading = false;
    bool endFadeStarted = false;
    private PostProcessingProfile post;

    // Use this for initialization
    public void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        fadeImage = GetComponent<Image>();

        activeStates.Add(GameManager.State.START);
        activeStates.Add(GameManager.State.COUNTDOWN);
        activeStates.Add(GameManager.State.PAUSED);
        activeStates.Add(GameManager.State.ENDING);
        activeStates.Add(GameManager.State.END);

        // The profile is shared and edited in place, so aperture and depth-of-field changes here
        // affect the camera directly.
        post = GameObject.Find("Main Camera").GetComponent<PostProcessingBehaviour>().profile;

        setDepthofFieldAperture(0.1f);
    }

    // Update is called once per frame
    public void Update()
    {
        if (forceFading)
        {
            return;
        }

        var currentState = gameManager.GetGameState();

        // During countdown the overlay eases from 200/255 to 100/255 over 10 s while aperture
        // opens from 0.1 to 10 in 9 s, slowly sharpening the scene.
        if (currentState == GameManager.State.COUNTDOWN && !DOTween.IsTweening(fadeImage))
        {
            fadeImage.color = new Color(0, 0, 0, 200f / 255);
            fadeImage.enabled = true;

            setDepthofFieldAperture(0.1f);
            post.depthOfField.enabled = true;

            float fadeOutTime = 10;
            fadeImage.DOColor(new Color(0, 0, 0, 100f / 255), fadeOutTime);
            // SetUpdate(true) runs the tween on unscaled time so it still advances if time scale
            // is zero.
            DOTween.To(() => post.depthOfField.settings.aperture, setDepthofFieldAperture, 10f, fadeOutTime -1).SetUpdate(true);
        }

        // if this game states is active and the fade is turned off, turn it back on
        if (activeStates.Contains(currentState) && !fadeImage.isActiveAndEnabled)
        {
            fadeImage.enabled = true;
            DOTween.Kill(fadeImage);
            fadeImage.color = new Color(0, 0, 0, targetAlpha);
            setDepthofFieldAperture(0.1f);
            post.depthOfField.enabled = true;
        }
        // if this game state is no longer active and the fade is still on, turn it off
        else if (!activeStates.Contains(currentState) && fadeImage.isActiveAndEnabled)
        {
            fadeImage.enabled = false;
            post.depthOfField.enabled = false;
        }

        // fade out effect at end of round
        if (currentState == GameManager.State.ENDING && !DOTween.IsTweening(fadeImage))
        {
            // The end-of-round fade starts once, from an aperture of 0.1; its tween ends on 0.1
            // again, so a flag keeps it from restarting.
            if (post.depthOfField.settings.aperture == 0.1f && !endFadeStarted)
            {
                endFadeStarted = true;
                float fadeOutTime = 1;
                fadeImage.color = new Color(0, 0, 0, 0);
                fadeImage.DOColor(new Color(0, 0, 0, targetAlpha), fadeOutTime);
                // Starts sharp at 32 and closes to 0.1 in 0.7 s while the overlay fades in over 1
                // s.
                setDepthofFieldAperture(32f);
                post.depthOfField.enabled = true;

                DOTween.To(() => post.depthOfField.settings.aperture, setDepthofFieldAperture, 0.1f, 0.7f).SetLoops(0, LoopType.Yoyo).SetUpdate(true);
            }
        }
    }

    /// <summary>
    /// Force the modal to fade out.
    /// </summary>
    public void forceFade()
    {
        // Once set, Update returns early for good, leaving the overlay and blur as they are.
        forceFading = true;
    }
    public void setDepthofFieldAperture(float aperture)
    {
        // Settings is a struct, so it is copied, edited and assigned back; editing the property
        // directly would not persist.
        var depthOfField = post.depthOfField.settings;
        depthOfField.aperture = aperture;
        post.depthOfField.settings = depthOfField;
    }
}
