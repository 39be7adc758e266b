/*
 * Runs the main play screen. Enter loads level1, creates the player and starts a timed mood cycle.
 * Each Update advances the cycle, then updates the player and the level, then occasionally plays a
 * random voice clip. The cycle is happy for 28 s, a 2 s fade, then scary for 5 s, and then happy
 * again, with the music and the level's insanity flag following each phase. Leave clears the
 * shared text and sprite handler and stops the music.
 */
using System;
using StickyFingaz.Level;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using StickyFingaz.Handlers;
using Microsoft.Xna.Framework.Audio;

namespace StickyFingaz.GameStates
{
    public class MainGameState : GameState
    {
        private Player player;
        private Level.Level level;

        /// <summary>
        /// Milliseconds spent in the current phase; ChangeState resets it to 0, so time beyond a
        /// threshold is dropped rather than carried over.
        /// </summary>
        private float timeElapsed;
        /// <summary>
        /// elapsedAudioMillis counts up to timeToNext, the randomly chosen gap before the next
        /// voice clip. Both start at 0, so a clip plays on the first Update.
        /// </summary>
        private int timeToNext, elapsedAudioMillis;

        private Cue currentMusic;

        private MainGameStateState state;

        enum MainGameStateState {
            MGSS_HAPPY,
            MGSS_FADE,
            MGSS_SCARY
        };

        public MainGameState(Game1 game)
            : base(game)
        { }

        /// <summary>
        /// Stops whatever cue is playing before starting the new phase's cue, so at most one phase
        /// cue is held. Entering HAPPY respawns the enemies each time, including on every return
        /// from SCARY.
        /// </summary>
        void ChangeState(MainGameStateState newstate) {
            timeElapsed = 0;

            if (currentMusic != null)
                currentMusic.Stop(AudioStopOptions.Immediate);

            switch (newstate) {
                case MainGameStateState.MGSS_HAPPY:
                    game.CurrentLevel.SpawnEnemies();
                    game.CurrentLevel.SetBackgroundOverlay(false);
                    currentMusic = SoundHandler.GetInstance().Play("happyloop");
                    if (game.CurrentLevel != null)
                    {
                        game.CurrentLevel.IsInsanity = false;
                    }
                    break;
                case MainGameStateState.MGSS_FADE:
                    currentMusic = SoundHandler.GetInstance().Play("grunt");
                    break;
                case MainGameStateState.MGSS_SCARY:
                    game.CurrentLevel.SetBackgroundOverlay(true);
                    currentMusic = SoundHandler.GetInstance().Play("scaryloop");
                    if (game.CurrentLevel != null)
                    {
                        game.CurrentLevel.IsInsanity = true;
                    }
                    break;
            }

            state = newstate;
        }

        /// <summary>
        /// Enter must run before Update or Draw, since player and level are only assigned here. The
        /// level is also published as game.CurrentLevel, which ChangeState and Draw read.
        /// </summary>
        public override void Enter(GameState previousState)
        {
            level = game.CurrentLevel = new Level.Level("content\\level1.txt", game);
            player = new Player(game, level.PlayerSpawnPoint, 1.0f, (float)(Math.PI / 4.0f));
            level.player = player;

            ChangeState(MainGameStateState.MGSS_HAPPY);
        }

        /// <summary>
        /// Clears every text and sprite in the shared handler, including those created by other
        /// objects, and resets the scroll so the next state starts with no offset.
        /// </summary>
        public override void Leave()
        {
            TextSpriteHandler.GetInstance(game).Clear();
            TextSpriteHandler.GetInstance(game).scrollAmount = Vector2.Zero;

            if (currentMusic != null)
                currentMusic.Stop(AudioStopOptions.Immediate);
        }

        public override void Draw(GameTime gameTime)
        {
            player.Draw(gameTime);
            game.CurrentLevel.Draw(gameTime);
        }

        public override void Update(GameTime gameTime)
        {

            timeElapsed += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // One full cycle takes 35 s: for example, at 28000 ms in HAPPY it switches to FADE,
            // 2000 ms later to SCARY, and 5000 ms after that back to HAPPY.
            switch (state) {
                case MainGameStateState.MGSS_HAPPY:
                    if (timeElapsed >= 28000) ChangeState(MainGameStateState.MGSS_FADE);
                    break;
                case MainGameStateState.MGSS_FADE:
                    if (timeElapsed >= 2000) ChangeState(MainGameStateState.MGSS_SCARY);
                    break;
                case MainGameStateState.MGSS_SCARY:
                    if (timeElapsed >= 5000) ChangeState(MainGameStateState.MGSS_HAPPY);
                    break;
            }

            player.Update(gameTime);
            level.Update(gameTime);
            UpdateAudio(gameTime);
        }

        void UpdateAudio(GameTime gameTime)
        {
            // Uses the whole-millisecond component of the frame time, so a 16.67 ms frame adds 16.
            elapsedAudioMillis += gameTime.ElapsedGameTime.Milliseconds;

            if (elapsedAudioMillis >= timeToNext)
            {
                Random r = game.Random;
                SoundHandler sound = SoundHandler.GetInstance();

                // Random.Next excludes the upper bound, so the next clip comes 5000 to 9999 ms
                // later; Next(8) picks one of the eight cases 0 to 7 with equal chance.
                timeToNext = r.Next(5000, 10000);
                elapsedAudioMillis = 0;

                switch (r.Next(8))
                {
                    case 0:
                        sound.Play("sf voice blaoahab");
                        break;
                    case 1:
                        sound.Play("sf voice brr whla wha");
                        break;
                    case 2:
                        sound.Play("sf voice dingle wab");
                        break;
                    case 3:
                        sound.Play("sf voice doub");
                        break;
                    case 4:
                        sound.Play("sf voice ghabb");
                        break;
                    case 5:
                        sound.Play("sf voice kha grr ka ruuj");
                        break;
                    case 6:
                        sound.Play("sf voice low wollie bolle lie la");
                        break;
                    case 7:
                        sound.Play("sf voice wlalalielah");
                        break;
                }
            }
        }
    }
}
