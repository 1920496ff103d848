/*
 * Keeps one checkpoint of the board's rigidbody pose, its velocity and the player state, and
 * restores it on demand. Saving and restoring are both refused in the wiping-out, talking, dab and
 * pre-race states and during the end scene. Falling below y -200 sends the board to the
 * controller's respawn point, and a one-second cooldown limits repeated respawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Yarn.Unity;

public class PlayerControllerSaveRestore : MonoBehaviour
{
    PlayerController controller;
    SkaterController skater;

    Vector3 savedPosition;
    Quaternion savedRotation;
    Vector3 savedVelocity;
    PlayerState.State savedState;
    GrindRail savedRail;

    /// <summary>
    /// Seconds left before Respawn is allowed again, counted down in FixedUpdate.
    /// </summary>
    float respawnCooldown;
    DeliaManager deliaT;

    public GameObject spawnIndicator;

    public void PutRespawnOnCooldown() => respawnCooldown = 1;

    void Awake()
    {
        controller = GetComponent<PlayerController>();
        skater = GetComponentInChildren<SkaterController>();
        deliaT = GameObject.Find("DeliaT").GetComponent<DeliaManager>();
    }

    /// <summary>
    /// Saves the starting location after the first frame ends. The spawn indicator is then put back
    /// where it was, because saving moves it to the board.
    /// </summary>
    IEnumerator Start()
    {
        Vector3 init = spawnIndicator.transform.position;
        yield return new WaitForEndOfFrame();
        OnSaveLocation();
        spawnIndicator.transform.position = init;
    }
    bool CanSaveLocation()
    {
        return controller.currentState != controller.wipingOutState
               && controller.currentState != controller.talkingState && controller.currentState != controller.dabState && controller.currentState != controller.preRaceState
               && !controller.endScene;
    }

    /// <summary>
    /// The rail is stored only when grinding, so a restored grind uses the same rail. Saving while
    /// the DeliaT tutorial is started but not finished completes its checkpoint task.
    /// </summary>
    void OnSaveLocation()
    {
        if (!CanSaveLocation())
        {
            return;
        }

        Rigidbody rig = controller.board.body;
        savedPosition = rig.position;
        savedRotation = rig.rotation;
        savedVelocity = rig.velocity;

        savedState = controller.currentState;
        if (savedState == controller.grindingState)
        {
            savedRail = controller.grindingState.rail;
        }

        if(deliaT.yarnVariables.GetValue("$startedDeliaT").AsBool){
            if(!deliaT.yarnVariables.GetValue("$finishedDeliaT").AsBool){
                TutorialTaskManager.CompleteTask(TutorialTask.SetCheckpoint);
            }
        }

        spawnIndicator.transform.position = savedPosition;
    }

    void OnRestoreLocation()
    {
        if (!CanSaveLocation())
        {
            return;
        }

        // The rail must be in place before SetState enters the grinding state.
        if (savedState == controller.grindingState)
        {
            controller.grindingState.rail = savedRail;
        }

        controller.SetState(savedState);
        Rigidbody rig = controller.board.body;
        rig.position = savedPosition;
        rig.rotation = savedRotation;
        rig.velocity = savedVelocity;
        rig.angularVelocity = Vector3.zero;

        skater.RestoreLocation();

        if(deliaT.yarnVariables.GetValue("$startedDeliaT").AsBool){
            if(!deliaT.yarnVariables.GetValue("$finishedDeliaT").AsBool){
                TutorialTaskManager.CompleteTask(TutorialTask.GoToCheckpoint);
            }
        }
    }

    void FixedUpdate()
    {
        if (respawnCooldown > 0)
        {
            respawnCooldown -= Time.fixedDeltaTime;
        }

        if (controller.board.position.y < -200)
        {
            Respawn();
        }
    }

    /// <summary>
    /// Ignored while the cooldown runs. The cooldown restarts at one second after each respawn or
    /// PutRespawnOnCooldown call. Both velocities are zeroed at the respawn point.
    /// </summary>
    public void Respawn()
    {
        if (respawnCooldown > 0)
        {
            return;
        }

        Rigidbody rig = controller.board.body;
        rig.position = controller.respawnPoint.position;
        rig.rotation = controller.respawnPoint.rotation;
        rig.velocity = Vector3.zero;
        rig.angularVelocity = Vector3.zero;
        skater.Respawn();
        respawnCooldown = 1f;
    }

}
