/*
 * Runs a timed checkpoint race driven by Yarn commands and keeps its state in Yarn variables
 * prefixed with raceName. startRace moves the board to the start marker, holds the player in the
 * pre-race state and runs a countdown that ends in the grounded state. Update then adds time to
 * the timer text and turns the looker toward the skater. completeCheckpoint advances the active
 * checkpoint, and after the last one it activates this object's QuestStep. stopRace stores the
 * time, and checkTime decides pass or fail and the best time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yarn.Unity;

public class Race : MonoBehaviour
{
    public DialogueRunner dialogueRunner;
    public string raceName;
    public float timeToBeat = 40.0f;
    public bool raceActive;
    public float time;

    /// <summary>
    /// Checkpoints are completed in array index order.
    /// </summary>
    public GameObject[] checkpoints;

    //Yarn Variable Storage
    InMemoryVariableStorage vars;

    //UI Text Boxe
    Text racetext;

    //Countdown boolean
    bool inCountdown;
        
    
    Transform playerTarget;
    PlayerController player;
    NPC npc;

    public Transform looker;
    Quaternion origLooker;


    // Start is called before the first frame update
    void Start()
    {
        vars = dialogueRunner.GetComponent<InMemoryVariableStorage>();
        // Gives dialogue the target time, e.g. $ParkToBeat when raceName is Park.
        vars.SetValue("$"+raceName+"ToBeat", timeToBeat);
        racetext = GameObject.Find("RaceTimer").GetComponent<Text>();
        playerTarget = GameObject.Find(raceName + "RaceStart").transform;
        player = GameObject.Find("Player").GetComponent<PlayerController>();
        npc = GetComponent<NPC>();
        origLooker = looker.rotation;
        StartCoroutine(LateStart());
    }

    IEnumerator LateStart()
    {
        yield return new WaitForFixedUpdate();
        // Checkpoints are hidden after the first fixed step rather than directly in Start.
        DisableCheckPoints();
    }

    [YarnCommand("enableCheckPoints")]
    public void EnableCheckPoints()
    {
        foreach(GameObject c in checkpoints)
        {
            c.SetActive(true);
        }
    }

    [YarnCommand("disableCheckPoints")]
    public void DisableCheckPoints()
    {
        foreach (GameObject c in checkpoints)
        {
            c.SetActive(false);
        }
    }



    // Update is called once per frame
    void Update()
    {
        if (raceActive)
        {
            if (!inCountdown)
            {
                // Time counts only once inCountdown clears, one second after GO.
                time += Time.deltaTime;
                racetext.text = time.ToString("F1");
            }
            // The target uses the looker's own height, so the looker turns only about the vertical
            // axis.
            Vector3 targetPosition = new Vector3(player.skater.transform.position.x,
                                       looker.position.y,
                                       player.skater.transform.position.z);
            looker.LookAt(targetPosition);
        }
    }

    [YarnCommand("startRace")]
    public void startRace()
    {
        inCountdown = true;
        raceActive = true;
        time = 0;

        vars.SetValue("$" + raceName + "Active", true);
        vars.SetValue("$" + raceName + "Accepted", true);

        // Only the first checkpoint is shown here; check reveals the rest one at a time.
        checkpoints[0].SetActive(true);
        checkpoints[0].GetComponent<LookAtPlayer>().enabled = true;

        player.SetState(player.preRaceState);

        // The rigidbody is placed directly at the start marker's position and rotation.
        player.board.body.position = playerTarget.position;
        player.board.body.rotation = playerTarget.rotation;

        StartCoroutine(Countdown());
    }

    [YarnCommand("stopRace")]
    public void stopRace()
    {
        GameObject.Find("RaceTimer").GetComponent<Text>().text = "";
        raceActive = false;
        looker.rotation = origLooker;

        vars.SetValue("$" + raceName + "Active", false);
        vars.SetValue("$" + raceName + "Finished", true);
        vars.SetValue("$justFinished", true);
        vars.SetValue("$" + raceName + "RecentTime", time);
        checkTime();
    }

    [YarnCommand("resetRace")]
    public void resetRace()
    {
        raceActive = false;
        vars.SetValue("$" + raceName + "Active", false);
    }

    [YarnCommand("checkTme")]
    public void checkTime()
    {
        // A best of -1 counts as no recorded time. The race passes if this run or an earlier best
        // beat timeToBeat. With timeToBeat 40, best 38 and this run 45, $<raceName> is true and
        // the best stays 38.
        float bestTime = vars.GetValue("$" + raceName + "Best").AsNumber;

        if(time < timeToBeat || (bestTime != -1 && bestTime < timeToBeat))
        {
            vars.SetValue("$" + raceName, true);
        } else
        {
            vars.SetValue("$" + raceName, false);
        }
        // Stores this run as the best when it is faster, or when no best exists yet.
        if(time < bestTime || bestTime == -1)
        {
            vars.SetValue("$" + raceName + "Best", time);
        }
    }


    [YarnCommand("completeCheckpoint")]
    public void check()
    {
        // Finds the first checkpoint whose QuestStep is active and retires it. It then activates
        // either the next checkpoint or, after the last one, this object's QuestStep and a closing
        // one-liner. The return after one match means each call advances exactly one step.
        for (int i = 0; i < checkpoints.Length; i++)
        {
            if (checkpoints[i].GetComponent<QuestStep>().active)
            {
                GameObject checkpoint = checkpoints[i];
                checkpoint.GetComponent<QuestStep>().setInactive();
                checkpoint.GetComponent<LookAtPlayer>().enabled = false;

                ParticleSystem part = checkpoint.GetComponent<ParticleSystem>();
                var main = part.main;
                // A tenfold simulation speed lets the stopped effect die out quickly.
                // DelayedDeactivation resets the speed to 1 and hides the checkpoint five seconds
                // later.
                main.simulationSpeed = 10.0f;
                part.Stop();

                StartCoroutine(DelayedDeactivation(checkpoint));

                if (i == checkpoints.Length - 1)
                {
                    GetComponent<QuestStep>().setActive();
                    npc.setOneLinerRange("140");
                    npc.setOneLiner("you're almost there, just skate to me!");
                }
                else
                {
                    checkpoints[i + 1].SetActive(true);
                    checkpoints[i + 1].GetComponent<LookAtPlayer>().enabled = true;
                    checkpoints[i + 1].GetComponent<QuestStep>().setActive();

                    ParticleSystem nextPart = checkpoints[i + 1].GetComponent<ParticleSystem>();
                    nextPart.Play();
                }
                return;
            }
        }
    }

    IEnumerator DelayedDeactivation(GameObject _checkpoint)
    {
        yield return new WaitForSeconds(5);
        var main = _checkpoint.GetComponent<ParticleSystem>().main;
        main.simulationSpeed = 1.0f;
        _checkpoint.SetActive(false);
    }

    [YarnCommand("finalTalk")]
    public void finalTalk()
    {
        GameObject.Find("Player").GetComponent<PlayerController>().ForceTalking(npc, true);
    }

    IEnumerator Countdown()
    {
        // Shows 3, 2, 1 and GO one second apart. Time is zeroed at GO, and Update starts counting
        // one second later when inCountdown clears.
        yield return new WaitForSeconds(1.0f);
        racetext.text = "3";
        yield return new WaitForSeconds(1.0f);
        player.skater.SetPreRace(2);
        racetext.text = "2";
        yield return new WaitForSeconds(1.0f);
        player.skater.SetPreRace(1);
        racetext.text = "1";
        yield return new WaitForSeconds(1.0f);
        racetext.text = "GO!";
        time = 0;
        player.SetState(player.groundedState);
        yield return new WaitForSeconds(1.0f);
        inCountdown = false;
    }
}
