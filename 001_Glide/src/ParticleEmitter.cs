/*
 * Turns a moving point into a stream of evenly spaced particles. Each Update takes the distance
 * travelled since the last call and spends the elapsed time plus any leftover in fixed steps of
 * one emission interval. At each step it adds a particle at the interpolated point, carrying the
 * emitter's current velocity. Leftover time carries into the next call, so the rate holds across
 * uneven frame times.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Glide
{
    /// <summary>
    /// Helper class for emitting particles from a moving position.
    /// </summary>
    public class ParticleEmitter
    {
        ParticleSystem particleSystem;
        /// <summary>
        /// Seconds per particle: 100 particles per second gives 0.01. A rate of zero gives
        /// infinity, so no particle is ever emitted.
        /// </summary>
        float timeBetweenParticles;
        Vector3 previousPosition;

        float timeLeftOver;

        /// <summary>
        /// Constructs a new particle emitter object, for trailing a moving position.
        /// </summary>
        /// <param name="particleSystem"></param>
        /// <param name="particlesPerSecond">Number of paritcles per second to emit</param>
        /// <param name="initialPosition">The start point of the particle emitter tail.</param>
        public ParticleEmitter(ParticleSystem particleSystem,
                               float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;

            this.timeBetweenParticles = 1.0f / particlesPerSecond;

            this.previousPosition = initialPosition;
        }

        /// <summary>
        /// Particle system updatemethod.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Update.</param>
        /// <param name="newPosition">The particle system's position.</param>
        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");

            // Work out how much time has passed since the previous update.
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A zero-length frame skips emission and avoids dividing by zero time, but the
            // position is still updated below.
            if (elapsedTime > 0)
            {
                // Work out the velocity of the particle emitter.
                Vector3 velocity = (newPosition - previousPosition) / elapsedTime;

                // Add up the time which has passed since the last update, plus however much
                // was left over from the previous update.
                float timeToSpend = timeLeftOver + elapsedTime;
                // currentTime starts negative so the first step lands where the previous update's
                // leftover ends. With an interval of 0.01, a leftover of 0.004 and 0.025 elapsed,
                // steps fall at 0.006 and 0.016, giving mu of 0.24 and 0.64, and 0.009 carries
                // over.
                float currentTime = -timeLeftOver;

                // Counter for looping over the time interval.
                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    // Work out the optimal position for this particle. This will produce
                    // evenly spaced particles regardless of the object speed, particle
                    // creation frequency, or game update rate.
                    float mu = currentTime / elapsedTime;

                    Vector3 position = Vector3.Lerp(previousPosition, newPosition, mu);

                    // Create the particle.
                    particleSystem.AddParticle(position, velocity);
                }

                // Store any time we didn't use, so it can be part of the next update.
                timeLeftOver = timeToSpend;
            }

            previousPosition = newPosition;
        }
    }
}
