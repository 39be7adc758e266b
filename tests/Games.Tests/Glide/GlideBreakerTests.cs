/*
 * Checks Glide's Puckbreaker mode by driving a real Game1 with a GameRun input script. The first
 * test reaches the breaker through the main menu and the loading screen. The others build it at
 * once with Breaker, whose single Tick plays the script's first line, so their scripts open with
 * an idle "1" line. The tests then step frames or call GoalScored directly. They read the state's
 * private fields through GlidePlay.Field, and the trace's last frame line shows what was drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FarseerGames.FarseerPhysics.Dynamics;
using Glide;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Games.Tests
{
    /// <summary>Puckbreaker: the BreakerState that LoadingState builds, with its blocks and levels.</summary>
    public class GlideBreakerTests
    {
        /// <summary>Builds the breaker as LoadingState does and puts it on top of the start screen.</summary>
        private static BreakerState Breaker(Game1 game)
        {
            // One frame is stepped first so the start screen is on the stack to push onto; that
            // frame also uses up the first line of the run's script.
            game.Tick();
            StateManager manager = GlidePlay.Manager(game);
            BreakerState breaker = new BreakerState(manager, PlayerIndex.One);
            breaker.LoadContent();
            manager.Push(breaker);
            return breaker;
        }

        private static Body Body(BreakerState breaker, string name)
        {
            // Two hops through private fields: the breaker's field of that name, then that
            // object's Farseer physicsBody.
            return GlidePlay.Field<Body>(GlidePlay.Field<object>(breaker, name), "physicsBody");
        }

        /// <summary>
        /// After ToMainMenu, two DPadDown presses and A pick the third menu entry. Each lone "1"
        /// line holds nothing for a frame, so the next button is a fresh press. Then the stick is
        /// held up for 40 frames and 30 idle frames follow. The three Starts pause, resume and
        /// pause again, so Back comes while paused.
        /// </summary>
        [Fact]
        public void PuckbreakerFromTheMainMenuLoadsPlaysPausesAndLeaves()
        {
            string script = GlidePlay.ToMainMenu + "DPadDown\n1\nDPadDown\n1\nA\n1\n40 LeftThumb=0,1\n30\nStart\n10\nStart\n10\nStart\nBack\n";
            using (GameRun run = new GameRun(script))
            using (Game1 game = new Game1())
            {
                run.Ticks(game, 9);
                LoadingState loading = Assert.IsType<LoadingState>(GlidePlay.Top(game));
                Assert.Contains("\"Loading.\"", run.Trace);
                // the breaker is built on a worker thread; wait for it between two frames
                Assert.True(SpinWait.SpinUntil(() => GlidePlay.Field<bool>(loading, "loaded"), 20000));
                run.Ticks(game, 1);
                BreakerState breaker = Assert.IsType<BreakerState>(GlidePlay.Top(game));
                Assert.Contains("Models/block", run.LastFrame);
                // Four blocks is level 1's layout, the same count the wrap test expects after
                // level 30.
                Assert.Equal(4, GlidePlay.Field<List<Block>>(breaker, "blockList").Count);

                // the stick drives the mallet into the puck, which then keeps at least the level's speed
                Body mallet = Body(breaker, "player"), puck = Body(breaker, "puck");
                float start = mallet.Position.X;
                run.Ticks(game, 70);
                Assert.True(mallet.Position.X > start + 5);
                Assert.True(puck.LinearVelocity.Length() >= 1.99f);

                run.Ticks(game, 1);
                // The position is taken after the first Start has paused the game; it must not
                // move through the ten paused frames, and the second Start, within the next
                // eleven, lets it move again.
                Vector2 frozen = puck.Position;
                run.Ticks(game, 10);
                Assert.True(GlidePlay.Field<bool>(breaker, "paused"));
                Assert.Equal(frozen, puck.Position);
                run.Ticks(game, 11);
                Assert.NotEqual(frozen, puck.Position);

                // Back while paused returns to the menu
                run.Ticks(game, 2);
                Assert.IsType<MainMenuState>(GlidePlay.Top(game));
            }
        }

        /// <summary>
        /// The empty script holds nothing, so only the shots below move the puck.
        /// </summary>
        [Fact]
        public void PuckBreaksColourBlocksWearsStrongOnesDownAndPassesBrokenOnes()
        {
            using (GameRun run = new GameRun(""))
            using (Game1 game = new Game1())
            {
                BreakerState breaker = Breaker(game);
                // blocks is indexed by slot, while blockList holds only blocks still standing:
                // broken ones are removed from it, as the asserts below show.
                Block[] blocks = GlidePlay.Field<Block[]>(breaker, "blocks");
                List<Block> list = GlidePlay.Field<List<Block>>(breaker, "blockList");
                Body puck = Body(breaker, "puck");
                // level 1: four red blocks at x 22, y -7.5 to 7.5 (blocks 18 to 21)
                blocks[19].SetType(BlockType.STRONG_3);
                blocks[20].SetType(BlockType.PERMANENT);
                // Resets the puck, places it the given distance left of the block's centre at the
                // block's height, sends it right at speed 20, steps the given frames and returns
                // its x. The distance and frame count set how many contacts fall within one shot.
                Func<Block, float, int, float> shoot = (block, from, frames) =>
                {
                    puck.ResetDynamics();
                    puck.Position = new Vector2(block.physicsBody.Position.X - from, block.physicsBody.Position.Y);
                    puck.LinearVelocity = new Vector2(20, 0);
                    run.Ticks(game, frames);
                    return puck.Position.X;
                };

                // pressed into the block through a frame's ten physics steps, the puck counts as one hit
                shoot(blocks[19], 2, 1);
                Assert.Equal(BlockType.STRONG_2, blocks[19].type);
                blocks[19].SetType(BlockType.STRONG_3);

                List<BlockType> worn = new List<BlockType>();
                for (int i = 0; i < 3; i++)
                {
                    // Each shot must bounce the puck back short of the block column at x 22.
                    // STRONG_3 wears to STRONG_2, then WHITE, then breaks to NONE.
                    Assert.True(shoot(blocks[19], 6, 3) < 22);
                    worn.Add(blocks[19].type);
                }
                Assert.Equal(new[] { BlockType.STRONG_2, BlockType.WHITE, BlockType.NONE }, worn);
                Assert.DoesNotContain(blocks[19], list);
                // Only the break scores: the three wearing hits and the first test hit add
                // nothing, leaving a single BLOCK_SCORE.
                Assert.Equal(LevelManager.BLOCK_SCORE, GlidePlay.Field<int>(breaker, "score"));

                // A plain red block breaks on its first hit, and the explosion texture is drawn in
                // that frame.
                shoot(blocks[18], 6, 3);
                Assert.Equal(BlockType.NONE, blocks[18].type);
                Assert.Contains("Textures/explode", run.LastFrame);
                shoot(blocks[20], 6, 3);
                Assert.Equal(BlockType.PERMANENT, blocks[20].type);
                Assert.Equal(2 * LevelManager.BLOCK_SCORE, GlidePlay.Field<int>(breaker, "score"));
                // Blocks 18 and 19 are gone; the permanent block 20 stays, scored nothing and is
                // still listed.
                Assert.Equal(new[] { blocks[20], blocks[21] }, list);

                // a broken block no longer stops the puck
                Assert.True(shoot(blocks[19], 6, 3) > 24);
            }
        }

        /// <summary>
        /// Trial mode is turned off so the level can run past the trial limit.
        /// </summary>
        [Fact]
        public void FarGoalsAdvanceTheLevelWithTheBonusForAClearedTableAndWrapAfterThirty()
        {
            using (GameRun run = new GameRun(""))
            using (Game1 game = new Game1())
            {
                Guide.SimulateTrialMode = false;
                try
                {
                    BreakerState breaker = Breaker(game);
                    List<Block> list = GlidePlay.Field<List<Block>>(breaker, "blockList");
                    int bonus = 0;
                    for (int level = 0; level < 8; level++)
                    {
                        // Setting every listed block to NONE clears the table, so each far goal
                        // earns that level's bonus.
                        foreach (Block block in list)
                            block.SetType(BlockType.NONE);
                        bonus += LevelManager.levels[level].bonus;
                        breaker.GoalScored(Side.LEFT);
                    }
                    // 11000: the digits, and one extra life for passing EXTRA_LIFE
                    Assert.Equal(bonus, GlidePlay.Field<int>(breaker, "score"));
                    // score1a is the ones digit. Read from score1g down, the digits 0,0,1,1,0,0,0
                    // give 11000.
                    Assert.Equal(new[] { 0, 0, 0, 1, 1, 0, 0 }, new[] { "score1a", "score1b", "score1c", "score1d", "score1e", "score1f", "score1g" }
                        .Select(f => GlidePlay.Field<int>(breaker, f)));
                    Assert.Equal(6, GlidePlay.Field<int>(breaker, "lives"));
                    // After eight advances from level 1, the ones digit of the level shown is 9.
                    Assert.Equal(9, GlidePlay.Field<int>(breaker, "level1a"));

                    // a block left: no bonus
                    breaker.GoalScored(Side.LEFT);
                    Assert.Equal(bonus, GlidePlay.Field<int>(breaker, "score"));

                    // 21 more goals, after the one above, end with 3 and 1 in the tens and ones
                    // digits (level 31 shown). The table is back to level 1's four blocks, at a
                    // speed of 4.25.
                    for (int level = 9; level < 30; level++)
                        breaker.GoalScored(Side.LEFT);
                    Assert.Equal(3, GlidePlay.Field<int>(breaker, "level1b"));
                    Assert.Equal(1, GlidePlay.Field<int>(breaker, "level1a"));
                    Assert.Equal(4, list.Count);
                    Assert.Equal(4.25f, GlidePlay.Field<float>(breaker, "speed"), 3);
                }
                finally
                {
                    // SimulateTrialMode is static, so it is put back even when an assert fails;
                    // otherwise the later tests would run without the trial.
                    Guide.SimulateTrialMode = true;
                }
            }
        }

        /// <summary>
        /// Breaker's Tick plays the first idle line. The two Ticks below play Start and the second
        /// idle line, and the last Tick plays Back.
        /// </summary>
        [Fact]
        public void NearGoalsCostLivesUntilTheGameIsOverAndOnlyBackLeaves()
        {
            using (GameRun run = new GameRun("1\nStart\n1\nBack\n"))
            using (Game1 game = new Game1())
            {
                BreakerState breaker = Breaker(game);
                for (int i = 0; i < 5; i++)
                    breaker.GoalScored(Side.RIGHT);
                // Five near goals take the lives to zero without ending the game; only the sixth
                // sets gameOver.
                Assert.Equal(0, GlidePlay.Field<int>(breaker, "lives"));
                Assert.False(GlidePlay.Field<bool>(breaker, "gameOver"));
                breaker.GoalScored(Side.RIGHT);
                Assert.True(GlidePlay.Field<bool>(breaker, "gameOver"));

                run.Ticks(game, 2);
                // Start, played in these two frames, no longer pauses once the game is over.
                Assert.False(GlidePlay.Field<bool>(breaker, "paused"));
                // the lives digits give way to the game-over letters; mallet and puck are gone
                Assert.Contains("x7, Models/7-segment(segA segB segD segE segG), Models/7-segment(segB segC segD segF), Models/7-segment(segA segB segC segD segE segF segG), ", run.LastFrame);
                Assert.DoesNotContain("malletModel", run.LastFrame);
                Assert.Contains("\"Quit\"", run.LastFrame);
                run.Ticks(game, 1);
                Assert.IsNotType<BreakerState>(GlidePlay.Top(game));
            }
        }

        /// <summary>
        /// Breaker's Tick plays the idle first line. The three Ticks below then play DPadDown, an
        /// idle frame and A, so A picks the purchase screen's second entry.
        /// </summary>
        [Fact]
        public void TheTrialStopsAfterItsLastLevelWithThePurchaseScreen()
        {
            using (GameRun run = new GameRun("1\nDPadDown\n1\nA\n"))
            using (Game1 game = new Game1())
            {
                BreakerState breaker = Breaker(game);
                for (int i = 1; i < Constants.TRIAL_LEVEL_LIMIT; i++)
                    breaker.GoalScored(Side.LEFT);
                Assert.Same(breaker, GlidePlay.Top(game));
                breaker.GoalScored(Side.LEFT);
                Assert.IsType<PurchaseMenuState>(GlidePlay.Top(game));

                // Go Back leaves the purchase screen and the breaker
                run.Ticks(game, 3);
                Assert.DoesNotContain(GlidePlay.States(game), s => s is BreakerState || s is PurchaseMenuState);
            }
        }
    }
}
