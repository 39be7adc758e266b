using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace Glide
{
    /// <summary>
    /// Controls all state transitions and lets the states know of all
    /// asynchronous input.
    /// </summary>
    public class StateManager : DrawableGameComponent
    {
        private List<BaseState> stateList;
        private IGraphicsDeviceService graphics;
        private IInputInterface input;
        private IAudioInterface audio;
        private IAssetInterface asset;
        private ITextInterface text;

        public StateManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            // Get our services
            graphics = (IGraphicsDeviceService)Game.Services.GetService(
                typeof(IGraphicsDeviceService));
            input = (IInputInterface)Game.Services.GetService(typeof(IInputInterface));
            audio = (IAudioInterface)Game.Services.GetService(typeof(IAudioInterface));
            asset = (IAssetInterface)Game.Services.GetService(typeof(IAssetInterface));
            text = (ITextInterface)Game.Services.GetService(typeof(ITextInterface));

            // Start with the title screen
            stateList = new List<BaseState>();
            stateList.Add(new StartState(this));
            audio.StartMusic();

            // Serve any network requests to the multiplayer menu
            NetworkSession.InviteAccepted +=
                new EventHandler<InviteAcceptedEventArgs>(NSInviteAccepted);

            base.Initialize();
        }

        /// <summary>
        /// Handle the invitation request. This shouldn't interrupt a player
        /// netowork session, and we assume that if someone invites us to
        /// play a game we're no doing that at the moment.
        /// </summary>
        /// <param name="sender">Event data. Irrelevant.</param>
        /// <param name="e">Event data containing the person who invited us.</param>
        public void NSInviteAccepted(object sender, InviteAcceptedEventArgs e)
        {
            stateList[stateList.Count - 1].Stop();
            // Do some trickery - XBLIG doesn't allow network traffic unless
            // the player owns the game.
            if (Guide.IsTrialMode)
            {
                Push(new PurchaseMenuState(this, null, sender, e));
            }
            else
            {
                Push(new PlayerMenuState(this, GameType.INVITED, e.Gamer));
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Make sure the states are still
            if (stateList.Count == 0)
            {
                audio.StopMusic();
                Game.Exit();
                return;
            }
            // Update the app state
            if (Game.IsActive || stateList[stateList.Count - 1].UpdateWhileInactive)
            {
                stateList[stateList.Count - 1].Update(gameTime);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Update visual app state
            if (stateList.Count != 0)
            {
                stateList[stateList.Count - 1].Draw();
                base.Draw(gameTime);
            }
        }

        /// <summary>
        /// Clears the state list, effectively exiting the program.
        /// </summary>
        public void Exit()
        {
            stateList.Clear();
        }

        /// <summary>
        /// Add a new state to the stack.
        /// </summary>
        /// <param name="newState">The new state to be added.</param>
        public void Push(BaseState newState)
        {
            stateList.Add(newState);
        }

        /// <summary>
        /// Remove the state on top of the stack.
        /// </summary>
        public void Pop()
        {
            // Properly "dispose" the state, signalling exit.
            BaseState state = stateList[stateList.Count - 1];
            stateList.RemoveAt(stateList.Count - 1);
            state.Dispose();
        }
    }
}
