/*
 * Marks a quest location where the player can start Yarn dialogue. It exposes currentStepNode as
 * the dialogue node with no camera, and registers an optional Yarn program with the DialogueRunner
 * in Start. Yarn commands toggle whether it is active. Only while it is active does a collider
 * named Skater, on entering its trigger, make the player's interaction look for a nearby quest
 * step.
 */
using UnityEngine;
using Yarn.Unity;

namespace Yarn.Unity
{
    public class QuestStep : MonoBehaviour, IYarnInteractable
    {
        public float range = 1f;
        public string questName = "";
        public bool active = false;
        public string currentStepNode = "";
        [Header("Optional")]
        public YarnProgram scriptToLoad;
        public string dialogueNode
        {
            get { return currentStepNode; }
        }
        public Cinemachine.CinemachineVirtualCamera activateCamera
        {
            get { return null; }
        }
        void Start() {
            if (scriptToLoad != null)
            {
                DialogueRunner dRunner = FindObjectOfType<DialogueRunner>();
                try
                {
                    dRunner.Add(scriptToLoad);
                } catch (System.InvalidOperationException) {
                    
                }

            }
        }

        [YarnCommand("activate")]
        public void setActive()
        {
            active = true;
        }

        [YarnCommand("deactivate")]
        public void setInactive()
        {
            active = false;
        }

        /*
            Rather than waiting for the player to press the button, entering the trigger makes the player
            look for the nearby quest step.
        */
        void OnTriggerEnter(Collider other) {
            if (other.name == "Skater" && active) {
                // Expects a PlayerInteraction among the children of the Skater collider's parent;
                // otherwise this throws a NullReferenceException.
                other.transform.parent.GetComponentInChildren<PlayerInteraction>().FindNearbyQuestStep();
            }
        }

    }
}
