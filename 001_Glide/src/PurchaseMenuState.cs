/*
 * Shows the trial upsell screen. It has a Purchase option that opens the marketplace, a second
 * option whose label and effect depend on the screen that opened it, and a panel listing
 * full-version features. refer records that screen, and the stored invite sender and event let an
 * invite accepted during the trial be handed to the parent once the game is bought. Update checks
 * the trial flag every frame and leaves as soon as the game is no longer a trial.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace Glide
{
    public class PurchaseMenuState : BaseMenuState
    {
        /// <summary>
        /// Screen that pushed this one; its type picks the second option's label, the cancel
        /// behavior and how many screens that option pops.
        /// </summary>
        private BaseState refer;
        /// <summary>
        /// Feature panel kept outside menuOption and drawn separately by Draw.
        /// </summary>
        private MenuOption purchase;

        /// <summary>
        /// Both stay null when opened through the two-argument constructor, which turns off invite
        /// forwarding in Update.
        /// </summary>
        private object inviteSender;
        private InviteAcceptedEventArgs inviteEvent;

        public PurchaseMenuState(StateManager newParent, BaseState lastState)
            : this(newParent, lastState, null, null)
        {
        }

        public PurchaseMenuState(StateManager newParent, BaseState lastState, object newInvite,
            InviteAcceptedEventArgs newEvent)
            : base(newParent)
        {
            refer = lastState;

            inviteSender = newInvite;
            inviteEvent = newEvent;

            // Presence stays InGameStore until the second option resets it on the two-screen pop.
            SetPresence(GamerPresenceMode.InGameStore);

            // CreateMenu leaves slot 1 empty, so it is filled here from refer: Exit from the main
            // menu, Main Menu from BreakerState with a pending invite, and Go Back otherwise.
            if (refer is MainMenuState)
            {
                // exit game
                menuOption[1] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                    Constants.MENU_OPTION_SIZE, "Exit",
                    true, Color.White), Constants.MENU_POSITION[1], asset);
            }
            else if (refer is BreakerState && newEvent != null)
            {
                // back to main menu
                menuOption[1] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                    Constants.MENU_OPTION_SIZE, "Main Menu",
                    true, Color.White), Constants.MENU_POSITION[1], asset);
            }
            else
            {
                // go back to the previous screen
                menuOption[1] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                    Constants.MENU_OPTION_SIZE, "Go Back",
                    true, Color.White), Constants.MENU_POSITION[1], asset);
            }
        }

        /// <summary>
        /// Only slot 0 is built here; the array has two slots because the constructor fills slot 1
        /// once refer is known.
        /// </summary>
        protected override void CreateMenu()
        {
            menuTitle = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_GLIDE), 
                Constants.MENU_TITLE_POSITION, asset);
            menuOption = new MenuOption[2];

            // purchase full version
            menuOption[0] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                Constants.MENU_OPTION_SIZE, "Purchase",
                true, Color.White), Constants.MENU_POSITION[0], asset);

            // list all of the full features available
            purchase = new MenuOption(asset.LoadModel(AssetManager.ASSET_INSTRUCTIONS),
                asset.LoadTexture(AssetManager.ASSET_PURCHASE), Constants.INSTRUCTION_POSITION, asset);
        }

        /// <summary>
        /// Cancel leaves only when opened from the main menu; from any other screen it is ignored.
        /// </summary>
        protected override void MenuCancel()
        {
            if (refer is MainMenuState)
            {
                parent.Pop();
            }
        }

        public override void Draw()
        {
            base.Draw();

            // Blending is turned on only for the feature panel and switched off again so later
            // draws are not blended.
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            purchase.Draw(viewMatrix, projMatrix, false);
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        public override void Update(GameTime gameTime)
        {
            // if they've purchased the game, jump to previous menu
            if (Guide.IsTrialMode)
            {
                base.Update(gameTime);
            }
            else
            {
                // Once the game is bought, menu input is no longer processed and this screen pops
                // itself. A stored invite is then passed to the parent.
                parent.Pop();

                if (inviteEvent != null)
                {
                    parent.NSInviteAccepted(inviteSender, inviteEvent);
                }
            }
        }

        protected override void MenuSelected(Microsoft.Xna.Framework.PlayerIndex newPlayer)
        {
            switch (currentMenu)
            {
                case 0: // Purchase
                    try
                    {
                        // ShowMarketplace throws when the player cannot buy, for example when not
                        // signed in. The error box is started only with the Guide closed, and its
                        // own failure is ignored.
                        Guide.ShowMarketplace(newPlayer);
                    }
                    catch (Exception)
                    {
                        if (!Guide.IsVisible)
                        {
                            try
                            {
                                Guide.BeginShowMessageBox("Error", "Could not open marketplace: you may not have permission to purchase this game or may not be signed in.",
                                     new String[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
                            }
                            catch { }
                        }
                    }
                    break;
                case 1: // cancel
                    // From a break or network screen, presence returns to AtMenu and two screens
                    // are popped: this one and the one below it.
                    if (refer is BreakerState || refer is NetworkMenuState)
                    {
                        SetPresence(GamerPresenceMode.AtMenu);
                        parent.Pop();
                        parent.Pop();
                    }
                    else if (refer is MainMenuState)
                    {
                        // From the main menu, ExitState is pushed on top and this screen stays
                        // underneath it.
                        parent.Push(new ExitState(parent));
                    }
                    else
                    {
                        parent.Pop();
                    }
                    break;
            }
        }
    }
}
