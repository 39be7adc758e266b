/*
 * Draws a stretching arm from the player to a fixed anchor point and pulls the player toward that
 * anchor while it lives. Three sprites (base, stretch and hand) are registered with the shared
 * sprite handler at creation. Each Update lays them out along the player-to-anchor line and
 * replaces the arm's force on the player with a fresh one. The arm lives 5 s and fades out over
 * its last 2 s. A slap cuts the remaining life to at most 1 s. clear() must be called to
 * unregister the sprites and withdraw the force.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using StickyFingaz.Handlers;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using StickyFingaz.Level.Enemies;

namespace StickyFingaz.Level {
    public class PlayerArm : GameObject, IDisposable {
        private Sprite hand, armStretch, armBase;
        private bool wasSlapped;

        private Player player;
        private int currentPlayerForce;
        /// <summary>
        /// Both values are in seconds, and isAlive is true while timeExisting is still below
        /// lifeTime.
        /// </summary>
        private float timeExisting, lifeTime;
        private Vector2 originalPosition;

        public bool slapped {
            get { return wasSlapped; }
        }

        public Vector2 handPosition {
            get { return hand.Position; }
        }

        public bool isAlive {
            get { return (lifeTime - timeExisting) > 0; }
        }

        public PlayerArm(Game1 game, Player player_, Vector2 position, bool player2)
            : base(game, position, 1.0f, 0) {
            this.timeExisting = 0;
            this.lifeTime = 5.0f;
            this.wasSlapped = false;

            string handimg = player2 ? "ArmRedHand" : "ArmBlueHand";
            string midimg = player2 ? "ArmRedMid" : "ArmBlueMid";
            string endimg = player2 ? "ArmRedStart" : "ArmBlueStart";

            this.originalPosition = position;
            // -1 means no force from this arm is registered on the player yet.
            this.currentPlayerForce = -1;

            // Create the sprites.
            hand = TextSpriteHandler.GetInstance(game).CreateSprite(
                game.Content.Load<Texture2D>(handimg), position, false);
            // The sprites are drawn from destination rectangles, which Update recomputes each
            // frame. They are created as non-scrolling, although the handler offsets rectangle
            // sprites by the scroll anyway.
            hand.Type = SpriteType.DESTINATION_RECTANGLE;
            hand.Origin = new Vector2(128, 256);
            hand.Depth = 0.5f;

            armStretch = TextSpriteHandler.GetInstance(game).CreateSprite(
                game.Content.Load<Texture2D>(midimg), position, false);
            armStretch.Type = SpriteType.DESTINATION_RECTANGLE;
            armStretch.Origin = new Vector2(128, 512);
            armStretch.Depth = 0.5f;

            armBase = TextSpriteHandler.GetInstance(game).CreateSprite(
                game.Content.Load<Texture2D>(endimg), position, false);
            armBase.Type = SpriteType.DESTINATION_RECTANGLE;
            armBase.Origin = new Vector2(128, 256);
            armBase.Depth = 0.5f;

            this.player = player_;
        }

        /// <summary>
        /// Caps the remaining life at 1 s; for example, at 0.5 s of 5 s it jumps to 4.0 s. An arm
        /// already past 4 s is left unchanged.
        /// </summary>
        public void doSlapped() {
            wasSlapped = true;
            timeExisting = Math.Max(timeExisting, lifeTime - 1.0f);
        }

        public override void Draw(GameTime gameTime) {}
        /// <summary>
        /// Returns the angle between +Y and the direction from the anchor to the player. Acos gives
        /// 0 to π, and the angle is negated when the player lies to the right; for example, a
        /// player directly right of the anchor gives (1,0), so acos(0) is π/2 and the result is
        /// -π/2.
        /// </summary>
        private float DetermineRotation() {
            Vector2 direction = player.Position - originalPosition;
            direction.Normalize();
            Vector2 normal = Vector2.UnitY;
            float angle = (float)Math.Acos(Vector2.Dot(normal, direction));

            if (direction.X > 0)
                angle *= -1;

            return angle;
        }

        /// <summary>
        /// Places the rectangle on the line from the player toward the anchor, 35 + startAt units
        /// out from the player. It is 64 * scale wide and endAt - startAt long.
        /// </summary>
        private Rectangle DetermineRectangle(float startAt, float endAt, float scale) {
            Vector2 direction = (originalPosition - player.Position);
            float addedDist = 35 + startAt;
            direction.Normalize();

            return new Rectangle(
                (int)(player.Position.X + direction.X * addedDist),
                (int)(player.Position.Y + direction.Y * addedDist),
                (int)(64 * scale),
                (int)(endAt - startAt));
        }

        public override void Update(GameTime gameTime) {
            timeExisting += (float)gameTime.ElapsedGameTime.TotalSeconds;

            float fadeTime = 2.0f;

            // During the last 2 s, alpha is the remaining time divided by 2; for example, 1 s left
            // gives 0.5. The Max clamps alpha at 0 once life has run out.
            if (lifeTime - timeExisting < fadeTime) {
                hand.Color = new Color(1, 1, 1, MathHelper.Max(0, (lifeTime - timeExisting) / fadeTime));
                armStretch.Color = hand.Color;
                armBase.Color = hand.Color;
            }

            // Move towards user
            if (currentPlayerForce >= 0)
                player.removeForce(currentPlayerForce);

            // position is the anchor given at construction, so this pulls the player toward the
            // anchor with magnitude 2000.
            Vector2 direction = position - player.Position;
            direction.Normalize();

            currentPlayerForce = player.addForce(direction * 2000);

            // position of my hand, and how far it is
            float rotation = DetermineRotation();
            Vector2 handposition = originalPosition - player.Position;

            float scale = 1.0f;
            float dist = handposition.Length();

            // When the player is closer than 128 units, all pieces shrink in proportion; for
            // example, a distance of 64 gives scale 0.5. The distance is then raised to at least
            // 128 for the layout.
            if (dist < 128) {
                scale = dist / 128.0f;
            }

            dist = MathHelper.Max(dist, 128);

            armBase.Rotation = rotation;
            // For example, at distance 300 and scale 1 the base spans 0 to 66, the stretch 64 to
            // 269.5 and the hand 268 to 332, so neighbouring pieces overlap slightly.
            armBase.Rectangle = DetermineRectangle(0, 66 * scale, scale);

            armStretch.Rotation = rotation;
            armStretch.Rectangle = DetermineRectangle(64 * scale, (dist - 30.5f) * scale, scale);

            hand.Rotation = rotation;
            hand.Rectangle = DetermineRectangle((dist - 32) * scale, (dist + 32) * scale, scale);
        }

        /// <summary>
        /// Must be called when the arm is discarded. Otherwise its sprites keep being drawn by the
        /// shared handler and its last force stays on the player.
        /// </summary>
        public void clear() {
            TextSpriteHandler.GetInstance(Game).RemoveSprite(armBase);
            TextSpriteHandler.GetInstance(Game).RemoveSprite(armStretch);
            TextSpriteHandler.GetInstance(Game).RemoveSprite(hand);

            if (currentPlayerForce >= 0)
                player.removeForce(currentPlayerForce);
        }
    }
}
