/*
 * Drives Glide through scripted controller input and checks three things after each piece: the top
 * state, the drawn frame, and the trace of sounds and messages. Each test hands GameRun its whole
 * script, then plays that script in the same order, piece by piece, with Play. Every assertion
 * therefore sees the game right after a known piece of input. The main menu's options are counted
 * from 0 to 5, and the cursor moves in that list are what the tests rely on.
 */
using System;
using System.Linq;
using Glide;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Games.Tests
{
    /// <summary>The start, the main menu and the screens it opens: instructions, credits, purchase, net menu.</summary>
    public class GlideMenuTests
    {
        /// <summary>
        /// Each button is one script line followed by a line "1", so Play counts it as two frames.
        /// </summary>
        private const string Up = "DPadUp\n1\n", Down = "DPadDown\n1\n", Left = "DPadLeft\n1\n", Right = "DPadRight\n1\n",
            A = "A\n1\n", B = "B\n1\n";

        /// <summary>Plays the script on from where the game is: as many frames as the script lines add up to.</summary>
        private static void Play(GameRun run, Game1 game, string script)
        {
            // A line whose first space-separated word is a number counts as that many frames, and
            // any other non-empty line counts as one. For example, "A\n2\n" gives 1 + 2 = 3
            // frames, and "Back\n1\nBack\n1\n" gives 4. The empty piece after the trailing newline
            // is skipped.
            run.Ticks(game, script.Split('\n').Where(l => l.Length > 0)
                .Sum(l => int.TryParse(l.Split(' ')[0], out int n) ? n : 1));
        }

        [Fact]
        public void StartShowsTheTitleSlidesAndTheLogoVideoWithTheFirstTrackThenTheMainMenu()
        {
            using (GameRun run = new GameRun("A\n1\n"))
            using (Game1 game = new Game1())
            {
                // Two frames in, the first track has started and the first title slide is drawn.
                run.Ticks(game, 2);
                Assert.StartsWith("sound track-1", run.Trace.TrimStart());
                Assert.Contains("Textures/title", run.LastFrame);

                // a slide fades in, stays and fades out, a second each; after the last slide, the logo for 4 s
                BaseState title = GlidePlay.Top(game);
                // Instead of waiting out real time, this advances the title state's private timer
                // by the given milliseconds before each frame, once per second asked for, and
                // returns the frame drawn last.
                Func<int, int, string> after = (seconds, each) =>
                {
                    for (int i = 0; i < seconds; i++)
                    {
                        GlidePlay.Elapse(title, "timer", each);
                        run.Ticks(game, 1);
                    }
                    return run.LastFrame;
                };
                Assert.Contains("Textures/farseer", after(3, 1000));
                Assert.Contains("Videos/logo", after(3, 1000));
                // A single 4000 ms step ends the logo. Indexed from 0, Local Game is option 0 and
                // Buy / Exit is option 5, and the other tests count their Down presses against
                // this order.
                Assert.Matches("Textures/glide.*\"Local Game\".*\"Net Game\".*\"Puckbreaker\".*\"Instructions\".*\"Credits\".*\"Buy / Exit\"", after(1, 4000));
                Assert.IsType<MainMenuState>(GlidePlay.Top(game));
            }
        }

        [Fact]
        public void MainMenuCursorWrapsBothWaysAndBJumpsToTheLastOption()
        {
            using (GameRun run = new GameRun(GlidePlay.ToMainMenu + Up + A + B + Down + Down + Down + Down + A + B + B))
            using (Game1 game = new Game1())
            {
                // Up from option 0 wraps to Buy / Exit, and A there opens the purchase screen.
                Play(run, game, GlidePlay.ToMainMenu + Up + A);
                Assert.IsType<PurchaseMenuState>(GlidePlay.Top(game));
                // Back at the main menu the cursor is on option 5, so four Downs go 5, 0, 1, 2, 3
                // and land on Instructions.
                Play(run, game, B + Down + Down + Down + Down + A);
                Assert.IsType<InstructionState>(GlidePlay.Top(game));
                // The first B leaves the instructions; the second moves the main menu's cursor to
                // the last option, index 5.
                Play(run, game, B + B);
                Assert.IsType<MainMenuState>(GlidePlay.Top(game));
                Assert.Equal(5, GlidePlay.Field<int>(GlidePlay.Top(game), "currentMenu"));
            }
        }

        [Fact]
        public void InstructionPagesTurnBothWaysWrapAroundTheTenAndBGoesBack()
        {
            // Three Downs from option 0 reach Instructions.
            string open = GlidePlay.ToMainMenu + Down + Down + Down + A;
            using (GameRun run = new GameRun(open + Right + Left + Left + Right + B))
            using (Game1 game = new Game1())
            {
                Play(run, game, open);
                Assert.Matches("\"Controls\".*Textures/instructions-1.*\"1 / 10\"", run.LastFrame);
                Play(run, game, Right);
                Assert.Matches("\"Basics\".*\"2 / 10\"", run.LastFrame);
                // Right turns to page 2; then Left goes back to page 1 and wraps to page 10.
                Play(run, game, Left + Left);
                Assert.Matches("\"Puckbreaker\".*\"10 / 10\"", run.LastFrame);
                Play(run, game, Right);
                Assert.Matches("\"Controls\".*\"1 / 10\"", run.LastFrame);
                Play(run, game, B);
                Assert.IsType<MainMenuState>(GlidePlay.Top(game));
            }
        }

        [Fact]
        public void CreditsShowTheirPanelAndBGoesBack()
        {
            // Four Downs from option 0 reach Credits.
            string open = GlidePlay.ToMainMenu + Down + Down + Down + Down + A;
            using (GameRun run = new GameRun(open + B))
            using (Game1 game = new Game1())
            {
                Play(run, game, open);
                Assert.Matches("Textures/glide.*Textures/credits-1", run.LastFrame);
                Play(run, game, B);
                Assert.IsType<MainMenuState>(GlidePlay.Top(game));
            }
        }

        [Fact]
        public void PurchaseOpensTheMarketplaceTheGameStaysATrialAndExitEndsIt()
        {
            // B puts the cursor on Buy / Exit, and A opens the purchase screen.
            string open = GlidePlay.ToMainMenu + B + A;
            using (GameRun run = new GameRun(open + A + Down + "A\n2\n"))
            using (Game1 game = new Game1())
            {
                Play(run, game, open);
                Assert.Matches("\"Purchase\".*\"Exit\".*Textures/purchase", run.LastFrame);
                Play(run, game, A);
                // Choosing Purchase brings up the Marketplace message but leaves the simulated
                // trial on, so the purchase screen stays on top.
                Assert.Contains("message Marketplace", run.Trace);
                Assert.True(Guide.IsTrialMode);
                Assert.IsType<PurchaseMenuState>(GlidePlay.Top(game));
                // Down selects Exit, and A is then held for 2 more frames.
                Play(run, game, Down + "A\n2\n");
                Assert.EndsWith("exit", run.Trace.TrimEnd());
                // the music stopped at the exit stays stopped
                run.Ticks(game, 1);
                Assert.EndsWith("exit", run.Trace.TrimEnd());
            }
        }

        [Fact]
        public void NetMenuLiveGamesOpenThePurchaseScreenInATrialWhoseGoBackReturnsToTheMainMenu()
        {
            // One Down reaches Net Game.
            string open = GlidePlay.ToMainMenu + Down + A;
            using (GameRun run = new GameRun(open + A + B + Down + A + A + Down + A))
            using (Game1 game = new Game1())
            {
                Play(run, game, open);
                Assert.Matches("\"Net Game\".*\"New Live Game\".*\"Join Live Game\".*\"New Link Game\".*\"Join Link Game\"", run.LastFrame);
                // In a trial, New Live Game opens the purchase screen, which offers Go Back in
                // place of Exit and is still on top after the B.
                Play(run, game, A + B);
                Assert.IsType<PurchaseMenuState>(GlidePlay.Top(game));
                Assert.Matches("\"Purchase\".*\"Go Back\"", run.LastFrame);
                // Go Back returns straight to the main menu, not to the net menu.
                Play(run, game, Down + A);
                Assert.IsType<MainMenuState>(GlidePlay.Top(game));
                // The cursor is still on Net Game, so A reopens the net menu, and Join Live Game
                // leads to the purchase screen as well.
                Play(run, game, A + Down + A);
                Assert.IsType<PurchaseMenuState>(GlidePlay.Top(game));
            }
        }

        [Fact]
        public void OnceBoughtThePurchaseScreenClosesTheMainMenuOffersExitAndLiveGamesOpenThePlayersScreen()
        {
            string open = GlidePlay.ToMainMenu + B + A;
            using (GameRun run = new GameRun(open + "2\n" + Up + Up + Up + Up + A + A + "Back\n1\nBack\n1\n" + B + "A\n2\n"))
            using (Game1 game = new Game1())
            {
                Play(run, game, open);
                // The trial ends while the purchase screen is up; two frames later the main menu
                // has replaced it.
                Guide.SimulateTrialMode = false;
                try
                {
                    Play(run, game, "2\n");
                    Assert.IsType<MainMenuState>(GlidePlay.Top(game));
                    Assert.Contains("\"Exit\"", run.LastFrame);
                    Assert.DoesNotContain("Buy / Exit", run.LastFrame);
                    // Exit still sits at index 5, so four Ups reach Net Game; the two As then open
                    // the net menu and New Live Game, whose screen holds the gameType field.
                    Play(run, game, Up + Up + Up + Up + A + A);
                    Assert.Equal(GameType.LIVE, GlidePlay.Field<GameType>(GlidePlay.Top(game), "gameType"));
                    // Two Backs leave the players screen and the net menu, B moves to Exit, and A
                    // ends the game.
                    Play(run, game, "Back\n1\nBack\n1\n" + B + "A\n2\n");
                    Assert.EndsWith("exit", run.Trace.TrimEnd());
                }
                finally
                {
                    // Guide.SimulateTrialMode is static and shared by every test, so it is put
                    // back here even when an assertion fails.
                    Guide.SimulateTrialMode = true;
                }
            }
        }
    }
}
