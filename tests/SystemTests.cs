/*
 * System tests that drive a running game through a scripted `Play` session, checking checkpoints,
 * save games, settings, pause, sound, scene helpers, mesh combining and save-file parsing. Each
 * test opens a `Play` in a `using` block and sends it text commands through `Run`, then reads the
 * live scene objects to check the outcome. `Run` returns text that some tests search for log
 * lines. A second `Play` built with the first one's `folder` reads the files the first one wrote,
 * which is how persistence is checked. The static helpers below turn scene state into strings,
 * vectors or booleans so one assertion can compare several values at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using Yarn;
using Object = UnityEngine.Object;

namespace Tests
{
    public class SystemTests
    {
        /// <summary>
        /// Turns '|' into newlines, so an inline test value such as "Park|0|1|$v|2,True" reads as a
        /// five-line file.
        /// </summary>
        static StreamReader Lines(string text) => new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text.Replace('|', '\n'))));
        static Vector3 Board(Play play) => play.player.board.position;
        static bool Paused => MagicTrickGame.singleton.ui.pauseMenu.paused;
        static uint Id(string name) => AkUtilities.ShortIDGenerator.Compute(name);
        static string Playing(GameObject o) => string.Join(" ", AkSoundEngine.GetPlayingEvents(o));
        /// <summary>
        /// Lists, in fixed order, which of the three card objects still exist, so a string compare
        /// shows exactly which cards were collected.
        /// </summary>
        static string Cards() => string.Join(" ", new[] { "Card1", "Card2", "Card3" }.Where(n => GameObject.Find(n) != null));
        /// <summary>
        /// Positions pass when they are within 0.01 units of each other.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{expected} != {actual}");
        /// <summary>
        /// Passes when the transform's forward axis is within 0.1 degrees of the given direction.
        /// </summary>
        static void Facing(Vector3 direction, Transform t) => Assert.True(Vector3.Angle(direction, t.forward) < 0.1f);

        [Fact]
        public void Checkpoint_RestoresGrindAndRespawns()
        {
            // A checkpoint saved mid-grind must bring back the rail, position and velocity, and a
            // fall below the level must respawn the board.
            using var play = new Play();
            PlayerController p = play.player;
            play.Run("wait 20", "goto RailRunUp", "revert", "wait 5", "move 0 1", "pedal on", "wait 70", "save");
            // The position and velocity are captured together so the restore check compares both.
            var saved = (Board(play), p.board.velocity);
            play.Run("wait 40");
            // Riding on after the save reaches a second rail, so the restore check proves the
            // board returns to the first one.
            Assert.Equal("Rail2", p.grindingState.rail.name);
            play.Run("restore");
            Assert.Equal(("Grinding", "Rail1", saved), (play.state, p.grindingState.rail.name, (Board(play), p.board.velocity)));

            play.Run("pedal off", "move 0 0", "goto Park", "wait 10");
            // Moves the body far below the level so the next step has to trigger a respawn.
            p.board.body.position = new Vector3(0, -201, 0);
            play.Run("wait 1");
            Near(new Vector3(40, 0.2f, -30), Board(play));
            // DeliaT's quest starts the tutorial; riding out of its bounds respawns.
            play.Run("goto DeliaT", "wait 10", "press talk", "wait 60", "press jump", "wait 10", "goto RailRunUp", "move 0 1", "pedal on", "wait 5");
            Assert.True(TutorialTaskManager.isActive);
            play.Run("wait 80");
            // After 80 more waits the board is back at x ≈ 40 instead of far along the run-up, so
            // leaving the tutorial bounds respawned it.
            Assert.InRange(Board(play).x, 39.9f, 40.1f);
        }

        [Fact]
        public void SaveGame_TalkSavesStartLoadsNewGameDeletes()
        {
            using var play = new Play();
            // Collects Card2 and talks to the pigeon, which writes a save into the session folder.
            play.Run("wait 5", "goto Card2", "move 0 1", "pedal on", "wait 40", "pedal off", "move 0 0", "goto Park", "wait 20", "goto Pigeon", "wait 10", "press talk", "wait 60", "press jump", "wait 5");
            // With false, the second session loads that save: the respawn point, the yarn variable
            // and the missing Card2 all come back.
            using var loaded = new Play(false, play.folder);
            Near(new Vector3(40, 0.2f, -30), Board(loaded));
            Assert.True(loaded.player.yarnVariables.GetValue("$talkedToPigeon").AsBool);
            loaded.Run("wait 1");
            Assert.Equal("Card1 Card3", Cards());
            // With true in the same folder, the game starts over at Start with all three cards
            // present.
            using var fresh = new Play(true, play.folder);
            fresh.Run("wait 1");
            Assert.Equal(("Start", "Card1 Card2 Card3"), (fresh.player.respawnPoint.parent.name, Cards()));
        }

        [Fact]
        public void Settings_ApplySaveAndComeBack()
        {
            using var play = new Play();
            // The returned text holds the log lines that the screen and quality settings print
            // when applied.
            string applied = play.Run("set fov 80", "set sfxVolume 40", "set resolution 0", "set fullscreen false", "set quality 0", "wait 1");
            Assert.Equal(80, play.player.playerCamera.camera.fieldOfView);
            Assert.Contains("Screen: 1280x720 windowed", applied);
            Assert.Contains("QualitySettings: level 0", applied);
            // A new game in the same folder still picks up the saved settings, unlike the save
            // game above.
            using var next = new Play(true, play.folder);
            Assert.Contains("Screen: 1280x720 windowed", next.started);
            Assert.Contains("QualitySettings: level 0", next.started);
            Assert.Equal(80, next.player.playerCamera.camera.fieldOfView);
            // The SFX volume survives as the global value of its RTPC.
            Assert.Equal(40, Object.FindObjectOfType<SettingsMenu>().sfxVolumeRTPC.GetGlobalValue());
        }

        [Fact]
        public void Pause_ButtonOverlayAndHelp()
        {
            using var play = new Play();
            play.Run("wait 5", "move 0 1", "pedal on", "wait 10", "pause");
            // The board position at the moment of pausing; the overlay check expects it unchanged.
            Vector3 at = Board(play);
            play.Run("wait 10", "overlay on");
            Assert.Equal((true, at), (Paused, Board(play)));
            // Closing the overlay ends even a pause the player chose.
            play.Run("overlay off", "wait 5");
            Assert.True(!Paused && at != Board(play));
            play.Run("overlay on");
            Assert.True(Paused);
            // Unpausing and opening help shows the spell list without pausing; a second help hides
            // it.
            play.Run("pause", "help");
            Assert.Equal((false, true), (Paused, play.player.hud.spellList.activeSelf));
            play.Run("help");
            Assert.False(play.player.hud.spellList.activeSelf);
        }

        [Fact]
        public void Sound_EventsRtpcsStatesAndTriggers()
        {
            using var play = new Play();
            GameObject skater = play.player.skater.gameObject, board = play.player.board.gameObject;
            play.Run("wait 5", "move 1 1", "pedal on", "wait 30");
            // The joined string equals a single name, so the skate sound is the one event reported
            // on the skater.
            Assert.Equal("Play_SkateSound", Playing(skater));
            // The speed RTPC must hold exactly the board's speed.
            Assert.Equal(play.player.board.velocity.magnitude, board.GetComponent<setskatesoundvolume>().Speed.GetGlobalValue());
            AK.Wwise.RTPC turning = board.GetComponent<SetSkateSoundTurning>().Turning;
            Assert.InRange(turning.GetValue(board), 20, 100);
            play.Run("move 0 0", "pedal off", "brake on", "wait 10");
            // Releasing steering and braking drops the turning RTPC to 0 and switches the skater
            // to the braking sound.
            Assert.Equal(0, turning.GetValue(board));
            Assert.Equal("Play_Player_Breaking", Playing(skater));
            play.Run("brake off", "goto WindTunnel", "wait 2");
            Assert.Equal("Play_Wind", Playing(GameObject.Find("WindTunnel")));

            // Sets the Time state group to Night, then reads it back through the Wwise IDs hashed
            // from the names.
            new AK.Wwise.State { WwiseObjectReference = WwiseObjectReference.Create<WwiseStateReference>("Night", "Time") }.SetValue();
            Assert.True(AkSoundEngine.GetState(Id("Time"), out uint state) == AKRESULT.AK_Success && state == Id("Night"));
            // The derived-type table is keyed by the hashed ID of each trigger's name.
            Assert.Equal("AkTriggerEnter", AkTriggerBase.GetAllDerivedTypes()[Id("AkTriggerEnter")]);
        }

        [Fact]
        public void SceneHelpers_FollowPushAndAnimate()
        {
            using var play = new Play();
            var delia = GameObject.Find("Delia_Animated").GetComponent<NPCAnimManager>();
            var events = delia.GetComponent<NPCAnimationEvents>();
            var look = GameObject.Find("Checkpoint1").GetComponent<LookAtPlayer>();
            Quaternion rotation = look.transform.rotation;
            SkaterController skater = play.player.skater;
            Assert.Null(GameObject.Find("MobileControls"));
            play.Run("goto DeliaT", "wait 5");
            // Shortens the idle and dance timers so Delia reaches her dance within the waits
            // below.
            delia.idleTimeOutMin = delia.idleTimeOutMax = 1.2f;
            delia.danceTimeOutMin = delia.danceTimeOutMax = 3;
            delia.ResetTimers();
            skater.VictoryDab();
            look.gameObject.SetActive(true);
            look.enabled = true;
            // 115 waits are long enough for the look-at to turn toward the skater and for the dab
            // and dance effects to be playing.
            play.Run("wait 115");
            Facing(skater.transform.position - look.transform.position, look.transform);
            look.enabled = false;
            // Disabling the look-at puts back the rotation it had before it was enabled.
            Assert.Equal(rotation, look.transform.rotation);
            Assert.True(events.sparklesL.isPlaying && events.sparklesR.isPlaying);
            // Exactly one of the event objects is playing at this point.
            Assert.Single(events.objects, o => o.isPlaying);
            Assert.True(skater.fx.dabWooshL.isPlaying && skater.fx.dabWooshR.isPlaying && skater.fx.dabBlast.isPlaying);
            skater.TalkingGive();
            play.Run("wait 40");
            Assert.True(skater.fx.lasagna.isPlaying);
            Assert.True(delia.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Dance"));

            play.Run("goto WindTunnel", "wait 20");
            Assert.True(play.player.board.velocity.z > 5);
            // In the wind tunnel the board is pushed along +z, and the map camera sits at the
            // expected spot.
            Near(new Vector3(-5.3f, 50, 0), GameObject.Find("MapCam").transform.position);
            Rigidbody body = play.player.board.body;
            // Lifts the board to 60 with no velocity so it must fall; the arrow is then checked to
            // point along the falling velocity.
            body.position = new Vector3(0, 60, 0);
            body.velocity = Vector3.zero;
            play.Run("wait 10");
            Assert.True(body.velocity.y < -4);
            Facing(body.velocity, GameObject.Find("Arrow").transform);
        }

        [Fact]
        public void MeshCombiner_CombinesAndReverts()
        {
            using var play = new Play();
            var houses = GameObject.Find("Houses").GetComponent<MeshCombiner>();
            GameObject[] children = { GameObject.Find("House0"), GameObject.Find("House1") };
            string combined = play.Run("combine Houses");
            // The combined mesh and its material are reported in the returned text, with no error
            // lines.
            Assert.Contains("Houses: 8 vertices, material Brick", combined);
            Assert.DoesNotContain("Error", combined);
            // Vertex 6 of the combined mesh and the parent's position are checked together.
            Assert.Equal((new Vector3(9, 4, 1), new Vector3(-120, 0, 0)), (houses.GetComponent<MeshFilter>().mesh.vertices[6], houses.transform.position));
            Assert.All(children, c => Assert.False(c.activeSelf));
            Assert.Contains("House1 active: True", play.Run("uncombine Houses"));
            // Uncombining clears the mesh and material on the parent and turns each child back on.
            Assert.True(houses.GetComponent<MeshFilter>().mesh == null && houses.GetComponent<MeshRenderer>().material == null);
            Assert.All(children, c => Assert.True(c.activeSelf));
        }

        [Theory]
        [InlineData("0,30", Value.Type.Number)]
        [InlineData("1,hi there", Value.Type.String)]
        [InlineData("2,True", Value.Type.Bool)]
        [InlineData("4,", Value.Type.Null)]
        public void YarnValue_SaveLineRoundTrips(string line, Value.Type type)
        {
            // A save line is a type digit, a comma, then the value; 0, 1, 2 and 4 give Number,
            // String, Bool and Null, and writing the value back must give the same line.
            Value value = YarnValueExtensions.Read(line);
            Assert.Equal((type, line), (value.type, value.Write()));
        }

        [Theory]
        [InlineData("3,$v")]
        [InlineData("x,1")]
        public void YarnValue_BadTypeDigitThrows(string line) => Assert.ThrowsAny<Exception>(() => YarnValueExtensions.Read(line));

        [Theory]
        [InlineData("Park|0|1|$v|2,True", "")]
        [InlineData("Start|2|Card2|Card3|1|$v|2,True", "Card2 Card3")]
        [InlineData("Park|many|1|$v|2,True", "Card1 Card2 Card3")]
        [InlineData("Park|1|Card1|1|$v|2,True", "Card1")]
        public void SaveData_ReadMatchesCardsInOrder(string file, string left)
        {
            using var play = new Play();
            // The file is the respawn point's parent name, a card count with that many card names,
            // then a variable count with name and value line pairs. The cards listed are the ones
            // left in the scene, so a count of 0 leaves none. A count that is not a number
            // ("many") leaves all three cards, yet the respawn point and $v are still read.
            Object.FindObjectOfType<SaveData>().Read(Lines(file));
            play.Run("wait 1");
            Assert.Equal((file.Split('|')[0], left, true), (play.player.respawnPoint.parent.name, Cards(), play.player.yarnVariables.GetValue("$v").AsBool));
        }

        [Fact]
        public void Settings_BadLineStopsTheRest()
        {
            using var play = new Play();
            var menu = Object.FindObjectOfType<SettingsMenu>();
            // The third line "maybe" cannot be read, so only the values before it take effect.
            Object.FindObjectOfType<SettingsSaveData>().Read(Lines("0|False|maybe|0|10|10|1|1|99|True|True"));
            Assert.Equal((0, 0, false), (menu.resIndex, menu.resolution.value, menu.fullscreen.isOn));
            // Values after the bad line are ignored, so the menu keeps 2, 60 and off rather than
            // taking later lines such as 99 or True.
            Assert.Equal((false, 2, 60f, false), (menu.vsync.isOn, menu.quality.value, menu.fov.value, menu.camReset.isOn));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Checkpoint_RefusedWhileTalkingOrWipingOut(bool talking)
        {
            using var play = new Play();
            // Saves a checkpoint at the start; the spawn indicator's position marks where it is.
            play.Run("wait 5", "save");
            Transform indicator = GameObject.Find("SpawnIndicator").transform;
            Vector3 saved = indicator.position;
            play.Run("goto Pigeon", "wait 10", talking ? "press talk" : "wait 1");
            if (!talking)
            {
                // Forces a wipeout directly for the non-talking case.
                play.player.SetState(play.player.wipingOutState);
            }
            // While talking or wiping out, neither the save nor the restore is allowed to act.
            play.Run("save", "restore", "wait 1");
            Assert.Equal((talking ? "Talking" : "WipingOut", saved), (play.state, indicator.position));
            // The board stays by the pigeon, more than 10 units from the saved point, so no
            // restore moved it.
            Assert.True(Vector3.Distance(saved, Board(play)) > 10);
        }

        [Fact]
        public void Respawn_CooldownBlocksForASecond()
        {
            using var play = new Play();
            var restore = play.player.GetComponent<PlayerControllerSaveRestore>();
            play.Run("goto Pigeon", "wait 5");
            restore.Respawn();
            // The first respawn goes to (0, 2.2, 0).
            Near(new Vector3(0, 2.2f, 0), Board(play));
            play.Run("goto Pigeon", "wait 40");
            // Only 40 waits after the last respawn, the cooldown refuses this one and the board
            // stays by the pigeon.
            restore.Respawn();
            Assert.True(Board(play).z < -30);
            play.Run("wait 12");
            // After 12 more waits the cooldown has passed and the respawn works again.
            restore.Respawn();
            Near(new Vector3(0, 2.2f, 0), Board(play));
        }
    }
}
