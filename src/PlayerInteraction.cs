/*
 * Finds dialogue targets within interactionRadius of this object, using NPC and QuestStep lists
 * filled once in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using Yarn.Unity;

public class PlayerInteraction : MonoBehaviour
{
    DialogueRunner dialogueRunner;
    List<IYarnInteractable> interactables;
    List<QuestStep> questSteps;

    public float interactionRadius = 6f;
    
    void Start()
    {   
        dialogueRunner = GetComponentInParent<PlayerController>().dialogueRunner;
        interactables = new List<IYarnInteractable>();
        questSteps = new List<QuestStep>(); 

        interactables.AddRange(FindObjectsOfType<NPC>());
        questSteps.AddRange(FindObjectsOfType<QuestStep>());
    }

    /// <summary>
    /// Returns the first listed NPC that has a dialogue node, an enabled NPC component and a
    /// distance within the radius, or null.
    /// </summary>
    public IYarnInteractable FindNearbyInteractable()
    {
        return interactables.Find(p => 
            !string.IsNullOrEmpty(p.dialogueNode) && p.transform.GetComponent<NPC>().enabled &&
            Vector3.Distance(p.transform.position, transform.position) <= interactionRadius
        );
    }

    /// <summary>
    /// Starts the current node of the first active quest step in range, and does nothing when none
    /// qualifies.
    /// </summary>
    public void FindNearbyQuestStep()
    {
        QuestStep step = questSteps.Find(p => 
            !string.IsNullOrEmpty(p.currentStepNode) &&
            (p.transform.position - transform.position).magnitude <= interactionRadius && p.active
        );

        if (step != null && step.active)
        {
            dialogueRunner.StartDialogue(step.currentStepNode);
        }
    }
}
