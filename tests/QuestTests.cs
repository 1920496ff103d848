/*
 * Plays whole quests through the Play harness and checks what they leave behind: dialogue flags in
 * the player's Yarn store, lines of the game's status text, objects in the scene and the player's
 * state name. Each test starts a fresh Play, so flags and the scene begin as a new game. The
 * helpers read or set flags, find objects by name and pick out status lines. Command arrays such
 * as the trick and the ride to the wall are shared across tests. Several tests read the state
 * "Dab" as a guide's victory and "Grounded" as its absence, checked after the dialogue has had
 * time to run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class QuestTests
    {
        // An ollie, a trick in the air, then ta-da: casts the trick's spell.
        static string[] Spell(params string[] trick) =>
            new[] { "jump on", "wait 10", "jump off", "wait 15" }.Concat(trick).Concat(new[] { "press tada", "wait 40" }).ToArray();

        /// <summary>
        /// One air trick, pressed with tag and given 30 frames to finish; the ramp-boost test casts
        /// with it and expects a boost, the spell SpellAndRailTests gives Kickflip.
        /// </summary>
        static readonly string[] Kickflip = { "press tag", "wait 30" };

        /// <summary>
        /// Every flag check reads the same Yarn store the dialogue writes, converted with AsBool.
        /// </summary>
        static bool Flag(Play play, string name) => play.player.yarnVariables.GetValue(name).AsBool;

        /// <summary>
        /// Sets each named flag true, so a test can skip the dialogue that would set it, as the
        /// market test does with $startedDeliaM.
        /// </summary>
        static void Set(Play play, params string[] flags) => flags.ToList().ForEach(f => play.player.yarnVariables.SetValue(f, true));

        /// <summary>
        /// GameObject.Find returns null for a missing or inactive object, so a wrong name fails
        /// here with a null reference rather than at an assertion.
        /// </summary>
        static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

        /// <summary>
        /// A guide's visible model is its Delia_Animated child; the guide tests read its activeSelf
        /// to see whether that guide is shown.
        /// </summary>
        static GameObject Model(string delia) => GameObject.Find(delia).transform.Find("Delia_Animated").gameObject;

        /// <summary>
        /// First throws if Status has no "tasks:" line, so the assertions expect it to be present,
        /// reading "tasks: -" when no list is shown.
        /// </summary>
        static string Tasks(Play play) => play.game.Status().Split('\n').First(l => l.StartsWith("tasks:"));

        // From Pup, turns to the wall and rides into it, aiming at it.
        static readonly string[] ToWall = { "goto Pup", "wait 5", "move -1 0", "wait 40", "move 0 1", "wait 90", "move 0 0", "wait 5" };

        [Fact]
        public void ParkGuideShowsNearbyAndCallsBackAfterRampBoost()
        {
            using var play = new Play();
            // Coming near DeliaP posts the speech-bubble sound and shows its model with the Poof
            // particles playing; the printed output is also searched for exception text.
            string near = play.Run("goto DeliaP", "wait 10");
            Assert.Contains("Wwise: post Play_Speech_Bubble on DeliaP", near);
            Assert.DoesNotContain("Exception", near);
            Assert.True(Model("DeliaP").activeSelf);
            Assert.True(GameObject.Find("DeliaP").transform.Find("Poof").GetComponent<ParticleSystem>().isPlaying);
            // At DeliaM, DeliaP's model is hidden and DeliaM's shown: a guide's model is shown
            // only while the player is at that guide.
            play.Run("goto DeliaM", "wait 10");
            Assert.False(Model("DeliaP").activeSelf);
            Assert.True(Model("DeliaM").activeSelf);
            // Talk opens the dialogue and jump, 120 frames later, answers it; the quest's two
            // tasks then appear.
            play.Run("goto DeliaP", "wait 10", "press talk", "wait 120", "press jump", "wait 60");
            Assert.False(Model("DeliaM").activeSelf);
            Assert.Equal("tasks: Radical Ramp, Spectacular Speed", Tasks(play));
            // After the kickflip spell's boost, a short ollie is ridden out for 120 frames; by
            // then $rampboosted is set and the player is in the Dab.
            play.Run(Spell(Kickflip));
            play.Run("wait 20", "jump on", "wait 3", "jump off", "wait 120");
            Assert.True(Flag(play, "$rampboosted"));
            Assert.Equal("Dab", play.state);
            // The call-back line only arrives after the Dab, within the next 300 frames.
            Assert.Contains("What a boost off that ramp!", play.Run("wait 300"));
        }

        [Fact]
        public void MarketGuideCallsBackOnlyAfterRoofDashAndFlight()
        {
            using var play = new Play();
            // Starts DeliaM's quest by its flag, skipping the opening dialogue, then turns the
            // board round with revert at the guide.
            Set(play, "$startedDeliaM");
            play.Run("goto DeliaM", "wait 10", "revert");
            // Two casts, one with jump pressed in the air and one with a sideways steer held for
            // 40 frames, together set $dashed and $helicoptered.
            play.Run(Spell("press jump", "wait 30"));
            play.Run(Spell("move 1 0", "wait 40", "move 0 0"));
            play.Run("wait 250");
            Assert.True(Flag(play, "$dashed") && Flag(play, "$helicoptered"));
            // Both flags are set yet the state is still Grounded; the guide only calls back once
            // the player reaches MarketRoof, where the Dab follows within 80 frames.
            Assert.Equal("Grounded", play.state);
            play.Run("goto MarketRoof", "wait 80");
            Assert.Equal("Dab", play.state);
        }

        [Fact]
        public void ChallengeZoneSetsItsFlagAfterRequiredTrickAndSpell()
        {
            using var play = new Play();
            // Turned round inside the zone, one kickflip spell is enough to complete it, setting
            // $zoneDone within 60 frames.
            play.Run("goto ChallengeZone", "wait 20", "revert", "wait 5");
            play.Run(Spell(Kickflip));
            play.Run("wait 60");
            Assert.True(Flag(play, "$zoneDone"));
        }

        [Fact]
        public void ZoneFailsOnBannedMovesUntilLeftAndNeedsBothRequiredLists()
        {
            using var play = new Play();
            var zone = Get<DeliaZone>("ChallengeZone");
            // Hands the zone a trick and/or a spell directly, as if just performed, then runs one
            // command so the zone updates; a null argument leaves that part untouched.
            void Do(Trick? trick, MagicSpell? spell, string then = "wait 2")
            {
                if (trick is Trick t) zone.SetLastTrick(t);
                if (spell is MagicSpell s) zone.lastspell = new SpellInfo(s, 1);
                play.Run(then);
            }
            play.Run("goto ChallengeSpace", "wait 10");
            // A required spell alone does not validate the zone. After leaving for Ledge and
            // coming back, the info text is the zone's left message.
            Do(null, MagicSpell.Boost);
            Assert.False(zone.valid);
            play.Run("goto Ledge", "wait 5", "goto ChallengeSpace", "wait 10");
            Assert.Equal("Left Allie's Challenge Zone", Get<Text>("ChallengeInfo").text);
            // Kickflip and Boost in separate steps validate it and set $zoneDone, so the required
            // trick and spell need not come together.
            Do(Trick.Kickflip, null);
            Assert.False(zone.valid);
            Do(null, MagicSpell.Boost);
            Assert.True(zone.valid);
            Assert.True(Flag(play, "$zoneDone"));
            // A backflip fails the challenge; from then on even the required pair leaves it
            // invalid until the player leaves and re-enters.
            Do(Trick.Backflip, null);
            Assert.StartsWith("Challenge Failed", Get<Text>("ChallengeInfo").text);
            Do(Trick.Kickflip, MagicSpell.Boost);
            Assert.False(zone.valid);
            play.Run("goto Ledge", "wait 5", "goto ChallengeSpace", "wait 10");
            Do(Trick.Kickflip, MagicSpell.Boost);
            Assert.True(zone.valid);
            // After a valid pass, CreateRamp drops valid again, so a banned spell undoes a
            // completed run.
            Do(null, MagicSpell.CreateRamp);
            Assert.False(zone.valid);
        }

        [Fact]
        public void FirstTagOnTheWallPlacesASprayAndCallsPup()
        {
            using var play = new Play();
            // Starts Pup's quest through its dialogue, then rides into the wall and tags it.
            play.Run("goto Pup", "wait 10", "press talk", "wait 120", "press jump", "wait 60");
            play.Run(ToWall);
            play.Run("press tag");
            // Exactly one of the Spray0 to Spray2 pools exists; Single fails on none or several.
            // Its first child is the placed tag, near x = -58.5.
            var pool = Enumerable.Range(0, 3).Select(i => GameObject.Find("Spray" + i + " Pool")).Single(p => p != null);
            Assert.Equal(-58.5f, pool.transform.GetChild(0).position.x, 2);
            Assert.True(Flag(play, "$Graffitied"));
            // The tag sets $Graffitied, and Pup's call-back text arrives within 300 frames.
            Assert.Contains("Nice tag! Crash wants to see you.", play.Run("wait 300"));

            // PlaceTag is then called directly: it clones the given object, hence the "Tag(Clone)"
            // name, at the given point with its forward along the given direction, here +x.
            var tag = new GameObject("Tag");
            Get<GraffitiWall>("GraffitiWall").PlaceTag(new Vector3(1, 2, 3), Vector3.right, tag);
            var placed = Object.FindObjectsOfType<Transform>().Single(t => t.name == "Tag(Clone)");
            Assert.Equal(new Vector3(1, 2, 3), placed.position);
            Assert.Equal(1, placed.forward.x, 3);
        }

        [Theory]
        [InlineData(false, new[] { 0f, 1, 2, -1 }, 2f)]
        [InlineData(true, new[] { 0f, 1, 2, 3, -1 }, 3f)]
        public void SpraySwitchingWrapsRoundThePosterSlotOnlyWhenItIsOpen(bool poster, float[] right, float left)
        {
            using var play = new Play();
            var graffiti = play.player.GetComponent<PlayerGraffiti>();
            var selector = Get<Image>("GraffitiSelector");
            // Before any spray is active, switching right leaves the selection at -1.
            play.Run("spray right");
            Assert.Equal(-1f, graffiti.currentSpray);
            // With three active sprays, right steps 0, 1, 2, then back to -1; with $poster set,
            // slot 3, the poster, comes before -1. One step left from -1 wraps to the last slot, 2
            // or 3, and the selector shows that slot's sprite.
            play.player.yarnVariables.SetValue("$ActiveSprays", 3);
            play.player.yarnVariables.SetValue("$poster", poster);
            foreach (float slot in right)
            {
                play.Run("spray right", "wait 1");
                Assert.Equal(slot, graffiti.currentSpray);
            }
            play.Run("spray left", "wait 1");
            Assert.Equal(left, graffiti.currentSpray);
            Assert.Equal(poster ? "Poster" : "Spray2", selector.sprite.name);
            // The selector is visible right after switching and fully transparent 50 frames later.
            Assert.NotEqual(0f, selector.color.a);
            play.Run("wait 50");
            Assert.Equal(0f, selector.color.a);
        }

        [Fact]
        public void FourPostersEndThePosterQuest()
        {
            using var play = new Play();
            // Puts a poster quest in progress, with the poster slot open and the first tag already
            // done, so tagging the wall puts up posters.
            Set(play, "$poster", "$newPoster", "$Graffitied");
            play.player.yarnVariables.SetValue("$ActiveSprays", 3);
            play.Run(ToWall);
            // Each of the first three tags counts up the "posters" status line out of 4 without
            // ending the quest.
            for (int i = 1; i <= 3; i++)
            {
                play.Run("press tag", "wait 2");
                Assert.Contains($"posters: Posters {i} / 4", play.game.Status());
            }
            Assert.False(Flag(play, "$putUpPoster"));
            // The fourth ends it: the line shows "-", $putUpPoster is set, $newPoster is cleared,
            // the pool holds all four posters and the Dab follows within 30 frames.
            play.Run("press tag", "wait 2");
            Assert.Contains("posters: -", play.game.Status());
            Assert.True(Flag(play, "$putUpPoster"));
            Assert.False(Flag(play, "$newPoster"));
            Assert.Equal(4, GameObject.Find("Poster Pool").transform.childCount);
            play.Run("wait 30");
            Assert.Equal("Dab", play.state);
        }

        [Fact]
        public void CollectingACardPlaysItsEffectsAndShowsTheScore()
        {
            using var play = new Play();
            var card = GameObject.Find("Card1");
            // The confetti is read before collecting, since the card is destroyed; afterwards it
            // keeps playing with no parent.
            var confetti = card.GetComponent<Collectable>().fx.confetti;
            float spin = GameObject.Find("Card2").transform.eulerAngles.y;
            play.Run("goto Card1", "wait 10", "move 0 1");
            Assert.Contains("post Play_Collect on Collectables", play.Run("wait 40"));
            // Unity's overloaded == makes a destroyed object equal null, which is how the card's
            // removal is checked.
            Assert.True(card == null);
            Assert.True(confetti.isPlaying && confetti.transform.parent == null);
            Assert.Contains("cards: Cards 1 / 3", play.game.Status());
            // Card2 spins through the 50 frames waited here: the expected angle is its first one
            // plus 45 × 0.02 × 50 = 45 degrees, to one decimal place.
            Assert.Equal(spin + 45 * 0.02f * 50, GameObject.Find("Card2").transform.eulerAngles.y, 1);
            // The score line clears again within 150 frames.
            play.Run("wait 150");
            Assert.Contains("cards: -", play.game.Status());
        }

        [Fact]
        public void TutorialGuideShowsCheckpointTasksAndCallsBackAfterLongGrind()
        {
            using var play = new Play();
            // Talking to DeliaT shows the tutorial list and marks the task manager active.
            play.Run("goto DeliaT", "wait 10", "press talk", "wait 120", "press jump", "wait 60");
            Assert.StartsWith("tasks: Set Checkpoint, Go To Checkpoint, Grind, Push", Tasks(play));
            Assert.True(TutorialTaskManager.isActive);
            // Saving completes Set Checkpoint and its display turns yellow; restoring completes Go
            // To Checkpoint, and the completed display fades to alpha 0.75.
            play.Run("save", "wait 1");
            var shown = Object.FindObjectsOfType<TutorialTaskDisplay>().Single(d => d.isCompleted);
            Assert.Equal(Color.yellow, shown.GetComponent<Image>().color);
            play.Run("restore", "wait 15");
            Assert.Equal(0.75f, shown.GetComponent<CanvasGroup>().alpha);
            Assert.StartsWith("tasks: Set Checkpoint (done), Go To Checkpoint (done), Grind,", Tasks(play));
            // A long grind from RailRunUp sets $longGrind and clears the tutorial list.
            play.Run("goto RailRunUp", "revert", "wait 5", "move 0 1", "wait 280");
            Assert.True(Flag(play, "$longGrind"));
            Assert.Equal("tasks: -", Tasks(play));
        }

        [Fact]
        public void CompleteTaskReachesOnlyTheMatchingShownTask()
        {
            using var play = new Play();
            var manager = Object.FindObjectOfType<TutorialTaskManager>();
            // Completed before any list is shown, Radical Ramp is not counted later.
            TutorialTaskManager.CompleteTask(TutorialTask.RadicalRamp);
            manager.SetTutorialTask("parkMagic");
            // Completed in the frame the list is shown, before the items' Start.
            TutorialTaskManager.CompleteTask(TutorialTask.Grind);
            // Grind is not in the parkMagic list and changes nothing, while Spectacular Speed
            // marks its own item only.
            TutorialTaskManager.CompleteTask(TutorialTask.SpectacularSpeed);
            play.Run("wait 20");
            Assert.Equal("tasks: Radical Ramp, Spectacular Speed (done)", Tasks(play));
            var done = Object.FindObjectsOfType<TutorialTaskDisplay>().Single(d => d.isCompleted);
            // The completed item takes this colour, unlike the yellow seen in the tutorial list,
            // and the parkMagic list leaves isActive false.
            Assert.Equal(new Color(0.32f, 0.23f, 0.45f, 1.0f), done.GetComponent<Image>().color);
            Assert.False(TutorialTaskManager.isActive);
        }

        [Theory]
        [InlineData(false, false, "Grounded")]
        [InlineData(true, false, "Dab")]
        [InlineData(true, true, "Grounded")]
        public void GuideTalkPlaysTheVictoryOnlyDuringItsQuestButAlwaysClearsTasks(bool started, bool finished, string state)
        {
            // Not started gives no victory; started and not finished gives the Dab; finished gives
            // none. In every case talking clears the task list.
            using var play = new Play();
            play.player.yarnVariables.SetValue("$startedDeliaS", started);
            play.player.yarnVariables.SetValue("$finishedDeliaS", finished);
            Object.FindObjectOfType<TutorialTaskManager>().SetTutorialTask("marketMagic");
            play.Run("wait 10");
            // talk is called directly on the guide, without riding to it.
            Get<DeliaManager>("DeliaS").talk();
            play.Run("wait 80");
            Assert.Equal("tasks: -", Tasks(play));
            Assert.Equal(state, play.state);
        }
    }
}
