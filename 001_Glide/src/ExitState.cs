using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Glide
{
    // Final state that clears the screen and exits the game.
    public class ExitState : BaseState
    {
        public ExitState(StateManager newParent)
            : base(newParent)
        {
            SetPresence(GamerPresenceMode.Exiting);
        }

        // Clear the screen to black
        public override void Draw()
        {
            parent.GraphicsDevice.Clear(Color.Black);
        }

        // Exit the game
        public override void Update(GameTime gameTime)
        {
            parent.Exit();
        }

        // Ignore input
        public override void HandleInput(GameTime gameTime)
        {

        }
    }
}
