/*
 * Loads a level's spawn points from a text file and runs its enemies each frame. SpawnEnemies
 * turns the stored spawn points into Critters that share one physics simulator. Update needs the
 * public player field set first: it steers the enemies, steps the simulator, then removes each
 * enemy that a live arm's hand hits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StickyFingaz.Handlers;
using StickyFingaz.Level.Enemies;

namespace StickyFingaz.Level
{
    public class Level
    {
        // Force pushing the enemies toward the player in insanity
        private const float InsanityForce = 200.0f;

        private Game1 game;
        private PhysicsSimulator simulator;

        private Vector2 playerSpawnPoint;
        private List<EnemySpawnPoint> enemySpawnPoints;
        private List<Enemy> enemies;

        private Sprite backgroundOverlay;
        private bool isInsanity;

        /// <summary>
        /// Must be assigned before the first Update, which reads its position and arms.
        /// </summary>
        public Player player;

        public Vector2 PlayerSpawnPoint
        {
            get { return playerSpawnPoint; }
        }

        public bool IsInsanity
        {
            get { return isInsanity; }
            set { isInsanity = value; }
        }

        /// <summary>
        /// Reads a level file: one item a line, "player X Y" for the player's spawn point,
        /// "enemy TYPE X Y" for an enemy spawn point; '#' starts a comment.
        /// </summary>
        public Level(String fileName, Game1 game)
        {
            this.game = game;
            simulator = new PhysicsSimulator(Vector2.Zero);
            enemySpawnPoints = new List<EnemySpawnPoint>();
            enemies = new List<Enemy>();

            using (StreamReader reader = new StreamReader(TitleContainer.OpenStream(fileName)))
            {
                String line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Spaces and tabs both separate words and repeats of them collapse, so a blank
                    // line gives no words.
                    String[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    // Only a first word starting with '#' marks a comment; in "player 1 2 # start"
                    // the trailing words are simply never read.
                    if (words.Length == 0 || words[0].StartsWith("#"))
                        continue;

                    // Other first words are ignored and a later player line overwrites an earlier
                    // one; too few words, a non-number or an unknown type throws.
                    if (words[0] == "player")
                        playerSpawnPoint = ReadPoint(words, 1);
                    else if (words[0] == "enemy")
                        enemySpawnPoints.Add(new EnemySpawnPoint(ReadPoint(words, 2),
                            (EnemyType)Enum.Parse(typeof(EnemyType), words[1], true)));
                }
            }

            TextSpriteHandler.GetInstance(game).CreateSprite(
                game.Content.Load<Texture2D>("background"), Vector2.Zero);
            backgroundOverlay = TextSpriteHandler.GetInstance(game).CreateSprite(
                game.Content.Load<Texture2D>("overlay"), Vector2.Zero);
            backgroundOverlay.Depth = 0.1f;
            // Hidden until SetBackgroundOverlay(true).
            backgroundOverlay.IsVisible = false;
        }

        /// <summary>
        /// The invariant culture makes a dot the decimal mark on any machine: "enemy bunny 10 2.5"
        /// read at 2 gives (10, 2.5).
        /// </summary>
        private static Vector2 ReadPoint(String[] words, int at)
        {
            return new Vector2(float.Parse(words[at], CultureInfo.InvariantCulture),
                float.Parse(words[at + 1], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Calling this twice adds a second set of Critters rather than replacing the first.
        /// </summary>
        public void SpawnEnemies()
        {
            foreach (EnemySpawnPoint spawnPoint in enemySpawnPoints)
            {
                enemies.Add(new Critter(game, spawnPoint, simulator));
            }
        }

        public void SetBackgroundOverlay(bool visible)
        {
            backgroundOverlay.IsVisible = visible;
        }

        public void Update(GameTime gameTime)
        {
            foreach (Enemy enemy in enemies)
            {
                Vector2 toPlayer = player.Position - enemy.Position;
                // The zero check avoids normalizing a zero vector. With the enemy at (0, 0) and
                // the player at (3, 4), the force is (120, 160).
                if (isInsanity && toPlayer != Vector2.Zero)
                {
                    toPlayer.Normalize();
                    enemy.Force = toPlayer * InsanityForce;
                }
                else
                {
                    // Reset every frame, so an insanity pull does not linger after insanity ends.
                    enemy.Force = Vector2.Zero;
                }
                enemy.Update(gameTime);
            }

            // Stepped after every enemy's Force is set, so this step uses this frame's forces.
            simulator.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

            // a live arm whose hand reaches an enemy slaps it away
            for (int i = 0; i < player.Arms.Length; i++)
            {
                foreach (PlayerArm arm in player.Arms[i])
                {
                    if (!arm.isAlive)
                        continue;

                    // FindAll returns a new list, so enemies can be removed from the original
                    // inside the loop; an arm that hits two enemies is slapped twice.
                    foreach (Enemy enemy in enemies.FindAll(e => e.IsHit(arm.handPosition, i == 0)))
                    {
                        enemy.Remove();
                        enemies.Remove(enemy);
                        arm.doSlapped();
                    }
                }
            }
        }

        public void Draw(GameTime gameTime)
        {
            foreach (Enemy enemy in enemies)
            {
                enemy.Draw(gameTime);
            }
        }
    }
}
