/*
 * Builds the menu that sets up a new match: puck, match length, goal limit, surface and, for
 * player matches only, public or friends-only visibility. CreateMenu fills menuOption at fixed
 * indexes: 0 puck, 1 match length, 2 goal limit, 3 surface and 4 visibility. The constructor
 * expects those rows to exist once the base constructor returns, and trims the visibility row for
 * other session types. MenuSelected stores each row's selected index in the session properties,
 * creates the session and pushes the lobby with the decoded match length and goal limit; every
 * failure ends in an error message box instead.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace Glide
{
    public class CreateGameState : BaseMenuState
    {

        /// <summary>
        /// The chosen session kind decides two things: whether the visibility row exists and which
        /// kind of session MenuSelected creates.
        /// </summary>
        private NetworkSessionType sessionType;
        /// <summary>
        /// Signed-in gamers passed straight to NetworkSession.Create as the local players of the
        /// new session.
        /// </summary>
        private List<SignedInGamer> gamers;

        public CreateGameState(StateManager newParent, NetworkSessionType newSessionType, List<SignedInGamer> newGamers)
            : base(newParent)
        {
            sessionType = newSessionType;
            gamers = newGamers;

            // Without a visibility choice every item moves up one slot: the title takes option 0's
            // place, and each option takes the next one's. The ascending order matters, since each
            // line reads the next option's position before that option is itself moved.
            if (sessionType != NetworkSessionType.PlayerMatch)
            {
                menuTitle.position = menuOption[0].position;
                menuOption[0].position = menuOption[1].position;
                menuOption[1].position = menuOption[2].position;
                menuOption[2].position = menuOption[3].position;
                menuOption[3].position = menuOption[4].position;
                // Only the cursor's depth is taken from the moved first row, lining it up with the
                // puck option.
                cursor.position.Z = menuOption[0].position.Z;
                // Shrinking the array drops the visibility row, so menuOption[4] must not be read
                // for these session types; MenuSelected reads it only for player matches.
                Array.Resize(ref menuOption, menuOption.Length - 1);
            }


            SetPresence(GamerPresenceMode.AtMenu);
        }

        /// <summary>
        /// Rows are created at the fixed indexes that MenuSelected and the constructor rely on.
        /// </summary>
        protected override void CreateMenu()
        {
            menuTitle = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, 
                "New Game", true, Color.Green), Constants.MENU_TITLE_POSITION, asset);

            menuOption = new MenuOption[5];
            // Trial players get three pucks and two surfaces; the full version adds the Glowing
            // Duck and two more surfaces. Because the selected index is stored as-is, the shared
            // choices keep the same index in both versions.
            if (Guide.IsTrialMode)
            {
                menuOption[0] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), new Texture2D[3]
                {
                   text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< Round Puck >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< Square Puck >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< \"The Duck\" >", true, Color.White),

                }, Constants.MENU_POSITION[0], asset);

                menuOption[3] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), new Texture2D[2]
                {
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< White Ice >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< Black Ice >", true, Color.White),
                }, Constants.MENU_POSITION[3], asset);
            }
            else
            {
                menuOption[0] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), new Texture2D[4]
                {
                   text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< Round Puck >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< Square Puck >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< \"The Duck\" >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< Glowing Duck >", true, Color.White),
                    
                }, Constants.MENU_POSITION[0], asset);

                menuOption[3] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), new Texture2D[4]
                {
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< White Ice >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< Black Ice >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< Sand Pit >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT,
                        Constants.MENU_OPTION_SIZE, "< Waterway >", true, Color.White),
                }, Constants.MENU_POSITION[3], asset);
            }

            // The selected index here is later cast to NSGameCount, so the order of these four
            // labels has to match that enum's values.
            menuOption[1] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), new Texture2D[4] {
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "< Single Game >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "< Best of 3 >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "< Best of 5 >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "< Best of 7 >", true, Color.White),
                }, Constants.MENU_POSITION[1], asset);

            // The selected index here is cast to NSScoreLimit, so these five labels must stay in
            // that enum's order.
            menuOption[2] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), new Texture2D[5] {
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "< 1 Goal Wins >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "< 3 Goals Win >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "< 5 Goals Win >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "< 10 Goals Win >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "< Free Play >", true, Color.White),
                }, Constants.MENU_POSITION[2], asset);

            menuOption[4] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), new Texture2D[2] {
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "< Public Game >", true, Color.White),
                    text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "< Friends Only >", true, Color.White),
                }, Constants.MENU_POSITION[4], asset);

            // All five rows are marked canSlide; each holds several labels shown between arrows.
            menuOption[0].canSlide = true;
            menuOption[1].canSlide = true;
            menuOption[2].canSlide = true;
            menuOption[3].canSlide = true;
            menuOption[4].canSlide = true;
        }

        /// <summary>
        /// Runs when the player confirms. The outer try covers property setup and session creation,
        /// so a throw from NetworkSession.Create becomes an error box rather than leaving the
        /// handler.
        /// </summary>
        protected override void MenuSelected(PlayerIndex newPlayer)
        {
            try
            {
                NetworkSession newSession;
                NetworkSessionProperties map = new NetworkSessionProperties();
                int gameCount = 0, scoreCount = 0;

                // The raw selected indexes are stored under the NSPropertyIndex keys; the lobby gets
                // the same values again, cast or decoded.
                map[(int)NSPropertyIndex.PUCK_TYPE] = menuOption[0].Selected();
                map[(int)NSPropertyIndex.GAME_COUNT] = menuOption[1].Selected();
                map[(int)NSPropertyIndex.SCORE_LIMIT] = menuOption[2].Selected();
                map[(int)NSPropertyIndex.SURFACE_TYPE] = menuOption[3].Selected();

                // Create the session

                if (sessionType == NetworkSessionType.PlayerMatch)
                {
                    // Friends only reserves 3 slots as private gamer slots, which XNA keeps for
                    // invited players; a public game reserves none. This is the only read of
                    // menuOption[4], which exists only for player matches.
                    if (menuOption[4].Selected() == (int)NSAvailability.FRIENDS)
                    {
                        newSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, gamers, Constants.MAX_PLAYERS, 3, map);
                    }
                    else
                    {
                        newSession = NetworkSession.Create(NetworkSessionType.PlayerMatch, gamers, Constants.MAX_PLAYERS, 0, map);
                    }
                }
                else if (sessionType == NetworkSessionType.SystemLink)
                {
                    // System link uses no private slots, and any other type falls through to a
                    // local session.
                    newSession = NetworkSession.Create(NetworkSessionType.SystemLink, gamers, Constants.MAX_PLAYERS, 0, map);
                }
                else
                {
                    newSession = NetworkSession.Create(NetworkSessionType.Local, gamers, Constants.MAX_PLAYERS, 0, map);
                }

                // A null session leads to the generic error box instead of the lobby.
                if (newSession != null)
                {
                    // Turns the goal-limit choice into the goals needed to win, with free play
                    // mapping to 0. For example, "< 5 Goals Win >" gives WIN_5 and scoreCount 5;
                    // an index matching no case keeps the starting 0.
                    switch ((NSScoreLimit)menuOption[2].Selected())
                    {
                        case NSScoreLimit.SUDDEN_DEATH:
                            scoreCount = 1;
                            break;
                        case NSScoreLimit.WIN_3:
                            scoreCount = 3;
                            break;
                        case NSScoreLimit.WIN_5:
                            scoreCount = 5;
                            break;
                        case NSScoreLimit.WIN_10:
                            scoreCount = 10;
                            break;
                        case NSScoreLimit.FREE_PLAY:
                            scoreCount = 0;
                            break;
                    }
                    // Stores the games a player must win, not the games played: best of n becomes
                    // (n + 1) / 2. So best of 3 gives 2 and best of 7 gives 4.
                    switch ((NSGameCount)menuOption[1].Selected())
                    {
                        case NSGameCount.SINGLE_GAME:
                            gameCount = 1;
                            break;
                        case NSGameCount.BEST_OF_3:
                            gameCount = 2;
                            break;
                        case NSGameCount.BEST_OF_5:
                            gameCount = 3;
                            break;
                        case NSGameCount.BEST_OF_7:
                            gameCount = 4;
                            break;
                    }

                    // The lobby receives the open session, the puck and surface casts, and the two
                    // decoded counts.
                    parent.Push(new LobbyState(parent, newSession, (PuckType)menuOption[0].Selected(),
                        (NSSurfaceType)menuOption[3].Selected(), gameCount, scoreCount));
                }
                else if (!Guide.IsVisible)
                {
                     // A message box is started only while the Guide is closed, and the inner try
                     // swallows anything BeginShowMessageBox throws, so reporting the error never
                     // throws out of this handler.
                     try
                    {
                        Guide.BeginShowMessageBox("Unknown Error", "Could not create network session.",
                             new String[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
                     }
                     catch { }
                }
            }
            catch (Exception e)
            {
                // The exception text is appended to the message, guarded the same way as the
                // null-session case.
                if (!Guide.IsVisible)
                {
                    try
                    {
                        Guide.BeginShowMessageBox("Error", "Could not create session: " + e.Message,
                             new String[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
                    }
                    catch { }
                }
            }

        }
    }
}
