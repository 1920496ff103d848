/*
 * Plays both sparkle systems and one randomly chosen entry from objects each time DeliaFidget is
 * called.
 */
using UnityEngine;

public class NPCAnimationEvents : MonoBehaviour
{
    public ParticleSystem sparklesL;
    public ParticleSystem sparklesR;
    public ParticleSystem[] objects;

    public void DeliaFidget()
    {
        sparklesL.Play();
        sparklesR.Play();

        objects[Random.Range(0, objects.Length)].Play();
    }
}
