/*
 * Tests how tricks become spells and how grind rails guide the board. The mapping and combo tests
 * call SpellCaster, TrickCombo, SpellInfo and Cycler directly, several with a game loaded through
 * Play. The ride tests drive Play and read the "spell: " status line, quest flags and board
 * physics. The rail theories build GrindRail objects by hand, with an end offset along +z, to
 * check projection, hand-over to neighbouring rails and velocity limits.
 */
using System;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SpellAndRailTests
    {
        static bool Flag(Play play, string name) => play.player.yarnVariables.GetValue(name).AsBool;

        /// <summary>
        /// Single fails if the spell line is missing or appears twice.
        /// </summary>
        static string Spell(Play play) => play.game.Status().Split('\n').Single(l => l.StartsWith("spell: "));

        [Fact]
        public void TadaCastsTheComboSpellAndABoostWaitsForTheLanding()
        {
            using var play = new Play();
            // Ollie, a trick pressed with tag, then ta-da 5 frames before the check: still
            // airborne, so no spell shows and no boost runs. After the landing, Spectacular Speed
            // shows and the boost is on.
            play.Run("wait 20", "jump on", "wait 5", "jump off", "wait 10", "press tag", "wait 30", "press tada", "wait 5");
            Assert.Equal("Airborne", play.state);
            Assert.Equal("spell: -", Spell(play));
            Assert.False(play.player.spells.boost.isActive);
            play.Run("wait 60");
            Assert.Equal("spell: Spectacular Speed", Spell(play));
            Assert.True(play.player.spells.boost.isActive);
        }

        [Fact]
        public void GrindsFollowAndHandOverAndFiveInARowTellTheGuide()
        {
            using var play = new Play();
            // A first ride along the rails and back, before any quest; grindingState still names
            // Rail1 after the board has landed.
            play.Run("goto RailRunUp", "revert", "move 0 1", "wait 480", "move 0 0");
            // Rides back along the rails and ollies onto Rail2 heading for the ledge.
            play.Run("goto ChallengeZone", "move 0 1", "wait 137", "move -1 1", "wait 20", "move 0 1", "jump on", "wait 5", "jump off", "wait 200");
            Assert.Equal(("Rail1", "Grounded"), (play.player.grindingState.rail.name, play.state));
            // With DeliaT's quest started, the run-up reaches Rail1 in 75 frames and hands over to
            // Rail2 within 30 more, at x 6, y 1.9; that hand-over counts as one grind.
            play.Run("goto DeliaT", "wait 30", "press talk", "wait 60", "press jump", "wait 30",
                "goto RailRunUp", "revert", "move 0 1", "wait 75");
            var grinding = play.player.grindingState;
            Assert.Equal("Grinding", play.state);
            Assert.Equal("Rail1", grinding.rail.name);
            play.Run("wait 30");
            Assert.Equal("Rail2", grinding.rail.name);
            Assert.Equal(new Vector3(6, 1.9f, 0), Vector3.Scale(play.player.board.position, new Vector3(1, 1, 0)));
            Assert.Equal(1, play.player.combo.grinds);
            Assert.False(Flag(play, "$longGrind"));
            // Four more hand-overs reach Rail6 with five grinds, and only then is $longGrind set.
            play.Run("wait 170");
            Assert.Equal("Rail6", grinding.rail.name);
            Assert.Equal(5, play.player.combo.grinds);
            Assert.True(Flag(play, "$longGrind"));
        }

        [Fact]
        public void LasagnaHeatedOnARailAndTheFifthSliceUnlocksTheAchievement()
        {
            using var play = new Play();
            // With Marmalade's quest started, the board grinds while steering sideways; an ollie
            // leaves the rail with x velocity over 1, and $hotLasagna is set after the landing.
            play.Run("goto Marmalade", "wait 30", "press talk", "wait 60", "press jump", "wait 30",
                "goto RailRunUp", "revert", "move 0 1", "wait 75", "move 1 0", "wait 10");
            Assert.Equal("Grinding", play.state);
            Assert.False(Flag(play, "$hotLasagna"));
            play.Run("jump on", "wait 5", "jump off", "wait 10");
            Assert.True(play.player.board.velocity.x > 1);
            play.Run("move 0 0", "wait 40");
            Assert.True(Flag(play, "$hotLasagna"));
            // The dialogue then offers the two options. Each of five rounds gives a slice, and the
            // LASAGNA achievement stays locked until the fifth.
            play.Run("wait 350", "press jump", "wait 10");
            Assert.True(play.game.Status().Contains("options: Give a slice | Keep it"), play.game.Status());
            for (int i = 1; i <= 5; i++)
            {
                SteamUserStats.GetAchievement("LASAGNA", out bool unlocked);
                Assert.False(unlocked);
                play.Run("press talk", "wait 10", "press jump", "wait 10");
            }
            SteamUserStats.GetAchievement("LASAGNA", out bool achieved);
            Assert.True(achieved);
        }

        [Fact]
        public void DeliaSEnablesPairSpellsAndTheEndSceneRidesRoundItsCircle()
        {
            using var play = new Play();
            // DeliaS's dialogue turns on pair spells, and a trick followed by ta-da completes the
            // quest; after the last talk the end scene rides the board round EndScene.
            string printed = play.Run("goto DeliaS", "wait 30", "press talk", "wait 60", "press jump", "wait 60",
                "jump on", "wait 5", "jump off", "wait 10", "press tag", "wait 30", "press tada", "wait 400", "press jump", "wait 10");
            Assert.True(play.player.combo.comboSpells);
            Assert.Contains("Wwise: post Play_Quest_Complete on DeliaS", printed);
            play.Run("press talk", "wait 100");
            Vector3 center = GameObject.Find("EndScene").transform.position;
            Assert.Equal("Grounded", play.state);
            float travelled = 0;
            Vector3 last = play.player.board.position - center;
            // Over 200 frames the board stays 8 to 12 from the centre. Summing the angles between
            // successive offsets gives over 300 degrees, most of a lap, at a speed above 10.
            for (int i = 0; i < 20; i++)
            {
                play.Run("wait 10");
                Vector3 offset = play.player.board.position - center;
                Assert.InRange(offset.magnitude, 8, 12);
                travelled += Vector3.Angle(last, offset);
                last = offset;
            }
            Assert.True(travelled > 300 && play.player.board.velocity.magnitude > 10);
        }

        [Theory]
        [InlineData(Trick.Kickflip, MagicSpell.Boost)]
        [InlineData(Trick.Backflip, MagicSpell.CreateRamp)]
        [InlineData(Trick.PopShuvit, MagicSpell.UpDash)]
        [InlineData(Trick.Spin180, MagicSpell.Helicopter)]
        [InlineData(Trick.Ollie, null)]
        public void EachTrickHasItsSpellButTadaHasNone(Trick trick, MagicSpell? spell)
        {
            // Each trick maps to one spell, and Ollie to none; Tada has no spell and throws, alone
            // or as the latest trick of a pair.
            Assert.Equal(spell, SpellCaster.GetAssociatedSpell(trick));
            Assert.Throws<Exception>(() => SpellCaster.GetAssociatedSpell(Trick.Tada));
            Assert.Throws<Exception>(() => SpellCaster.GetAssociatedSpell(new[] { trick, Trick.Tada }));
        }

        [Theory]
        [InlineData(Trick.PopShuvit, Trick.Kickflip, MagicSpell.SuperDash)]
        [InlineData(Trick.Ollie, Trick.Kickflip, MagicSpell.Boost)]
        [InlineData(Trick.Spin180, Trick.Backflip, MagicSpell.CreateBounce)]
        [InlineData(Trick.Backflip, Trick.PopShuvit, MagicSpell.CreateCannon)]
        [InlineData(Trick.PopShuvit, Trick.Spin180, MagicSpell.Glide)]
        [InlineData(Trick.Kickflip, Trick.RailGrind, null)]
        public void EachPairHasItsSpellWithTheLatestTrickLast(Trick before, Trick latest, MagicSpell? spell)
        {
            // The later trick is last in the array. Ollie then Kickflip has no pair spell and
            // gives Kickflip's own Boost; Kickflip then RailGrind gives null.
            Assert.Equal(spell, SpellCaster.GetAssociatedSpell(new[] { before, latest }));
        }

        [Theory]
        [InlineData(true, MagicSpell.SuperDash, Trick.Kickflip, Trick.PopShuvit)]
        [InlineData(false, MagicSpell.UpDash, Trick.Kickflip, Trick.PopShuvit)]
        [InlineData(true, MagicSpell.UpDash, Trick.Tada, Trick.PopShuvit)]
        [InlineData(true, null, Trick.Kickflip, Trick.Tada)]
        [InlineData(true, MagicSpell.Boost, Trick.Kickflip)]
        [InlineData(true, null)]
        public void TheComboGivesAPairSpellWhenEnabledAndNoTadaIsInTheLastTwo(bool pairs, MagicSpell? spell, params Trick[] tricks)
        {
            // With pairs off, the last trick's own spell is used, UpDash for PopShuvit. A Tada
            // earlier in the last two also gives that single spell, a Tada last gives null, one
            // trick gives its own spell and no tricks give null.
            using var play = new Play();
            var combo = new TrickCombo();
            combo.EnableComboSpells(pairs);
            foreach (Trick trick in tricks)
            {
                combo.Push(trick);
            }
            Assert.Equal(spell, combo.GetSpell());
        }

        [Fact]
        public void StrengthGrowsWithTheTricksSinceTheLastCast()
        {
            using var play = new Play();
            // Strength is 1 with no tricks and about 2.0066 at 14.
            Assert.Equal(1, new SpellInfo(MagicSpell.Boost, 0).strength, 4);
            Assert.Equal(2.0066f, new SpellInfo(MagicSpell.Boost, 14).strength, 3);
            var combo = new TrickCombo();
            // A lone Tada casts nothing yet still counts, so Ollie and Kickflip then cast Boost
            // with the strength of 3 tricks. The next cast counts only the Backflip since that
            // cast, and Clear resets the count, so Ollie and Kickflip give 2.
            combo.Push(Trick.Tada);
            Assert.Null(combo.CastSpell());
            combo.Push(Trick.Ollie);
            combo.Push(Trick.Kickflip);
            Assert.Equal(new SpellInfo(MagicSpell.Boost, 3).strength, combo.CastSpell().strength);
            combo.Push(Trick.Backflip);
            SpellInfo next = combo.CastSpell();
            Assert.Equal(MagicSpell.CreateRamp, next.spell);
            Assert.Equal(new SpellInfo(MagicSpell.Boost, 1).strength, next.strength);
            combo.Clear();
            combo.Push(Trick.Ollie);
            combo.Push(Trick.Kickflip);
            Assert.Equal(new SpellInfo(MagicSpell.Boost, 2).strength, combo.CastSpell().strength);
        }

        [Fact]
        public void GroundOnlySpellsWaitForTheLandingTheLatestReplacingTheHeldOne()
        {
            using var play = new Play();
            // The player starts airborne. CreateRamp and Boost are held for the landing, Boost
            // replacing CreateRamp; UpDash is cast at once and shows as Daring Dash. On landing
            // the held Boost fires and no ramp is ever added.
            var spells = play.player.spells;
            Assert.Equal("Airborne", play.state);
            int ramps = GameObject.FindGameObjectsWithTag("ramp").Length;
            foreach (MagicSpell spell in new[] { MagicSpell.CreateRamp, MagicSpell.Boost, MagicSpell.UpDash })
            {
                spells.nextSpell = new SpellInfo(spell, 0);
                spells.CastSpellFromAnimation();
            }
            Assert.Equal("spell: Daring Dash", Spell(play));
            Assert.False(spells.boost.isActive);
            play.Run("wait 60");
            Assert.Equal("Grounded", play.state);
            Assert.True(spells.boost.isActive);
            Assert.Equal("spell: Spectacular Speed", Spell(play));
            Assert.Equal(ramps, GameObject.FindGameObjectsWithTag("ramp").Length);
        }

        [Fact]
        public void SpeedZoneSpellPushesAlongTheRide()
        {
            using var play = new Play();
            // After riding on from Tony, a CreateSpeed cast holds the board at x 40 and drives it
            // along +z faster than 30 within 40 frames.
            play.Run("goto Tony", "move 0 1", "wait 200");
            var body = play.player.board.body;
            play.player.spells.nextSpell = new SpellInfo(MagicSpell.CreateSpeed, 1);
            play.player.spells.CastSpellFromAnimation();
            play.Run("wait 40");
            Assert.Equal(40, body.position.x, 2);
            Assert.True(body.velocity.z > 30, body.velocity.ToString());
        }

        [Fact]
        public void CyclerRunsItsUptimeThenCoolsDown()
        {
            using var play = new Play();
            // The counts fit 0.02 per Update: an uptime of 1 is 50 updates (on at 45, off by 55)
            // and a cooldown of 0.5 is 25, so run(0) and run(25) find it off. With uptime 0.2, or
            // 10 updates, run(8) is on and run(4) finds it off at 12, so Activate while on does
            // not restart it. Reset allows activating at once.
            var cycler = new Cycler(1, 0.5f);
            Func<int, bool> run = frames =>
            {
                cycler.Activate();
                for (int i = 0; i < frames; i++) cycler.Update();
                return cycler.isActive;
            };
            Assert.True(run(45));
            Assert.False(run(10));
            Assert.False(run(0));
            cycler.SetUptime(0.2f);
            Assert.False(run(25));
            Assert.True(run(8));
            Assert.False(run(4));
            cycler.Reset();
            Assert.True(run(0));
        }

        [Theory]
        [InlineData(5, false, 5, 0)]
        [InlineData(-1, false, -1, -1)]
        [InlineData(11, false, 11, 1)]
        [InlineData(-1, true, 0.5f, 0)]
        [InlineData(11, true, 9.5f, 0)]
        public void ARailProjectsOntoItselfAndHandsOverPastAnEnd(float z, bool clamp, float projected, int handOver)
        {
            using var play = new Play();
            // R0 is the previous rail, R1 the one under test, and the null slot its missing next
            // rail; R1 runs from (6,2,0) to (6,2,10).
            var rails = new[] { new GameObject("R0"), new GameObject("R1"), null }.Select(o => o?.AddComponent<GrindRail>()).ToArray();
            rails[1].transform.position = new Vector3(6, 2, 0);
            rails[1].end = new Vector3(0, 0, 10);
            rails[1].previousRail = rails[0];
            Vector3 position = new Vector3(7, 3, z);
            // (7,3,z) is projected onto the rail's line as (6,2,z). Within the rail R1 comes back;
            // past the start without clamping, previousRail comes back with z left as it was; past
            // the end, the null next. With clamping it stays on R1 and z is pulled in to 0.5 from
            // the nearer end.
            Assert.Same(rails[1 + handOver], rails[1].ConstrainPosition(ref position, clamp));
            Assert.Equal(new Vector3(6, 2, projected), position);
        }

        [Theory]
        [InlineData(3, 4, false, 0, 5, 1)]
        [InlineData(0, -5, false, 0, -5, -1)]
        [InlineData(0, -5, true, 0, 5, 1)]
        [InlineData(0, 2, false, 8, 8, 1)]
        public void TheRailKeepsTheSpeedAlongItOneWayAndAboveItsMinimum(float x, float z, bool oneWay, float minimum, float along, float facing)
        {
            using var play = new Play();
            var rail = new GameObject("R").AddComponent<GrindRail>();
            rail.end = new Vector3(0, 0, 10);
            rail.oneWay = oneWay;
            rail.minimumSpeed = minimum;
            // The velocity is turned onto the rail's axis, keeping its size: (3,4) gives 5 along
            // +z. Without oneWay, backward travel keeps -5 and faces -z; oneWay turns it to +5
            // facing +z. A speed of 2 is raised to the minimumSpeed of 8.
            rail.ConstrainVelocityAndRotation(new Vector3(x, 0, z), out Vector3 velocity, out Quaternion rotation);
            Assert.Equal(new Vector3(0, 0, along), velocity);
            Assert.Equal(new Vector3(0, 0, facing), rotation * Vector3.forward);
        }
    }
}
