/*
 * Drives an NPC's idle behaviour with two independent random timers: one fires a random fidget
 * animation, the other starts a random dance and ends it after a fixed duration. Each threshold is
 * redrawn after use, and StopTimers pauses counting without resetting.
 */
using UnityEngine;

public class NPCAnimManager : MonoBehaviour
{
    public float idleTimeOutMin = 10;
    public float idleTimeOutMax = 15;
    //idle variables   
    public int totalFidgetAnimations;
    float idleTimer;
    float idleThreshold;

    //dance variables
    public float danceTimeOutMin = 20;
    public float danceTimeOutMax = 25;
    public float danceDuration = 10;
    public int totalDanceAnimations;
    float danceTimer;
    float danceThreshold;
    bool currentlyDancing;

    Animator animator;
    bool trackTimers = true;

    void Start()
    {
        animator = GetComponent<Animator>();
        ResetTimers();
    }

    void Update()
    {
        if (trackTimers)
        {
            UpdateIdleTimer();
            UpdateDanceTimer();
        }
    }

    void UpdateIdleTimer()
    {
        // A count of zero turns fidgets off, as the matching check does for dances below.
        if (totalFidgetAnimations == 0)
            return;

        idleTimer += Time.deltaTime;
        if (idleTimer > idleThreshold)
        {
            // Integer Range excludes the upper bound, so indices run from 0 to
            // totalFidgetAnimations - 1.
            int index = UnityEngine.Random.Range(0, totalFidgetAnimations);

            animator.SetTrigger("Fidget");
            animator.SetInteger("FidgetIndex", index);
            ResetIdleTimer();
        }
    }

    void UpdateDanceTimer()
    {
        if (totalDanceAnimations == 0)
            return;

        danceTimer += Time.deltaTime;
        // E.g. a threshold of 22 and duration 10 start the dance once the timer passes 22 and end
        // it past 32; currentlyDancing keeps the Dance trigger from firing every frame in between.
        if (danceTimer > danceThreshold && danceTimer < (danceThreshold + danceDuration))
        {
            if (!currentlyDancing)
                BeginDancing();
        }
        else if (danceTimer > (danceThreshold + danceDuration))
        {
            EndDancing();
        }
    }

    void BeginDancing()
    {
        currentlyDancing = true;

        int index = UnityEngine.Random.Range(0, totalDanceAnimations);
        animator.SetTrigger("Dance");
        animator.SetInteger("DanceIndex", index);
    }

    void EndDancing()
    {
        animator.SetTrigger("DanceDone");
        ResetDanceTimer();
    }

    public void ResetDanceTimer()
    {
        danceTimer = 0;
        // Float Range includes both ends, so with the defaults the next dance starts 20 to 25
        // seconds after a reset.
        danceThreshold = UnityEngine.Random.Range(danceTimeOutMin, danceTimeOutMax);
        currentlyDancing = false;
    }

    public void ResetIdleTimer()
    {
        idleTimer = 0;
        idleThreshold = UnityEngine.Random.Range(idleTimeOutMin, idleTimeOutMax);
    }

    public void ResetTimers()
    {
        ResetDanceTimer();
        ResetIdleTimer();
    }

    public void StopTimers()
    {
        trackTimers = false;
    }

    public void ResumeTimers()
    {
        trackTimers = true;
    }
}
