/*
 * Gathers the local players before a game is created, found or joined. Each controller joins the
 * profile signed in on it with A and leaves with B, and its gamertag is shown in its row. Start,
 * with at least one player joined, goes on to the screen the game type needs; Back leaves.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace Glide
{
    /// <summary>
    /// Uses members it inherits from BaseMenuState: asset, text, audio, input, graphics, parent,
    /// menuOption, menuTitle, the view and projection matrices and the gamepad state arrays. It
    /// overrides the base class's menu building, drawing, input handling and selection.
    /// </summary>
    public class PlayerMenuState : BaseMenuState
    {
        /// <summary>
        /// Decides the title, whether sign-in asks for an online profile, and which screen Start
        /// opens.
        /// </summary>
        private GameType gameType;

        /// <summary>
        /// The profile joined from each controller, or null.
        /// </summary>
        private SignedInGamer[] joined;

        private MenuOption joinText;
        private MenuOption joinIcon;
        private MenuOption leaveText;
        private MenuOption leaveIcon;
        private MenuOption readyText;
        private MenuOption readyIcon;
        private MenuOption quitText;
        private MenuOption quitIcon;

        public PlayerMenuState(StateManager newParent, GameType newType)
            : this(newParent, newType, null)
        {
        }

        /// <summary>
        /// The title and any invited profile are set up after the base constructor has run. Join
        /// writes into menuOption, so the controller rows must already exist at that point.
        /// </summary>
        public PlayerMenuState(StateManager newParent, GameType newType, SignedInGamer newGamer)
            : base(newParent)
        {
            gameType = newType;
            // Holds one slot per controller, indexed by PlayerIndex; an empty slot is null.
            joined = new SignedInGamer[Constants.MAX_PLAYERS];

            string title;
            // Any type not listed, INVITED among them, gets the invited title.
            switch (gameType)
            {
                case GameType.LOCAL: title = "Local Game"; break;
                case GameType.LIVE: title = "New Live Game"; break;
                case GameType.LIVE_FIND: title = "Join Live Game"; break;
                case GameType.LINK: title = "New Link Game"; break;
                case GameType.LINK_FIND: title = "Join Link Game"; break;
                default: title = "Invited Game"; break;
            }
            // The title takes MENU_POSITION[0], which is why the controller rows start at index 1.
            menuTitle = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE,
                title, true, Color.Green), Constants.MENU_POSITION[0], asset);

            // the invited profile is already in
            if (newGamer != null)
            {
                Join(newGamer);
            }

            SetPresence(GamerPresenceMode.AtMenu);
        }

        /// <summary>
        /// One empty row a controller, and the button hints.
        /// </summary>
        protected override void CreateMenu()
        {
            // Row i belongs to controller i and sits at MENU_POSITION[i + 1], so MENU_POSITION
            // needs MAX_PLAYERS + 1 entries. A row shows a gamertag only while its controller is
            // joined.
            menuOption = new MenuOption[Constants.MAX_PLAYERS];
            for (int i = 0; i < menuOption.Length; i++)
            {
                menuOption[i] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), Constants.MENU_POSITION[i + 1], asset);
            }

            // Each hint is a text and an icon placed at the same position.
            joinText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH,
                Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "   Join", true, Color.White), Constants.PLAYER_JOIN_POSITION, asset);
            joinIcon = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_READY),
                Constants.PLAYER_JOIN_POSITION, asset);
            leaveText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH,
                Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "   Leave", true, Color.White), Constants.PLAYER_LEAVE_POSITION, asset);
            leaveIcon = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_CANCEL),
                Constants.PLAYER_LEAVE_POSITION, asset);
            readyText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH,
                Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "   Ready", true, Color.White), Constants.PLAYER_READY_POSITION, asset);
            readyIcon = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_START),
                Constants.PLAYER_READY_POSITION, asset);
            quitText = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_OPTION_WIDTH,
                Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Quit", true, Color.White), Constants.PLAYER_QUIT_POSITION, asset);
            quitIcon = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_QUIT),
                Constants.PLAYER_QUIT_POSITION, asset);
        }

        /// <summary>
        /// Returns false because each controller acts on its own row rather than moving a cursor to
        /// choose one.
        /// </summary>
        protected override bool ShowCursor()
        {
            return false;
        }

        public override void Draw()
        {
            base.Draw();

            // Blending is turned on only for the hints and off again afterwards, so whatever draws
            // next starts unblended.
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            joinText.Draw(viewMatrix, projMatrix, false);
            joinIcon.Draw(viewMatrix, projMatrix, 1f);
            leaveText.Draw(viewMatrix, projMatrix, false);
            leaveIcon.Draw(viewMatrix, projMatrix, 1f);
            readyText.Draw(viewMatrix, projMatrix, false);
            readyIcon.Draw(viewMatrix, projMatrix, 1f);
            quitText.Draw(viewMatrix, projMatrix, false);
            quitIcon.Draw(viewMatrix, projMatrix, 1f);
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        /// <summary>
        /// A joins and B leaves for the controller pressing it; Start goes on and Back leaves.
        /// </summary>
        public override void HandleInput(GameTime gameTime)
        {
            // Both the current and last states are refreshed for every controller before any
            // button test, because Pressed compares the two.
            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                currentGamepadState[i] = input.GetCurrentGamePadState((PlayerIndex)i);
                lastGamepadState[i] = input.GetLastGamePadState((PlayerIndex)i);
            }

            // Controllers are tested in index order. Back or Start ends the handling for this
            // frame, so controllers after that one are not read. Back is tested first, so pressing
            // both cancels.
            for (int i = 0; i < Constants.MAX_PLAYERS; i++)
            {
                if (Pressed(i, Buttons.Back))
                {
                    audio.PlaySound("puck-mallet");
                    MenuCancel();
                    return;
                }
                if (Pressed(i, Buttons.Start))
                {
                    audio.PlaySound("goal");
                    MenuSelected((PlayerIndex)i);
                    return;
                }
                // If a profile is already signed in on that controller, A joins it, or joins it
                // again and rebuilds its gamertag text. If no profile is signed in, A opens the
                // sign-in panel for one profile, asking for an online profile for the two Live
                // types.
                if (Pressed(i, Buttons.A))
                {
                    audio.PlaySound("puck");
                    if (Gamer.SignedInGamers[(PlayerIndex)i] != null)
                    {
                        Join(Gamer.SignedInGamers[(PlayerIndex)i]);
                    }
                    else if (!Guide.IsVisible)
                    {
                        // Showing the Guide while it is already visible fails, so the panel opens
                        // only when the Guide is hidden.
                        Guide.ShowSignIn(1, gameType == GameType.LIVE || gameType == GameType.LIVE_FIND);
                    }
                }
                else if (Pressed(i, Buttons.B) && joined[i] != null)
                {
                    audio.PlaySound("puck-mallet");
                    // B empties both the slot and the row. It is only tried when A was not pressed
                    // this frame, and only for a joined controller.
                    joined[i] = null;
                    menuOption[i].Texture = null;
                }
            }
        }

        /// <summary>
        /// Returns true only on the frame the button goes down, so a button held for ten frames
        /// counts once.
        /// </summary>
        private bool Pressed(int index, Buttons button)
        {
            return currentGamepadState[index].IsButtonDown(button) && !lastGamepadState[index].IsButtonDown(button);
        }

        private void Join(SignedInGamer gamer)
        {
            // The slot comes from the profile's own PlayerIndex, not from the loop index, so the
            // invited profile joined in the constructor also lands in its own row.
            joined[(int)gamer.PlayerIndex] = gamer;
            menuOption[(int)gamer.PlayerIndex].Texture = text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                Constants.MENU_GAMERTAG_SIZE, gamer.Gamertag, true, Color.White);
        }

        /// <summary>
        /// Goes on with the joined profiles to the screen that makes, finds or joins the game.
        /// </summary>
        protected override void MenuSelected(PlayerIndex newPlayer)
        {
            // Gathers the joined profiles in controller order, skipping empty slots.
            List<SignedInGamer> gamers = new List<SignedInGamer>();
            foreach (SignedInGamer gamer in joined)
            {
                if (gamer != null)
                {
                    gamers.Add(gamer);
                }
            }
            // With nobody joined, Start does nothing, though HandleInput has already played its
            // sound.
            if (gamers.Count == 0)
            {
                return;
            }

            // The three new-game types open CreateGameState and the two find types open
            // FindGameState, with Local, PlayerMatch or SystemLink as the session type. These are
            // pushed on top, which leaves this menu beneath them.
            switch (gameType)
            {
                case GameType.LOCAL:
                    parent.Push(new CreateGameState(parent, NetworkSessionType.Local, gamers));
                    break;
                case GameType.LIVE:
                    parent.Push(new CreateGameState(parent, NetworkSessionType.PlayerMatch, gamers));
                    break;
                case GameType.LINK:
                    parent.Push(new CreateGameState(parent, NetworkSessionType.SystemLink, gamers));
                    break;
                case GameType.LIVE_FIND:
                    parent.Push(new FindGameState(parent, NetworkSessionType.PlayerMatch, gamers));
                    break;
                case GameType.LINK_FIND:
                    parent.Push(new FindGameState(parent, NetworkSessionType.SystemLink, gamers));
                    break;
                case GameType.INVITED:
                    // Any exception from joining the invite through to pushing the lobby goes to
                    // the catch below, which leaves this menu as it is.
                    try
                    {
                        NetworkSession session = NetworkSession.JoinInvited(gamers);
                        // decoded as FindGameState does: goals to win (free play 0) and games to win
                        int[] scoreLimits = { 1, 3, 5, 10, 0 };
                        // The stored value picks an entry: 2 gives 5 goals and 4 gives 0, which is
                        // free play. A value outside 0 to 4 throws and is caught below.
                        int scoreLimit = scoreLimits[session.SessionProperties[(int)NSPropertyIndex.SCORE_LIMIT].Value];
                        // The count is stored one less than its real value, so a stored 2 means 3
                        // games.
                        int gameCount = session.SessionProperties[(int)NSPropertyIndex.GAME_COUNT].Value + 1;

                        // This menu is popped before the lobby is pushed, so the lobby takes its
                        // place on the stack.
                        parent.Pop();
                        parent.Push(new LobbyState(parent, session,
                            (PuckType)session.SessionProperties[(int)NSPropertyIndex.PUCK_TYPE].Value,
                            (NSSurfaceType)session.SessionProperties[(int)NSPropertyIndex.SURFACE_TYPE].Value,
                            gameCount, scoreLimit));
                    }
                    catch (Exception e)
                    {
                        // The message box appears only while the Guide is hidden. A failure to
                        // show it is swallowed, and the joined profiles stay, so Start can be
                        // tried again.
                        if (!Guide.IsVisible)
                        {
                            try
                            {
                                Guide.BeginShowMessageBox("Error",
                                    "Could not join session: it may be full or closed. " + e.Message,
                                    new string[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
                            }
                            catch { }
                        }
                    }
                    break;
            }
        }
    }
}
