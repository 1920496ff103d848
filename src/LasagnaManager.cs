/*
 * Lasagna Yarn commands on the player object. playLasagna plays the particles. heatLasagna waits,
 * sets $hotLasagna, plays Marmalade's quest-complete sound and then starts the player's Victory
 * with that NPC. giveL counts handoffs toward an achievement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yarn.Unity;

public class LasagnaManager : MonoBehaviour
{
    public ParticleSystem lasagnaParticles;
    private PlayerController player;
    private NPC marmalade;

    public int friendsGiven;
    // Start is called before the first frame update
    void Start()
    {
        player = GetComponent<PlayerController>();
        marmalade = GameObject.Find("Marmalade").GetComponent<NPC>();
        friendsGiven = 0;
    }    

    [YarnCommand("playLasagna")]
    public void playLasagna()
    {
        lasagnaParticles.Play();
    }

    public void heatLasagna()
    {
        StartCoroutine(HeatLasagna());
    }

    IEnumerator HeatLasagna()
    {
        yield return new WaitForSeconds(1.0f);
        lasagnaParticles.Play();
        lasagnaParticles.Play();
        lasagnaParticles.Play();

        player.yarnVariables.SetValue("$hotLasagna", true);
        marmalade.completeQuestSound();
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(player.Victory(marmalade));
    }

    [YarnCommand("giveL")]
    public void GiveL()
    {
        friendsGiven++;

        // The LASAGNA achievement fires only on the fifth call; later calls pass 5 and do not fire
        // it again.
        if(friendsGiven == 5)
        {
            FindObjectOfType<QuestTracker>().achievement("LASAGNA");
        }
    }
}
