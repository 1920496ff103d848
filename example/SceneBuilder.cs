/*
 * Builds the whole scene in code and returns the PlayerController that Game drives. The scene
 * holds ground and ledges, camera, game, HUD and menus, dialogue, the player's board and skater,
 * saving, guides and NPCs, challenge spaces, rails and props. References between components are
 * set by plain field assignment, or through Set when reflection is needed. Build fills the shared
 * dialogue program first because Npc reads it, and later steps reuse earlier objects: the HUD
 * holds the challenge label, and SaveData and the guides need the player. Small helpers make named
 * objects, colliders, labels, effects and sound references, and Engine.MakePrefab turns a built
 * object into a prefab for the spell caster and the tutorial manager.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using AK.Wwise;
using Cinemachine;
using kTools.Decals;
using UnityEngine;
using UnityEngine.UI;
using Yarn.Unity;
using Yarn.Unity.Example;

namespace Example
{
    /// <summary>
    /// The host's part: builds the one scene in code, as the editor's scene file would hold it. Every
    /// object is made before Engine.LoadScene wakes them all.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// The board and the skater sit on their own layers so that Build can switch off collisions
        /// between them. The skater's capsule, riding on the board, then never hits the board's
        /// box.
        /// </summary>
        public const int BoardLayer = 8, SkaterLayer = 9;

        /// <summary>
        /// One program is shared by every NPC that Npc makes, and each Build call replaces it.
        /// </summary>
        static YarnProgram dialogue;

        public static PlayerController Build(string yarnScript)
        {
            Physics.IgnoreLayerCollision(BoardLayer, SkaterLayer);
            dialogue = ScriptableObject.CreateInstance<YarnProgram>();
            // The script's text goes in as UTF-8 bytes, unchanged.
            dialogue.compiledProgram = Encoding.UTF8.GetBytes(yarnScript);

            // The ground spans y -1 to 0. The 20 m ledge spans y 0 to 2 and x and z -10 to 10, so
            // the board, placed at y 2.2, starts just above the ledge.
            Box(Make("Ground", null, new Vector3(0, -0.5f, 0)), new Vector3(600, 1, 600));
            // The ledge the skater starts on, and a roof for the market guide.
            Box(Make("Ledge", null, new Vector3(0, 1, 0)), new Vector3(20, 2, 20));
            // The roof's top is at y 10, where MarketRoof's 1 m trigger later rests (y 10 to 11).
            Box(Make("Roof", null, new Vector3(160, 5, 40)), new Vector3(16, 10, 16));

            var camera = Make("Main Camera", null, new Vector3(0, 5, -8));
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            // Blends between virtual cameras take half a second.
            camera.AddComponent<CinemachineBrain>().m_DefaultBlend.m_Time = 0.5f;
            var blackCam = Make("BlackIntroCam").AddComponent<CinemachineVirtualCamera>();
            // Disabled, like every virtual camera made here, so none of them takes over the brain
            // until it is enabled.
            blackCam.enabled = false;

            // Game, HUD and menus
            var game = Make("Game").AddComponent<MagicTrickGame>();
            // The UI object must exist before its hud and pauseMenu fields are filled in.
            game.ui = new MagicTrickGame.UI();
            var hudObject = Make("HUD");
            hudObject.AddComponent<CanvasGroup>();
            var hud = game.ui.hud = hudObject.AddComponent<PlayerHUD>();
            hud.comboDisplay = Make("Combo", hudObject.transform).AddComponent<ComboDisplay>();
            // Each display's text is a Text on the display's own object; Game's Status reads
            // these.
            hud.comboDisplay.text = hud.comboDisplay.gameObject.AddComponent<Text>();
            hud.castSpellDisplay = Make("Spell", hudObject.transform).AddComponent<CastSpellDisplay>();
            hud.castSpellDisplay.text = hud.castSpellDisplay.gameObject.AddComponent<Text>();
            // Empty labels read as "-" in Status until the game writes to them.
            hud.collectableScore = Label("CardScore", hudObject.transform, "");
            hud.posterTracker = Label("PosterTracker", hudObject.transform, "");
            hud.islandName = Label("IslandName", hudObject.transform, "Tutorial Island");
            hud.spellList = Make("SpellList", hudObject.transform);
            hud.spellList.SetActive(false);
            // No field holds RaceTimer or GraffitiSelector, and Game's Status finds them by name,
            // so these names must not change.
            Label("RaceTimer", hudObject.transform, "");
            Make("GraffitiSelector", hudObject.transform).AddComponent<Image>();
            Make("ComboRank", hudObject.transform);
            game.ui.pauseMenu = Make("PauseMenu").AddComponent<PauseMenu>();
            game.ui.pauseMenu.menu = Make("Menu", game.ui.pauseMenu.transform);
            // The pause menu's panel starts hidden.
            game.ui.pauseMenu.menu.SetActive(false);
            Make("Steam").AddComponent<SteamScript>().pauseMenu = game.ui.pauseMenu;
            Make("QuestTracker").AddComponent<QuestTracker>();
            Make("MobileControls").AddComponent<MobileOnly>();
            BuildSettings();
            BuildTutorial();

            // Dialogue
            var runnerObject = Make("DialogueRunner");
            var variables = runnerObject.AddComponent<InMemoryVariableStorage>();
            var ui = runnerObject.AddComponent<DialogueUI>();
            var runner = runnerObject.AddComponent<DialogueRunner>();
            // The same storage also goes to the player and to SaveData below.
            runner.variableStorage = variables;
            runner.dialogueUI = ui;
            BuildBubble(runnerObject, camera.GetComponent<Camera>(), ui);
            var tracker = runnerObject.AddComponent<NodeVisitedTracker>();
            // Set writes the field by reflection, by its exact name, whether or not the field is
            // public.
            Set(tracker, "dialogueRunner", runner);
            // Each completed node reaches the tracker through this listener.
            runner.onNodeComplete.AddListener(tracker.NodeComplete);

            // The player needs the runner, its storage and the camera, so it is built after the
            // dialogue objects.
            var player = BuildPlayer(runner, variables, camera.GetComponent<Camera>());

            // Saving: respawn points and cards
            var save = Make("SaveData").AddComponent<SaveData>();
            save.player = player;
            save.yarnVariables = variables;
            player.talkingState.save = save;
            save.respawnPoints = Make("RespawnPoints").transform;
            // RespawnTrigger returns the trigger's child point. The Start point, at the board's
            // starting position (0, 2.2, 0), is the player's first respawn point.
            player.respawnPoint = RespawnTrigger("Start", save.respawnPoints, new Vector3(0, 2.2f, 0));
            RespawnTrigger("Park", save.respawnPoints, new Vector3(40, 0.2f, -30));
            save.collectables = Make("Collectables", null, new Vector3(-20, 0, 40));
            save.collectables.AddComponent<PostCollectEvent>().Collect = Sound("Play_Collect");
            // Three cards stand at x -20, y 1 and z 50, 60 and 70, each a 1×2×1 trigger with its
            // own confetti and smoke. The collect sound sits once, on their parent.
            for (int i = 1; i <= 3; i++)
            {
                var card = Make("Card" + i, save.collectables.transform, new Vector3(-20, 1, 40 + 10 * i));
                Box(card, new Vector3(1, 2, 1), true);
                var collectable = card.AddComponent<Collectable>();
                collectable.fx.confetti = Fx("Confetti", card.transform);
                collectable.fx.smoke = Fx("Smoke", card.transform);
            }

            // Guides, NPCs and quests
            var deliaT = Delia("DeliaT", Location.Tutorial, new Vector3(80, 0, 0));
            Delia("DeliaP", Location.Park, new Vector3(120, 0, 0));
            var deliaM = Delia("DeliaM", Location.Market, new Vector3(160, 0, 0));
            Delia("DeliaS", Location.Suburb, new Vector3(200, 0, 0));
            var area = Make("MarketRoof", null, new Vector3(160, 10.5f, 40));
            // The 1 m trigger spans y 10 to 11 over the roof's top, so the market guide's area is
            // on the roof.
            Box(area, new Vector3(16, 1, 16), true);
            area.AddComponent<DeliaArea>().delia = deliaM;
            var ramp = Make("ParkRamp", null, new Vector3(120, 0.25f, 30));
            // Tagged "ramp", like the Ramp and SuperRamp prefabs.
            ramp.tag = "ramp";
            Box(ramp, new Vector3(10, 0.5f, 10));
            player.deliaT = deliaT;

            var tony = Npc("Tony", new Vector3(40, 0, 0), "Tony");
            Speech(tony.transform);
            // TonyCam sits at world (40, 3, -6), 6 m in front of Tony and 3 m up, because Make
            // takes world positions even for children.
            tony.cameraToActivate = Make("TonyCam", tony.transform, new Vector3(40, 3, -6)).AddComponent<CinemachineVirtualCamera>();
            tony.cameraToActivate.LookAt = tony.transform;
            tony.cameraToActivate.enabled = false;
            BuildRace(tony, runner);
            Npc("Pup", new Vector3(-40, 0, 0), "Pup");
            var crash = Npc("Crash", new Vector3(-40, 0, 20), "Crash");
            // Crash's MoveNPC target lies 10 m along +x from Crash.
            crash.gameObject.AddComponent<MoveNPC>().target = Make("CrashSpot", null, new Vector3(-30, 0, 20)).transform;
            Npc("Marmalade", new Vector3(0, 0, -40), "Marmalade");
            Npc("Pigeon", new Vector3(-20, 0, -40), "Pigeon").gameObject.AddComponent<Pigeon>();
            var portrait = Make("Portrait");
            portrait.AddComponent<SpriteRenderer>();
            // Each entry shares its name with its sprite.
            portrait.AddComponent<SpriteSwitcher>().sprites = new[]
            {
                new SpriteSwitcher.SpriteInfo { name = "happy", sprite = new Sprite { name = "happy" } },
                new SpriteSwitcher.SpriteInfo { name = "sad", sprite = new Sprite { name = "sad" } },
            };
            var intro = Make("Intro", null, new Vector3(0, 3, 8)).AddComponent<Intro>();
            intro.oneliner = "Welcome to the island!";
            // An NPC-style popup, not a skater bubble.
            Popup(intro.transform, "popup", false);

            // Challenge zone and its completion space
            var zone = Make("ChallengeZone", null, new Vector3(0, 1, 80));
            Box(zone, new Vector3(30, 4, 30), true);
            var deliaZone = zone.AddComponent<DeliaZone>();
            deliaZone.challengeInfo = Label("ChallengeInfo", hudObject.transform, "");
            deliaZone.bannedTricks = new[] { global::Trick.Backflip };
            deliaZone.requiredTricks = new[] { global::Trick.Kickflip };
            deliaZone.bannedSpells = new[] { new SpellInfo(MagicSpell.CreateRamp, 1) };
            deliaZone.requiredSpells = new[] { new SpellInfo(MagicSpell.Boost, 1) };
            // The zone spans x -15 to 15 and z 65 to 95. The space, 10 m square around z 90, spans
            // z 85 to 95, so it lies inside the zone at its far edge.
            var space = Make("ChallengeSpace", null, new Vector3(0, 1, 90));
            Box(space, new Vector3(10, 4, 10), true);
            var deliaSpace = space.AddComponent<DeliaSpace>();
            deliaSpace.deliaZone = deliaZone;
            deliaSpace.completetionVar = "$zoneDone";

            var wiz = Make("WizSpace", null, new Vector3(-80, 1, -40));
            Box(wiz, new Vector3(10, 4, 10), true);
            var wizSpace = wiz.AddComponent<WizSpace>();
            wizSpace.message = "What a view!";
            wizSpace.wizBuckMessage = "Race you!";
            wizSpace.buckyMessage = "You're on!";
            // Both alternate messages are empty; the chained assignment sets the two fields
            // together.
            wizSpace.buckyMessageAlt = wizSpace.wizBuckMessageAlt = "";

            BuildRails();
            var wall = Make("GraffitiWall", null, new Vector3(-60, 3, 0));
            // The layer comes from GraffitiWall's own constant rather than a number written here.
            wall.layer = GraffitiWall.LAYER;
            // Its face looks along +x, toward Pup.
            wall.transform.rotation = Quaternion.Euler(0, 90, 0);
            // After the 90° turn, the box's 20 m length runs along world z and its 1 m depth along
            // x.
            Box(wall, new Vector3(20, 6, 1));
            wall.AddComponent<GraffitiWall>();

            var end = Make("EndScene", null, new Vector3(0, 0, -120));
            var endScene = end.AddComponent<EndScene>();
            endScene.circle = end.AddComponent<EndSceneCircle>();
            // The circle is centred on EndScene at (0, 0, -120).
            endScene.circle.radius = 10;
            endScene.circle.maxTurnAngle = 45;
            endScene.circle.turnSpeed = 3;
            endScene.circle.distanceForMaxTurn = 5;

            // The tutorial's ledge and the whole rail run, so the guide's long grind stays inside.
            var bounds = Make("TutorialBounds", null, new Vector3(0, 5, 42.5f));
            // The box spans x -15 to 15, y -5 to 15 and z -15 to 100. That covers the ledge (z -10
            // to 10) and every rail; the last rail ends at z 88.
            Box(bounds, new Vector3(30, 20, 115), true);
            bounds.AddComponent<KeepPlayerInTutorial>();
            var wind = Make("WindTunnel", null, new Vector3(-80, 1, 40));
            Box(wind, new Vector3(6, 4, 10), true);
            wind.AddComponent<ForceTrigger>().force = 30;
            wind.AddComponent<AkTriggerEnter>().triggerObject = player.board.gameObject;
            var whoosh = wind.AddComponent<TriggerSound>();
            whoosh.data = Sound("Play_Wind");
            // The trigger list holds the short ID computed from the AkTriggerEnter type's name,
            // pairing the sound with the trigger component added above.
            whoosh.triggerList = new List<int> { (int)AkUtilities.ShortIDGenerator.Compute(nameof(AkTriggerEnter)) };
            Make("Arrow").AddComponent<LookWhereGoing>();
            // The map camera follows the skater, not the board.
            Make("MapCam", null, new Vector3(0, 50, 0)).AddComponent<CameraFollow>().target = player.skater.transform;
            // Two houses 8 m apart under one MeshCombiner give Game's combine and uncombine
            // commands something to act on. Each has the four-vertex mesh from Cube and a material
            // named "Brick".
            var combiner = Make("Houses", null, new Vector3(-120, 0, 0));
            combiner.AddComponent<MeshCombiner>();
            for (int i = 0; i < 2; i++)
            {
                var house = Make("House" + i, combiner.transform, new Vector3(-120 + 8 * i, 0, 0));
                house.AddComponent<MeshFilter>().sharedMesh = Cube();
                house.AddComponent<MeshRenderer>().material = new Material { name = "Brick" };
            }
            return player;
        }

        /// <summary>
        /// Builds the board, then the skater on it, and puts both under a Player object that
        /// carries the PlayerController and its helper components. It then fills in the state
        /// values and effects.
        /// </summary>
        static PlayerController BuildPlayer(DialogueRunner runner, InMemoryVariableStorage variables, Camera camera)
        {
            var boardObject = Make("Board", null, new Vector3(0, 2.2f, 0));
            boardObject.layer = BoardLayer;
            var body = boardObject.AddComponent<Rigidbody>();
            body.mass = 1;
            body.drag = 0.1f;
            body.angularDrag = 2;
            // At the start, the 0.2 m-high box spans y 2.1 to 2.3, 0.1 m above the ledge top at y
            // 2; groundDistance is 0.12.
            Box(boardObject, new Vector3(0.4f, 0.2f, 1.2f));
            boardObject.AddComponent<Raycaster>();
            var board = boardObject.AddComponent<BoardController>();
            board.groundDistance = 0.12f;
            boardObject.AddComponent<PlayerInteraction>();
            boardObject.AddComponent<SetSkateSoundTurning>().Turning = Rtpc("Turning");
            boardObject.AddComponent<setskatesoundvolume>().Speed = Rtpc("Speed");
            boardObject.AddComponent<PlayerGravity>();
            // World y 2.3 is the top face of the board's box, so the skater stands on the board.
            var attach = Make("AttachPoint", boardObject.transform, new Vector3(0, 2.3f, 0));
            // The skater wakes first, as the project's script order has it: the player's Start
            // already drives its animator.
            var skater = BuildSkater(board, attach.transform);
            var playerObject = Make("Player");
            // SetParent keeps world positions, so the board and the skater stay where they were
            // built.
            boardObject.transform.SetParent(playerObject.transform);
            skater.transform.SetParent(playerObject.transform);

            // Game's Send targets this object, so the controller and the components that take
            // input messages must sit here, not on the board.
            var player = playerObject.AddComponent<PlayerController>();
            player.board = board;
            player.dialogueRunner = runner;
            player.yarnVariables = variables;
            // Both keys have slope 1, so the curve is the identity on 0 to 1: an input of 0.5 maps
            // to 0.5.
            player.inputCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
            var cam = playerObject.AddComponent<PlayerCamera>();
            cam.camera = camera;
            playerObject.AddComponent<SpellCaster>();
            playerObject.AddComponent<UnityEngine.InputSystem.PlayerInput>();
            var restore = playerObject.AddComponent<PlayerControllerSaveRestore>();
            restore.spawnIndicator = Make("SpawnIndicator");
            var lasagna = playerObject.AddComponent<LasagnaManager>();
            lasagna.lasagnaParticles = Fx("Lasagna", playerObject.transform);
            var graffiti = playerObject.AddComponent<PlayerGraffiti>();
            graffiti.sprays = new DecalData[3];
            graffiti.textures = new Sprite[3];
            // Each index gets a decal asset and a sprite that share the name Spray0, Spray1 or
            // Spray2.
            for (int i = 0; i < 3; i++)
            {
                graffiti.sprays[i] = Asset<DecalData>("Spray" + i);
                graffiti.textures[i] = new Sprite { name = "Spray" + i };
            }
            graffiti.trashSpray = Asset<DecalData>("Poster");
            graffiti.trashtexture = new Sprite { name = "Poster" };
            graffiti.randomImage = new Sprite { name = "Random" };
            // -1 lies outside the 0 to 2 range of the spray arrays.
            graffiti.currentSpray = -1;
            var spells = playerObject.GetComponent<SpellCaster>();
            // Prefab builds a scene object and passes it to Engine.MakePrefab; the ramp is solid
            // and tagged "ramp".
            spells.rampPrefab = Prefab("Ramp", new Vector3(6, 0.5f, 4), false, "ramp");
            // The spells spawn their prefabs a quarter turn left of the board, so the zone's push
            // sits on a child turned back to face along the ride.
            var zone = Make("Zone", Make("SpeedZone").transform);
            zone.transform.localRotation = Quaternion.Euler(0, 90, 0);
            Box(zone, new Vector3(4, 2, 8), true);
            zone.AddComponent<ForceTrigger>().force = 40;
            // The prefab is made from the parent, so the turned child comes with it.
            spells.speedZone = Engine.MakePrefab(zone.transform.parent.gameObject);
            spells.bouncePad = Prefab("BouncePad", new Vector3(4, 0.3f, 4), false, "Untagged");
            spells.superRamp = Prefab("SuperRamp", new Vector3(8, 0.5f, 6), false, "ramp");

            // States, with the values the editor would hold
            var g = player.groundedState;
            g.turnSpeed = 120; g.scootForce = 20; g.maxScootVelocity = 15; g.boostForce = 15;
            g.minDrag = 0; g.maxDrag = 3; g.turnRatio = 1;
            var a = player.airborneState;
            a.turnSpeed = 360; a.stabilizeRate = 2; a.airBrakeStrength = 0.05f; a.glideForce = 10;
            a.fallingParticles = Fx("Falling", boardObject.transform);
            player.jumpingState.jumpForce = 300;
            player.jumpingState.ignoreInputTime = 0.2f;
            player.wipingOutState.minSpeed = 2;
            player.wipingOutState.duration = 2;
            player.grindingState.sparks = Fx("Sparks", boardObject.transform);
            player.grindingState.magic = Fx("Magic", boardObject.transform);
            var t = player.talkingState;
            t.distanceFromNpc = 3; t.cameraPitch = -20; t.cameraYawOffset = 30; t.cameraDistance = 6;
            // Both state cameras are disabled virtual cameras under the Player.
            player.preRaceState.cam = VirtualCam("PreRaceCam", playerObject.transform);
            player.dabState.cam = VirtualCam("DabCam", playerObject.transform);

            player.skater = skater;
            return player;
        }

        /// <summary>
        /// Makes the skater at the attach point. The skater gets a kinematic body and a capsule,
        /// effect children, an animator with trick and event states, sound components, popups and
        /// speech points.
        /// </summary>
        static SkaterController BuildSkater(BoardController board, Transform attach)
        {
            var skaterObject = Make("Skater", null, attach.position);
            skaterObject.layer = SkaterLayer;
            var body = skaterObject.AddComponent<Rigidbody>();
            // Kinematic, so physics never moves the skater; only code places it.
            body.isKinematic = true;
            var capsule = skaterObject.AddComponent<CapsuleCollider>();
            // The capsule spans 0.1 to 1.7 m above the skater's origin.
            capsule.center = new Vector3(0, 0.9f, 0);
            capsule.radius = 0.3f;
            capsule.height = 1.6f;
            var skater = skaterObject.AddComponent<SkaterController>();
            skater.board = board;
            skater.boardAttachPoint = attach;
            skater.animatedBoardModel = Make("BoardModel", skaterObject.transform);
            skater.animatedBoardBone = Make("BoardBone", skaterObject.transform).transform;
            skater.cameraTarget = Make("CameraTarget", skaterObject.transform, attach.position + Vector3.up).transform;
            // The effect fields are set on a boxed copy that is written back at the end. This
            // works whether PlayerFX is a struct or a class.
            object fx = skater.fx;
            foreach (FieldInfo field in typeof(SkaterController.PlayerFX).GetFields())
            {
                // One child per public field of PlayerFX, named after the field and placed at the
                // attach point.
                var child = Make(field.Name, skaterObject.transform, attach.position);
                if (field.FieldType == typeof(ParticleSystem))
                {
                    field.SetValue(fx, child.AddComponent<ParticleSystem>());
                }
                else if (field.FieldType == typeof(TrailRenderer))
                {
                    field.SetValue(fx, child.AddComponent<TrailRenderer>());
                }
                else
                {
                    // A field that is neither a ParticleSystem nor a TrailRenderer gets an
                    // Animator with a half-second "spell" state.
                    var fireball = child.AddComponent<Animator>();
                    fireball.runtimeAnimatorController = new RuntimeAnimatorController { name = "Fireball" };
                    fireball.runtimeAnimatorController.AddState("spell", 0.5f);
                    field.SetValue(fx, fireball);
                }
            }
            skater.fx = (SkaterController.PlayerFX)fx;

            var controller = new RuntimeAnimatorController { name = "Skater" };
            TrickState("Kickflip", global::Trick.Kickflip, controller);
            // The Heelflip state reports Backflip.
            TrickState("Heelflip", global::Trick.Backflip, controller);
            TrickState("Popshuvit", global::Trick.PopShuvit, controller);
            // All six ta-da triggers share the Tada trick, so TrickState marks each of them as not
            // dangerous.
            foreach (string tada in new[] { "Tada", "TadaBoost", "TadaSpeed", "TadaRamp", "TadaHelicopterCW", "TadaHelicopterCCW" })
            {
                TrickState(tada, global::Trick.Tada, controller);
            }
            // The dab's two events fire at 0.5 and 1.0 into its 1.5 length.
            var dab = controller.AddState("VictoryDab", 1.5f);
            dab.events.Add(new AnimationEvent { time = 0.5f, functionName = "DabWoosh" });
            dab.events.Add(new AnimationEvent { time = 1.0f, functionName = "DabBlast" });
            controller.AddState("TalkingGive", 1.0f).events.Add(new AnimationEvent { time = 0.5f, functionName = "LasagnaExplosion" });
            skaterObject.AddComponent<Animator>().runtimeAnimatorController = controller;

            skaterObject.AddComponent<PostWipeoutEvent>().Player_Wipeout = Sound("Play_Player_Wipeout");
            var falling = skaterObject.AddComponent<PostFallingEvent>();
            falling.Player_Falling = Sound("Play_Player_Falling");
            var skate = skaterObject.AddComponent<PostSkateSoundEvent>();
            skate.SkateSound = Sound("Play_SkateSound");
            skaterObject.AddComponent<PostBreakingEvent>().Player_Breaking = Sound("Play_Player_Breaking");
            skaterObject.AddComponent<PostTalkingEvent>().NPCTalk = Sound("Play_NPCTalk");
            skaterObject.AddComponent<PostGrindHitEvent>().Player_GrindHit = Sound("Play_Player_GrindHit");
            skaterObject.AddComponent<PostGrindingEvent>().Player_Grinding = Sound("Play_Player_Grinding");
            skaterObject.AddComponent<PostRevertEvent>().Player_Revert = Sound("Play_Player_Revert");
            skaterObject.AddComponent<PostSprayEvent>().Player_Paint = Sound("Play_Player_Paint");
            var trick = skaterObject.AddComponent<PostTrickEvent>();
            trick.Player_Combo = Sound("Play_Player_Combo");
            trick.Player_Heli = Sound("Play_Player_Heli");
            // Four text-only skater bubbles, each 3 m above the skater.
            foreach (string popup in new[] { "popup", "buckyPopup", "popupR", "buckyPopupL" })
            {
                Popup(skaterObject.transform, popup, true);
            }
            Speech(skaterObject.transform);
            return skater;
        }

        /// <summary>
        /// Adds a half-second state whose behaviour spans 0.1 to 0.5, so the trick's window runs to
        /// the state's end.
        /// </summary>
        static AnimatorState TrickState(string trigger, global::Trick trick, RuntimeAnimatorController controller)
        {
            var behaviour = ScriptableObject.CreateInstance<TrickStateBehaviour>();
            behaviour.trick = trick;
            behaviour.startTime = 0.1f;
            behaviour.endTime = 0.5f;
            // Ta-da is the safe pose; the flips can knock the skater off if the board hits something.
            behaviour.dangerous = trick != global::Trick.Tada;
            return controller.AddState(trigger, 0.5f, behaviour);
        }

        /// <summary>
        /// Tony gets the race, its finish step and a 6×4×6 trigger.
        /// </summary>
        static void BuildRace(NPC tony, DialogueRunner runner)
        {
            var race = tony.gameObject.AddComponent<Race>();
            race.dialogueRunner = runner;
            race.raceName = "park";
            race.timeToBeat = 30;
            race.looker = Make("Looker", tony.transform, tony.transform.position + Vector3.up).transform;
            var finish = tony.gameObject.AddComponent<QuestStep>();
            finish.currentStepNode = "TonyFinish";
            Box(tony.gameObject, new Vector3(6, 4, 6), true);
            // No field holds parkRaceStart, so other code can reach it only by name.
            Make("parkRaceStart", null, new Vector3(40, 0.2f, -10));
            race.checkpoints = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                // The two checkpoints stand at z 20 and 45, 25 m apart, each an 8×4×2 trigger.
                // Each also has a quest step of range 5 and a highlight child.
                var checkpoint = Make("Checkpoint" + (i + 1), null, new Vector3(40, 1, 20 + 25 * i));
                Box(checkpoint, new Vector3(8, 4, 2), true);
                checkpoint.AddComponent<ParticleSystem>();
                checkpoint.AddComponent<LookAtPlayer>().enabled = false;
                var step = checkpoint.AddComponent<QuestStep>();
                step.currentStepNode = "Checkpoint";
                step.range = 5;
                Make("Highlight", checkpoint.transform);
                checkpoint.AddComponent<highlightBehavior>();
                race.checkpoints[i] = checkpoint;
            }
        }

        static void BuildRails()
        {
            // A run-up on the ledge, two joined rails 2 m clear of the ledge's face, then four more,
            // each a little lower, so dropping off one end lands on the next: five grinds in a row.
            // Each trigger stops a metre short of its rail's ends, so a board entering it is already
            // over the rail.
            Make("RailRunUp", null, new Vector3(6, 2.2f, -4));
            GrindRail previous = null;
            // Trace: rail 1 sits at z 12, y 1.9, and rail 2 joins it at z 24 at the same height.
            // Each later rail starts 1 m past the previous rail's end and 0.3 m lower: z 37, 50,
            // 63 and 76 at y 1.6, 1.3, 1.0 and 0.7, the last ending at z 88.
            float y = 1.9f, z = 12f;
            for (int i = 1; i <= 6; i++)
            {
                var railObject = Make("Rail" + i, null, new Vector3(6, y, z));
                var rail = railObject.AddComponent<GrindRail>();
                // Start and end are offsets (0,0,0) to (0,0,12), matching the 12 m length each
                // rail's z step assumes.
                rail.start = Vector3.zero;
                rail.end = new Vector3(0, 0, 12);
                rail.minimumSpeed = 8;
                // The trigger's centre at z + 6 is mid-rail, and its 1.2 m height is centred on
                // the rail's y.
                var trigger = Make("Trigger", railObject.transform, new Vector3(6, y, z + 6));
                Box(trigger, new Vector3(2, 1.2f, 10), true);
                trigger.AddComponent<GrindTrigger>().rail = rail;
                // Only rails 1 and 2 are linked. previous is null only on the first pass, and this
                // branch never runs on that pass.
                if (i == 2)
                {
                    previous.nextRail = rail;
                    rail.previousRail = previous;
                }
                previous = rail;
                z += 12 + (i == 1 ? 0 : 1);
                y -= i == 1 ? 0 : 0.3f;
            }
        }

        static DeliaManager Delia(string name, Location location, Vector3 position)
        {
            var npc = Npc(name, position, name);
            // A 30×6×30 trigger around the guide.
            Box(npc.gameObject, new Vector3(30, 6, 30), true);
            // Right after the popup, which NPC keeps as child 0, so the guide's GetComponentInChildren
            // finds its poof before the NPC's effects.
            Fx("Poof", npc.transform).transform.SetSiblingIndex(1);
            var delia = npc.gameObject.AddComponent<DeliaManager>();
            delia.location = location;
            var model = npc.transform.Find("Model").gameObject;
            model.name = "Delia_Animated";
            // Npc already added an NPCAnimManager to Model, so this normally finds that one rather
            // than adding another.
            var anim = model.GetComponent<NPCAnimManager>() ?? model.AddComponent<NPCAnimManager>();
            anim.totalFidgetAnimations = 2;
            anim.totalDanceAnimations = 1;
            var events = model.AddComponent<NPCAnimationEvents>();
            events.sparklesL = Fx("SparklesL", model.transform);
            events.sparklesR = Fx("SparklesR", model.transform);
            events.objects = new[] { Fx("Wand", model.transform), Fx("Hat", model.transform) };
            // This is the per-name controller Npc made. The guide adds a 2 s Fidget with an event
            // at 1 s, and a 10 s Dance.
            var controller = model.GetComponent<Animator>().runtimeAnimatorController;
            controller.AddState("Fidget", 2).events.Add(new AnimationEvent { time = 1, functionName = "DeliaFidget" });
            controller.AddState("Dance", 10);
            return delia;
        }

        static NPC Npc(string name, Vector3 position, string node)
        {
            var o = Make(name, null, position);
            // Faces the way the skater arrives, so "goto" puts the board in front of it.
            o.transform.rotation = Quaternion.Euler(0, 180, 0);
            // The popup is the first child made, so it is child 0; it is tagged "PopUp".
            Popup(o.transform, "popup", false).tag = "PopUp";
            var questPrompt = Make("QuestPrompt", o.transform, position + Vector3.up * 3);
            var npc = o.AddComponent<NPC>();
            npc.characterName = name;
            npc.talkToNode = node;
            // Every NPC reads the shared dialogue program, so Build must fill it before the first
            // Npc call.
            npc.scriptToLoad = dialogue;
            npc.oneliner = "Hi, I'm " + name + "!";
            npc.saysicktricks = true;
            npc.SpeechBubbleColor = new Color(0.5f, 0.8f, 1f);
            npc.completeParticles = Fx("Complete", o.transform);
            o.AddComponent<PostSpeechBubbleEvent>().Speech_Bubble = Sound("Play_Speech_Bubble");
            o.AddComponent<PostQuestCompleteEvent>().Quest_Complete = Sound("Play_Quest_Complete");
            var model = Make("Model", o.transform, position);
            var animator = model.AddComponent<Animator>();
            // Each NPC's model gets its own controller, named after the NPC.
            animator.runtimeAnimatorController = new RuntimeAnimatorController { name = name };
            model.AddComponent<NPCAnimManager>();
            return npc;
        }

        static GameObject Popup(Transform parent, string name, bool skaterBubble)
        {
            // Sits 3 m above its parent on a Canvas. Skater bubbles stop at one text label; NPC
            // popups add a frame, fill, prompt, quest mark and two name tags.
            var popup = Make(name, parent, parent.position + Vector3.up * 3);
            popup.AddComponent<Canvas>();
            var size = Make("SizeControl", popup.transform);
            var border = Make("Border", size.transform);
            if (skaterBubble)
            {
                Label("Text", border.transform, "");
                return popup;
            }
            border.AddComponent<Image>();
            Label("Text", border.transform, "");
            Make("Fill", border.transform).AddComponent<Image>();
            Make("Prompt", border.transform).AddComponent<Image>();
            Make("Quest", border.transform).AddComponent<Image>();
            var nameTag = Make("Name", border.transform);
            nameTag.AddComponent<Image>();
            Label("NameText", nameTag.transform, "");
            var nameBorder = Make("NameBorder", border.transform);
            nameBorder.AddComponent<Image>();
            Label("NameText", nameBorder.transform, "");
            return popup;
        }

        static void Speech(Transform character)
        {
            // Four children, Left, Up, Right and Down, all at one point 2.5 m above the character.
            var speech = Make("Speech", character, character.position + Vector3.up * 2.5f);
            foreach (string side in new[] { "Left", "Up", "Right", "Down" })
            {
                Make(side, speech.transform, speech.transform.position);
            }
        }

        static void BuildBubble(GameObject runnerObject, Camera camera, DialogueUI ui)
        {
            var bubble = runnerObject.AddComponent<SwitchBubble>();
            bubble.cam = camera;
            var toggle = ui.dialogueToggle = runnerObject.AddComponent<DialogueToggle>();
            toggle.border = Make("SpeechBubble", runnerObject.transform);
            toggle.border.AddComponent<RectTransform>();
            toggle.background = Make("Fill", toggle.border.transform);
            // The same label serves as the UI's line text and as the toggle's text.
            ui.lineText = toggle.text = Label("Text", toggle.border.transform, "");
            toggle.prompt = Make("Prompt", toggle.border.transform).AddComponent<Image>();
            // The dialogue box starts hidden; the dialogue's start shows it.
            toggle.border.AddComponent<Image>().enabled = false;
            toggle.background.AddComponent<Image>().enabled = false;
            toggle.prompt.enabled = false;
            bubble.options = Make("Options", runnerObject.transform).transform;
            ui.optionTexts = new Text[2];
            // Option1Box and Option2Box each hold their label under an Inner child; option i fills
            // optionTexts[i - 1].
            for (int i = 1; i <= 2; i++)
            {
                var option = Make("Option" + i + "Box", bubble.options);
                ui.optionTexts[i - 1] = Label("Option" + i, Make("Inner", option.transform).transform, "");
            }
        }

        static void BuildSettings()
        {
            var o = Make("Settings");
            // The field names filled in below are the ones Game's "set" takes, as in "set fov 90"
            // or "set vsync true".
            var menu = o.AddComponent<SettingsMenu>();
            menu.resolution = Make("Resolution", o.transform).AddComponent<Dropdown>();
            // One option per screen resolution, written as WIDTHxHEIGHT; value 1 selects the
            // second option.
            menu.resolution.AddOptions(Screen.resolutions.Select(r => r.width + "x" + r.height).ToList());
            menu.resolution.value = 1;
            menu.quality = Make("Quality", o.transform).AddComponent<Dropdown>();
            menu.quality.AddOptions(new List<string> { "Low", "Medium", "High" });
            // Value 2 selects "High".
            menu.quality.value = 2;
            menu.fullscreen = Make("Fullscreen", o.transform).AddComponent<Toggle>();
            menu.fullscreen.isOn = true;
            menu.vsync = Make("VSync", o.transform).AddComponent<Toggle>();
            menu.motionBlur = Make("MotionBlur", o.transform).AddComponent<Toggle>();
            menu.camReset = Make("CamReset", o.transform).AddComponent<Toggle>();
            // Slider takes the minimum, the maximum and the starting value, in that order.
            menu.musicVolume = Slider("MusicVolume", o.transform, 0, 100, 80);
            menu.sfxVolume = Slider("SFXVolume", o.transform, 0, 100, 80);
            menu.controllerSensitivity = Slider("ControllerSensitivity", o.transform, 0.1f, 2, 1);
            menu.cameraSensitivity = Slider("CameraSensitivity", o.transform, 0.1f, 2, 1);
            menu.fov = Slider("FOV", o.transform, 40, 100, 60);
            menu.musicVolumeRTPC = Rtpc("Music_Volume");
            menu.sfxVolumeRTPC = Rtpc("SFX_Volume");
            o.AddComponent<SettingsSaveData>().settingsMenu = menu;
        }

        static void BuildTutorial()
        {
            var manager = Make("TutorialManager").AddComponent<TutorialTaskManager>();
            manager.container = Make("Tasks", manager.transform).transform;
            // The display is built once in the scene and then made into the manager's display
            // prefab.
            var display = Make("TaskDisplay");
            display.AddComponent<CanvasGroup>();
            display.AddComponent<Image>();
            var item = display.AddComponent<TutorialTaskDisplay>();
            item.controlsImage = Make("Controls", display.transform).AddComponent<Image>();
            Label("Text", display.transform, "");
            manager.displayPrefab = Engine.MakePrefab(display);
            manager.sections.Add(Section("checkpoints", TutorialTask.SetCheckpoint, TutorialTask.GoToCheckpoint, TutorialTask.Grind,
                TutorialTask.Push, TutorialTask.MoveAround, TutorialTask.Brake, TutorialTask.Ollie, TutorialTask.HighJump,
                TutorialTask.Kickflip, TutorialTask.Backflip, TutorialTask.PopShuvit, TutorialTask.Tada, TutorialTask.Revert));
            manager.tasks.Add(Section("parkMagic", TutorialTask.RadicalRamp, TutorialTask.SpectacularSpeed));
            manager.tasks.Add(Section("marketMagic", TutorialTask.DaringDash, TutorialTask.FearlessFlight));
        }

        static TutorialTaskManager.Section Section(string name, params TutorialTask[] tasks)
        {
            var section = new TutorialTaskManager.Section { name = name };
            foreach (TutorialTask task in tasks)
            {
                // Each task gets a controls sprite named after its enum value, such as "Grind".
                section.tasks.Add(new TutorialTaskManager.Task { task = task, controls = new Sprite { name = task.ToString() } });
            }
            return section;
        }

        static Transform RespawnTrigger(string name, Transform parent, Vector3 position)
        {
            // Returns the point, not the trigger. Both sit at the same position, and the point
            // lies inside the 8×4×8 trigger.
            var o = Make(name, parent, position);
            Box(o, new Vector3(8, 4, 8), true);
            var trigger = o.AddComponent<SetRespawnTrigger>();
            trigger.respawnPoint = Make("Point", o.transform, position).transform;
            return trigger.respawnPoint;
        }

        static GameObject Prefab(string name, Vector3 size, bool trigger, string tag)
        {
            var o = Make(name);
            o.tag = tag;
            Box(o, size, trigger);
            // The object is built in the scene first, then handed to Engine.MakePrefab.
            return Engine.MakePrefab(o);
        }

        static Mesh Cube()
        {
            var mesh = new Mesh { name = "Cube" };
            // Four vertices and two triangles: a 2 m-wide bottom edge at y 0, z -1, and a top edge
            // at y 4, z 1.
            mesh.vertices = new[] { new Vector3(-1, 0, -1), new Vector3(1, 0, -1), new Vector3(1, 4, 1), new Vector3(-1, 4, 1) };
            mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            return mesh;
        }

        static CinemachineVirtualCamera VirtualCam(string name, Transform parent)
        {
            var cam = Make(name, parent).AddComponent<CinemachineVirtualCamera>();
            cam.enabled = false;
            return cam;
        }

        static Slider Slider(string name, Transform parent, float min, float max, float value)
        {
            var slider = Make(name, parent).AddComponent<Slider>();
            slider.minValue = min;
            slider.maxValue = max;
            slider.value = value;
            return slider;
        }

        static Text Label(string name, Transform parent, string text)
        {
            var label = Make(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// The effect's object sits at its parent's position.
        /// </summary>
        static ParticleSystem Fx(string name, Transform parent) => Make(name, parent, parent.position).AddComponent<ParticleSystem>();

        /// <summary>
        /// Sound events and RTPCs are made from their names alone.
        /// </summary>
        static AK.Wwise.Event Sound(string name) => new AK.Wwise.Event { WwiseObjectReference = WwiseObjectReference.Create<WwiseEventReference>(name) };

        static RTPC Rtpc(string name) => new RTPC { WwiseObjectReference = WwiseObjectReference.Create<WwiseRtpcReference>(name) };

        static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        static void Box(GameObject o, Vector3 size, bool trigger = false)
        {
            var box = o.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
        }

        /// <summary>
        /// SetParent is called with false, and then the world position is set. A given position is
        /// therefore always in world space; without one, the object takes its parent's position, or
        /// the origin when it has no parent.
        /// </summary>
        static GameObject Make(string name, Transform parent = null, Vector3? position = null)
        {
            var o = new GameObject(name);
            if (parent != null)
            {
                o.transform.SetParent(parent, false);
            }
            o.transform.position = position ?? (parent != null ? parent.position : Vector3.zero);
            return o;
        }

        /// <summary>
        /// Finds an instance field by its exact name, public or not; a wrong name gives null, and
        /// the SetValue call then throws.
        /// </summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
