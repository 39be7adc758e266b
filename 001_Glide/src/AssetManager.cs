/*
 * Loads every model, texture, cube map, video, shader and particle-settings asset through the
 * game's content manager in Initialize, then hands them out through typed getters keyed by the
 * integer ASSET_ constants. Each constant is served by exactly one getter: passing an ID to the
 * wrong getter, or an unknown ID, returns null instead of throwing. Every getter returns the same
 * stored instance each time, so all callers share it and any change one caller makes, such as
 * setting effect parameters, is seen by the others. Because nothing is loaded until Initialize
 * runs, every getter returns null before then.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Glide
{
    /// <summary>
    /// A component that loads and holds game assets.
    /// </summary>
    public class AssetManager : GameComponent, IAssetInterface
    {
        /// <summary>
        /// Constants identifying all assets to load and their order.
        /// </summary>
        public const int ASSET_PUCK_ROUND = 0;
        /// <summary>
        /// IDs are plain ints running from 0 to 56 with no gaps or repeats, so any int can reach
        /// the getters; the numeric values only act as lookup keys and are independent of the order
        /// in which Initialize loads the assets.
        /// </summary>
        public const int ASSET_PUCK_SQUARE = 1;
        public const int ASSET_PUCK_DUCK = 2;
        public const int ASSET_SHIELD_SMALL = 3;
        public const int ASSET_SHIELD_LARGE = 4;
        public const int ASSET_RAIL_SCORE = 5;
        public const int ASSET_RAIL_NO_SCORE = 6;
        public const int ASSET_TABLE = 7;
        public const int ASSET_SURFACE = 8;
        public const int ASSET_ROOM = 9;
        public const int ASSET_SCORE = 10;
        public const int ASSET_MALLET = 11;
        public const int ASSET_MENU = 12;
        public const int ASSET_BLOCK = 13;
        public const int ASSET_SURFACE_WHITE = 14;
        public const int ASSET_SURFACE_BLACK = 15;
        public const int ASSET_TABLE_TEXTURE = 16;
        public const int ASSET_BORDER_TEXTURE = 17;
        public const int ASSET_INSTRUCTIONS = 18;
        public const int ASSET_INSTRUCTIONS_1 = 19;
        public const int ASSET_INSTRUCTIONS_2 = 20;
        public const int ASSET_INSTRUCTIONS_3 = 21;
        public const int ASSET_INSTRUCTIONS_4 = 22;
        public const int ASSET_INSTRUCTIONS_5 = 23;
        public const int ASSET_INSTRUCTIONS_6 = 24;
        public const int ASSET_INSTRUCTIONS_7 = 25;
        public const int ASSET_INSTRUCTIONS_8 = 26;
        public const int ASSET_BORDER = 27;
        public const int ASSET_CREDITS = 28;
        public const int ASSET_TITLE = 29;
        public const int ASSET_FARSEER = 30;
        public const int ASSET_QUIT = 31;
        public const int ASSET_CANCEL = 32;
        public const int ASSET_READY = 33;
        public const int ASSET_RESET = 34;
        public const int ASSET_PUCK_GLOW_DUCK = 35;
        public const int ASSET_START = 36;
        public const int ASSET_MENU_EFFECT = 37;
        public const int ASSET_MASK = 38;
        /// <summary>
        /// Instruction pages 9 and 10 sit at 39 and 40, not after page 8, so offset arithmetic only
        /// reaches pages 1 to 8: ASSET_INSTRUCTIONS_1 + 8 is 27, which is ASSET_BORDER, a model,
        /// and LoadTexture returns null for it.
        /// </summary>
        public const int ASSET_INSTRUCTIONS_9 = 39;
        public const int ASSET_INSTRUCTIONS_10 = 40;
        public const int ASSET_GLIDE = 41;
        public const int ASSET_PURCHASE = 42;
        public const int ASSET_LOGO = 43;
        public const int ASSET_LOGO_ALPHA = 44;
        public const int ASSET_BLOCK_PARTICLE_SETTINGS = 45;
        public const int ASSET_PARTICLE_EFFECT = 46;
        public const int ASSET_BLOCK_PARTICLE_TEXTURE = 47;
        public const int ASSET_SURFACE_SAND = 48;
        public const int ASSET_WATER_SURFACE = 49;
        public const int ASSET_SAND_PARTICLE_SETTINGS = 50;
        public const int ASSET_SAND_PARTICLE_TEXTURE = 51;
        public const int ASSET_WATER_PARTICLE_SETTINGS = 52;
        public const int ASSET_WATER_PARTICLE_TEXTURE = 53;
        public const int ASSET_WATER_EFFECT = 54;
        public const int ASSET_WATER_WAVES = 55;
        /// <summary>
        /// The highest ID is 56; adding an asset means a new unique constant, a field, a load call
        /// in Initialize and a case in the getter for its type.
        /// </summary>
        public const int ASSET_WATER_MAP = 56;


        /// <summary>
        /// One field per ID holds the loaded instance; each stays null until Initialize assigns it.
        /// </summary>
        private Model puckRound;
        private Model puckSquare;
        private Model puckDuck;
        private Model puckGlowDuck;
        private Model shieldSmall;
        private Model shieldLarge;
        private Model railScore;
        private Model railNoScore;
        private Model table;
        private Model surface;
        private Model waterSurface;
        private Model room;
        private Model score;
        private Model mallet;
        private Model menu;
        private Model instructions;
        private Model border;
        /// <summary>
        /// Particle settings are served only by LoadParticle, separately from the particle textures
        /// and the particle effect that go with them.
        /// </summary>
        private ParticleSettings blockSettings;
        private ParticleSettings sandSettings;
        private ParticleSettings waterSettings;
        /// <summary>
        /// The only instanced model; it is served by LoadInstancedModel rather than LoadModel and
        /// needs an extra per-device setup step after loading.
        /// </summary>
        private InstancedModel block;
        private Texture2D surfaceWhite;
        private Texture2D surfaceBlack;
        private Texture2D surfaceSand;
        private Texture2D borderTexture;
        private Texture2D tableTexture;
        private Texture2D instructions1;
        private Texture2D instructions2;
        private Texture2D instructions3;
        private Texture2D instructions4;
        private Texture2D instructions5;
        private Texture2D instructions6;
        private Texture2D instructions7;
        private Texture2D instructions8;
        private Texture2D instructions9;
        private Texture2D instructions10;
        private Texture2D credits;
        private Texture2D title;
        private Texture2D farseer;
        private Texture2D quit;
        private Texture2D cancel;
        private Texture2D ready;
        private Texture2D reset;
        private Texture2D start;
        private Texture2D mask;
        private Texture2D glide;
        private Texture2D purchase;
        private Texture2D blockParticle;
        private Texture2D sandParticle;
        private Texture2D waterParticle;
        private Texture2D waterWaves;
        /// <summary>
        /// The only cube texture, served by LoadTextureCube, so it cannot be fetched through
        /// LoadTexture.
        /// </summary>
        private TextureCube waterMap;
        private Effect menuEffect;
        private Effect particleEffect;
        private Effect waterEffect;
        /// <summary>
        /// Both videos are served only by LoadVideo.
        /// </summary>
        private Video logo;
        private Video logoAlpha;

        /// <summary>
        /// Loads nothing; the component holds no assets until Initialize runs.
        /// </summary>
        public AssetManager(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Load all the assets.
        /// </summary>
        public override void Initialize()
        {
            // Names are relative to the content root and carry no file extension; a missing or
            // mismatched asset makes Load throw, which aborts Initialize before base.Initialize
            // runs and leaves later fields null.
            blockSettings = Game.Content.Load<ParticleSettings>("Particles\\ExplodeSettings");
            sandSettings = Game.Content.Load<ParticleSettings>("Particles\\SandSettings");
            waterSettings = Game.Content.Load<ParticleSettings>("Particles\\WaterSettings");
            puckRound = Game.Content.Load<Model>("Models\\round-puck");
            puckSquare = Game.Content.Load<Model>("Models\\square-puck");
            puckDuck = Game.Content.Load<Model>("Models\\ducky");
            puckGlowDuck = Game.Content.Load<Model>("Models\\ducky-glow");
            shieldSmall = Game.Content.Load<Model>("Models\\sm-shield");
            shieldLarge = Game.Content.Load<Model>("Models\\lg-shield");
            railScore = Game.Content.Load<Model>("Models\\rails2");
            railNoScore = Game.Content.Load<Model>("Models\\rails3");
            table = Game.Content.Load<Model>("Models\\table");
            surface = Game.Content.Load<Model>("Models\\surfaceModel");
            waterSurface = Game.Content.Load<Model>("Models\\waterSurface");
            room = Game.Content.Load<Model>("Models\\room");
            score = Game.Content.Load<Model>("Models\\7-segment");
            mallet = Game.Content.Load<Model>("Models\\malletModel");
            menu = Game.Content.Load<Model>("Models\\option");
            instructions = Game.Content.Load<Model>("Models\\instructions");
            border = Game.Content.Load<Model>("Models\\border");
            // The block must be initialized with the graphics device right after loading and
            // before any use, so this step relies on Game.GraphicsDevice already existing when
            // this component is initialized.
            block = Game.Content.Load<InstancedModel>("Models\\block");
            // Call InstancedModel Initialize
            block.Initialize(Game.GraphicsDevice);
            // The three surface textures, ASSET_SURFACE_WHITE, ASSET_SURFACE_BLACK and
            // ASSET_SURFACE_SAND, are separate textures, while the surface geometry itself is the
            // ASSET_SURFACE model.
            surfaceWhite = Game.Content.Load<Texture2D>("Textures\\surface");
            surfaceBlack = Game.Content.Load<Texture2D>("Textures\\surface2");
            surfaceSand = Game.Content.Load<Texture2D>("Textures\\surface3");
            tableTexture = Game.Content.Load<Texture2D>("Textures\\wood");
            borderTexture = Game.Content.Load<Texture2D>("Textures\\text-border");
            instructions1 = Game.Content.Load<Texture2D>("Textures\\instructions-1");
            instructions2 = Game.Content.Load<Texture2D>("Textures\\instructions-2");
            instructions3 = Game.Content.Load<Texture2D>("Textures\\instructions-3");
            instructions4 = Game.Content.Load<Texture2D>("Textures\\instructions-4");
            instructions5 = Game.Content.Load<Texture2D>("Textures\\instructions-5");
            instructions6 = Game.Content.Load<Texture2D>("Textures\\instructions-6");
            instructions7 = Game.Content.Load<Texture2D>("Textures\\instructions-7");
            instructions8 = Game.Content.Load<Texture2D>("Textures\\instructions-8");
            instructions9 = Game.Content.Load<Texture2D>("Textures\\instructions-9");
            instructions10 = Game.Content.Load<Texture2D>("Textures\\instructions-10");
            credits = Game.Content.Load<Texture2D>("Textures\\credits-1");
            title = Game.Content.Load<Texture2D>("Textures\\title");
            farseer = Game.Content.Load<Texture2D>("Textures\\farseer");
            quit = Game.Content.Load<Texture2D>("Textures\\back-button");
            cancel = Game.Content.Load<Texture2D>("Textures\\b-button");
            ready = Game.Content.Load<Texture2D>("Textures\\a-button");
            reset = Game.Content.Load<Texture2D>("Textures\\y-button");
            start = Game.Content.Load<Texture2D>("Textures\\start-button");
            mask = Game.Content.Load<Texture2D>("Textures\\instructions-mask");
            glide = Game.Content.Load<Texture2D>("Textures\\glide");
            purchase = Game.Content.Load<Texture2D>("Textures\\purchase");
            blockParticle = Game.Content.Load<Texture2D>("Textures\\explode");
            sandParticle = Game.Content.Load<Texture2D>("Textures\\dust");
            waterParticle = Game.Content.Load<Texture2D>("Textures\\spray");
            waterWaves = Game.Content.Load<Texture2D>("Textures\\waves");
            // The requested type must match the built content, so this asset is loaded as a
            // TextureCube and not a Texture2D.
            waterMap = Game.Content.Load<TextureCube>("Textures\\cubemap");
            // The logo and its alpha counterpart are loaded as two separate videos.
            logo = Game.Content.Load<Video>("Videos\\logo");
            logoAlpha = Game.Content.Load<Video>("Videos\\logo-alpha");
            // Effects are loaded once and shared, so parameters set by one user stay in place for
            // the next until they are overwritten.
            menuEffect = Game.Content.Load<Effect>("Shaders\\MenuEffect");
            particleEffect = Game.Content.Load<Effect>("Shaders\\ParticleEffect");
            waterEffect = Game.Content.Load<Effect>("Shaders\\WaterEffect");
            // Called last, so the component counts as initialized only after every asset has
            // loaded.
            base.Initialize();
        }

        /// <summary>
        /// Fetch the particle settings referenced by ASSET_? constants. 
        /// </summary>
        public ParticleSettings LoadParticle(int assetID)
        {
            // Only IDs 45, 50 and 52 match; every other ID, including the particle texture and
            // effect IDs, returns null.
            switch (assetID)
            {
                case ASSET_BLOCK_PARTICLE_SETTINGS:
                    return blockSettings;
                case ASSET_SAND_PARTICLE_SETTINGS:
                    return sandSettings;
                case ASSET_WATER_PARTICLE_SETTINGS:
                    return waterSettings;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Fetch the model referenced by the ASSET_? constants
        /// </summary>
        /// <param name="assetID">Model to fetch.</param>
        public Model LoadModel(int assetID)
        {
            // Case order does not matter because the IDs are distinct; for example
            // ASSET_PUCK_GLOW_DUCK (35) and ASSET_WATER_SURFACE (49) are models even though their
            // neighbouring IDs are not. ASSET_BLOCK (13) is not handled here and returns null.
            switch (assetID)
            {
                case ASSET_PUCK_ROUND:
                    return puckRound;
                case ASSET_PUCK_SQUARE:
                    return puckSquare;
                case ASSET_PUCK_DUCK:
                    return puckDuck;
                case ASSET_PUCK_GLOW_DUCK:
                    return puckGlowDuck;
                case ASSET_SHIELD_SMALL:
                    return shieldSmall;
                case ASSET_SHIELD_LARGE:
                    return shieldLarge;
                case ASSET_RAIL_SCORE:
                    return railScore;
                case ASSET_RAIL_NO_SCORE:
                    return railNoScore;
                case ASSET_TABLE:
                    return table;
                case ASSET_WATER_SURFACE:
                    return waterSurface;
                case ASSET_SURFACE:
                    return surface;
                case ASSET_ROOM:
                    return room;
                case ASSET_SCORE:
                    return score;
                case ASSET_MALLET:
                    return mallet;
                case ASSET_MENU:
                    return menu;
                case ASSET_INSTRUCTIONS:
                    return instructions;
                case ASSET_BORDER:
                    return border;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Get the cube map texture referenced by the ASSET_? constants
        /// </summary>
        public TextureCube LoadTextureCube(int assetID)
        {
            // Only ASSET_WATER_MAP (56) matches; any other ID returns null.
            if (assetID == ASSET_WATER_MAP)
            {
                return waterMap;
            }
            return null;
        }
        /// <summary>
        /// Fetch the texture referenced by ASSET_? constant
        /// </summary>
        /// <param name="assetID">Texture to fetch.</param>
        public Texture2D LoadTexture(int assetID)
        {
            // Covers every Texture2D ID; model IDs fall through to null, so
            // LoadTexture(ASSET_MALLET), which is ID 11, returns null.
            switch (assetID)
            {
                case ASSET_SURFACE_WHITE:
                    return surfaceWhite;
                case ASSET_SURFACE_BLACK:
                    return surfaceBlack;
                case ASSET_SURFACE_SAND:
                    return surfaceSand;
                case ASSET_TABLE_TEXTURE:
                    return tableTexture;
                case ASSET_BORDER_TEXTURE:
                    return borderTexture;
                case ASSET_INSTRUCTIONS_1:
                    return instructions1;
                case ASSET_INSTRUCTIONS_2:
                    return instructions2;
                case ASSET_INSTRUCTIONS_3:
                    return instructions3;
                case ASSET_INSTRUCTIONS_4:
                    return instructions4;
                case ASSET_INSTRUCTIONS_5:
                    return instructions5;
                case ASSET_INSTRUCTIONS_6:
                    return instructions6;
                case ASSET_INSTRUCTIONS_7:
                    return instructions7;
                case ASSET_INSTRUCTIONS_8:
                    return instructions8;
                case ASSET_INSTRUCTIONS_9:
                    return instructions9;
                case ASSET_INSTRUCTIONS_10:
                    return instructions10;
                case ASSET_CREDITS:
                    return credits;
                case ASSET_TITLE:
                    return title;
                case ASSET_FARSEER:
                    return farseer;
                case ASSET_QUIT:
                    return quit;
                case ASSET_CANCEL:
                    return cancel;
                case ASSET_READY:
                    return ready;
                case ASSET_RESET:
                    return reset;
                case ASSET_START:
                    return start;
                case ASSET_MASK:
                    return mask;
                case ASSET_GLIDE:
                    return glide;
                case ASSET_PURCHASE:
                    return purchase;
                case ASSET_BLOCK_PARTICLE_TEXTURE:
                    return blockParticle;
                case ASSET_SAND_PARTICLE_TEXTURE:
                    return sandParticle;
                case ASSET_WATER_PARTICLE_TEXTURE:
                    return waterParticle;
                case ASSET_WATER_WAVES:
                    return waterWaves;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Get the block instanced model object.
        /// </summary>
        public InstancedModel LoadInstancedModel(int assetID)
        {
            // Only ASSET_BLOCK (13) matches; any other ID returns null.
            if (assetID == ASSET_BLOCK)
            {
                return block;
            }
            return null;
        }

        /// <summary>
        /// Get the videos.
        /// </summary>
        public Video LoadVideo(int assetID)
        {
            // Only ASSET_LOGO (43) and ASSET_LOGO_ALPHA (44) match; any other ID returns null.
            switch (assetID)
            {
                case ASSET_LOGO:
                    return logo;
                case ASSET_LOGO_ALPHA:
                    return logoAlpha;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Get teh effects
        /// </summary>
        public Effect LoadEffect(int assetID)
        {
            // Only IDs 37, 46 and 54 match; any other ID returns null.
            switch (assetID)
            {
                case ASSET_MENU_EFFECT:
                    return menuEffect;
                case ASSET_PARTICLE_EFFECT:
                    return particleEffect;
                case ASSET_WATER_EFFECT:
                    return waterEffect;
                default:
                    return null;
            }
        }

        /// <summary>
        /// No per-frame work; assets stay loaded for the whole lifetime of the component.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
} // namespace Glide
