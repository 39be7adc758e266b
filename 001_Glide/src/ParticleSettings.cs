/*
 * The settings of one particle system, read from the content pipeline's XML: how many particles
 * live at once, how long they last, how they move, change colour and size, and how they blend.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Glide
{
    public class ParticleSettings
    {
        // Size of the particle pool.
        public int MaxParticles;

        // Life of a particle, lengthened at random by up to DurationRandomness of it.
        public TimeSpan Duration;
        public float DurationRandomness;

        // Share of the emitter's velocity a new particle keeps.
        public float EmitterVelocitySensitivity;

        // Random spread added to each new particle's velocity.
        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;
        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        // Pull on every particle, and its speed at the end of its life as a share of the start.
        public Vector3 Gravity;
        public float EndVelocity;

        // Each particle's colour is picked between these.
        public Color MinColor;
        public Color MaxColor;

        // Spin in radians a second.
        public float MinRotateSpeed;
        public float MaxRotateSpeed;

        // Size in pixels at birth and at death.
        public float MinStartSize;
        public float MaxStartSize;
        public float MinEndSize;
        public float MaxEndSize;

        // How the particles mix with the scene.
        public Blend SourceBlend;
        public Blend DestinationBlend;
    }
}
