/*
 * Spins a pickup and, when any collider belonging to a player touches it, plays the collect sound,
 * releases its effects, removes itself and updates the HUD score.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {

    [System.Serializable]
    public struct CardFX
    {
        public ParticleSystem confetti;
        public ParticleSystem smoke;
    }
    public CardFX fx;

    void OnTriggerEnter ( Collider other )
    {

        if(other.GetComponentInParent<PlayerController>())
        {
            PlayerController player = other.GetComponentInParent<PlayerController>();
            GetComponentInParent<PostCollectEvent>().Play_Collect();
            // Unparenting lets the smoke and confetti keep playing after this object is destroyed
            // below.
            fx.confetti.transform.parent = null;
	            fx.smoke.transform.parent = null;
            
            fx.smoke.Play(); 
            fx.confetti.Play(); 
            Destroy(gameObject);
            player.hud.ShowCollectableScore();
        }

    }

    void Update ()
    {
        transform.Rotate(new Vector3(0, 45, 0) * Time.deltaTime);
    }
}
