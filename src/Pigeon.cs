/*
 * Half a second after Start, reads the Yarn variable "$talkedTo" plus this object's name. An
 * object named Pigeon1 reads $talkedToPigeon1, and if that is true its NPC node is removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yarn.Unity;

public class Pigeon : MonoBehaviour
{
    NPC npc;
    DialogueRunner dialogueRunner;
    // Start is called before the first frame update
    void Start()
    {
        npc = GetComponent<NPC>();
        dialogueRunner = FindObjectOfType<DialogueRunner>();
        StartCoroutine(LateStart());
    }

    IEnumerator LateStart()
    {
        yield return new WaitForSeconds(0.5f);
        if (dialogueRunner.variableStorage.GetValue("$talkedTo" + this.name).AsBool)
        {
            npc.removeNode();
        }
    }
    
}
