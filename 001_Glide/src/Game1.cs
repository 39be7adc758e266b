using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Glide
{
    /// <summary>
    /// The game: the graphics device, the managers as components and services, and the
    /// state manager last, since its Initialize starts the first state.
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        ParticleSystem particle;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            InputManager input = new InputManager(this);
            Components.Add(input);
            Services.AddService(typeof(IInputInterface), input);

            AudioManager audio = new AudioManager(this);
            Components.Add(audio);
            Services.AddService(typeof(IAudioInterface), audio);

            AssetManager asset = new AssetManager(this);
            Components.Add(asset);
            Services.AddService(typeof(IAssetInterface), asset);

            TextManager text = new TextManager(this);
            Components.Add(text);
            Services.AddService(typeof(ITextInterface), text);

            particle = new ParticleSystem(this);
            Components.Add(particle);
            Services.AddService(typeof(IParticleInterface), particle);

            Components.Add(new GamerServicesComponent(this));
            Components.Add(new StateManager(this));
        }

        protected override void LoadContent()
        {
            // The particle system fails until it has settings: it starts with the block glow
            IAssetInterface asset = (IAssetInterface)Services.GetService(typeof(IAssetInterface));
            particle.LoadSettings(asset.LoadEffect(AssetManager.ASSET_PARTICLE_EFFECT),
                asset.LoadParticle(AssetManager.ASSET_BLOCK_PARTICLE_SETTINGS),
                asset.LoadTexture(AssetManager.ASSET_BLOCK_PARTICLE_TEXTURE));
        }
    }
}
