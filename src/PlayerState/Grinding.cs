/*
 * Runs the player's rail-grinding state and keeps the board glued to a rail. On entry it turns off
 * gravity and drag, pushes a RailGrind trick, and may start a conversation once the combo holds
 * enough grinds. Each physics step, ontoRail ramps from 0 to 1 and blends the board from where it
 * is onto the rail. The jump input is held to start an ollie and released to leave into the
 * jumping state. Otherwise the rail constrains the board's position, velocity and rotation. When
 * no rail answers, the player drops to airborne.
 */
using System;
using UnityEngine;

namespace PlayerState
{
    [Serializable]
    public class Grinding : State
    {
        public ParticleSystem sparks, magic;

        public GrindRail rail { get; set; }
        bool jumping;

        /// <summary>
        /// Blend weight from 0 (board left where it was) to 1 (board fully on the rail); sparks and
        /// magic start only when it reaches 1.
        /// </summary>
        float ontoRail;

        public override void OnStateEnter()
        {
            // Heats the lasagna only when the yarn variable says the player is ready and it is not
            // already hot.
            if (player.yarnVariables.GetValue("$readyToGrind").AsBool && !player.yarnVariables.GetValue("$hotLasagna").AsBool) {
                player.gameObject.GetComponent<LasagnaManager>().heatLasagna();
            }
            player.playerCamera.Recenter();
            jumping = false;
            
            board.body.useGravity = false;
            board.body.drag = 0;
            board.body.angularDrag = 4;

            player.combo.Push(Trick.RailGrind);
            
            TutorialTaskManager.CompleteTask(TutorialTask.Grind);
            // Counts the grind just pushed, so the fifth grind in a combo triggers this talk once,
            // after which $longGrind blocks it.
            if (player.combo.grinds >= 5 && player.yarnVariables.GetValue("$startedDeliaT").AsBool && !player.yarnVariables.GetValue("$longGrind").AsBool) {
                player.yarnVariables.SetValue("$longGrind", true);
                player.deliaT.talk();
            }

            ontoRail = 0;

            skater.BeginGrinding();
        }
        
        public override void OnStateExit()
        {
            board.body.useGravity = true;
            player.trickInput.ResetInput();
            sparks.Stop();
            magic.Stop();
            skater.EndGrinding();
            skater.CancelOllie();
        }
        
        public override void OnStateFixedUpdate()
        {
            if (ontoRail < 1)
            {
                // Grows by two per second, so the blend takes half a second: with a 0.02 s step it
                // reaches 1 after 25 steps and is clamped there.
                ontoRail += Time.deltaTime * 2;
                if (ontoRail >= 1) {
                    ontoRail = 1;
                    sparks.Play();
                    magic.Play();
                }
            }

            // Jump off
            if (player.input.jump && !jumping)
            {
                jumping = true;
                skater.BeginOllie();
            }
            else if (!player.input.jump && jumping)
            {
                jumping = false;
                // The ollie charge returned by EndOllie becomes the jump's scale, and this must be
                // set before the state switch so Jumping reads it on entry.
                player.jumpingState.jumpScale = skater.EndOllie();
                player.SetState(player.jumpingState);
                // A sideways stick past half deflection adds a push of 100 along the board's right
                // axis, left or right, as the player leaves the rail.
                if (player.input.move.x > 0.5) {
                    board.body.AddForce(board.transform.right * 100);
                }
                if (player.input.move.x < -0.5) {
                    board.body.AddForce(board.transform.right * -100);
                }
                return;
            }

            // Constrain
            Vector3 targetPos = board.position;
            // A null result means the board has run off every rail; a different rail means the
            // board crossed onto it, so the position is constrained again against the new rail.
            GrindRail alternateRail = rail.ConstrainPosition(ref targetPos, false);
            if (alternateRail != null)
            {
                if (alternateRail != rail)
                {
                    rail = alternateRail;
                    rail.ConstrainPosition(ref targetPos, true);
                }

                rail.ConstrainVelocityAndRotation(board.velocity, out var velocity, out var rotation);
                // With ontoRail at 0.5 the board moves halfway to the rail point; at 1 it sits
                // exactly on it.
                board.body.position = Vector3.Lerp(board.position, targetPos, ontoRail);
                board.body.velocity = velocity;
                board.body.rotation = rotation;
            }
            else
            {
                player.SetState(player.airborneState);
            }
        }
        
        public override bool CanStartTrick(Trick trick)
        {
            // Only the Tada trick may be started while grinding.
            return trick == Trick.Tada;
        }
    }
}
