/*
 * Shows a ten-page instruction viewer on the menu table, built from three parallel MenuOption
 * sequences: a heading, an instruction image and a page counter such as "3 / 10". CreateMenu loads
 * all of them up front and empties the ordinary option list, so there is nothing to select. Left
 * and right input step the three sequences together, which keeps them on the same index, while up
 * and down do nothing. Draw renders the three over the base menu screen inside a block with alpha
 * blending switched on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace Glide
{
    // Shows the instruction pages, which the player flips through left and right.
    public class InstructionState : BaseMenuState
    {
        /// <summary>
        /// Parallel sequences of ten textures each: entry n of titles, items and pages belongs to
        /// the same instruction page, so adding a page means adding one entry to all three and
        /// updating the "n / 10" labels.
        /// </summary>
        private MenuOption titles;
        private MenuOption items;
        private MenuOption pages;

        /// <summary>
        /// The constructor builds no visible content itself; it sets currentMenu and reports the
        /// Instructions presence, and the textures are built in the CreateMenu override.
        /// </summary>
        public InstructionState(StateManager newParent)
            : base(newParent)
        {
            currentMenu = -1; // For the infinite menu action

            SetPresence(GamerPresenceMode.Instructions);
        }

        // Construct the menu models and textures for all controls
        protected override void CreateMenu()
        {
            // Create the menu entry object
            menuTitle = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "", true, Color.Green), 
                Constants.MENU_TITLE_POSITION, asset);

            // Clear menu options, as infinite version doesn't need any
            menuOption = new MenuOption[0];

            // Create instruction items
            items = new MenuOption(asset.LoadModel(AssetManager.ASSET_INSTRUCTIONS), new Texture2D[] {
                 asset.LoadTexture(AssetManager.ASSET_INSTRUCTIONS_1), asset.LoadTexture(AssetManager.ASSET_INSTRUCTIONS_2), asset.LoadTexture(AssetManager.ASSET_INSTRUCTIONS_3), 
                 asset.LoadTexture(AssetManager.ASSET_INSTRUCTIONS_4), asset.LoadTexture(AssetManager.ASSET_INSTRUCTIONS_5), asset.LoadTexture(AssetManager.ASSET_INSTRUCTIONS_6), 
                 asset.LoadTexture(AssetManager.ASSET_INSTRUCTIONS_7), asset.LoadTexture(AssetManager.ASSET_INSTRUCTIONS_8),
                 asset.LoadTexture(AssetManager.ASSET_INSTRUCTIONS_9), asset.LoadTexture(AssetManager.ASSET_INSTRUCTIONS_10)},
                Constants.INSTRUCTION_POSITION, asset);

            // Create instruction pages
            pages = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), new Texture2D[] {
                 text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "1 / 10", true, Color.Green),
                 text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "2 / 10", true, Color.Green), 
                 text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "3 / 10", true, Color.Green),
                 text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "4 / 10", true, Color.Green), 
                 text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "5 / 10", true, Color.Green),
                 text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "6 / 10", true, Color.Green), 
                 text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "7 / 10", true, Color.Green),
                 text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "8 / 10", true, Color.Green),
                 text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "9 / 10", true, Color.Green),
                 text.CreateText(Constants.MENU_OPTION_WIDTH, Constants.MENU_OPTION_HEIGHT, Constants.MENU_OPTION_SIZE, "10 / 10", true, Color.Green)},
                Constants.MENU_POSITION[5], asset);

            // Create instruction titles
            titles = new MenuOption(asset.LoadModel(AssetManager.ASSET_MENU), new Texture2D[] {
                 text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Controls", true, Color.Green), 
                 text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Basics", true, Color.Green),
                 text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Basics", true, Color.Green), 
                 text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Basics", true, Color.Green),
                 text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Practice", true, Color.Green), 
                 text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Puckbreaker", true, Color.Green),
                 text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Puckbreaker", true, Color.Green), 
                 text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Puckbreaker", true, Color.Green),
                 text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Puckbreaker", true, Color.Green),
                 text.CreateText(Constants.MENU_TITLE_WIDTH, Constants.MENU_TITLE_HEIGHT, Constants.MENU_TITLE_SIZE, "Puckbreaker", true, Color.Green)},
                Constants.MENU_TITLE_POSITION, asset);

            // Only the instruction images are made slidable; the titles and page counters keep
            // whatever MenuOption sets by default.
            items.canSlide = true;
            items.mask = asset.LoadTexture(AssetManager.ASSET_MASK); //So any part off the table will slide away
        }

        // Draw the entire menu screen
        public override void Draw()
        {
            // Clear the previous screen
            base.Draw();

            // Enable transparency
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;

            // The three elements are drawn after base.Draw clears the screen and while alpha
            // blending is enabled, so the transparent parts of their textures blend over the
            // table.
            titles.Draw(viewMatrix, projMatrix, 1);
            items.Draw(viewMatrix, projMatrix, Vector3.One);
            pages.Draw(viewMatrix, projMatrix, 1);

            // Alpha blending is device state that persists between draws, so it is switched back
            // off here to keep it from affecting whatever is drawn next.
            graphics.GraphicsDevice.RenderState.AlphaBlendEnable = false;
        }

        // Don't show the cursor in the instructions; arrows should be enough
        protected override bool ShowCursor()
        {
            return false;
        }

        // Go to the previous screen
        protected override void MenuLeft()
        {
            // All three sequences step in one call so they stay on the same index; stepping only
            // some of them would pair a heading or page number with the wrong image.
            titles.Prev();
            pages.Prev();
            items.Prev();
        }

        // Go to the next screen
        protected override void MenuRight()
        {
            // Forward counterpart of MenuLeft, advancing all three sequences together.
            titles.Next();
            items.Next();
            pages.Next();
        }

        // Take no action on move up
        protected override void MenuUp()
        {

        }

        // Take no action on move down
        protected override void MenuDown()
        {

        }
    }
}
