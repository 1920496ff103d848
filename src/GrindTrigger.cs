/*
 * Records on the player which grind trigger they are inside, skipping the rail they are already
 * grinding.
 */
using UnityEngine;

public class GrindTrigger : MonoBehaviour {
	
	public GrindRail rail;

	void OnTriggerEnter ( Collider other ) {
        var player = other.GetComponentInParent<PlayerController>();
        if (player == null || player.inGrindTrigger == this)
            return;

        if (player.currentState == player.grindingState && player.grindingState.rail == rail)
            return;
        
        player.inGrindTrigger = this;
	}

    void OnTriggerExit(Collider other)
    {
        var player = other.GetComponentInParent<PlayerController>();
        // Cleared only if it is still this trigger, so leaving an older overlapping trigger keeps
        // a newer one set.
        if (player != null && player.inGrindTrigger == this)
            player.inGrindTrigger = null;
    }

}
