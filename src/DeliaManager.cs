/*
 * Shows, hides and drives one Delia NPC among several DeliaManager instances in the scene. Start
 * caches scene objects and builds Yarn variable names from this object's name, then a coroutine
 * hides everything after the first physics step. Outside a quest, the skater entering or leaving
 * the trigger shows or hides the model and NPC. The startDeliaQuest Yarn command marks every Delia
 * as in a quest, hides the others and keeps this one visible. talk plays the victory sequence when
 * the quest has started but not finished, and that sequence clears inQuest on all instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yarn.Unity;

public class DeliaManager : MonoBehaviour
{
    public Location location;
    public InMemoryVariableStorage yarnVariables;

    TutorialTaskManager taskManager;
    PlayerController player;
    Raycaster raycaster;
    NPC npc;

    string startedVariable;
    string completionVariable;

    GameObject model;

    DeliaManager[] allDelias;

    public bool inQuest;

    // Start is called before the first frame update
    void Start()
    {
        model = transform.Find("Delia_Animated").gameObject;
        taskManager = FindObjectOfType<TutorialTaskManager>();
        player = FindObjectOfType<PlayerController>();
        npc = GetComponent<NPC>();
        yarnVariables = FindObjectOfType<InMemoryVariableStorage>();
        raycaster = player.board.GetComponent<Raycaster>();
        // The names come from the GameObject name: an object named DeliaP reads $startedDeliaP and
        // $finishedDeliaP, which FixedUpdate's park check also uses.
        startedVariable = "$started" + name;
        completionVariable = "$finished" + name;
        allDelias = FindObjectsOfType<DeliaManager>();
        inQuest = false;
        // Hiding waits one fixed step in LateStart. After it, the model, NPC component, quest
        // prompt and canvas stay off until the skater comes near.
        StartCoroutine(LateStart());
    }

    IEnumerator LateStart()
    {
        yield return new WaitForFixedUpdate();
        model.SetActive(false);
        npc.enabled = false;
        if (npc.questPrompt != null)
        {
            npc.questPrompt.gameObject.SetActive(false);
        }
        if (npc.canvas != null)
        {
            npc.canvas.enabled = false;
        }
    }

    [YarnCommand("startDeliaQuest")]
    public void startDeliaQuest()
    {
        switch (location)
        {
            case Location.Tutorial:
                taskManager.SetTutorialSection("checkpoints");
                break;
            case Location.Park:
                taskManager.SetTutorialTask("parkMagic");
                break;
            case Location.Market:
                taskManager.SetTutorialTask("marketMagic");
                break;
            case Location.Suburb:
                break;
        }

        
        
        // inQuest is set on every instance, this one included, so trigger stay and exit stop
        // toggling any Delia until talking clears it again.
        foreach (DeliaManager d in allDelias)
        {
            d.inQuest = true;
            if (d != this)
            {
                d.disableMe();
            }
        }
        enableMe();
    }

    private void FixedUpdate()
    {
        if (location == Location.Park)
        {
            // Fires at most once for the park Delia. It needs $rampboosted false, the park quest
            // started, the boost spell active and the board's ray hitting a ramp. Setting
            // $rampboosted stops repeats.
            if (!yarnVariables.GetValue("$rampboosted").AsBool &&
                yarnVariables.GetValue("$startedDeliaP").AsBool &&
                player.spells.boost.isActive)
            {
                //Use the board's raycast hit to check whether we're boosting off a ramp
                if (raycaster.hitInfo.transform.gameObject.CompareTag("ramp"))
                {
                    yarnVariables.SetValue("$rampboosted", true);
                    talk();
                }
            }
        }
    }


    public void talk()
    {
        // The victory coroutine starts only between the started and finished flags, but the task
        // list is cleared in either case.
        if (yarnVariables.GetValue(startedVariable).AsBool && !yarnVariables.GetValue(completionVariable).AsBool)
        {
            StartCoroutine(talking());
        }
        taskManager.ClearTasks();
    }

    IEnumerator talking()
    {
        // After one second the player's Victory runs with this NPC, and every Delia leaves quest
        // mode so proximity toggling resumes.
        yield return new WaitForSeconds(1.0f);
        StartCoroutine(player.Victory(npc));

        foreach (DeliaManager d in allDelias)
        {
            d.inQuest = false;
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.name == "Skater" && !inQuest)
        {
            enableMe();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.name == "Skater" && !inQuest)
        {
            disableMe();
        }
    }

    private void disableMe()
    {
        // The vanish effect plays only when the model was visible, so repeated exits on a hidden
        // Delia do not replay it.
        if (model.activeSelf && GetComponentInChildren<ParticleSystem>() != null)
        {
            GetComponentInChildren<ParticleSystem>().Play();
        }
        model.SetActive(false);
        
        if (npc.questPrompt != null)
        {
            npc.questPrompt.gameObject.SetActive(false);
        }
        if (npc.canvas != null)
        {
            npc.canvas.enabled = false;
        }
        npc.enabled = false;
    }

    private void enableMe()
    {
        // The appear effect plays only on a hidden-to-visible change, since OnTriggerStay calls
        // this every physics step.
        if (!model.activeSelf)
        {
            GetComponentInChildren<ParticleSystem>().Play();
        }
        model.SetActive(true);
        npc.enabled = true;

        // The quest prompt is shown only while the NPC still has a quest.
        if (npc.questPrompt != null && npc.hasQuest)
        {
            npc.questPrompt.gameObject.SetActive(true);
        }
    }
}
