/*
 * Contract that ParticleSystem implements: LoadSettings comes first; particles are then added
 * singly, as a ring spray or as a rectangular glow, SetCamera supplies the matrices, Reset empties
 * the pool and Draw renders and counts a frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// this interface will draw particles from dynamic or file based vertexbuffers and textures
namespace Glide {
    public interface IParticleInterface {
        void LoadSettings(Effect effect, ParticleSettings settings, Texture2D texture);

        void AddParticle(Vector3 position, Vector3 velocity);
        void UpdateSpray(int count, float radius, Vector2 position);
        void UpdateGlow(int countX, int countY, Vector3 position, float sizeX, float sizeY);

        void SetCamera(Matrix view, Matrix projection);
        void Reset();

        void Draw();
    }
} // ParticleInterface
