using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Controls the little rumble animation on the score tab when a team scores
/// a point.
/// </summary>
public class SheepScoreImageTweenController : UIController
{
    private PlayerManager playerManager;
    public int teamIndex;
    private AssemblyCSharp.Team team;

    private Image image;

    // How many points the team has acheived, this changes on team score.
    private int prev;
    
    // Use this for initialization
    void Start()
    {
        playerManager = GameObject.Find("PlayerManager").GetComponent<PlayerManager>();
        image = GetComponent<Image>();
        team = playerManager.GetTeams()[teamIndex];
    }

    // Update is called once per frame
    void Update()
    {
        var score = team.scoreController.GetScore();
        // prev starts at 0, so a nonzero starting score triggers one animation on the first frame.
        if (score != prev)
        {
            DoAnim();
            prev = score;
        }
    }
    private void DoAnim()
    {
        //if the image is playing a tween animation, do not proceed with another one
        if (!DOTween.IsTweening(image.transform))
        {
            image.transform.DOShakeScale(0.1f, 0.8f, 10, 90, true).SetLoops(2, LoopType.Yoyo);
            image.transform.DOLocalRotate(new Vector3(0, 0, -15), 0.1f).SetLoops(4, LoopType.Yoyo);
        }
    }
}
