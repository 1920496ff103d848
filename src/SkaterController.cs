/*
 * Drives the skater's Animator, particle effects and sound-event components in response to calls
 * from gameplay code, and keeps the Rigidbody pinned to the board while it is kinematic.
 * FixedUpdate moves the body to boardAttachPoint and copies the board's velocities. Update eases
 * the tilt and talk-look Animator parameters toward targets set by SetHorizontalTilt and
 * TalkingLookAt. LateUpdate then tilts the animated board bone and camera target on top of the
 * animated pose. SetWipingOut switches between this kinematic mode and a ragdoll, and all three
 * per-frame methods return early while the root body is not kinematic. The private Sounds flags
 * record which sound events were started, so start and stop calls can be guarded.
 */
using System.Collections.Generic;
using UnityEngine;
using Yarn.Unity;

public class SkaterController : MonoBehaviour
{
    //List of body parts for ragdoll
    List<BodyPart> bodyParts = new List<BodyPart>();

    // ---------- Scene references ----------
    public BoardController board;
    /// <summary>
    /// The body follows this point's world position and yaw in FixedUpdate; its pitch and roll are
    /// applied to animatedBoardBone in LateUpdate instead.
    /// </summary>
    public Transform boardAttachPoint;
    public GameObject animatedBoardModel;
    public Transform animatedBoardBone;
    /// <summary>
    /// Receives only the attach point's pitch each LateUpdate.
    /// </summary>
    public Transform cameraTarget;

    // ---------- Component references ----------
    Rigidbody body;
    Animator animator;
    RuntimeAnimatorController animController;

    // ---------- State ----------
    public bool doingTrick { get; set; }
    
    /// <summary>
    /// True from the first Brake call with input below -0.4 until the input is released or
    /// CancelBrake runs.
    /// </summary>
    bool isBraking;
    /// <summary>
    /// 1 for a fast braking burst and 2 for a slower brake, sent to the Animator as BrakeAnimIndex;
    /// the Animator value goes back to 0 when a brake ends.
    /// </summary>
    int brakeAnimIndex;

    bool isJumping;
    /// <summary>
    /// Seconds since BeginOllie while isJumping; EndOllie clamps it to 0..1.
    /// </summary>
    float jumpTimer;

    bool isTalking;
    /// <summary>
    /// Signed yaw angle in degrees toward the talk target, written by TalkingLookAt and zeroed by
    /// TalkingSetLookAt.
    /// </summary>
    float talkAngleTarget;
    float talkAngleValue;

    /// <summary>
    /// Target comes from SetHorizontalTilt; the value is eased toward it in Update, and DoTrick
    /// reads the value's sign.
    /// </summary>
    float horizontalTiltTarget;
    float horizontalTiltValue;

    /// <summary>
    /// Struct field, so the flags start false and change in place through this field.
    /// </summary>
    Sounds sounds;
    public PlayerFX fx;
    /// <summary>
    /// Serialized so each effect can be assigned in the Inspector; the methods below call Play and
    /// Stop on these without null checks.
    /// </summary>
    [System.Serializable]
    public struct PlayerFX
    {
        public ParticleSystem confettiL;
        public ParticleSystem confettiR;
        public ParticleSystem SmokeCloud;
        public TrailRenderer comboTrailL;
        public TrailRenderer comboTrailR;
        public ParticleSystem dashTrail;
        public ParticleSystem boostTrail;
        public ParticleSystem landingLines;
        public ParticleSystem kickflipParticlesB1;
        public ParticleSystem kickflipParticlesF1;
        public ParticleSystem kickflipParticlesB2;
        public ParticleSystem kickflipParticlesF2;
        public ParticleSystem popParticlesF1;
        public ParticleSystem popParticlesB1;
        public ParticleSystem popParticlesF2;
        public ParticleSystem popParticlesB2;
        public ParticleSystem backParticlesF1;
        public ParticleSystem backParticlesB1;
        public ParticleSystem backParticlesF2;
        public ParticleSystem backParticlesB2;
        public ParticleSystem heliTrails;
        public ParticleSystem airBrakes;
        public ParticleSystem fireSparkle;
        public ParticleSystem fireEmbers;
        public Animator fireballAnim;
        public ParticleSystem fireTrailFront;
        public ParticleSystem fireTrailBack;
        public ParticleSystem popSparkles;
        public ParticleSystem cardFlurry;
        public ParticleSystem cardSparkles;
        public ParticleSystem cardSpot;
        public ParticleSystem backTrailR;
        public ParticleSystem backTrailL;
        public ParticleSystem backTrailR2;
        public ParticleSystem backTrailL2;
        public ParticleSystem kickTrailF;
        public ParticleSystem kickTrailB;
        public ParticleSystem spinSparkles;
        public ParticleSystem lightningTrail;
        public ParticleSystem speedSparkles;
        public ParticleSystem butterflies;
        public ParticleSystem speedLines;
        public ParticleSystem dabWooshL;
        public ParticleSystem dabWooshR;
        public ParticleSystem dabBlast;
        public ParticleSystem lasagna;
    }
    //sounds

    struct Sounds
    {
        public bool brake;
        public bool fall;
        public bool grind;
        public bool skate;
    }

    // ---------- Lifecycle ----------

    void Start()
    {
        body = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
        // Components are looked up once here, so both must be on the same GameObject as this
        // script.
        animController = animator.runtimeAnimatorController;

        horizontalTiltTarget = 0f;
        horizontalTiltValue = 0f;

        brakeAnimIndex = 0;

        //get skater body parts for ragdoll turning
        foreach (Rigidbody rb in GetComponentsInChildren(typeof(Rigidbody)))
        {
            // A Rigidbody on an object named "Skater" is left out, so setKinematic never resets
            // that object's local pose.
            if (rb.name != "Skater")
            {
                BodyPart temp = new BodyPart();
                temp.name = rb.name;
                temp.transform = rb.transform;
                // This local pose from Start is restored every time the ragdoll is switched on or
                // off.
                temp.storedPosition = rb.transform.localPosition;
                temp.storedRotation = rb.transform.localRotation;
                bodyParts.Add(temp);
            }
        }
    }

    void FixedUpdate()
    {
        // While ragdolling, physics owns the body, so it must not be snapped back to the board.
        if (!body.isKinematic)
        {
            return;
        }

        Vector3 attachEulerAngles = boardAttachPoint.eulerAngles;

        body.MovePosition(boardAttachPoint.position);
        // Only yaw is copied, so the body stays upright when the board pitches or rolls; that tilt
        // is shown on the board bone in LateUpdate.
        body.MoveRotation(Quaternion.Euler(0f, attachEulerAngles.y, 0f));
        body.velocity = board.velocity;
        body.angularVelocity = board.angularVelocity;
    }

    void Update()
    {
        if (!body.isKinematic)
        {
            return;
        }

        // Update ollie charge animation
        if (isJumping)
        {
            // Not clamped here, so after more than one second of charging JumpPower goes above 1
            // while EndOllie still returns 1.
            jumpTimer += Time.deltaTime;
            animator.SetFloat("JumpPower", jumpTimer);
        }

        // Update horizontal tilt to make turning body animation smoother.  Read any variables in the Animator 
        // that we want to move smoothly every frame.
        horizontalTiltValue = MagicMath.Approach(horizontalTiltValue, horizontalTiltTarget, 0.99f, Time.deltaTime);
        animator.SetFloat("HorizontalTilt", horizontalTiltValue);

        // If talking, update the target rotation to look at the target.  Read any variables in the Animator
        // that we want to move smoothly every frame.
        if (isTalking)
        {
            // Only eased while talking; otherwise the value stays where it was until
            // TalkingSetLookAt zeroes it.
            talkAngleValue = MagicMath.Approach(talkAngleValue, talkAngleTarget, 0.99f, Time.deltaTime);
            animator.SetFloat("TalkingLookDirection", talkAngleValue);
        }
    }

    void LateUpdate()
    {
        if (!body.isKinematic)
        {
            return;
        }

        // LateUpdate runs after the Animator writes bone poses for the frame, so this rotation is
        // added to the animated pose instead of being overwritten.
        Vector3 attachEulerAngles = boardAttachPoint.eulerAngles;

        Quaternion rot = animatedBoardBone.localRotation;
        // The attach point's pitch (x) becomes a rotation about the bone's Z axis with its sign
        // flipped, and its roll (z) becomes a rotation about X. Euler angles read back as 0..360,
        // so a 10° pitch the other way reads 350, and Quaternion.Euler treats that the same as
        // -10.
        animatedBoardBone.localRotation = Quaternion.Euler(0f, 0f, -attachEulerAngles.x) * Quaternion.Euler(attachEulerAngles.z, 0f, 0f) * rot;

        // Pitch only; yaw and roll on the target are zeroed locally.
        cameraTarget.localRotation = Quaternion.Euler(attachEulerAngles.x, 0f, 0f);
    }

    // ---------- Tricks ----------

    public void DoTrick(Trick trick, SpellInfo spell)
    {
        switch (trick)
        {
            case Trick.Kickflip:
                fx.kickTrailF.Play();
                fx.kickTrailB.Play();
                animator.SetTrigger("Kickflip");
                break;
            case Trick.Backflip:
                fx.backTrailR.Play();
                animator.SetTrigger("Heelflip");
                break;
            case Trick.PopShuvit:
                fx.fireTrailFront.Play();
                fx.fireTrailBack.Play();
                animator.SetTrigger("Popshuvit");
                break;
            case Trick.Tada:
                // A Tada with no spell plays the same confetti and "Tada" trigger as a spell not
                // listed below.
                if (spell != null)
                {
                    switch (spell.spell)
                    {
                        //Upwards boost
                        case MagicSpell.UpDash:
                            animator.SetTrigger("TadaBoost");
                            fx.fireSparkle.Play();
                            fx.fireEmbers.Play();
                            fx.fireballAnim.SetTrigger("spell");
                            break;
                        //Horizontal boost
                        case MagicSpell.Boost:
                            animator.SetTrigger("TadaSpeed");
                            fx.lightningTrail.Play();
                            fx.speedSparkles.Play();
                            fx.speedLines.Play();
                            break;
                        //Ramp
                        case MagicSpell.CreateRamp:
                            animator.SetTrigger("TadaRamp");
                            fx.cardFlurry.Play();
                            fx.cardSparkles.Play();
                            fx.cardSpot.Play();
                            break;
                        //Rotation
                        case MagicSpell.Helicopter:
                            // Uses the sign of the eased tilt value, not the raw target; a tilt of
                            // exactly 0 picks the clockwise variant.
                            if (horizontalTiltValue < 0f)
                            {
                                animator.SetTrigger("TadaHelicopterCCW");
                            }
                            else
                            {
                                animator.SetTrigger("TadaHelicopterCW");
                            }
                            fx.butterflies.Play();
                            break;
                        default:
                            animator.SetTrigger("Tada");
                            fx.confettiL.Play();
                            fx.confettiR.Play();
                            break;
                    }
                }
                else
                {
                    animator.SetTrigger("Tada");
                    fx.confettiL.Play();
                    fx.confettiR.Play();
                }
                break;
            default:
                // Any other trick value only logs, and no animation or effect plays.
                Debug.LogError("DoTrick: unsupported trick " + trick);
                break;
        }
    }

    public void SetWipingOut(bool wipingOut)
    {
        // Leaving kinematic mode also makes FixedUpdate, Update and LateUpdate return early for
        // the whole wipeout.
        body.isKinematic = !wipingOut;

        if (wipingOut)
        {
            setRagdollColliders(true);
            // Also puts each limb back in its stored pose, so the ragdoll starts from the Start
            // pose. The Animator is switched off next so it stops driving bones that physics now
            // moves.
            setKinematic(false);
            animator.enabled = false;

            // The Post*Event components are fetched on every call; if one is missing from this
            // GameObject, GetComponent returns null and the call throws.
            GetComponent<PostWipeoutEvent>().Play_Player_Wipeout();

            fx.SmokeCloud.Play();
        }
        else
        {
            fx.SmokeCloud.Play();

            // This also disables every capsule in the hierarchy, including the root's. The next
            // line turns the root capsule back on, so the order matters.
            setRagdollColliders(false);

            GetComponent<CapsuleCollider>().enabled = true;
            // Makes every body kinematic again, including the root, and snaps limbs from wherever
            // the ragdoll left them back to their stored pose.
            setKinematic(true);
            animator.enabled = true;
        }
    }

    public void SetAirborne(bool airborne)
    {
        animator.SetBool("IsAirborne", airborne);
        if (airborne)
        {
            GetComponent<PostFallingEvent>().Play_Player_Falling();
            sounds.fall = true;
            // Zeroes the landing value at takeoff, so SetLandingVelocity's running minimum starts
            // fresh for each airtime.
            ResetLandingVelocity();
        }
        else
        {
            GetComponent<PostFallingEvent>().Stop_Player_Falling();
            sounds.fall = false;

            // Stops the air-brake effect on landing, whatever airBrake last did.
            fx.airBrakes.Stop();
        }
    }

    //Display air brakes vfx depending on player input
    public void airBrake(float brakeInput)
    {
        // Same -0.4 threshold as Brake: for example, -0.3 stops the effect and -0.5 plays it.
        if (brakeInput < -0.4f)
        {
            if (!fx.airBrakes.isPlaying)
            {
                fx.airBrakes.Play();
            }
        }
        else
        {
            fx.airBrakes.Stop();
        }
    }

    public void SetGrounded(bool grounded)
    {
        if (grounded)
        {
            GetComponent<PostFallingEvent>().Stop_Player_Falling();
            sounds.fall = false;

            fx.landingLines.Play();
            // Triggers stay set until the Animator uses them, so ollie and brake-cancel triggers
            // left over from the air are cleared on landing.
            animator.ResetTrigger("BrakeCancel");
            animator.ResetTrigger("OllieCrouch");
            animator.ResetTrigger("OllieJump");
            animator.ResetTrigger("OllieCancel");

        }
        else
        {
            GetComponent<PostSkateSoundEvent>().Stop_SkateSound();
            sounds.skate = false;

            GetComponent<PostBreakingEvent>().Stop_Player_Breaking();
            sounds.brake = false;

            // Leaving the ground stops the skate and brake sounds and clears their flags, so
            // SetVelocity and Brake can start them again later.
            SetPedaling(false);
        }
    }

    public void SetTalking(bool talking)
    {
        isTalking = talking;

        if (talking)
        {
            // Clears every pending ollie, grind, trick and spell trigger, so none queued before
            // the conversation fires during or after it.
            animator.SetTrigger("TalkingStart");
            animator.ResetTrigger("TalkingStop");
            animator.ResetTrigger("TalkingGreeting");
            animator.ResetTrigger("OllieCrouch");
            animator.ResetTrigger("OllieJump");
            animator.ResetTrigger("OllieCancel");
            animator.ResetTrigger("GrindingBegin");
            animator.ResetTrigger("Revert");
            animator.ResetTrigger("Paint");
            animator.ResetTrigger("Backflip");
            animator.ResetTrigger("Heelflip");
            animator.ResetTrigger("Kickflip");
            animator.ResetTrigger("Popshuvit");
            animator.ResetTrigger("Tada");
            animator.ResetTrigger("TadaBoost");
            animator.ResetTrigger("TadaHelicopterCCW");
            animator.ResetTrigger("TadaHelicopterCW");
            animator.ResetTrigger("TadaSpeed");
            animator.ResetTrigger("TadaRamp");
            GetComponent<PostTalkingEvent>().Play_NPCTalk();

        }
        else
        {
            animator.SetTrigger("TalkingStop");
            animator.ResetTrigger("TalkingStart");
            animator.ResetTrigger("TalkingGreeting");
            GetComponent<PostTalkingEvent>().Stop_NPCTalk();
        }
    }

    public void SetPedaling(bool pedaling)
    {
        if (pedaling)
        {
            // The Push tutorial task is reported each time pedaling starts, not when it stops.
            TutorialTaskManager.CompleteTask(TutorialTask.Push);
        }

        animator.SetBool("IsPedaling", pedaling);
    }

    // ---------- Ollie ----------

    public void BeginOllie()
    {
        isJumping = true;
        // The charge timer restarts from zero for each ollie.
        jumpTimer = 0f;

        animator.SetTrigger("OllieCrouch");
        animator.ResetTrigger("OllieCancel");

    }

    public float EndOllie()
    {
        isJumping = false;
        animator.SetTrigger("OllieJump");
        animator.ResetTrigger("OllieCrouch");

        // For example, a 0.6 s hold returns 0.6 and a 2 s hold returns 1.
        return Mathf.Clamp01(jumpTimer);
    }

    public void CancelOllie()
    {
        // Only acts during a charge, so a cancel after EndOllie does not fire OllieCancel.
        if (isJumping)
        {
            isJumping = false;
            animator.SetTrigger("OllieCancel");
            animator.ResetTrigger("OllieCrouch");
            animator.ResetTrigger("OllieJump");
        }
    }

    // ---------- Grinding ----------

    public void BeginGrinding()
    {
        animator.SetTrigger("GrindingBegin");
        animator.SetBool("IsGrinding", true);

        // Plays a one-off hit sound plus a grinding loop; only the loop is stopped in EndGrinding.
        GetComponent<PostGrindHitEvent>().Play_Player_GrindHit();
        GetComponent<PostGrindingEvent>().Play_Player_Grinding();
        sounds.grind = true;
    }

    public void EndGrinding()
    {
        animator.SetBool("IsGrinding", false);
        // Clears GrindingBegin in case the Animator has not used it yet.
        animator.ResetTrigger("GrindingBegin");

        GetComponent<PostGrindingEvent>().Stop_Player_Grinding();
        sounds.grind = false;
    }

    public void SetRevert()
    {
        animator.SetTrigger("Revert");

        GetComponent<PostRevertEvent>().Play_Player_Revert();
    }

    public void SetPaint()
    {
        animator.SetTrigger("Paint");

        GetComponent<PostSprayEvent>().Play_Player_Paint();
    }

    // ---------- Manual ----------

    public void SetManual(bool manual)
    {
        animator.SetBool("Manual", manual);
    }

    public void SetPreRace(int index)
    {
        // Any index other than 1 or 2, including 0, 3 or a negative value, plays PreRace3.
        switch (index)
        {
            case 1:
                animator.SetTrigger("PreRace1");
                break;
            case 2:
                animator.SetTrigger("PreRace2");
                break;
            default:
                animator.SetTrigger("PreRace3");
                break;
        }
    }

    // ---------- Braking ----------

    //brakeInput = -1 is full braking input, 0 is no input
    public void Brake(float brakeInput)
    {
        // Speeds compared with board.velocity.magnitude.
        float BRAKE_BURST_VEL = 10f;
        float BRAKE_SLOW_ENOUGH_VEL = 2f;

        // Works in two phases: the first call with input below -0.4 starts a brake, later calls
        // while the input stays below -0.4 update it, and the first call above that value ends it.
        if (!isBraking)
        {
            if (brakeInput < -0.4)
            {
                //Just now started braking
                isBraking = true;

                animator.SetBool("IsBraking", true);
                animator.ResetTrigger("BrakeSlowEnough");
                animator.ResetTrigger("BrakeLetGoOfControl");

                //Set and initialize braking animation
                if (board.velocity.magnitude > BRAKE_BURST_VEL)
                {
                    // For example, a board speed of 12 gives index 1, 5 gives index 2, and 1 gives
                    // index 2 with no sound and no Brake tutorial credit.
                    brakeAnimIndex = 1;

                    // The skate sound is stopped here because SetVelocity returns early while
                    // sounds.brake is set, so it will not restart the skate sound during the
                    // brake.
                    if (sounds.brake==false)
                    {
                        GetComponent<PostBreakingEvent>().Play_Player_Breaking();
                        sounds.brake = true;

                        GetComponent<PostSkateSoundEvent>().Stop_SkateSound();
                        sounds.skate = false;
                    }
                    
                    TutorialTaskManager.CompleteTask(TutorialTask.Brake);
                    
                }
                else if (board.velocity.magnitude > BRAKE_SLOW_ENOUGH_VEL)
                {
                    brakeAnimIndex = 2;
                    
                    if (sounds.brake==false)
                    {
                        GetComponent<PostBreakingEvent>().Play_Player_Breaking();
                        sounds.brake = true;

                        GetComponent<PostSkateSoundEvent>().Stop_SkateSound();
                        sounds.skate = false;
                    }
                    
                    TutorialTaskManager.CompleteTask(TutorialTask.Brake);
                }
                else
                {
                    brakeAnimIndex = 2;
                }

                animator.SetInteger("BrakeAnimIndex", brakeAnimIndex);
            }
            //else do nothing
        }
        else
        {
            if (brakeInput < -0.4)
            {
                //Player is braking, with brakeInput active
                animator.SetFloat("BrakeFootInverseTime", 1f - animator.GetFloat("BrakeFootTime"));

                // Once the board drops below 2, index 1 ends the brake animation with
                // BrakeSlowEnough, while index 2 only stops the sound and leaves the animation
                // braking until the input is released.
                if (board.velocity.magnitude < BRAKE_SLOW_ENOUGH_VEL)
                {
                    switch (brakeAnimIndex)
                    {
                        case 1:
                            if (sounds.brake)
                            {
                                GetComponent<PostBreakingEvent>().Stop_Player_Breaking();
                                sounds.brake = false;
                            }
                            animator.SetBool("IsBraking", false);
                            animator.SetTrigger("BrakeSlowEnough");
                            animator.SetInteger("BrakeAnimIndex", 0);
                            break;
                        case 2:
                            if (sounds.brake)
                            {
                                GetComponent<PostBreakingEvent>().Stop_Player_Breaking();
                                sounds.brake = false;
                            }
                            break;
                        default:
                            Debug.LogError("Brake() is braking, brakeInput is active, and board is slow enough: " + brakeAnimIndex + " invalid index");
                            break;
                    }
                }
                    
            }
            else
            {
                //Player stopped doing brakeInput
                isBraking = false;
                if (sounds.brake)
                {
                    GetComponent<PostBreakingEvent>().Stop_Player_Breaking();
                    sounds.brake = false;
                }

                // The Animator index goes back to 0, but the field keeps its last value until the
                // next brake start overwrites it.
                animator.SetBool("IsBraking", false);
                animator.SetTrigger("BrakeLetGoOfControl");
                animator.SetInteger("BrakeAnimIndex", 0);
            }
        }
    }

    public void CancelBrake()
    {
        // Does nothing unless a brake is in progress; it clears the other two end triggers so only
        // BrakeCancel is pending.
        if (isBraking)
        {
            isBraking = false;

            animator.SetTrigger("BrakeCancel");
            animator.SetBool("IsBraking", false);
            animator.ResetTrigger("BrakeSlowEnough");
            animator.ResetTrigger("BrakeLetGoOfControl");
            animator.SetInteger("BrakeAnimIndex", 0);

        }
    }

    // ---------- Rotation ----------

    public void SetHorizontalTilt(float tilt)
    {
        horizontalTiltTarget = tilt;

        // Dead zone on the absolute tilt: 0.5 or -0.5 sets the turn value to 50, while 0.1 resets
        // it.
        if (Mathf.Abs(tilt)>0.2)
        {
            board.GetComponent<SetSkateSoundTurning>().setTurnRTPC(Mathf.Abs(tilt)*100.0f);
        }
        else
        {
            board.GetComponent<SetSkateSoundTurning>().resetTurnRTPC();
        }
    }

    // ---------- Velocity ----------

    public void SetVelocity(float velocity)
    {
        animator.SetFloat("Velocity", velocity);

        // While the brake sound is on, the Velocity parameter is still set but the skate sound is
        // left as Brake set it.
        if (sounds.brake)
        {
            return;
        }

        // Same 2.0 value as Brake's slow-enough speed.
        if (velocity>2.0f)
        {
            if (!sounds.skate)
            {
                GetComponent<PostSkateSoundEvent>().Play_SkateSound();
                sounds.skate = true;
            }
        }
        else
        {
            if (sounds.skate)
            {
                GetComponent<PostSkateSoundEvent>().Stop_SkateSound();
                sounds.skate = false;
            }
        }


    }

    public void ResetLandingVelocity()
    {
        animator.SetFloat("LandingVelocity", 0f);
    }

    public void SetLandingVelocity(float velocity)
    {
        // Keeps the minimum reported since the last reset: reports of -3, -8 and -5 leave -8.
        if (velocity < animator.GetFloat("LandingVelocity"))
        {
            animator.SetFloat("LandingVelocity", velocity);
        }
    }

    //Play the smoke vfx when the player's location is restored
    public void RestoreLocation()
    {
        fx.SmokeCloud.Play();
    }

    //Play the smoke vfx when the player respawns
    public void Respawn()
    {
        fx.SmokeCloud.Play();
    }

    public void updateComboTrail(int length)
    {
        // Trail time grows 0.05 s per combo step: length 0 gives 0.05 s and length 9 gives 0.5 s.
        fx.comboTrailL.time = 0.05f * (1 + length);
        fx.comboTrailR.time = 0.05f * (1 + length);
    }

    // ---------- Talking ----------

    public void TalkingLookAt(Vector3 targetPosition)
    {
        Vector3 boardPosition = board.transform.position;
        // Setting the board point to the target's height puts the offset in the horizontal plane,
        // so height differences do not change the angle.
        boardPosition.y = targetPosition.y;

        Vector3 toTarget = targetPosition - boardPosition;
        Vector3 forward = board.transform.forward;

        // Result is in -180..180 degrees about world up, for example about +90 for a target
        // directly to the board's right.
        talkAngleTarget = Vector3.SignedAngle(forward, toTarget, Vector3.up);
    }

    public void TalkingSetLookAt()
    {
        // Both values are zeroed so the look starts straight ahead without easing from an old
        // angle.
        talkAngleValue = 0f;
        talkAngleTarget = 0f;
    }

    // ---------- Emotes ----------

    public void VictoryDab()
    {
        animator.SetTrigger("VictoryDab");
    }

    /// <summary>
    /// Yarn dialogue scripts can call this as the wizkidGive command, like the other wizkid
    /// commands below.
    /// </summary>
    [YarnCommand("wizkidGive")]
    public void TalkingGive()
    {
        animator.SetTrigger("TalkingGive");
    }

    public void LasagnaExplosion()
    {
        fx.lasagna.Play();
    }

    [YarnCommand("wizkidThumbsUp")]
    public void TalkingThumbsUp()
    {
        animator.SetTrigger("TalkingThumbsUp");
    }

    public void DabWoosh()
    {
        fx.dabWooshL.Play();
        fx.dabWooshR.Play();
    }

    public void DabBlast()
    {
        fx.dabBlast.Play();
    }

    [YarnCommand("wizkidGreeting")]
    public void TalkingGreeting()
    {
        animator.SetTrigger("TalkingGreeting");
    }

    //Makes skater body kinematic
    void setKinematic(bool newValue)
    {
        // GetComponentsInChildren includes this GameObject, so the root body is switched too.
        foreach (Rigidbody rb in GetComponentsInChildren(typeof(Rigidbody)))
        {
            rb.isKinematic = newValue;
        }

        // Limbs are snapped to their stored pose in both directions.
        foreach (BodyPart part in bodyParts)
        {
            part.transform.localPosition = part.storedPosition;
            part.transform.localRotation = part.storedRotation;
        }
    }

    //Enables or disables all ragdoll and normal colliders.
    void setRagdollColliders(bool newValue)
    {
        foreach (Rigidbody rb in GetComponentsInChildren(typeof(Rigidbody)))
        {
            // GetComponentsInChildren skips inactive objects by default, so colliders on inactive
            // children keep their state.
            Component[] ragdollHitboxes = GetComponentsInChildren(typeof(CapsuleCollider));
            Component[] normalHitboxes = GetComponentsInChildren(typeof(BoxCollider));

            foreach (Component hbox in ragdollHitboxes)
            {
                (hbox as CapsuleCollider).enabled = newValue;
            }

            foreach (Component hbox in normalHitboxes)
            {
                (hbox as BoxCollider).enabled = newValue;
            }
        }
    }

    //ragdoll methods
    public class BodyPart
    {
        /// <summary>
        /// Snapshot of one limb's local pose, taken in Start.
        /// </summary>
        public string name;
        public Transform transform;
        public Vector3 storedPosition;
        public Quaternion storedRotation;
    }
}
