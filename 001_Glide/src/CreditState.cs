/*
 * Shows a credits panel below the menu title as the screen's only menu entry, with the cursor
 * hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Glide
{
    public class CreditState : BaseMenuState
    {
        public CreditState(StateManager newParent)
            :base(newParent)
        {
            // -1 matches no index in menuOption, so no entry starts as the current one.
            currentMenu = -1;

            SetPresence(GamerPresenceMode.WatchingCredits);
        }

        protected override void CreateMenu()
        {
            menuTitle = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), asset.LoadTexture(AssetManager.ASSET_GLIDE),
                Constants.MENU_TITLE_POSITION, asset);
            menuOption = new MenuOption[1];

            // credits
            menuOption[0] = new MenuOption(asset.LoadModel(AssetManager.ASSET_INSTRUCTIONS),
                asset.LoadTexture(AssetManager.ASSET_CREDITS), Constants.INSTRUCTION_POSITION, asset);
        }

        protected override bool ShowCursor()
        {
            return false;
        }

        /// <summary>
        /// Empty overrides make all four directions do nothing, leaving the credits panel fixed in
        /// place.
        /// </summary>
        protected override void MenuLeft()
        {
        }
        protected override void MenuRight()
        {
        }
        protected override void MenuUp()
        {
        }
        protected override void MenuDown()
        {
        }
    }
}
