using UnityEngine;

/// <summary>
/// While the player's board is inside this trigger, the player respawns at respawnPoint (Grounded
/// moves the respawn point here).
/// </summary>
public class SetRespawnTrigger : MonoBehaviour
{
    public Transform respawnPoint;

    void OnTriggerEnter(Collider other)
    {
        PlayerController player = other.GetComponentInParent<PlayerController>();
        if (player != null)
        {
            player.inSetRespawnTrigger = this;
        }
    }

    void OnTriggerStay(Collider other) => OnTriggerEnter(other);

    void OnTriggerExit(Collider other)
    {
        PlayerController player = other.GetComponentInParent<PlayerController>();
        if (player != null && player.inSetRespawnTrigger == this)
        {
            player.inSetRespawnTrigger = null;
        }
    }
}
