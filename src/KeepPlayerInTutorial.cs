/*
 * Respawns the player whose collider leaves this trigger while the tutorial is active.
 */
using UnityEngine;

public class KeepPlayerInTutorial : MonoBehaviour
{
    void OnTriggerExit(Collider other)
    {
        if (TutorialTaskManager.isActive)
        {
            other.GetComponentInParent<PlayerControllerSaveRestore>().Respawn();
        }
    }
}
