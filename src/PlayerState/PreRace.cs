/*
 * Holds the board still before a race: physics stops moving it and a dedicated camera is enabled
 * until exit releases the board, switches the camera off and starts pedaling.
 */
using System;
using Cinemachine;
using UnityEngine;

namespace PlayerState
{
    [Serializable]
    public class PreRace : State
    {
        public CinemachineVirtualCamera cam;
        
        public override void OnStateEnter()
        {
            skater.SetGrounded(true);
            skater.SetPreRace(3);
            board.body.velocity = Vector3.zero;
            board.body.angularVelocity = Vector3.zero;
            // Kinematic keeps the zeroed board from being moved by physics until exit.
            board.body.isKinematic = true;
            player.playerCamera.Recenter();
            cam.enabled = true;
        }
        
        public override void OnStateExit()
        {
            board.body.isKinematic = false;
            cam.enabled = false;
            skater.SetPedaling(true);
        }

        public override void OnStateFixedUpdate()
        {
        }
    }
}
