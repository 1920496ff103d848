/*
 * Launches the board with one upward push scaled by the charged ollie, records an Ollie trick, and
 * after ignoreInputTime seconds hands over to the airborne state.
 */
using System;
using UnityEngine;

namespace PlayerState
{
    [Serializable]
    public class Jumping : State
    {
        public float jumpForce;
        public float kickTorque;
        public float ignoreInputTime;
        
        float timer;

        public float jumpScale { get; set; }

        public override void OnStateEnter()
        {
            player.combo.Push(Trick.Ollie);
            board.ResetDrag();
            // The force acts along the board's own up axis; a jumpScale of 0.5 gives 1.5 times
            // jumpForce.
            board.body.AddRelativeForce(0, jumpForce * (1 + jumpScale), 0);
            timer = ignoreInputTime;
            
            // A charge below 0.5 counts as a plain ollie for the tutorial; anything stronger
            // counts as a high jump.
            if (jumpScale < 0.5f) TutorialTaskManager.CompleteTask(TutorialTask.Ollie);
            else TutorialTaskManager.CompleteTask(TutorialTask.HighJump);
        }
        
        public override void OnStateExit()
        {
        }
        
        public override void OnStateFixedUpdate()
        {
            timer -= Time.fixedDeltaTime;
            // Nothing reads input here, so the player cannot act until the timer runs out.
            if (timer <= 0)
            {
                player.SetState(player.airborneState);
            }
        }
    }
}
