/*
 * Contract for loading content by integer asset ID: models, instanced models, 2D and cube
 * textures, effects, videos and particle settings, so callers depend on it rather than on a
 * concrete loader.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Glide {
    // interface for loading assets
    public interface IAssetInterface {
        Model LoadModel(int assetID);
        InstancedModel LoadInstancedModel(int assetID);
        Texture2D LoadTexture(int assetID);
        TextureCube LoadTextureCube(int assetID);
        Effect LoadEffect(int assetID);
        Microsoft.Xna.Framework.Media.Video LoadVideo(int assetID);
        ParticleSettings LoadParticle(int assetID);
    }
}
