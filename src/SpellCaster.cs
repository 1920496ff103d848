/*
 * Turns trick combos into magic spells and applies their effects to the player's board. The static
 * maps choose a spell from one trick or from the last two, and CanCastOffGround splits spells into
 * airborne ones and ground-only ones. CastSpellFromAnimation casts the pending nextSpell at once,
 * or, for a ground-only spell while airborne, parks it in queuedSpell until CastQueuedSpell is
 * called. CastSpell applies the physics impulse, spawned prefab or timed effect, then updates
 * tutorial tasks, dialogue variables, the HUD and any occupied DeliaZone.
 */
using System;
using UnityEngine;
using Yarn.Unity;

public class SpellCaster : MonoBehaviour
{
    /// <summary>
    /// Base seconds for Boost and Glide; CastSpell multiplies this by the spell strength.
    /// </summary>
    public float boostDuration = 5.0f;
    /// <summary>
    /// Timed effects advanced every frame by Update; CastSpell resets each one, sets its uptime and
    /// activates it.
    /// </summary>
    public readonly Cycler boost = new(1.0f, 0.0f);
    public readonly Cycler glide = new(1.0f, 0.0f);
    public GameObject rampPrefab;
    public GameObject speedZone;
    public GameObject bouncePad;
    public GameObject superRamp;
    private PlayerController player;
    /// <summary>
    /// Holds at most one deferred ground-only spell, and a newer one replaces it.
    /// </summary>
    private SpellInfo queuedSpell;
    public SpellInfo nextSpell { get; set; }
    private BoardController board => player.board;
    private InMemoryVariableStorage yarnVariables;
    private DeliaManager marketDelia;
    private DeliaManager suburbDelia;

    public static MagicSpell? GetAssociatedSpell(Trick trick)
    {
        // Tada throws instead of returning null, and TrickCombo.GetSpell never passes Tada here.
        // Any trick without a case, such as RailGrind, yields null.
        switch (trick)
        {
            case Trick.Kickflip:
                return MagicSpell.Boost;
            case Trick.Backflip:
                return MagicSpell.CreateRamp;
            case Trick.PopShuvit:
                return MagicSpell.UpDash;
            case Trick.Spin180:
                return MagicSpell.Helicopter;
            case Trick.Tada:
                throw new Exception("Tada does not have an associated spell");
            default:
                return null;
        }
    }

    /// <summary>
    /// Maps a two-trick combo to a spell; tricks[1] is the latest trick and tricks[0] the one
    /// before. The array must hold at least two entries or indexing throws.
    /// </summary>
    public static MagicSpell? GetAssociatedSpell(Trick[] tricks)
    {
        // The pairs are symmetric: both orders of two different tricks give the same spell, so
        // Kickflip then PopShuvit and PopShuvit then Kickflip both give SuperDash. A repeated
        // trick, or an earlier trick with no pair entry, falls back to the latest trick's single
        // spell. Only a latest Tada throws.
        switch (tricks[1])
        {
            case Trick.Kickflip:
                switch (tricks[0])
                {
                    case Trick.PopShuvit:
                        return MagicSpell.SuperDash;
                    case Trick.Spin180:
                        return MagicSpell.SuperHelicopter;
                    case Trick.Backflip:
                        return MagicSpell.CreateSpeed;
                    default:
                        return MagicSpell.Boost;
                }
            case Trick.Backflip:
                switch (tricks[0])
                {
                    case Trick.Kickflip:
                        return MagicSpell.CreateSpeed;
                    case Trick.PopShuvit:
                        return MagicSpell.CreateCannon;
                    case Trick.Spin180:
                        return MagicSpell.CreateBounce;
                    default:
                        return MagicSpell.CreateRamp;
                }
            case Trick.PopShuvit:
                switch (tricks[0])
                {
                    case Trick.Kickflip:
                        return MagicSpell.SuperDash;
                    case Trick.Backflip:
                        return MagicSpell.CreateCannon;
                    case Trick.Spin180:
                        return MagicSpell.Glide;
                    default:
                        return MagicSpell.UpDash;
                }
            case Trick.Spin180:
                switch (tricks[0])
                {
                    case Trick.Kickflip:
                        return MagicSpell.SuperHelicopter;
                    case Trick.Backflip:
                        return MagicSpell.CreateBounce;
                    case Trick.PopShuvit:
                        return MagicSpell.Glide;
                    default:
                        return MagicSpell.Helicopter;
                }
            case Trick.Tada:
                throw new Exception("Tada does not have an associated spell");
        }

        // Reached when the latest trick has no case, such as RailGrind.
        return null;
    }

    /// <summary>
    /// Only these five spells may start in the air; Boost and the four spawning spells wait for the
    /// grounded state.
    /// </summary>
    private static bool CanCastOffGround(MagicSpell spell)
    {
        return spell == MagicSpell.UpDash || spell == MagicSpell.Helicopter || spell == MagicSpell.Glide ||
               spell == MagicSpell.SuperHelicopter || spell == MagicSpell.SuperDash;
    }

    /// <summary>
    /// Any spell without a case falls back to its enum name.
    /// </summary>
    public static string GetSpellName(MagicSpell spell)
    {
        switch (spell)
        {
            case MagicSpell.Boost:
                return "Spectacular Speed";
            case MagicSpell.CreateRamp:
                return "Radical Ramp";
            case MagicSpell.UpDash:
                return "Daring Dash";
            case MagicSpell.Helicopter:
                return "Fearless Flight";
            case MagicSpell.Glide:
                return "Daring Flight";
            case MagicSpell.CreateSpeed:
                return "Spectacular Ramp";
            case MagicSpell.CreateBounce:
                return "Radical Flight";
            case MagicSpell.CreateCannon:
                return "Daring Ramp";
            case MagicSpell.SuperDash:
                return "Spectacular Dash";
            case MagicSpell.SuperHelicopter:
                return "Spectacular Flight";
            default:
                return spell.ToString();
        }
    }

    void Start()
    {
        player = GetComponent<PlayerController>();
        yarnVariables = FindObjectOfType<InMemoryVariableStorage>();
        // Both objects must exist in the scene under these exact names, or GetComponent on the
        // null result throws and the rest of Start is skipped.
        marketDelia = GameObject.Find("DeliaM").GetComponent<DeliaManager>();
        suburbDelia = GameObject.Find("DeliaS").GetComponent<DeliaManager>();
    }

    void Update()
    {
        boost.Update();
        glide.Update();
    }

    public void CastSpellFromAnimation()
    {
        if (nextSpell == null)
        {
            return;
        }

        // A ground-only spell cast while the player is not in the grounded state is deferred, not
        // dropped, and CastQueuedSpell casts it later.
        if (!CanCastOffGround(nextSpell.spell) && player.currentState != player.groundedState)
        {
            queuedSpell = nextSpell;
            return;
        }

        CastSpell(nextSpell);
    }

    public void CastQueuedSpell()
    {
        if (queuedSpell == null)
        {
            return;
        }

        CastSpell(queuedSpell);
        // Cleared after casting so the same queued spell fires only once.
        queuedSpell = null;
    }

    private void CastSpell(SpellInfo info)
    {
        switch (info.spell)
        {
            case MagicSpell.CreateRamp:
            {
                // The board's forward is flattened to the horizontal plane so the ramp spawns
                // level, 10 units ahead, whatever the board's pitch. If the board points straight
                // up or down, Normalize yields zero and the ramp spawns at the board.
                Vector3 spawnDir = board.forward;
                spawnDir.y = 0.0f;
                spawnDir.Normalize();
                Vector3 spawnPos = board.position + spawnDir * 10.0f + Vector3.up * 1.5f;
                // Yaw is the board's heading minus 90 degrees, and the 30 degree roll tilts the
                // prefab into a ramp. The other spawning spells use the same pattern with a
                // different roll.
                GameObject ramp = Instantiate(rampPrefab, spawnPos,
                    Quaternion.Euler(0, board.transform.eulerAngles.y - 90, 30));
                ramp.transform.localScale *= info.strength; // Scale it with the strength
                player.skater.fx.cardSpot.Stop();
                TutorialTaskManager.CompleteTask(TutorialTask.RadicalRamp);

                // The flag is only recorded once $startedDeliaP is true, so ramps cast before that
                // do not count.
                if (yarnVariables.GetValue("$startedDeliaP").AsBool)
                {
                    yarnVariables.SetValue("$ramped", true);
                }
                
                player.GetComponentInChildren<PostTrickEvent>().Play_Player_Combo();
            }
                break;

            case MagicSpell.Boost:
            {
                boost.Reset();
                // Example: boostDuration 5 and strength 2 give a 10 second uptime.
                boost.SetUptime(boostDuration * info.strength);
                boost.Activate();
                TutorialTaskManager.CompleteTask(TutorialTask.SpectacularSpeed);

                if (yarnVariables.GetValue("$startedDeliaP").AsBool)
                {
                    yarnVariables.SetValue("$boosted", true);
                }
                
                player.GetComponentInChildren<PostTrickEvent>().Play_Player_Combo();
            }
                break;

            case MagicSpell.UpDash:
            {
                Vector3 relVelocity = new Vector3(0, 0, 0);
                board.transform.InverseTransformDirection(board.body.velocity);

                // Only downward speed is cancelled: falling at 4 units per second adds 4 upward to
                // the impulse, while rising speed is kept. The whole sum, including that
                // cancellation, is scaled by strength and applied as an impulse, so the resulting
                // speed change depends on the body's mass.
                if (board.body.velocity.y < 0)
                {
                    relVelocity.y = -board.body.velocity.y;
                }

                board.body.AddForce(
                    (player.skater.transform.forward * 15 + Vector3.up + relVelocity) * info.strength,
                    ForceMode.Impulse);
                TutorialTaskManager.CompleteTask(TutorialTask.DaringDash);

                // $dashed is set only once. Whichever of the dash and the helicopter completes the
                // pair second makes the market Delia talk, provided $deliaRoof is already true.
                if (yarnVariables.GetValue("$startedDeliaM").AsBool && !yarnVariables.GetValue("$dashed").AsBool)
                {
                    yarnVariables.SetValue("$dashed", true);
                    if (yarnVariables.GetValue("$helicoptered").AsBool && yarnVariables.GetValue("$deliaRoof").AsBool)
                    {
                        marketDelia.talk();
                    }
                }
                
                player.GetComponentInChildren<PostTrickEvent>().Play_Player_Combo();
            }
                break;

            case MagicSpell.Helicopter:
            {
                Vector3 relVelocity = new Vector3(0, 0, 0);
                // Unlike the dash, vertical speed is always cancelled, and VelocityChange ignores
                // mass, so vertical speed ends at exactly 20 times strength. With strength 1,
                // falling at 8 and rising at 5 both end at 20.
                relVelocity.y = -board.body.velocity.y;
                board.body.AddForce(
                    Vector3.up * 20 * info.strength + relVelocity,
                    ForceMode.VelocityChange);
                TutorialTaskManager.CompleteTask(TutorialTask.FearlessFlight);

                if (yarnVariables.GetValue("$startedDeliaM").AsBool && !yarnVariables.GetValue("$helicoptered").AsBool)
                {
                    yarnVariables.SetValue("$helicoptered", true);
                    if (yarnVariables.GetValue("$dashed").AsBool && yarnVariables.GetValue("$deliaRoof").AsBool)
                    {
                        marketDelia.talk();
                    }
                }
                
                player.GetComponentInChildren<PostTrickEvent>().Play_Player_Heli();
            }
                break;

            case MagicSpell.Glide:
            {
                Vector3 relVelocity = new Vector3(0, 0, 0);
                board.transform.InverseTransformDirection(board.body.velocity);

                // Same downward cancellation as the dash but with no forward push; the glide timer
                // then runs for boostDuration times strength.
                if (board.body.velocity.y < 0)
                {
                    relVelocity.y = -board.body.velocity.y;
                }

                board.body.AddForce(
                    relVelocity,
                    ForceMode.Impulse);
                glide.Reset();
                glide.SetUptime(boostDuration * info.strength);
                glide.Activate();
            }
                break;

            case MagicSpell.CreateSpeed:
            {
                Vector3 spawnDir = board.forward;
                spawnDir.y = 0.0f;
                spawnDir.Normalize();
                // Spawned at board height, 10 units ahead, with no tilt.
                Vector3 spawnPos = board.position + spawnDir * 10.0f;
                GameObject ramp = Instantiate(speedZone, spawnPos,
                    Quaternion.Euler(0, board.transform.eulerAngles.y - 90, 0));
                ramp.transform.localScale *= info.strength; // Scale it with the strength
                // Default ForceMode.Force applied in a single call, so this is a one-frame push
                // along the board's unflattened forward axis.
                board.body.AddForce(board.transform.forward * 300.0f);
                
                player.GetComponentInChildren<PostTrickEvent>().Play_Player_Combo();
            }
                break;

            case MagicSpell.CreateBounce:
            {
                Vector3 spawnDir = board.forward;
                spawnDir.y = 0.0f;
                spawnDir.Normalize();
                Vector3 spawnPos = board.position + spawnDir * 10.0f;
                GameObject ramp = Instantiate(bouncePad, spawnPos, Quaternion.Euler(0, board.transform.eulerAngles.y - 90, 0));
                ramp.transform.localScale *= info.strength; // Scale it with the strength
                player.GetComponentInChildren<PostTrickEvent>().Play_Player_Combo();
            }
                break;

            case MagicSpell.CreateCannon:
            {
                Vector3 spawnDir = board.forward;
                spawnDir.y = 0.0f;
                spawnDir.Normalize();
                // Raised 1 unit with a 20 degree roll, lower and flatter than the ramp spell's 1.5
                // and 30.
                Vector3 spawnPos = board.position + spawnDir * 10.0f + Vector3.up * 1.0f;
                GameObject ramp = Instantiate(superRamp, spawnPos, Quaternion.Euler(0, board.transform.eulerAngles.y - 90, 20));
                ramp.transform.localScale *= info.strength; // Scale it with the strength
                board.body.AddForce(board.transform.forward * 300.0f);
                player.GetComponentInChildren<PostTrickEvent>().Play_Player_Combo();
            }
                break;
            
            case MagicSpell.SuperHelicopter:
            {
                Vector3 relVelocity = new Vector3(0, 0, 0);

                // Unlike Helicopter, only downward speed is cancelled, so upward speed adds on:
                // rising at 5 with strength 1 ends at 65.
                if (board.body.velocity.y < 0)
                {
                    relVelocity.y = -board.body.velocity.y;
                }

                board.body.AddForce(
                    Vector3.up * 60 * info.strength + relVelocity,
                    ForceMode.VelocityChange);
                TutorialTaskManager.CompleteTask(TutorialTask.FearlessFlight);
                
                player.GetComponentInChildren<PostTrickEvent>().Play_Player_Heli();
            }
                break;

            case MagicSpell.SuperDash:
            {
                Vector3 relVelocity = new Vector3(0, 0, 0);
                board.transform.InverseTransformDirection(board.body.velocity);

                if (board.body.velocity.y < 0)
                {
                    relVelocity.y = -board.body.velocity.y;
                }

                // Same shape as UpDash with larger factors: 50 forward and 10 up instead of 15 and
                // 1.
                board.body.AddForce(
                    (player.skater.transform.forward * 50 + Vector3.up * 10 + relVelocity) * info.strength,
                    ForceMode.Impulse);
                TutorialTaskManager.CompleteTask(TutorialTask.DaringDash);
                player.GetComponentInChildren<PostTrickEvent>().Play_Player_Combo();
            }
                break;
        }

        // Runs for every spell after its effect, including spells cast from the queue.
        player.hud.castSpellDisplay.Show(info.spell);
        // Each DeliaZone whose inZone flag is set records this spell as its last one.
        foreach (DeliaZone zone in FindObjectsOfType<DeliaZone>())
        {
            if (zone.inZone)
            {
                zone.lastspell = info;
            }
        }

        // The suburb Delia conversation fires once, on the first spell of any kind after
        // $startedDeliaS becomes true.
        if (yarnVariables.GetValue("$startedDeliaS").AsBool && !yarnVariables.GetValue("$doneFavSpell").AsBool)
        {
            yarnVariables.SetValue("$doneFavSpell", true);
            suburbDelia.talk();
        }
    }
}
