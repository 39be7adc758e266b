/*
 * Runs StickyFingaz frame by frame on scripted pad input and checks the drawn frames and the sound
 * trace. Through reflection it also reads private state: the level's enemy list and the alpha of
 * an arm's hand sprite. One test lets the game run with no input to time its happy, fading and
 * scary phases. The others move the cursors with the left stick, throw arms with A, and follow
 * each arm's pull, fade and slaps. All frame arithmetic assumes 60 frames a second.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using StickyFingaz;
using StickyFingaz.Handlers;
using StickyFingaz.Level;
using StickyFingaz.Level.Enemies;
using Xunit;

namespace Games.Tests
{
    /// <summary>The main state's cycle, the arms thrown at the cursors and the enemies they slap.</summary>
    public class StickyFingazTests
    {
        /// <summary>
        /// Pattern counted against a frame line to tally the drawn enemies.
        /// </summary>
        private const string Enemies = "(?:bunny|bear)";

        private static List<Enemy> LevelEnemies(Game1 game)
        {
            // The field is looked up on the level's runtime type. GetField with NonPublic finds no
            // private field declared only on a base class, so "enemies" must be declared on that
            // type itself.
            return (List<Enemy>)game.CurrentLevel.GetType().GetField("enemies", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game.CurrentLevel);
        }

        private static float MeanDistanceToPlayer(Game1 game)
        {
            return LevelEnemies(game).Average(e => (e.Position - game.CurrentLevel.player.Position).Length());
        }

        private static int HandAlpha(Game1 game)
        {
            // Single throws unless the first player has exactly one arm out, so this is only
            // called while one arm lives.
            PlayerArm arm = game.CurrentLevel.player.Arms[0].Single();
            return ((Sprite)typeof(PlayerArm).GetField("hand", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(arm)).Color.A;
        }

        [Fact]
        public void CycleOfHappyFadeScaryAndHappyAgainWithItsMusicOverlayInsanityAndEnemies()
        {
            using (GameRun run = new GameRun("2200\n"))
            using (Game1 game = new Game1())
            {
                List<KeyValuePair<int, string>> lines = run.Play(game, 1, 1700);
                Assert.Equal("frame 1: background, bunny, bear, bunny, bear, bunny, player, CursorBlue",
                    lines.First(l => l.Value.StartsWith("frame ")).Value);
                Assert.Equal(new[] { 1 }, GameRun.FramesOf(lines, "sound happyloop"));
                // Measured at frame 1700, after the grunt, and compared below with the distances
                // at frames 1800 and 2099.
                float happyDistance = MeanDistanceToPlayer(game);

                lines.AddRange(run.Play(game, 1701, 1800));
                float scaryDistance = MeanDistanceToPlayer(game);
                lines.AddRange(run.Play(game, 1801, 2099));
                float insaneDistance = MeanDistanceToPlayer(game);
                lines.AddRange(run.Play(game, 2100, 2200));

                // 28 s happy, 2 s fade, 5 s scary at 60 frames a second (to a frame: a step is 1/60 s rounded)
                int grunt = GameRun.FramesOf(lines, "sound grunt").Single(), scary = GameRun.FramesOf(lines, "sound scaryloop").Single();
                int[] happy = GameRun.FramesOf(lines, "sound happyloop");
                Assert.InRange(grunt, 1680, 1681);
                Assert.InRange(scary - grunt, 120, 121);
                Assert.Equal(2, happy.Length);
                Assert.InRange(happy[1] - scary, 300, 301);
                // From the frame the scary loop starts, the overlay is drawn right after the
                // background.
                Assert.Contains("frame " + scary + ": background, overlay, bunny, bear, bunny, bear, bunny, player, CursorBlue", lines.Select(l => l.Value));
                Assert.Equal(happyDistance, scaryDistance);
                Assert.True(insaneDistance < scaryDistance - 50, "enemies pushed toward the player");

                string happyAgain = lines.Last(l => l.Value.StartsWith("frame ")).Value;
                Assert.StartsWith("frame " + happy[1] + ": background, ", happyAgain);
                Assert.DoesNotContain("overlay", happyAgain);
                // Ten enemies are drawn when the happy phase returns, against five on the first
                // frame.
                Assert.Equal(10, GameRun.Count(happyAgain, Enemies));

                // a voice every 5 to 10 s from the first frame on
                int voices = lines.Count(l => l.Value.StartsWith("sound sf voice "));
                // 2200 frames are about 36.7 s. A voice at most 10 s apart from frame 1 gives at
                // least 4, and one at least 5 s apart gives at most 8.
                Assert.InRange(voices, 4, 8);
                Assert.StartsWith("sound sf voice ", lines[1].Value);
            }
        }

        [Fact]
        public void ButtonAThrowsAnArmAtTheCursorThatPullsThePlayerAndFadesWithinFiveSeconds()
        {
            // the cursors start at the screen's middle (400, 300); the left stick moves them 300 px a second
            using (GameRun run = new GameRun("30 LeftThumb=1,0 2:LeftThumb=-1,0\n1 A\n20\n1 2:A\n400\n"))
            using (Game1 game = new Game1())
            {
                // 300 px a second for half a second puts the blue cursor at (550, 300) and the red
                // one at (250, 300). With no arm out, the player stays at (400, 450).
                run.Ticks(game, 30);
                Assert.Equal(new Vector2(400, 450), game.CurrentLevel.player.Position);
                Assert.DoesNotContain("Arm", run.Trace);

                // The blue A lands on frame 31. The arm is drawn hand first, before the player and
                // the cursors.
                run.Ticks(game, 1);
                Assert.Equal("frame 31: background, bunny, bear, bunny, bear, bunny, ArmBlueHand, ArmBlueMid, ArmBlueStart, player, CursorBlue, CursorRed", run.LastFrame);
                // Frames 32 to 52 take in the red A on frame 52.
                run.Ticks(game, 21);
                Assert.Contains("ArmRedHand, ArmRedMid, ArmRedStart", run.LastFrame);

                // both arms pull: toward (550, 300), then (250, 300)
                run.Ticks(game, 60);
                Vector2 pulled = game.CurrentLevel.player.Position;
                Assert.True(pulled.Y < 400, pulled.ToString());

                // the blue arm lives 5 s from frame 31, the red one from frame 52, fading out over the last 2 s
                Assert.Equal(255, HandAlpha(game));
                // Frame 112 plus 159 ticks is frame 271. That is 4 s into the blue arm's life and
                // halfway through its fade, so the alpha is near 255 / 2.
                run.Ticks(game, 31 + 240 - 112);
                Assert.InRange(HandAlpha(game), 120, 130);
                // The blue arm is still drawn at frame 329. By frame 331, 300 frames after 31, it
                // is gone while the red one remains.
                run.Ticks(game, 298 - 240);
                Assert.Contains("ArmBlueHand", run.LastFrame);
                run.Ticks(game, 2);
                Assert.DoesNotContain("ArmBlue", run.LastFrame);
                Assert.Contains("ArmRedHand", run.LastFrame);
                // Frame 352 is 300 frames after the red throw.
                run.Ticks(game, 21);
                Assert.DoesNotContain("Arm", run.LastFrame);
            }
        }

        [Fact]
        public void ArmReachingWithin64OfAnEnemySlapsItAwayAndFadesWithinASecond()
        {
            // 5 px a frame up from (400, 300) toward the bear at (400, 120): 23 frames leave 65 px, 24 leave 60
            using (GameRun run = new GameRun("23 LeftThumb=0,1\n1 A\n10\n"))
            using (Game1 game = new Game1())
            {
                // Thrown from 65 px on frame 24, the arm leaves both bears drawn.
                run.Ticks(game, 24);
                Assert.Equal(2, GameRun.Count(run.LastFrame, "bear"));
            }
            using (GameRun run = new GameRun("24 LeftThumb=0,1\n1 A\n100\n"))
            using (Game1 game = new Game1())
            {
                // Thrown from 60 px on frame 25, the arm removes the bear at once, and the list
                // drops from five enemies to four.
                run.Ticks(game, 25);
                Assert.Equal("frame 25: background, bunny x2, bear, bunny, ArmBlueHand, ArmBlueMid, ArmBlueStart, player, CursorBlue", run.LastFrame);
                Assert.Equal(4, LevelEnemies(game).Count);
                // The arm is still drawn at frame 84 and gone by frame 86, about 60 frames after
                // the slap.
                run.Ticks(game, 59);
                Assert.Contains("ArmBlueHand", run.LastFrame);
                run.Ticks(game, 2);
                Assert.DoesNotContain("Arm", run.LastFrame);
            }
        }
    }
}
