/*
 * Plays a wipeout for duration seconds with the combo cleared, then hands over to the airborne
 * state; on exit the board is lifted and set upright, heading kept, motion stopped.
 */
using System;
using UnityEngine;

namespace PlayerState
{
    [Serializable]
    public class WipingOut : State
    {
        public float minSpeed;
        public float duration;
        float timer;

        public override void OnStateEnter()
        {
            board.ResetDrag();
            board.body.angularDrag = 4;
            player.skater.SetWipingOut(true);
            // A wipeout loses the whole combo.
            player.combo.Clear();
            timer = duration;
        }
        
        public override void OnStateExit()
        {
            PlaceBoardInValidPosition();
            player.trickInput.ResetInput();
            player.skater.SetWipingOut(false);
        }
        
        public override void OnStateFixedUpdate()
        {
            timer -= Time.fixedDeltaTime;
            if (timer <= 0)
            {
                player.SetState(player.airborneState);
            }
        }
        
        void PlaceBoardInValidPosition()
        {
            // Lifting by one unit moves the board clear of the surface it crashed on.
            board.body.position += Vector3.up;
            // Keeps only the heading, so rotations of (170, 45, 30) become (0, 45, 0).
            board.body.rotation = Quaternion.Euler(0, board.body.rotation.eulerAngles.y, 0);
            board.body.velocity = Vector3.zero;
            board.body.angularVelocity = Vector3.zero;
        }
    }
}
