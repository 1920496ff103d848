/*
 * Player states that PlayerController switches between with SetState, each reaching the board and
 * skater through its owning player. Airborne steers and stabilizes the board in the air, counts
 * half spins as tricks, applies air brake and glide, and hands off to the wipe-out, grind or
 * grounded state. Dab freezes the board kinematically until the state exits.
 */
using UnityEngine;
using Cinemachine;

namespace PlayerState
{
    public abstract class State
    {
        /// <summary>
        /// Must be assigned before any hook runs, because board and skater are read through it.
        /// </summary>
        public PlayerController player { get; set; }

        public BoardController board { get { return player.board; } }
        public SkaterController skater { get { return player.skater; } }

        public virtual void OnStateEnter() { }
        public virtual void OnStateUpdate() { }
        public virtual void OnStateFixedUpdate() { }
        public virtual void OnStateExit() { }

        /// <summary>
        /// Base states refuse every trick; Airborne overrides this to accept all.
        /// </summary>
        public virtual bool CanStartTrick(Trick trick) { return false; }
    }

    [System.Serializable]
    public class Airborne : State
    {
        public float turnSpeed;
        public float stabilizeRate;
        public float airBrakeStrength;
        public float glideForce;

        public ParticleSystem fallingParticles;

        Vector3 stabilizeDirection;
        float startingRotation;

        public override void OnStateEnter()
        {
            board.ResetDrag();
            // Records the current yaw as the spin reference, and world up as the target the
            // stabilizer pulls toward.
            stabilizeDirection = Vector3.up;
            startingRotation = board.rotation.eulerAngles.y;
            fallingParticles.Play();
            skater.SetAirborne(true);
        }

        public override void OnStateFixedUpdate()
        {
            Vector3 velocity = board.velocity;
            velocity.y = 0;

            // Checks run in priority order: wipe-out, then grind, then landing. Each one returns,
            // so no air steering runs on the step that changes state.
            if (board.shouldWipeOut || (player.TricksCanCauseWipeOut() && board.hasContact))
            {
                player.SetState(player.wipingOutState);
                return;
            }

            if(player.TryGrind())
            {
                return;
            }

            if (board.onGround)
            {
                player.SetState(player.groundedState);

                // If we're too slow when landing, nudge the player forward a bit
                float speed = velocity.magnitude;
                // Landing with a combo below the grounded soft speed cap adds a forward force of
                // 300 to keep momentum.
                if(player.combo.length > 0 && speed < player.groundedState.softSpeedCap)
                {
                    board.body.AddForce(board.transform.forward * 300.0f);
                }
                return;
            }

            board.Turn(player.input.move.x * turnSpeed, player.endScene);
            skater.SetHorizontalTilt(player.input.move.x);

            // DeltaAngle is signed in -180..180, so only yaw past 170 degrees in the positive
            // direction counts. The reference then resets, so each further turn of more than 170
            // degrees adds another Spin180.
            if(Mathf.DeltaAngle(startingRotation, board.rotation.eulerAngles.y) > 170)
            {
                startingRotation = board.rotation.eulerAngles.y;
                player.combo.Push(Trick.Spin180);
                skater.fx.spinSparkles.Play();
            }

            // Stabilize!
            Quaternion correctiveRotation = Quaternion.FromToRotation(board.transform.up, stabilizeDirection);
            float angle;
            Vector3 axis;
            correctiveRotation.ToAngleAxis(out angle, out axis);
            // Adds angular velocity in proportion to the tilt. For example, 10 degrees off upright
            // with stabilizeRate 2 adds about 0.35 rad/s around the correcting axis.
            board.body.angularVelocity += axis * (angle * Mathf.Deg2Rad * stabilizeRate);

            skater.SetLandingVelocity(board.body.velocity.y);

            if(board.body.velocity.y >= 0.0f && fallingParticles.isPlaying)
            {
                fallingParticles.Stop();
            }

            if(board.body.velocity.y < 0.0f && !fallingParticles.isPlaying)
            {
                fallingParticles.Play();
            }

            // Air brake
            float brake = player.input.GetBrake();

            if (player.endScene != null)
                brake = 1;

            // With brake -1 and airBrakeStrength 1, horizontal speed is halved each step. A brake
            // of 0 or more gives Clamp01(-brake) = 0, so the factor stays 1.
            velocity *= Mathf.Lerp(1, 1.0f / (1 + airBrakeStrength), Mathf.Clamp01(-brake));
            // Only the horizontal parts are replaced; vertical speed is read again from the board.
            board.body.velocity = new Vector3(velocity.x, board.velocity.y, velocity.z);
            skater.airBrake(brake);

            if (player.spells.glide.isActive)
            {
                //attempt to stay level in case the board it tilted
                Vector3 resist = new Vector3(0, 0, 0);

                //if not rising fast, resist falling
                if (board.body.velocity.y < 5)
                {
                    // The upward force is three times the size of the vertical speed whenever it
                    // is below 5. Falling at -4 adds 12 up; rising at 3 adds 9 up.
                    resist.y = Mathf.Abs(board.body.velocity.y * 3);
                    board.body.AddForce(resist);
                }

                // and then, move forward!
                board.body.AddForce(board.transform.forward * glideForce);
            }
        }

        public override void OnStateExit()
        {
            fallingParticles.Stop();
            // Leaving the air clears the player's pending tricks.
            player.ClearTricks();
            skater.SetAirborne(false);
        }

        public override bool CanStartTrick(Trick trick)
        {
            return true;
        }
    }

    [System.Serializable]
    public class Dab : State
    {
        public CinemachineVirtualCamera cam;

        public override void OnStateEnter()
        {
            skater.SetGrounded(true);
            // Velocities are zeroed before the body goes kinematic so it stays still; OnStateExit
            // hands control back to physics.
            board.body.velocity = Vector3.zero;
            board.body.angularVelocity = Vector3.zero;
            board.body.isKinematic = true;
        }

        public override void OnStateExit()
        {
            skater.SetGrounded(false);
            board.body.isKinematic = false;
        }
    }
}
