/*
 * Drives the player through a set of state objects. Input System callbacks write into a shared
 * input record, and the active state's hooks run every frame. SetState is the one place where
 * states change: it exits the old state, gives the new one a back-reference to this controller,
 * and enters it. Update smooths steering, ages running trick animations, decodes trick input into
 * at most one new trick, and then runs the state's update. FixedUpdate passes physics ticks to the
 * state. Dialogue commands and delayed coroutines turn on a black intro camera to hide the cut
 * into conversations and teleports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Yarn.Unity;
using Cinemachine;
using UnityEngine.Events;

public class PlayerController : MonoBehaviour
{
    public BoardController board;
    public SkaterController skater;
    public DialogueRunner dialogueRunner;
    public Yarn.Unity.InMemoryVariableStorage yarnVariables;
    public DeliaManager deliaT;
    public Transform respawnPoint;
    public float keyboardSmoothFactor = 0.99f;
    public float gamepadSmoothFactor = 0.99f;
    public bool picMode;
    public bool resetAfterConvo;

    [Header("States")]
    public PlayerState.Grounded groundedState = new PlayerState.Grounded();
    public PlayerState.Jumping jumpingState = new PlayerState.Jumping();
    public PlayerState.Airborne airborneState = new PlayerState.Airborne();
    public PlayerState.Grinding grindingState = new PlayerState.Grinding();
    public PlayerState.WipingOut wipingOutState = new PlayerState.WipingOut();
    public PlayerState.Talking talkingState = new PlayerState.Talking();
    public PlayerState.PreRace preRaceState = new PlayerState.PreRace();
    public PlayerState.Dab dabState = new PlayerState.Dab();

    [Header("Input")]
    public AnimationCurve inputCurve;
    public PlayerInput input;
    public readonly TrickInput trickInput = new TrickInput();
    public readonly TrickCombo combo = new TrickCombo();

    private List<TrickAnimationInfo> tricks = new List<TrickAnimationInfo>();
    private PlayerInteraction interaction;
    private PlayerGraffiti graffiti;

    private CinemachineVirtualCamera blackcam;

    public PlayerState.State currentState { get; private set; }
    public PlayerCamera playerCamera { get; private set; }
    public SpellCaster spells { get; private set; }
    public GrindTrigger inGrindTrigger { get; set; }
    public SetRespawnTrigger inSetRespawnTrigger { get; set; }
    public PlayerHUD hud => MagicTrickGame.singleton.ui.hud;
    public EndScene endScene {get; set; }

    /// <summary>
    /// Resolves components and scene objects by name, so the scene must contain objects named
    /// DeliaT and BlackIntroCam. Play begins in the airborne state.
    /// </summary>
    void Start()
    {
        playerCamera = GetComponent<PlayerCamera>();
        spells = GetComponent<SpellCaster>();
        interaction = board.GetComponent<PlayerInteraction>();
        graffiti = GetComponent<PlayerGraffiti>();
        yarnVariables = dialogueRunner.GetComponent<Yarn.Unity.InMemoryVariableStorage>();
        deliaT = GameObject.Find("DeliaT").GetComponent<DeliaManager>();
        blackcam = GameObject.Find("BlackIntroCam").GetComponent<CinemachineVirtualCamera>();
        resetAfterConvo = false;
        hud.Setup(this);
        SetState(airborneState);
    }

    /// <summary>
    /// The old state exits before the new one gets its player reference and its enter call. On the
    /// first call there is no previous state to exit. Passing the current state again exits it and
    /// enters it again.
    /// </summary>
    public void SetState(PlayerState.State state)
    {
        if (currentState != null)
        {
            currentState.OnStateExit();
        }

        currentState = state;
        currentState.player = this;
        currentState.OnStateEnter();
    }


    /// <summary>
    /// With instant set, switches to talking at once and turns on the black camera only for the NPC
    /// named Tony. Otherwise it hands off to the talk coroutine's fade.
    /// </summary>
    public void ForceTalking(Yarn.Unity.NPC npc,  bool instant)
    {
        if(instant){
            if(npc.name == "Tony"){
                blackcam.enabled = true;
            }

            talkingState.interactable = npc;
            SetState(talkingState);
        } else{
            StartCoroutine(talk(npc));
        }
    }

    /// <summary>
    /// Yarn command form: finds the NPC by GameObject name and always takes the delayed path.
    /// </summary>
    [YarnCommand("forceTalk")]
    public void ForceTalking(String name){
        Yarn.Unity.NPC npc = GameObject.Find(name).GetComponent<Yarn.Unity.NPC>();
        StartCoroutine(talk(npc));
    }

    /// <summary>
    /// Waits 0.75 s, then covers the view with the black camera for 2 s. Talking starts once the
    /// camera is off again, about 2.75 s after the call.
    /// </summary>
    IEnumerator talk(Yarn.Unity.NPC npc){
        yield return new WaitForSeconds(0.75f);
        blackcam.enabled = true;
        yield return new WaitForSeconds(2);
        blackcam.enabled = false;
        talkingState.interactable = npc;
        SetState(talkingState);
    }

    public void fadeToLocation(Vector3 place){
        StartCoroutine(fadeToPlace(place));
    }

    /// <summary>
    /// Moves the board's rigidbody while the black camera hides the view for one second.
    /// </summary>
    IEnumerator fadeToPlace(Vector3 place){
        blackcam.enabled = true;
        yield return new WaitForSeconds(1);
        board.body.position = place;
        blackcam.enabled = false;

    }

    /// <summary>
    /// Checks every half second, and goes on only if the player was grounded both before and after
    /// the wait and no end scene is set. It then dabs for 2 s and opens the delayed conversation
    /// with the NPC. Each failed check starts a fresh copy of this coroutine, unless the dab state
    /// is already active.
    /// </summary>
    public IEnumerator Victory(Yarn.Unity.NPC _npc){
        bool groundcheck = currentState == groundedState;
        yield return new WaitForSeconds(0.5f);
        if(currentState == groundedState && groundcheck == true && !endScene){
            SetState(dabState);
            skater.VictoryDab();
            yield return new WaitForSeconds(2);
            ForceTalking(_npc, false);
        } else{
            if(currentState != dabState){
                StartCoroutine(Victory(_npc));
            }
        }
    }

    [YarnCommand("enableComboSpells")]
    public void EnableComboSpells()
    {
        combo.EnableComboSpells(true);
    }

    [YarnCommand("reset")]
    public void ResetAfterConvo() {
        resetAfterConvo = true;
    }

    /// <summary>
    /// Needs both the board's flag and a speed above the wiping-out state's minimum. For example,
    /// minSpeed 5 with a velocity magnitude of 4 returns false.
    /// </summary>
    public bool CheckWipingOut()
    {
        return board.shouldWipeOut && board.velocity.magnitude > wipingOutState.minSpeed;
    }

    /// <summary>
    /// Grinding can only start from jumping or airborne, and only inside a grind trigger. The
    /// trigger is cleared on use, so another grind needs it set again.
    /// </summary>
    public bool TryGrind()
    {
        if (currentState == jumpingState || currentState == airborneState)
        {
            if (inGrindTrigger != null)
            {
                grindingState.rail = inGrindTrigger.rail;
                inGrindTrigger = null;
                SetState(grindingState);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Calls each trick's finish hook before emptying the list, so no listed animation misses its
    /// OnFinish.
    /// </summary>
    public void ClearTricks()
    {
        foreach (TrickAnimationInfo trick in tricks)
        {
            trick.OnFinish(this);
        }

        tricks.Clear();
    }

    public bool TricksCanCauseWipeOut()
    {
        foreach (TrickAnimationInfo trick in tricks)
        {
            if (trick.canCauseWipeOut)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Once listed, the trick is aged by Update and finished when its time reaches endTime.
    /// </summary>
    public void AddTrickFromAnimation(TrickAnimationInfo trickInfo)
    {
        tricks.Add(trickInfo);
        trickInfo.OnStart(this);
    }

    /// <summary>
    /// Shapes stick input by magnitude and keeps the sign. For -0.5, the curve is read at 0.5 and
    /// the result is negated.
    /// </summary>
    float ApplyInputCurve(float value) => Mathf.Sign(value) * inputCurve.Evaluate(Mathf.Abs(value));

    /// <summary>
    /// Only rawMove is written here; Update derives input.move from it.
    /// </summary>
    void OnMove(InputValue value)
    {
        Vector2 inputValue = value.Get<Vector2>();
        inputValue.x = ApplyInputCurve(inputValue.x);
        inputValue.y = ApplyInputCurve(inputValue.y);

        input.rawMove = inputValue;
    }

    /// <summary>
    /// The stored backflip flag is checked before it is updated at the end, so only the press edge
    /// acts. In conversation, a press picks option 0 when the dialogue UI is waiting for a choice
    /// outside a cutscene. On the ground, a press starts talking with the first nearby
    /// interactable.
    /// </summary>
    void OnTalk(InputValue value)
    {
        if(currentState == talkingState && !input.trick.backflip && value.isPressed){
            if(dialogueRunner.gameObject.GetComponent<Yarn.Unity.DialogueUI>().getWaiting() && !talkingState.inCutscene){
                dialogueRunner.gameObject.GetComponent<Yarn.Unity.DialogueUI>().SetOption(0);
            }
        }
        if(currentState == groundedState && !input.trick.backflip && value.isPressed){
            IYarnInteractable interactable = interaction.FindNearbyInteractable();
            if(interactable != null && !endScene){
                talkingState.interactable = interactable;
                SetState(talkingState);
            }
        }

        input.trick.backflip = value.isPressed;
    }
    /// <summary>
    /// Uses the same press-edge pattern with the kickflip flag. In conversation it picks option 1;
    /// on the ground it tries to paint, and a successful paint calls skater.SetPaint.
    /// </summary>
    void OnTag(InputValue value)
    {
        if(currentState == talkingState && !input.trick.kickflip && value.isPressed){
            if(dialogueRunner.gameObject.GetComponent<Yarn.Unity.DialogueUI>().getWaiting() && !talkingState.inCutscene){
                dialogueRunner.gameObject.GetComponent<Yarn.Unity.DialogueUI>().SetOption(1);
            }
        }
        if(!input.trick.kickflip && value.isPressed){
            if(currentState == groundedState && graffiti.Paint()){
                if(currentState == groundedState){
                    skater.SetPaint();
                }
            }
        }
        input.trick.kickflip = value.isPressed;
    }
    /// <summary>
    /// While talking, a press that completes a waiting line returns before jump and popShuvit are
    /// recorded, so advancing dialogue is never taken as a jump.
    /// </summary>
    void OnJump(InputValue value)
    {
        if(currentState == talkingState && !input.jump && value.isPressed){
            if(dialogueRunner.gameObject.GetComponent<Yarn.Unity.DialogueUI>().getWaitingContinue() && !talkingState.inCutscene){
                dialogueRunner.gameObject.GetComponent<Yarn.Unity.DialogueUI>().MarkLineComplete();
                return;
            }
        }
        input.jump = value.isPressed;
        input.trick.popShuvit = value.isPressed;
    }
    
    void OnTada(InputValue value) => input.trick.tada = value.isPressed;
    void OnPedal(InputValue value) => input.pedal = value.isPressed;
    void OnBrake(InputValue value) => input.brake = value.isPressed;
    void OnGrind(InputValue value) => input.grind = value.isPressed;
    void OnManual(InputValue value)
    {
        input.manual = value.isPressed;
    }

    /// <summary>
    /// Turns the board 180 degrees about its vertical axis and recenters the camera.
    /// </summary>
    void OnRevert()
    {
        playerCamera.Recenter();
        board.body.rotation *= Quaternion.Euler(0, 180, 0);
        TutorialTaskManager.CompleteTask(TutorialTask.Revert);
        skater.SetRevert();
    }

    void OnPause()
    {
        if (MagicTrickGame.exists)
        {
            MagicTrickGame.singleton.ui.pauseMenu.TogglePaused();
        }
    }

    void OnShowHelp()
    {
        hud.ToggleSpellsHiddenByPlayer();
    }

    /// <summary>
    /// Uses the board's own height in the target, so the board turns only on the horizontal plane.
    /// The skater's gaze is aimed 30 units above the camera.
    /// </summary>
    [YarnCommand("wizToCam")]
    public void WizKidLookAtCam(){

        Vector3 target = new Vector3(playerCamera.camera.transform.position.x, board.transform.position.y, playerCamera.camera.transform.position.z);
        board.transform.LookAt(target);
        skater.TalkingLookAt(playerCamera.camera.transform.position + Vector3.up * 30);
        
    }

    void Update()
    {
        // Only horizontal steering is smoothed, with a factor picked by the active device;
        // vertical input is copied raw.
        if (MagicTrickGame.GetPlayerInputDevice() == InputControlScheme.Keyboard)
        {
            input.move.x = MagicMath.ApproachIfGreater(input.move.x, input.rawMove.x, keyboardSmoothFactor, Time.deltaTime);
            input.move.y = input.rawMove.y;
        }
        else
        {
            input.move.x = MagicMath.ApproachIfGreater(input.move.x, input.rawMove.x, gamepadSmoothFactor, Time.deltaTime);
            input.move.y = input.rawMove.y;
        }

        // Ages each running trick and calls OnFinish once it reaches endTime. Finished tricks are
        // removed after the loop, because a List cannot be changed during foreach.
        foreach (TrickAnimationInfo trick in tricks)
        {
            trick.time += Time.deltaTime;
            if (trick.time >= trick.endTime)
            {
                trick.OnFinish(this);
            }
        }

        tricks.RemoveAll(info => info.time >= info.endTime);

        // A decoded trick starts only if the state allows it and no trick animation is still
        // running. Trick input is reset only when a trick actually starts.
        trickInput.DecodeInput(input.trick);
        Trick? nextTrick = trickInput.nextTrick;
        if (nextTrick.HasValue && currentState.CanStartTrick(nextTrick.Value))
        {
            if (tricks.Count == 0)
            {
                trickInput.ResetInput();
                SpellInfo spell = null;

                // Tada casts the current combo as a spell and stores it on the SpellCaster before
                // the skater plays the trick. Other tricks pass a null spell.
                if (nextTrick.Value == Trick.Tada)
                {
                    spell = combo.CastSpell();
                    spells.nextSpell = spell;
                }
                skater.DoTrick(nextTrick.Value, spell);
            }
        }

        // The combo updates every frame, and its length feeds the trail before the state's own
        // update runs.
        combo.Update();
        skater.updateComboTrail(combo.length);

        currentState.OnStateUpdate();
    }

    void FixedUpdate()
    {
        currentState.OnStateFixedUpdate();
    }
}
