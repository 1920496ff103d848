/*
 * Drives the board while it rolls on the ground. The per-frame update tracks manuals and pedaling,
 * and the physics step runs a fixed sequence. That sequence checks for a wipeout, gives a short
 * grace time off the ground, tries to grind, handles jumps, and then applies turning. After that
 * it cancels sideways slide and applies boost, scooting, braking through drag and a soft speed
 * cap. The turnNerf value computed at the end of one step scales the turning of the next, so
 * faster boards turn less in the older turning mode.
 */
using System;
using UnityEngine;

namespace PlayerState
{
    [Serializable]
    public class Grounded : State
    {
        public float turnSpeed;
        public float scootForce;
        public float maxScootVelocity;
        public float boostForce;
        public float minDrag, maxDrag;
        public bool newTurn;
        [Tooltip("Lower # means slower turns at high speed")]
        public float turnRatio;
        /// <summary>
        /// Drag the board had right after ResetDrag on entry; brake input blends away from this
        /// value.
        /// </summary>
        float neutralDrag;

        public float maxOffGroundTime = .25f;
        public float softSpeedCap = 40;

        bool jumping;
        float offGroundTimer;
        /// <summary>
        /// Divisor for turning in the older mode, computed at the end of each physics step from
        /// that step's speed; while it is 0 the turn is unscaled.
        /// </summary>
        float turnNerf;
        
        [NonSerialized] public bool doingManual;

        public override void OnStateEnter()
        {
            board.ResetDrag();
            neutralDrag = board.body.drag;
            
            jumping = false;
            // The combo may time out only while grounded; exit turns this off again.
            player.combo.SetCanTimeout(true);
            player.spells.CastQueuedSpell();

            skater.SetGrounded(true);
            skater.SetManual(player.input.manual);
            skater.fx.cardSpot.Stop();
        }
        
        public override void OnStateExit()
        {
            player.trickInput.ResetInput();
            player.combo.SetCanTimeout(false);
            skater.SetGrounded(false);
            skater.CancelOllie();
            skater.CancelBrake();
        }
        
        public override void OnStateUpdate()
        {
            skater.SetManual(player.input.manual);
            // Holding a manual keeps the combo from timing out.
            player.combo.SetCanTimeout(!player.input.manual);
            if (player.input.manual && !doingManual) {
                // The Manual trick is pushed only once per manual; doingManual is cleared when the
                // manual ends.
                doingManual = true;
                player.combo.Push(Trick.Manual);
            } else if (!player.input.manual) {
                doingManual = false;
            }

            // Pedaling shows only with pedal input and no pending jump, active boost or manual.
            skater.SetPedaling(player.input.pedal && !jumping && !player.spells.boost.isActive && !player.input.manual);
        }
        
        public override void OnStateFixedUpdate()
        {
            skater.SetVelocity(board.body.velocity.magnitude);
            
            if (player.inSetRespawnTrigger != null)
            {
                player.respawnPoint = player.inSetRespawnTrigger.respawnPoint;
            }
            
            // A board flagged to wipe out, or one whose up axis points below horizontal, goes to
            // the wipeout state at once.
            if (board.shouldWipeOut || board.transform.up.y < 0)
            {
                player.SetState(player.wipingOutState);
                return;
            }

            if (!board.onGround)
            {
                // Short hops and bumps do not count as leaving the ground: with maxOffGroundTime
                // 0.25 and 0.02 s steps, 13 steps in a row off the ground are needed before the
                // switch to airborne.
                offGroundTimer += Time.deltaTime;
            }
            else
            {
                offGroundTimer = 0;
            }

            // Checked before the airborne switch, so a rail can still be caught during the grace
            // time.
            if (player.TryGrind())
            {
                return;
            }
            
            if (offGroundTimer > maxOffGroundTime)
            {
                player.SetState(player.airborneState);
                return;
            }

            // A jump cannot begin while a manual is held, but releasing a jump already begun still
            // launches it.
            if (player.input.jump && !jumping && !player.input.manual)
            {
                jumping = true;
                player.skater.BeginOllie();
            }
            else if (!player.input.jump && jumping)
            {
                jumping = false;
                player.jumpingState.jumpScale = player.skater.EndOllie();
                player.SetState(player.jumpingState);
                return;
            }
            
            // In this mode the stick must pass half deflection to steer, and the rate is divided
            // by the fixed turnRatio rather than by speed.
            if (newTurn) {
                if (Mathf.Abs(player.input.move.x) > .5) {
                    if (turnRatio != 0) {
                        board.Turn((player.input.move.x) * (turnSpeed/turnRatio), player.endScene);
                    } else {
                        board.Turn(player.input.move.x * turnSpeed, player.endScene);
                    }
                } else {
                    board.Turn(0 * turnSpeed, player.endScene);
                }
            } else {
                // The older mode steers with any deflection and scales the rate down by the
                // speed-based turnNerf from the previous step.
                if (turnNerf != 0) {
                    board.Turn(player.input.move.x * (turnSpeed/turnNerf), player.endScene);
                } else {
                    board.Turn(player.input.move.x * turnSpeed, player.endScene);
                }

                if (Mathf.Abs(player.input.move.x) > .5) {
                    TutorialTaskManager.CompleteTask(TutorialTask.MoveAround);
                }
            }

            skater.SetHorizontalTilt(player.input.move.x);
            
            // Strafing
            Vector3 localVelocity = board.transform.InverseTransformDirection(board.velocity);
            // Zeroing the board-local sideways component removes any slide, so the board only
            // rolls along its facing.
            localVelocity.x = 0;
            board.body.velocity = board.transform.TransformDirection(localVelocity);
            
            // Boost
            if (player.spells.boost.isActive)
            {
                board.body.AddForce(board.transform.forward * boostForce);
            }
            
            // Scoot
            if (player.input.move.y > 0.5 || player.endScene != null) {
                if (board.velocity.magnitude < maxScootVelocity) {
                    board.body.AddForce(board.transform.forward * scootForce);
                }
            }
            
            // Brake
            float brake = player.input.GetBrake();
            // During an end scene the brake is forced fully on.
            if (player.endScene != null) {
                brake = 1;
            }
            skater.Brake(brake);
            if (brake > 0)
            {
                // Positive brake blends drag toward minDrag and negative toward maxDrag by its
                // size; with neutral 0.1, minDrag 0 and brake 0.5, drag becomes 0.05.
                board.body.drag = Mathf.Lerp(neutralDrag, minDrag, brake);
            }
            else
            {
                board.body.drag = Mathf.Lerp(neutralDrag, maxDrag, -brake);
            }
            
            // Speed cap
            float softSpeedCap = this.softSpeedCap * (player.spells.boost.isActive ? 1.5f : 1);
            Vector3 groundVelocity = board.velocity;
            groundVelocity.y = 0;
            float speed = groundVelocity.magnitude;
            // Only horizontal speed is clamped; the vertical velocity is put back unchanged so
            // slopes and falls are not capped.
            if (speed > softSpeedCap)
            {
                groundVelocity = Vector3.ClampMagnitude(groundVelocity, softSpeedCap);
                board.body.velocity = new Vector3(groundVelocity.x, board.velocity.y, groundVelocity.z);
            }
            if (turnRatio != 0) {
                // Uses the speed before clamping; with turnRatio 2, cap 40 and speed 40, turnNerf
                // is 40/80 + 1 = 1.5, so the next step turns at turnSpeed/1.5.
                turnNerf = (speed / (turnRatio * softSpeedCap)) + 1;
            }
        }
        
        public override bool CanStartTrick(Trick trick)
        {
            return trick == Trick.Tada;
        }
    }
}
