using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A challenge area with banned and required tricks and spells; leaving resets progress.
/// </summary>
public class DeliaZone : MonoBehaviour
{

    PlayerController player;
    // Reference to the player controller

    public bool valid; // Determines if the zone has been successfully completed

    public Text challengeInfo; // Display information about the challenge (failur/success)

    public Trick[] bannedTricks; // Holds banned tricks

    public Trick[] requiredTricks; // Holds a list of tricks required to complete the challenge in this zone

    public SpellInfo[] bannedSpells; // Holds banned spells

    public SpellInfo[] requiredSpells; // Holds the list of spells required to complete the challenge in this zone

    List<Trick> todoTricks = new List<Trick>(); // A list of tricks that need to be done to complete the challenge

    List<SpellInfo> todoSpells = new List<SpellInfo>(); // A list of spells that need to be done to complete the challenge

    public Trick lasttrick; // Keep track of the last trick the player did

    public SpellInfo lastspell;

    public bool inZone; // Boolean to keep track if the player is in the zone

    bool failed; // Set by a banned trick or spell, cleared only by ResetZone

    void Start()
    {
        ResetZone();

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "Skater")
        {
            inZone = true;  // Way for us to check if the player is in the zone
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name == "Skater") // Put the challenge on reset if the player leaves the zone.
        {
            ResetZone();  
            // ResetZone sets inZone false, so tricks aren't recorded until the skater enters again.
            StartCoroutine(LeftZone());
        }
    }

    void OnTriggerStay(Collider other) // While the Player is in the zone
    {
        
        if (other.gameObject.name == "Skater") // If we've detected that it's the skater tht is entering the trigger,
        {
           
            if (bannedTricks.Length != 0) // If we have tricks that the player is not allowed to do
            {

                foreach (Trick trick in bannedTricks) // Loop through all of the banned tricks to make sure the player doesn't do them
                {

                    if(lasttrick == trick)  // If we've detected that the player did a banned trick
                    {

                        // A failure sticks until reset, even if required moves are done later.
                        valid = false; // First, make the challenge invalid
                        failed = true;

                        challengeInfo.text = "Challenge Failed: leave zone to reset";  // Display failure message on UI

                        break; // stop checking for banned tricks

                    }
                }
            }

            if (bannedSpells.Length != 0) // If we have spells that the player is not allowed to do
            {

                foreach (SpellInfo spell in bannedSpells) // Loop through all of the banned spells to make sure the player doesn't do them
                {

                    if (lastspell != null && lastspell.spell == spell.spell)  // If we've detected that the player did a banned spell
                    {

                        valid = false; // First, make the challenge invalid
                        failed = true;

                        challengeInfo.text = "Challenge Failed: leave zone to reset"; // Display failure message on UI

                        break; // stop checking for banned spells

                    }
                }
            }

            if (requiredTricks.Length != 0) // Check if the player is required to perform certain tricks in the course of the challenge 
            {
                // Removing an item not in the list does nothing, so repeats and unrelated moves
                // are harmless.
                todoTricks.Remove(lasttrick); // Check off tricks that have been done.
            }

            if (requiredSpells.Length != 0) // Check if the player is required to perform certain spells in the course of the challenge 
            {
                todoSpells.RemoveAll(spell => lastspell != null && spell.spell == lastspell.spell); // Check off spells that have been done.
            }
  

            // Success needs at least one required trick and one required spell; with either list
            // empty the zone counts as valid from reset.
            if (requiredSpells.Length != 0 && requiredTricks.Length != 0 && todoTricks.Count == 0 && todoSpells.Count == 0 && !failed)  // If the player has performed all the necessary tricks/spells
            {
                valid = true; // The challenge is completed (valid)
            }
        }
    }

    private void ResetZone()
    {
        inZone = false;

        lastspell = null;
        failed = false;
        // Ollie is the "no trick yet" value, so a banned Ollie fails the zone at once on the next
        // stay.
        lasttrick = Trick.Ollie;
        todoTricks.Clear();
        foreach (Trick trick in requiredTricks)
        {
            todoTricks.Add(trick);
        }

        todoSpells.Clear();
        foreach (SpellInfo spell in requiredSpells)
        {
            todoSpells.Add(spell);
        }

        // Same rule as the completion check: both lists need entries for the challenge to start
        // invalid.
        if (requiredSpells.Length != 0 && requiredTricks.Length != 0)
        {
            valid = false;
        }
        else
        {
            valid = true;
        }
    }

    /// <summary>
    /// Clears the notice after 5 s; a second exit in that window starts another timer.
    /// </summary>
    public IEnumerator LeftZone() // If the player has left the zone, quickly display on the screen that they've left the tricking zone.
    {
        // Fail Splash Screen
        challengeInfo.text = "Left Allie's Challenge Zone";

        yield return new WaitForSeconds(5);

        challengeInfo.text = "";

    }

    public void SetLastTrick(Trick trick)
    {
        if (inZone) // To make sure we only keep track of the last trick if they're in the zone
        {
            lasttrick = trick;
        }
    }


}
