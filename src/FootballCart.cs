/*
 * Runs a team's sheep cart. Update takes sheep from the catchment volume. For each one it scores,
 * hides the real sheep and animates one of the cart's own sheep models jumping in. Goals close
 * together share one floating score label. When the third sheep lands, the volume closes and
 * StartCartFullSequence runs two timelines. One tilts the cart, drives it out, hides the models
 * and drives it back, then re-opens the volume and clears the count. The other opens and closes
 * the gates, then resets the middle blocker's tag.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;

public class FootballCart : MonoBehaviour
{
    private int moveDir;
    GameObject leftwheel;
    GameObject rightwheel;
    int activeSheep;
    SheepCounterVolume catchmentVolume;
    Transform jumpSpot;
    private ScoreController _teamScoreController;
    public AnimationCurve sheepJumpCurve;
    public GameObject floatyScorePrefab;
    public int teamNum;
    public GameObject[] gates;
    public GameObject middleBlocker;
    private bool wheelsSpinning;

    private SheepDeathUIFloaty existingScoreFloater;
    /// <summary>
    /// Seconds left during which another goal adds to existingScoreFloater instead of spawning a
    /// new label; Update counts this down to zero.
    /// </summary>
    private float existingScoreFloaterDuration;

    // Start is called before the first frame update
    void Start()
    {
        leftwheel = transform.Find("Wheel_L").gameObject;
        rightwheel = transform.Find("Wheel_R").gameObject;
        catchmentVolume = transform.GetComponentInChildren<SheepCounterVolume>();
        jumpSpot = transform.Find("JumpSpot");
        // teamNum indexes PlayerManager's team list, so the cart scores for that team.
        _teamScoreController = GameObject.Find("PlayerManager").GetComponent<PlayerManager>().GetTeams()[teamNum].scoreController;
    }

    // Update is called once per frame
    void Update()
    {
        existingScoreFloaterDuration = Mathf.Max(0f, existingScoreFloaterDuration - Time.deltaTime);

        List<SheepController> sheeps = catchmentVolume.getTheSheep();
        foreach(SheepController sc in sheeps)
        {
            // Stops at three sheep; resetActive clears the count when the cart is back.
            if (activeSheep < 3)
            {
                IncrementSheep(sc);
            }
        }

        // A moveDir of 1 turns both wheels at -120 degrees per second about local z, and -1 turns
        // them the other way; 0, or wheelsSpinning being false, leaves them still.
        if(moveDir == 1 && wheelsSpinning)
        {
            leftwheel.transform.Rotate(0, 0, -120 * Time.deltaTime);
            rightwheel.transform.Rotate(0, 0, -120 * Time.deltaTime);
        }
        else if(moveDir == -1 && wheelsSpinning)
        {
            leftwheel.transform.Rotate(0, 0, 120 * Time.deltaTime);
            rightwheel.transform.Rotate(0, 0, 120 * Time.deltaTime);
        }
    }

    void IncrementSheep(SheepController sc)
    {
        activeSheep += 1;
        _teamScoreController.IncrementScore();

        catchmentVolume.Remove(sc);
        // activeSheep - 1 picks the cart's sheep model for this slot: children 0, 1 and 2 for the
        // first, second and third sheep, the same three that empty hides.
        PlaySheepJumpAnim(sc, transform.GetChild(activeSheep - 1).gameObject);

        AudioManager.PlayGoalSound(teamNum, activeSheep, transform);

        // A goal inside the one-second window reuses the label: two sheep 0.5 s apart show one
        // label reading 2. The window is not refreshed on reuse, so it runs one second from the
        // first goal.
        if (existingScoreFloater && existingScoreFloaterDuration > 0)
        {
            existingScoreFloater.num += 1;
        } else
        {
            GameObject floatyScore = Instantiate(floatyScorePrefab);
            floatyScore.transform.position = transform.position + new Vector3(0, 5f, 0);
            floatyScore.transform.localScale *= 1.2f;
            SheepDeathUIFloaty floatyScoreComp = floatyScore.GetComponent<SheepDeathUIFloaty>();
            floatyScoreComp.num = 1;
            floatyScoreComp.DoColorForTeam(teamNum);

            existingScoreFloater = floatyScoreComp;
            existingScoreFloaterDuration = 1;
        }
        
        // The "bounds" tag stays on the middle blocker until the gate sequence finishes and
        // setBlockerTag clears it.
        if (activeSheep == 3)
        {
            
            catchmentVolume.gameObject.SetActive(false);
            StartCartFullSequence();
            middleBlocker.tag = "bounds";
        }
    }

    void PlaySheepJumpAnim(SheepController original, GameObject replacement)
    {
        
        replacement.gameObject.SetActive(true);
        replacement.GetComponent<Animator>().CrossFade("Base Layer.Run", 0f);
        replacement.GetComponent<Animator>().SetFloat("Speed", 100f);
        original.gameObject.SetActive(false);

        float hopHeight = 0f;
        // The model's name picks how long the last tween lasts: Sheep1 0.7 s, Sheep2 0.5 s, any
        // other 0.3 s.
        if(replacement.gameObject.name == "Sheep1")
        {
            hopHeight = 0.7f;
        }
        else if(replacement.gameObject.name == "Sheep2")
        {
            hopHeight = 0.5f;
        }
        else
        {
            hopHeight = 0.3f;
        }

        Sequence mySequence = DOTween.Sequence();
        mySequence.Insert(0f, replacement.transform.DOMoveY(jumpSpot.position.y, 0.4f).SetEase(sheepJumpCurve));
        mySequence.Insert(0f, replacement.transform.DOMoveX(jumpSpot.position.x, 0.4f));
        mySequence.Insert(0f, replacement.transform.DOMoveZ(jumpSpot.position.z, 0.4f));
        // The return target is read here, before the model is moved onto the original sheep, so
        // after the 0.4 s jump to jumpSpot it settles back at its resting place in the cart. The
        // whole sequence then switches it to idle.
        mySequence.Insert(0.4f, replacement.transform.DOMove(replacement.transform.position, hopHeight)).OnComplete(() => setIdleAnim(replacement));
        
        replacement.transform.position = original.transform.position;
        replacement.transform.rotation = original.transform.rotation;
    }

    public void StartCartFullSequence()
    {
        catchmentVolume.gameObject.SetActive(false);

        // Team 1 drives toward negative x; any other team drives toward positive x.
        int xDir = 1;
        if(teamNum == 1)
        {
            xDir = -1;
        }
        moveDir = xDir;

        RuntimeManager.PlayOneShotAttached(FMODPaths.FOOTBALL_CART, gameObject);

        // Cart timeline: 1 s tilt to -3 degrees, wheels start, 7 s out 25 units, empty, 7 s back
        // to the x read now, wheels stop, 0.4 s tilt to 10 degrees, then resetActive, about 15.4 s
        // in all.
        Sequence mySequence = DOTween.Sequence();
        Vector3 originalRotation = transform.rotation.eulerAngles;
        mySequence.Append(transform.DOLocalRotate(new Vector3(-3f, originalRotation.y, originalRotation.z), 1f));
        mySequence.AppendCallback(() => startWheelsSpinning());
        mySequence.Append(transform.DOMoveX(transform.position.x + (25 *xDir), 7f));
        mySequence.AppendCallback(() => empty());
        mySequence.Append(transform.DOMoveX(transform.position.x, 7f));
        mySequence.AppendCallback(() => stopWheelsSpinning());
        mySequence.Append(transform.DOLocalRotate(new Vector3(10f, originalRotation.y, originalRotation.z), 0.4f));
        // Once the cart has returned and tilted back, the catchment volume turns back on and the
        // wheels stop spinning.
        mySequence.AppendCallback(() => resetActive());

        Vector3 gate1Rotation;
        Vector3 gate2Rotation;
        Vector3 gate1Return;
        Vector3 gate2Return;

        if (teamNum == 1)
        {
            gate1Rotation = new Vector3(-90f, 0, -90);
            gate2Rotation = new Vector3(-90f, 0, 90f);
            gate1Return = new Vector3(-90, 0, 0);
            gate2Return = new Vector3(-90, 0, 0);
        } else
        {
            gate1Rotation = new Vector3(-90f, 0, 269);
            gate2Rotation = new Vector3(-90f, 0, 91f);
            gate1Return = new Vector3(-90, 0, 181);
            gate2Return = new Vector3(-90, 0, 179);
        }

        FMODUnity.RuntimeManager.PlayOneShot(FMODPaths.FOOTBALL_GATE, gates[0].transform.position);
        
       

        // Runs alongside the cart: the gates swing open from 2.3 s to 4.6 s. They close from 9.3 s
        // and 9.5 s, and the second finishes at 11.5 s, when the blocker tag is cleared.
        Sequence gateSequence = DOTween.Sequence();
        gateSequence.AppendInterval(2.6f);
        gateSequence.Insert(2.3f, gates[0].transform.DORotate(gate1Rotation, 2.3f));
        gateSequence.Insert(2.3f, gates[1].transform.DORotate(gate2Rotation, 2.3f));

        gateSequence.AppendInterval(3f);
        gateSequence.Insert(9.3f, gates[0].transform.DORotate(gate1Return, 2f));
        gateSequence.Insert(9.5f, gates[1].transform.DORotate(gate2Return, 2f)).OnComplete(() => setBlockerTag());
    }

    private void setBlockerTag()
    {
        middleBlocker.tag = "Untagged";
    }

    private void setIdleAnim(GameObject sheep)
    {
        sheep.GetComponent<Animator>().CrossFade("Base Layer.Idle", 0f);
    }

    void empty()
    {
        transform.GetChild(0).gameObject.SetActive(false);
        transform.GetChild(1).gameObject.SetActive(false);
        transform.GetChild(2).gameObject.SetActive(false);

        // Flipping the sign reverses the wheel spin for the drive back.
        moveDir *= -1;
    }

    void resetActive()
    {
        catchmentVolume.gameObject.SetActive(true);
        // With moveDir at 0 the wheels stay still. With activeSheep at 0, Update can score sheep
        // again.
        moveDir = 0;
        activeSheep = 0;
    }

    void startWheelsSpinning()
    {
        wheelsSpinning = true;
    }

    void stopWheelsSpinning()
    {
        wheelsSpinning = false;
    }
}
