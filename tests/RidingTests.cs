/*
 * Tests riding through the Play harness: pushing, steering, jumps, air tricks, combos and their
 * timeouts, wipe-outs and the board's limits on turning and speed. Most tests wait a set number of
 * frames, then read the player's state name, the board's physics and the HUD combo text. Until
 * steps one frame at a time, so a test can wait for a state change without fixing its exact frame.
 * A few theories call single pieces directly: trick-button decoding, the board's Turn and
 * MagicMath's easing.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RidingTests
    {
        /// <summary>
        /// Checks done once more after the loop, so it returns false only when the frame limit runs
        /// out first; with 0 frames it only checks.
        /// </summary>
        static bool Until(Play play, Func<bool> done, int frames)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                play.Run("wait 1");
            }
            return done();
        }

        // DeliaT's quest shows the tutorial section with the riding tasks.
        static void StartTutorial(Play play) => play.Run("goto DeliaT", "wait 10", "press talk", "wait 120", "press jump", "wait 60");

        /// <summary>
        /// The HUD combo text joins trick names with " + " and is empty once the combo has timed
        /// out.
        /// </summary>
        static string Combo(Play play) => play.player.hud.comboDisplay.text.text;

        [Fact]
        public void RidePushSteerBrakeAndRollOffTheLedge()
        {
            using var play = new Play();
            BoardController board = play.player.board;
            // From rest, 30 frames of push reach a speed of 10 to 15.5. Steering right turns
            // heading and velocity toward +x, and riding on rolls off the ledge into the air,
            // above y = 1.5, before landing.
            play.Run("wait 20", "move 0 1", "wait 30");
            Assert.Equal("Grounded", play.state);
            Assert.InRange(board.velocity.magnitude, 10, 15.5f);
            play.Run("move 1 1", "wait 20", "move 0 1");
            Assert.True(board.forward.x > 0.2f && board.velocity.x > 2);
            Assert.True(Until(play, () => play.state == "Airborne", 60));
            Assert.True(board.position.y > 1.5f);
            Assert.True(Until(play, () => play.state == "Grounded", 60));
            // Braking with no input brings the board back below y = 0.5 and under a speed of 3
            // within 40 frames.
            play.Run("move 0 0", "brake on", "wait 40");
            Assert.True(board.position.y < 0.5f && board.velocity.magnitude < 3);
        }

        [Fact]
        public void HoldJumpToCrouchReleaseToJump()
        {
            using var play = new Play();
            StartTutorial(play);
            // A tap of jump is an ollie and completes the Ollie task; its vertical speed is kept
            // to compare with a held jump.
            play.Run("wait 20", "press jump", "wait 5");
            Assert.Equal("Jumping", play.state);
            float ollie = play.player.board.velocity.y;
            Assert.Contains("Ollie (done), High Jump,", play.Run("status"));
            Assert.True(Until(play, () => play.state == "Grounded", 100));
            // Holding jump for 60 frames keeps the board Grounded; releasing launches at over 1.5
            // times the ollie's vertical speed and completes High Jump.
            play.Run("jump on", "wait 60");
            Assert.Equal("Grounded", play.state);
            play.Run("jump off", "wait 5");
            Assert.True(play.player.board.velocity.y > ollie * 1.5f);
            Assert.Contains("High Jump (done)", play.Run("status"));
        }

        [Fact]
        public void AirTricksGoIntoTheComboAndTimeOutOnTheGround()
        {
            using var play = new Play();
            play.Run("wait 20", "jump on", "wait 60", "jump off", "wait 12", "press tada", "move 1 0", "wait 25",
                "press tag", "wait 15", "move 0 0", "wait 10", "press talk", "wait 25", "press jump");
            Assert.True(Until(play, () => play.state == "Grounded", 100));
            // Every trick pressed in the air joins the combo in the order shown; back on the
            // ground the combo clears within 110 frames.
            Assert.Equal("Ollie + Ta-da + Kickflip + 180° + Backflip + Pop Shuvit", Combo(play));
            Assert.True(Until(play, () => play.player.combo.length == 0, 110));
            Assert.Equal("", Combo(play));
        }

        [Fact]
        public void DangerousTrickAgainstAWallWipesOutThenRidingResumes()
        {
            using var play = new Play();
            var skater = play.player.skater.GetComponent<Rigidbody>();
            // Rides, stops, turns round with revert, pushes again, then jumps and tags in the air.
            // The wipe-out makes the skater's body non-kinematic and empties the combo.
            play.Run("move 0 1", "wait 80", "move 0 0", "brake on", "wait 60", "brake off", "revert",
                "move 0 1", "wait 40", "press jump", "wait 12", "press tag");
            Assert.True(Until(play, () => play.state == "WipingOut", 20));
            Assert.False(skater.isKinematic);
            Assert.Equal(0, play.player.combo.length);
            // Recovery returns to Grounded with the body kinematic again, and riding resumes:
            // after a revert and 30 frames the board moves faster than 5 along +z.
            Assert.True(Until(play, () => play.state == "Grounded", 200));
            Assert.True(skater.isKinematic);
            play.Run("revert", "wait 30");
            Assert.True(play.player.board.velocity.z > 5);
        }

        [Fact]
        public void ManualAddsToTheComboAndHoldsTheTimeout()
        {
            using var play = new Play();
            // A held manual keeps the combo for 150 frames. Two manuals stay as two entries, and
            // the combo is gone between 90 and 105 frames after the last one ends.
            play.Run("wait 20", "manual on", "wait 150");
            Assert.Equal("Manual", Combo(play));
            play.Run("manual off", "wait 10", "manual on", "wait 5", "manual off", "wait 90");
            Assert.Equal("Manual + Manual", Combo(play));
            play.Run("wait 15");
            Assert.Equal("", Combo(play));
        }

        [Fact]
        public void RevertTurnsTheBoardRoundOnTheSpot()
        {
            using var play = new Play();
            StartTutorial(play);
            play.Run("wait 20");
            // Revert flips the heading almost exactly, a dot product below -0.99, and moves the
            // board less than 0.01; its sound and task completion come in the same frame.
            Vector3 position = play.player.board.position, forward = play.player.board.forward;
            string output = play.Run("revert", "wait 1", "status");
            Assert.True(Vector3.Dot(forward, play.player.board.forward) < -0.99f);
            Assert.True((play.player.board.position - position).magnitude < 0.01f);
            Assert.Contains("Play_Player_Revert", output);
            Assert.Contains("Revert (done)", output);
        }

        /// <summary>
        /// One frame of trick buttons from a bit mask: 1 kickflip, 2 backflip, 4 tada, 8 pop
        /// shuvit.
        /// </summary>
        static PlayerInput.Trick Buttons(int mask) => new PlayerInput.Trick
        {
            kickflip = (mask & 1) != 0, backflip = (mask & 2) != 0, tada = (mask & 4) != 0, popShuvit = (mask & 8) != 0,
        };

        [Theory]
        [InlineData(0, 1, Trick.Kickflip)]
        [InlineData(1, 1, null)]
        [InlineData(1, 3, Trick.Backflip)]
        [InlineData(0, 6, Trick.Tada)]
        [InlineData(0, 15, Trick.PopShuvit)]
        public void TrickInputTakesPressEdgesWithPriority(int held, int now, Trick? expected)
        {
            // The first decode holds buttons and ResetInput ends that frame, so only buttons newly
            // pressed in the second count. Held 1 then 1 gives nothing; adding 2 gives Backflip; 6
            // gives Tada over Backflip; 15 gives PopShuvit over all the rest.
            var input = new TrickInput();
            input.DecodeInput(Buttons(held));
            input.ResetInput();
            input.DecodeInput(Buttons(now));
            Assert.Equal(expected, input.nextTrick);
        }

        [Fact]
        public void ComboTimesOutOnlyOnTheGroundAndRestartsOnEachPush()
        {
            using var play = new Play();
            play.Run("wait 20", "jump on", "wait 60", "jump off", "wait 5");
            Assert.True(Until(play, () => play.state == "Grounded", 150));
            // While braking on the ground the Ollie lasts 75 frames. A ta-da then restarts the
            // timeout, so the combo still shows 75 frames later and is gone 30 frames after that.
            play.Run("brake on", "wait 75");
            Assert.Equal("Ollie", Combo(play));
            play.Run("press tada", "wait 75");
            Assert.Equal("Ollie + Ta-da", Combo(play));
            play.Run("wait 30");
            Assert.Equal("", Combo(play));
        }

        [Fact]
        public void BoardTurnsAtTheGivenRateAndGroundSpeedIsSoftCapped()
        {
            using var play = new Play();
            BoardController board = play.player.board;
            play.Run("wait 20");
            // Turn(90) from a heading of +z gives 90 × 0.02 = 1.8 degrees, and on the ground the
            // velocity turns with it: x = 10 × sin 1.8° ≈ 0.314.
            board.body.velocity = new Vector3(0, 0, 10);
            board.Turn(90, null);
            Assert.Equal(1.8f, board.rotation.eulerAngles.y, 3);
            Assert.Equal(10 * Mathf.Sin(1.8f * Mathf.Deg2Rad), board.velocity.x, 3);
            // Lifted into the air, turning back to 0 leaves the velocity as it was, so x stays
            // above 0.3.
            board.body.position += Vector3.up * 3;
            play.Run("wait 1");
            board.Turn(-90, null);
            Assert.Equal(0, Mathf.DeltaAngle(0, board.rotation.eulerAngles.y), 3);
            Assert.True(board.velocity.x > 0.3f);

            play.Run("wait 60");
            // A horizontal speed of 50 is brought down to between 39.5 and 40 in one frame, while
            // the upward 5 stays above 4.5.
            board.body.velocity = board.forward * 50 + Vector3.up * 5;
            play.Run("wait 1");
            Assert.InRange(new Vector3(board.velocity.x, 0, board.velocity.z).magnitude, 39.5f, 40);
            Assert.True(board.velocity.y > 4.5f);
        }

        [Theory]
        [InlineData(30, false)]
        [InlineData(80, true)]
        public void BadLandingAngleWipesOutAboveMinSpeed(float roll, bool bad)
        {
            using var play = new Play();
            BoardController board = play.player.board;
            play.Run("wait 20");
            // Dropped from 3 units up, the board is rolled just before landing: 30 degrees lands
            // cleanly, 80 wipes out.
            board.body.position += Vector3.up * 3;
            Assert.True(Until(play, () => play.state == "Airborne" && board.position.y < 2.7f, 60));
            board.body.rotation = Quaternion.Euler(0, 0, roll);
            Assert.True(Until(play, () => play.state != "Airborne", 10));
            Assert.Equal(bad ? "WipingOut" : "Grounded", play.state);
            Assert.Equal(bad, board.shouldWipeOut);
            // CheckWipingOut is false at rest and matches shouldWipeOut once the board moves at 5,
            // so a bad angle needs speed above a minimum.
            Assert.False(play.player.CheckWipingOut());
            board.body.velocity = Vector3.forward * 5;
            Assert.Equal(bad, play.player.CheckWipingOut());
        }

        [Theory]
        [InlineData(0.2f, 1, 0.2704f)]
        [InlineData(0.8f, 0.2f, 0.2f)]
        [InlineData(0.5f, -1, 0.368f)]
        public void ApproachIfGreaterEasesOnlyAGrowingTarget(float current, float target, float expected)
        {
            // The expected values fit target + (current − target) × 0.01^0.02, a factor of about
            // 0.912: 1 − 0.8 × 0.912 = 0.2704, and −1 + 1.5 × 0.912 = 0.368. When the target is
            // smaller in size, 0.2 against 0.8, it is returned at once.
            Assert.Equal(expected, MagicMath.ApproachIfGreater(current, target, 0.99f, 0.02f), 3);
        }
    }
}
