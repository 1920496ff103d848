/*
 * Drives the game scene through a Play harness: Run takes a list of scripted input strings and
 * returns the text shown meanwhile, and the assertions then search that text and read scene
 * objects by name. Each test opens its own Play in a using block, so it is disposed when the test
 * ends. The static helpers look up components anew on each call, so they see the scene as it is at
 * that moment. Some tests call game methods such as checkTime, check or setOneLinerRange directly
 * after a short wait instead of playing the scene through. The pigeon test disposes one Play and
 * opens a second on the same folder to check what a new start keeps.
 */
using System.Collections.Generic;
using System.IO;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Yarn.Unity;

namespace Tests
{
    public class DialogueTests
    {
        /// <summary>
        /// GameObject.Find sees only active objects and returns null otherwise, so a missing or
        /// inactive name fails here with a NullReferenceException rather than an assertion message.
        /// </summary>
        static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

        /// <summary>
        /// Variable names are passed with their leading '$', as the dialogue script uses them.
        /// </summary>
        static Yarn.Value Var(string name) => Find<InMemoryVariableStorage>("DialogueRunner").GetValue(name);

        /// <summary>
        /// Tests compare the name of the live virtual camera and assert null once a conversation or
        /// cutscene should have ended.
        /// </summary>
        static CinemachineVirtualCamera LiveCam => Find<CinemachineBrain>("Main Camera").ActiveVirtualCamera;

        /// <summary>
        /// Transform.Find searches only the owner's direct children, so the bubble canvas must sit
        /// right under the NPC object.
        /// </summary>
        static Canvas Bubble(string owner, string popup = "popup") => GameObject.Find(owner).transform.Find(popup).GetComponent<Canvas>();

        /// <summary>
        /// Walks the bubble by child index, first child and then its first child, before finding
        /// "Text", so reordering that hierarchy breaks every bubble assertion.
        /// </summary>
        static Text BubbleText(string owner, string popup = "popup") => Bubble(owner, popup).transform.GetChild(0).GetChild(0).Find("Text").GetComponent<Text>();

        // Talks to Tony, picks the race and waits through the countdown to "GO!".
        static void StartRace(Play play) => play.Run("wait 20", "goto Tony", "wait 10", "press talk", "wait 60",
            "press jump", "wait 5", "press jump", "wait 5", "press talk", "wait 5", "press jump", "wait 205");

        [Fact]
        public void TalkToTonyRunsTheConversationAndSavesOnBothEnds()
        {
            using var play = new Play();
            // File.ReadAllText at 744 throws if this file is missing, so a save must already exist
            // by then; $parkBest is expected in it only after the talk ends.
            string save = Path.Combine(play.folder, "SaveData.txt");
            var box = Find<DialogueToggle>("DialogueRunner");
            Assert.False(box.prompt.enabled);
            string shown = play.Run("wait 20", "goto Tony", "wait 10", "press talk", "wait 60");
            Assert.Equal("Talking", play.state);
            Assert.Contains("Hey, want to race? Beat 30 seconds!", shown);
            Assert.Equal("TonyCam", LiveCam.name);
            Assert.True(LiveCam.transform.position.y > 2);
            Assert.True(box.prompt.enabled);
            Assert.DoesNotContain("$parkBest", File.ReadAllText(save));
            // With y zeroed, the dot product compares only horizontal facing: 0.99 allows about 8
            // degrees, since acos(0.99) ≈ 8.1°, between the board's forward vector and the
            // direction to the camera.
            Vector3 toCamera = Find<Camera>("Main Camera").transform.position - play.player.board.position;
            toCamera.y = 0;
            Assert.True(Vector3.Dot(play.player.board.transform.forward, toCamera.normalized) > 0.99f);

            // Two jumps advance past Tony's greeting to his options, which the harness prints in
            // the "[0] Race  [1] Later" form.
            Assert.Contains("[0] Race  [1] Later", play.Run("press jump", "wait 5", "press jump", "wait 5"));
            // The tag press picks the answer that leads to "Maybe next time." and to the sad
            // portrait checked next.
            Assert.Contains("Maybe next time.", play.Run("press tag", "wait 5"));
            Assert.Equal("sad", Find<SpriteRenderer>("Portrait").sprite.name);
            play.Run("press jump", "wait 5");
            Assert.Equal("Grounded", play.state);
            Assert.False(box.prompt.enabled);
            // Once the talk is over, the SwitchBubble on DialogueRunner is expected at x = 100000.
            Assert.Equal(100000f, Find<Yarn.Unity.Example.SwitchBubble>("DialogueRunner").transform.position.x);
            Assert.Contains("$parkBest", File.ReadAllText(save));
            // A second talk with Tony is expected to open with a different greeting than the
            // first.
            Assert.Contains("Good to see you again.", play.Run("wait 20", "press talk", "wait 60", "press jump", "wait 5"));
        }

        [Fact]
        public void NpcAndSkaterBubblesFollowRangeComboAndPlaces()
        {
            using var play = new Play();
            // At the race start the Intro NPC is close enough for its bubble, Tony is not, and his
            // quest marker is still shown.
            play.Run("wait 20", "goto parkRaceStart", "wait 20");
            Assert.True(Bubble("Intro").enabled);
            Assert.Equal("Welcome to the island!", BubbleText("Intro").text);
            Assert.False(Bubble("Tony").enabled);
            Assert.True(GameObject.Find("Tony").transform.Find("QuestPrompt").gameObject.activeSelf);

            // After this input, Tony's bubble shows some text other than his greeting, and his
            // quest marker is hidden.
            play.Run("press jump", "wait 2", "press tag", "wait 26", "press talk", "wait 10");
            Assert.True(Bubble("Tony").enabled);
            Assert.NotEqual("Hi, I'm Tony!", BubbleText("Tony").text);
            Assert.False(GameObject.Find("Tony").transform.Find("QuestPrompt").gameObject.activeSelf);

            // Standing next to Tony brings back his greeting, with the talk prompt image enabled
            // inside his bubble.
            play.Run("wait 30", "goto Tony", "wait 120");
            Assert.Equal("Hi, I'm Tony!", BubbleText("Tony").text);
            Assert.True(BubbleText("Tony").transform.parent.Find("Prompt").GetComponent<Image>().enabled);
            play.Run("press talk", "wait 60");
            Assert.False(Bubble("Intro").enabled);

            // Answers Tony's options, then moves to WizSpace to check that the Skater's
            // place-bound bubble appears there.
            play.Run("press jump", "wait 5", "press jump", "wait 5", "press tag", "wait 5", "press jump", "wait 5", "goto WizSpace", "wait 10");
            Assert.True(Bubble("Skater").enabled);
            Assert.Equal("What a view!", BubbleText("Skater").text);
        }

        [Fact]
        public void RaceThroughBothGatesEndsInTheFinalTalk()
        {
            using var play = new Play();
            StartRace(play);
            Assert.Equal("GO!", Find<Text>("RaceTimer").text);
            // Holds forward input for 215 steps of waiting through both gates, then stops and
            // returns to Tony for the result.
            play.Run("move 0 1", "wait 215", "move 0 0", "goto Tony", "wait 10");
            Assert.Contains("You beat it!", play.Run("wait 60"));
            // The harness prints audio posts in its output, so the quest-complete sound can be
            // checked as text.
            Assert.Contains("Wwise: post Play_Quest_Complete on Tony", play.Run("press jump", "wait 60"));
            Assert.Equal("Grounded", play.state);
            Assert.True(Var("$park").AsBool);
            // The recorded best is checked only within a range from 2 to 6 rather than an exact
            // time.
            Assert.InRange(Var("$parkBest").AsNumber, 2f, 6f);
            Assert.Equal("", Find<Text>("RaceTimer").text);
            // Finishing the race clears Tony's quest and leaves his bubble range at 10.
            Assert.Equal((false, 10f), (Find<NPC>("Tony").hasQuest, Find<NPC>("Tony").bubbleRange));
            Assert.Null(LiveCam);
            // Talking again repeats the result line but must not post the quest-complete sound a
            // second time.
            string again = play.Run("press talk", "wait 60", "press jump", "wait 60");
            Assert.Contains("You beat it!", again);
            Assert.DoesNotContain("Play_Quest_Complete", again);
        }

        [Fact]
        public void QuestStepActivatedByDialogueStartsItsNodeWhenEntered()
        {
            using var play = new Play();
            var nodes = new List<string>();
            // The listener is added before StartRace, so the node names collected here include
            // every node completed from the first talk on.
            Find<DialogueRunner>("DialogueRunner").onNodeComplete.AddListener(nodes.Add);
            StartRace(play);
            Assert.True(Find<QuestStep>("Checkpoint1").active);
            // 135 steps of forward input reach the first gate; completing its "Checkpoint" node
            // must switch the active step to Checkpoint2.
            play.Run("move 0 1", "wait 135");
            Assert.Contains("Checkpoint", nodes);
            Assert.False(Find<QuestStep>("Checkpoint1").active);
            Assert.True(Find<QuestStep>("Checkpoint2").active);
        }

        [Fact]
        public void ScriptedCommandsForceTalkMoveAndReset()
        {
            using var play = new Play();
            // Talking to Pup and answering leads to a forced talk with Crash, which then hands out
            // the poster task.
            play.Run("wait 20", "goto Pup", "wait 10", "press talk", "wait 60", "press jump", "wait 10", "press tag", "wait 240");
            Assert.Contains("Crash wants to see you.", play.Run("wait 60"));
            Assert.Contains("Put up four posters", play.Run("press jump", "wait 200"));
            Assert.Equal("Crash", play.player.talkingState.interactable.name);
            // Four tag presses, each followed by a wait, are what the test expects to complete the
            // four posters.
            play.Run("press jump", "wait 10", "press tag", "wait 20", "press tag", "wait 20", "press tag", "wait 20", "press tag", "wait 240");
            Assert.Contains("Thanks for the posters!", play.Run("wait 60"));
            play.Run("press jump", "wait 10");
            // The reset command is expected to move Crash onto CrashSpot and cut to BlackIntroCam,
            // which must no longer be live 50 steps later.
            Assert.Equal(GameObject.Find("CrashSpot").transform.position, GameObject.Find("Crash").transform.position);
            Assert.Equal("BlackIntroCam", LiveCam.name);
            play.Run("wait 50");
            Assert.Null(LiveCam);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PigeonLosesItsNodeOnTheNextStartOnlyOnceTalkedTo(bool talked)
        {
            string folder;
            // The first Play is disposed before the second opens on its folder, so the second run
            // starts from what the first one saved.
            using (var play = new Play())
            {
                folder = play.folder;
                // Without a talk, "wait 1" stands in for the talk press so both rows take the same
                // input otherwise.
                play.Run("wait 20", "goto Pigeon", "wait 10", talked ? "press talk" : "wait 1", "wait 60", "press jump", "wait 10");
            }
            using (var play = new Play(false, folder))
            {
                play.Run("wait 20");
                // After 20 steps the node is still set in both rows; after 10 more it is expected
                // to be cleared only when the first run talked to the Pigeon.
                Assert.Equal("Pigeon", Find<NPC>("Pigeon").dialogueNode);
                play.Run("wait 10");
                Assert.Equal(talked ? "" : "Pigeon", Find<NPC>("Pigeon").dialogueNode);
            }
        }

        [Theory]
        [InlineData(-1, 20, true, 20)]
        [InlineData(-1, 35, false, 35)]
        [InlineData(25, 35, true, 25)]
        [InlineData(35, 25, true, 25)]
        public void CheckTimeSetsPassFlagAndBestTime(float best, float time, bool passed, float newBest)
        {
            using var play = new Play();
            play.Run("wait 2");
            var race = Find<Race>("Tony");
            // Setting $parkBest directly replaces the race, so checkTime works only from this
            // stored value and race.time.
            Find<InMemoryVariableStorage>("DialogueRunner").SetValue("$parkBest", best);
            race.time = time;
            race.checkTime();
            Assert.Equal(passed, Var("$park").AsBool);
            Assert.Equal(newBest, Var("$parkBest").AsNumber);
        }

        [Fact]
        public void CheckOpensTheNextCheckpointThenTheFinalStep()
        {
            using var play = new Play();
            play.Run("wait 2");
            var race = Find<Race>("Tony");
            // Opens the first checkpoint by hand as a race start would, so that check has a
            // current step to advance from.
            race.checkpoints[0].SetActive(true);
            race.checkpoints[0].GetComponent<QuestStep>().setActive();
            race.check();
            Assert.True(race.checkpoints[1].activeSelf);
            Assert.True(race.checkpoints[1].GetComponent<LookAtPlayer>().enabled);
            Assert.True(race.checkpoints[1].GetComponent<QuestStep>().active);
            Assert.False(race.GetComponent<QuestStep>().active);
            // The second check, with no checkpoint left, activates the race's own final step and
            // widens Tony's bubble range to 140.
            race.check();
            Assert.True(race.GetComponent<QuestStep>().active);
            Assert.Equal(140f, race.GetComponent<NPC>().bubbleRange);
            // After the wait, the first checkpoint is expected to be hidden with its particle
            // speed set to 1.
            play.Run("wait 255");
            Assert.False(race.checkpoints[0].activeSelf);
            Assert.Equal(1f, race.checkpoints[0].GetComponent<ParticleSystem>().main.simulationSpeed);
        }

        [Theory]
        [InlineData("near")]
        [InlineData("noNode")]
        [InlineData("disabled")]
        [InlineData("far")]
        public void FindNearbyInteractableNeedsNodeEnabledNpcAndRange(string setup)
        {
            using var play = new Play();
            play.Run("wait 20", "goto Pup", "wait 5");
            var pup = Find<NPC>("Pup");
            var interaction = play.player.board.GetComponent<PlayerInteraction>();
            if (setup == "noNode")
            {
                pup.removeNode();
            }
            pup.enabled = setup != "disabled";
            // The rows rely on the player's spot after "goto Pup" being found with radius 6 but
            // not with radius 2.
            interaction.interactionRadius = setup == "far" ? 2 : 6;
            // The "as NPC" cast turns any non-NPC result into null as well, so only the "near" row
            // may find Pup.
            Assert.Equal(setup == "near" ? pup : null, interaction.FindNearbyInteractable() as NPC);
        }

        [Theory]
        [InlineData("10", 10, 20)]
        [InlineData("30", 30, 30)]
        public void SetOneLinerRangeKeepsTrickRangeAtLeast20(string range, float bubble, float tricks)
        {
            using var play = new Play();
            play.Run("wait 2");
            var npc = Find<NPC>("Pup");
            npc.setOneLinerRange(range);
            Assert.Equal(bubble, npc.bubbleRange);
            Assert.Equal(tricks, npc.trickResponseRange);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TalkingExitRestoresOrFinishesTheQuest(bool done)
        {
            using var play = new Play();
            var pigeon = Find<NPC>("Pigeon");
            play.Run("wait 20", "goto Pigeon", "wait 10", "press talk", "wait 60");
            // While the player talks to the Pigeon, its quest flag is expected to be off.
            Assert.False(pigeon.hasQuest);
            if (done)
            {
                pigeon.doneQuest();
            }
            // Leaving the talk is expected to restore hasQuest unless doneQuest ran, and to clear
            // toFinishQuest in both cases.
            play.Run("press jump", "wait 10");
            Assert.Equal(!done, pigeon.hasQuest);
            Assert.False(pigeon.toFinishQuest);
        }

        [Fact]
        public void DoneQuestFinishesTheQuestOfAnNpcWithoutPopup()
        {
            using var play = new Play();
            var npc = new GameObject("Mailbox").AddComponent<NPC>();
            // AddComponent runs Awake at once, but Unity runs Start only on a later frame, so
            // clearing oneliner here, before the wait, gives an NPC without a popup.
            npc.oneliner = "";
            play.Run("wait 1");
            npc.doneQuest();
            // With no popup, doneQuest is expected to leave toFinishQuest set, whereas the
            // Pigeon's talk exit at 941 clears it.
            Assert.True(!npc.hasQuest && npc.toFinishQuest);
        }
    }
}
