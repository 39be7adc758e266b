/*
 * Plays the chain game on scripted keyboard and mouse input and checks the drawn frames and the
 * sound trace. Through reflection it also uses Game1's private fields. The random generator is
 * reseeded so objects and fireball speeds repeat, and the projectile list supplies the fireballs'
 * physics bodies. Most scripts begin with the same Space press on the title, so play's first
 * update is frame 8 and the frame arithmetic counts from there at 60 frames per timer second. The
 * tests cover the title, swinging and releasing objects, fireballs, the countdown to the lose
 * screen, and the win.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using FarseerGames.FarseerPhysics.Dynamics;
using WindowsGame1;
using Xunit;

namespace Games.Tests
{
    /// <summary>The chain game: title, play with chain and fireballs, the countdown and its end.</summary>
    public class WindowsGame1Tests
    {
        // Space pressed on the title at frame 6 goes up at frame 7 (no other key: A, D, W or Space held would
        // take the branch before it): play starts; its first update is frame 8.
        private const string StartWithSpace = "5\n1 Key.Space\n1\n";
        /// <summary>
        /// Pattern for the four kinds of object the chain can carry, counted in a frame line.
        /// </summary>
        private const string Objects = "Textures/(?:chicken|goat|cow|tree)";

        private static T Field<T>(Game1 game, string name)
        {
            // Reads a private instance field declared on Game1 itself; the cast throws if the
            // value isn't a T.
            return (T)typeof(Game1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
        }

        /// <summary>A game past its first frame, whose random choices (objects, fireball speeds) are made repeatable.</summary>
        private static Game1 NewGame(GameRun run)
        {
            Game1 game = new Game1();
            // The generator is swapped only after frame 1 has run, so any choice made during frame
            // 1 isn't covered by the seed.
            run.Ticks(game, 1);
            typeof(Game1).GetField("random", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, new Random(1));
            return game;
        }

        private static List<Body> Fireballs(Game1 game)
        {
            // Each element is reached only through its Body property by reflection, so the
            // element's type needn't be visible here.
            return Field<IEnumerable>(game, "currentListOfProjectiles").Cast<object>()
                .Select(g => (Body)g.GetType().GetProperty("Body").GetValue(g)).ToList();
        }

        [Fact]
        public void TitleClicksThroughInstructionsToPlay_SpaceStartsPlay()
        {
            // The clicks fall on frames 11 and 22. The first reaches the instructions by frame 12
            // and the second reaches play by frame 24.
            using (GameRun run = new GameRun("10\n1 MouseLeft\n10\n1 MouseLeft\n10\n"))
            using (Game1 game = new Game1())
            {
                run.Ticks(game, 24);
                Assert.Contains("frame 1: Textures/Title Screen, \"Click for Instructions\"", run.Trace);
                Assert.Contains("frame 12: Textures/instructions, \"Click to Play \"", run.Trace);
                // Play opens with 10 chain links and 20 people.
                Assert.Contains("frame 24: Textures/inGameBackground, Textures/chain x10, Textures/human x20", run.Trace);
            }
            using (GameRun run = new GameRun(StartWithSpace + "10\n"))
            using (Game1 game = new Game1())
            {
                run.Ticks(game, 8);
                Assert.Contains("frame 8: Textures/inGameBackground, Textures/chain x10, Textures/human x20", run.Trace);
                // The sixty-second announcement starts together with play.
                Assert.Contains("sound SFX/60seconds", run.Trace);
            }
        }

        [Fact]
        public void ADSwingTheChain_WReleasesItsObjectOntoPeopleOrBesideThem_NextObjectAfterASecond()
        {
            // A or D on frames 8 to 27, W on frame 98: it goes up and releases the object on frame 99
            foreach (string keys in new[] { "20 Key.A\n", "20 Key.D\n" })
            {
                using (GameRun run = new GameRun(StartWithSpace + keys + "70\n1 Key.W\n300\n"))
                using (Game1 game = NewGame(run))
                {
                    // NewGame already ran frame 1, so 98 more ticks end on frame 99, when the
                    // object is released.
                    run.Ticks(game, 98);
                    Assert.Contains("sound SFX/Release02", run.Trace);
                    Assert.Equal(1, GameRun.Count(run.LastFrame, Objects));

                    // the timer's second ends on frames 67, 127, ...: a new object hangs on the chain
                    run.Ticks(game, 126 - 99);
                    Assert.Equal(1, GameRun.Count(run.LastFrame, Objects));
                    run.Ticks(game, 1);
                    Assert.Equal(2, GameRun.Count(run.LastFrame, Objects));

                    // swung by A it lands beside the people; by D on them, and they are removed with a scream
                    run.Ticks(game, 300);
                    // D is the swing that hits the people, and A the one that misses them.
                    bool hit = keys.Contains("D");
                    Assert.Equal(hit, GameRun.Count(run.LastFrame, "Textures/human") < 20);
                    Assert.Equal(hit, Regex.IsMatch(run.Trace, "sound SFX/Sc?reams?\\w+"));
                }
            }
        }

        [Fact]
        public void WReleasesOnlyWhenItGoesUp()
        {
            // W is held from frame 8 to frame 37 and released on frame 38.
            using (GameRun run = new GameRun(StartWithSpace + "30 Key.W\n10\n"))
            using (Game1 game = NewGame(run))
            {
                // At frame 37 W is still down, so nothing has been released yet; the next tick
                // reaches frame 38, when it goes up.
                run.Ticks(game, 36);
                Assert.DoesNotContain("sound SFX/Release02", run.Trace);
                run.Ticks(game, 1);
                Assert.Contains("sound SFX/Release02", run.Trace);
            }
        }

        [Fact]
        public void SpaceLaunchesFireballsFromBothSidesThatRemovePeople()
        {
            using (GameRun run = new GameRun(StartWithSpace + "20 Key.Space\n200\n"))
            using (Game1 game = NewGame(run))
            {
                // Frame 8, the first frame of held Space, launches one fireball at each side.
                run.Ticks(game, 7);
                Assert.Equal(2, GameRun.Count(run.LastFrame, "Textures/fireball"));
                List<Body> pair = Fireballs(game);
                Assert.True(pair[0].Position.X < 100 && pair[1].Position.X > 700);

                // At frame 27, twenty frames of Space have made 40 fireballs, two a frame, and all
                // 20 people are still drawn.
                run.Ticks(game, 19);
                Assert.Equal(40, GameRun.Count(run.LastFrame, "Textures/fireball"));
                Assert.Equal(20, GameRun.Count(run.LastFrame, "Textures/human"));
                // By frame 127 some people are gone and a scream has sounded.
                run.Ticks(game, 100);
                Assert.True(GameRun.Count(run.LastFrame, "Textures/human") < 20, run.LastFrame);
                Assert.Matches("sound SFX/Sc?reams?\\w+", run.Trace);
            }
        }

        [Fact]
        public void CountdownAnnouncesThenEndsWithFireballRainAndTheFailScreenMusicOnce()
        {
            using (GameRun run = new GameRun(StartWithSpace + "4200\n"))
            using (Game1 game = NewGame(run))
            {
                // Lines from frame 2 on, each keyed by its frame.
                List<KeyValuePair<int, string>> lines = run.Play(game, 2, 4200);

                // a second of the timer is 60 frames; play's first update is frame 8
                Assert.Equal(new[] { 8, 8 + 15 * 60, 8 + 30 * 60, 8 + 45 * 60, 8 + 50 * 60, 8 + 60 * 60 },
                    new[] { "60", "45", "30", "15", "10", "01" }.Select(s => GameRun.FramesOf(lines, "sound SFX/" + s + "seconds").Single()).ToArray());
                int end = lines.First(l => l.Value.Contains("\"End of Game!\"")).Key;
                // The end text first shows at 8 + 61 × 60 − 1 = 3667.
                Assert.Equal(8 + 61 * 60 - 1, end);
                // A second later, on frame 3727, exactly 8 fireballs are drawn.
                Assert.Contains(lines, l => l.Key == end + 60 && GameRun.Count(l.Value, "Textures/fireball") == 8);
                int fail = lines.First(l => l.Value.Contains(": Textures/fail")).Key;
                // The fail screen comes 360 frames after the end, at frame 4027, and its music
                // sounds only once, on the following frame.
                Assert.Equal(end + 6 * 60, fail);
                Assert.Equal(new[] { fail + 1 }, GameRun.FramesOf(lines, "sound Music/Game Jam Ending lost"));
            }
        }

        [Fact]
        public void WinScreenAndWinningMusicOnceComeAtOnceWhenEveryPersonIsGone()
        {
            using (GameRun run = new GameRun(StartWithSpace + "20 Key.Space\n600\n"))
            using (Game1 game = NewGame(run))
            {
                List<KeyValuePair<int, string>> lines = run.Play(game, 2, 600);
                // This is the first play frame after frame 8 with no person drawn, and it must
                // come before frame 3668.
                int gone = lines.First(l => l.Key > 8 && l.Value.Contains(": Textures/inGameBackground") && GameRun.Count(l.Value, "Textures/human") == 0).Key;
                Assert.True(gone < 8 + 61 * 60);
                int win = lines.First(l => l.Value.Contains(": Textures/win")).Key;
                // The win screen follows on the very next frame, the fail screen never shows, and
                // only the winning music plays, once, on the frame after.
                Assert.Equal(gone + 1, win);
                Assert.DoesNotContain(lines, l => l.Value.Contains(": Textures/fail"));
                Assert.Equal(new[] { win + 1 }, GameRun.FramesOf(lines, "sound Music/TREX - winning"));
                Assert.Empty(GameRun.FramesOf(lines, "sound Music/Game Jam Ending lost"));
            }
        }

        [Fact]
        public void FireballLandingOnTheFloorIsTakenOutOfThePhysicsAndTheScreen()
        {
            // Space is held on frames 8 to 17.
            using (GameRun run = new GameRun(StartWithSpace + "10 Key.Space\n600\n"))
            using (Game1 game = NewGame(run))
            {
                // At frame 18 there are two fireballs for each of the 10 held frames.
                run.Ticks(game, 18);
                Assert.Equal(20, Fireballs(game).Count);
                // At frame 518 the fireballs that landed have left both the projectile list and
                // the drawing, so the count of bodies and the count of sprites must match.
                run.Ticks(game, 500);
                // those that landed on the floor (top at y 600, between the screen's sides) are gone; the others fell past its ends
                List<Body> left = Fireballs(game);
                Assert.InRange(left.Count, 1, 19);
                Assert.Equal(left.Count, GameRun.Count(run.LastFrame, "Textures/fireball"));
                Assert.All(left, b => Assert.True(b.Position.Y > 600 && (b.Position.X < 0 || b.Position.X > 800), b.Position.ToString()));
            }
        }
    }
}
