using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Glide
{
    /// <summary>
    /// Defines the basic structure and interface for a state. 
    /// </summary>
    public abstract class BaseState
    {
        protected StateManager parent;

        protected IInputInterface   input;
        protected IAudioInterface   audio;
        protected ITextInterface    text;
        protected IAssetInterface   asset;
        protected IGraphicsDeviceService graphics;
        protected bool overlay;
 
        protected GamePadState[] currentGamepadState;
        protected GamePadState[] lastGamepadState;

        protected bool updateWhileInactive;

        /// <summary>
        /// Updates the logic of the scene.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        public abstract void Update(GameTime gameTime);

        /// <summary>
        /// Renders the visual elements of the scene.
        /// </summary>
        public abstract void Draw();

        /// <summary>
        /// Controls how input is handled by the scene.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values</param>
        public abstract void HandleInput(GameTime gameTime);

        /// <summary>
        /// Should this scene continue to run when it is inactive.
        /// </summary>
        public bool UpdateWhileInactive
        {
            get { return updateWhileInactive; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="newParent">State manager reponsible for updating the scene</param>
        public BaseState(StateManager newParent)
        {
            parent = newParent;
            // get all the game services needed for this scene 
            input       = (IInputInterface)parent.Game.Services.GetService(typeof(IInputInterface));
            audio       = (IAudioInterface)parent.Game.Services.GetService(typeof(IAudioInterface));
            text        = (ITextInterface)parent.Game.Services.GetService(typeof(ITextInterface));
            graphics    = (IGraphicsDeviceService)parent.Game.Services.GetService(typeof(IGraphicsDeviceService));
            asset       = (IAssetInterface)parent.Game.Services.GetService(typeof(IAssetInterface));

            overlay = false;

            updateWhileInactive = false;

            currentGamepadState = new GamePadState[4];
            lastGamepadState    = new GamePadState[4];
        }

        /// <summary>
        /// Called when the scene is about to stop running.
        /// </summary>
        public virtual void Stop() 
        {
        }

        /// <summary>
        /// Called to update the presence for all current gamers.
        /// </summary>
        /// <param name="newMode">The new mode</param>
        public void SetPresence(GamerPresenceMode newMode)
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = newMode;
            }
        }

        /// <summary>
        /// Called to update the presence for all current gamers.
        /// </summary>
        /// <param name="newMode">The new mode</param>
        /// <param name="newValue">The new value</param>
        public void SetPresence(GamerPresenceMode newMode, int newValue)
        {
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode  = newMode;
                gamer.Presence.PresenceValue = newValue;
            }
        }

        /// <summary>
        /// Called when the scene is about to be destroyed.
        /// </summary>
        public virtual void Dispose()
        {
        }

        public bool IsOverlay()
        {
            return overlay;
        }
    }
}
