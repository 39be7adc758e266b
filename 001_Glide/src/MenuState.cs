/*
 * Two menu screens built on BaseMenuState. Each CreateMenu fills menuTitle and the menuOption
 * array with MenuOption items made from the menu model, a text or image texture and a screen
 * position. MenuSelected then maps the selected index currentMenu to a new state pushed onto the
 * parent StateManager. The network menu picks between creating and joining Live or Link games, and
 * the main menu branches to local play, the network menu, Puckbreaker, instructions, credits and
 * buy or exit. Trial mode from Guide decides where some entries lead and which item fills the main
 * menu's last slot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Glide
{
    /// <summary>
    /// Sub-menu pushed by the main menu's second entry.
    /// </summary>
    public class NetworkMenuState : BaseMenuState
    {
        public NetworkMenuState(StateManager newParent)
            : base(newParent)
        {
            SetPresence(GamerPresenceMode.AtMenu);
        }

        protected override void CreateMenu()
        {
            // The title takes the first list position, so the four options use MENU_POSITION[1]
            // through [4].
            menuTitle = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Net Game", true, Color.Green),
                Constants.MENU_POSITION[0], asset);

            // Array order is selection order: index n here must match case n in MenuSelected.
            menuOption = new MenuOption[4];

            //create the menu structure (title, options)

            menuOption[0] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "New Live Game", true, Color.White),
                Constants.MENU_POSITION[1], asset);

            menuOption[1] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Join Live Game", true, Color.White),
                Constants.MENU_POSITION[2], asset);

            menuOption[2] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "New Link Game", true, Color.White),
                Constants.MENU_POSITION[3], asset);

            menuOption[3] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Join Link Game", true, Color.White),
                Constants.MENU_POSITION[4], asset);

        }

        protected override void MenuSelected(PlayerIndex newPlayer)
        {
            // A selection is ignored while the Guide overlay is showing.
            if (Guide.IsVisible == false)
            {
                switch (currentMenu)
                {
                    case (0):
                        {
                            // In trial mode both Live entries lead to the purchase menu, which is
                            // given this menu as well as the parent.
                            if (Guide.IsTrialMode == true)
                            {
                                parent.Push(new PurchaseMenuState(parent, this));
                            }
                            else
                            {
                                parent.Push(new PlayerMenuState(parent, GameType.LIVE));
                            }

                            break;
                        }
                    case (1):
                        {
                            if (Guide.IsTrialMode == true)
                            {
                                parent.Push(new PurchaseMenuState(parent, this));
                            }
                            else
                            {
                                parent.Push(new PlayerMenuState(parent, GameType.LIVE_FIND));
                            }

                            break;
                        }
                    case (2):
                        {
                            // Link entries have no trial check and open the player menu directly.
                            parent.Push(new PlayerMenuState(parent, GameType.LINK));
                            break;
                        }
                    case (3):
                        {
                            parent.Push(new PlayerMenuState(parent, GameType.LINK_FIND));
                            break;
                        }
                    default:
                        break;
                }
            }
        }
    }

    public class MainMenuState : BaseMenuState
    {
        /// <summary>
        /// Two prebuilt items that share slot 5; only one of them is in menuOption[5] at a time.
        /// </summary>
        private MenuOption buyMenu;
        private MenuOption exitMenu;
        /// <summary>
        /// Trial state when slot 5 was last set, letting Update spot the end of trial mode.
        /// </summary>
        private bool trial;

        public MainMenuState(StateManager newParent) : base(newParent)
        {
            SetPresence(GamerPresenceMode.AtMenu);
        }

        protected override void CreateMenu()
        {
            //create the title
            menuTitle = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                asset.LoadTexture(AssetManager.ASSET_GLIDE), Constants.MENU_TITLE_POSITION, asset);

            menuOption = new MenuOption[6];
            menuOption[0] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Local Game", true, Color.White),
                Constants.MENU_POSITION[0], asset);

            menuOption[1] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Net Game", true, Color.White),
                Constants.MENU_POSITION[1], asset);

            menuOption[2] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Puckbreaker", true, Color.White),
                Constants.MENU_POSITION[2], asset);

            menuOption[3] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Instructions", true, Color.White),
                Constants.MENU_POSITION[3], asset);

            menuOption[4] = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Credits", true, Color.White),
                Constants.MENU_POSITION[4], asset);

            exitMenu = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Exit", true, Color.White),
                Constants.MENU_POSITION[5], asset);

            buyMenu = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU),
                text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "Buy / Exit", true, Color.White),
                Constants.MENU_POSITION[5], asset);

            // Slot 5 is chosen from trial mode at build time: Buy / Exit during a trial, otherwise
            // Exit.
            if (Guide.IsTrialMode == true)
            {
                menuOption[5] = buyMenu;
                trial = true;
            }
            else
            {
                menuOption[5] = exitMenu;
                trial = false;
            }
        }

        protected override void MenuSelected(PlayerIndex newPlayer)
        {
            switch (currentMenu)
            {
                case (0):
                    {
                        parent.Push(new PlayerMenuState(parent, GameType.LOCAL));
                        break;
                    }
                case (1):
                    {
                        parent.Push(new NetworkMenuState(parent));
                        break;
                    }
                case (2):
                    {
                        // Puckbreaker goes through a loading state that receives the player who
                        // made the choice.
                        parent.Push(new LoadingState(parent, newPlayer));
                        break;
                    }
                case (3):
                    {
                        parent.Push(new InstructionState(parent));
                        break;
                    }
                case (4):
                    {
                        parent.Push(new CreditState(parent));
                        break;
                    }
                case (5):
                    {
                        // Uses the live trial flag rather than whichever item sits in slot 5.
                        if (Guide.IsTrialMode == true)
                            parent.Push(new PurchaseMenuState(parent, this));
                        else
                            parent.Push(new ExitState(parent));
                        break;
                    }
                default:
                    break;
            }

        }

        protected override void MenuCancel()
        {
            // Cancel pushes nothing; it moves the selection to the last entry, index 5 for a
            // six-item menu, and snaps the cursor's Z to that item.
            currentMenu = menuOption.Length - 1;
            cursor.position.Z = menuOption[currentMenu].position.Z;
        }

        public override void Update(GameTime gameTime)
        {
            // Handles only the change from trial to full: slot 5 becomes Exit and trial is
            // cleared, so this block runs once.
            if ((Guide.IsTrialMode == false) && (trial))
            {
                trial = false;
                menuOption[5] = exitMenu;
            }

            // The swap happens before the base update in the same call.
            base.Update(gameTime);
        }
    }
}
