/*
 * Keeps a fixed pool of point-sprite particles in a circular queue and draws them with an effect
 * that is given each particle's start position, velocity, random values and birth time, so the CPU
 * never moves a particle after adding it. LoadSettings must run first: it clones the effect,
 * allocates the particle array and vertex buffer, and pushes the settings into effect parameters.
 * AddParticle, UpdateSpray and UpdateGlow write new entries at the free end of the queue. Draw
 * uploads those entries, draws the live range and counts frames. Update ages particles out, first
 * to retired and then, after enough draws, to free.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Glide {
    /// <summary>
    /// GameComponent has no Draw, so Draw here is not an override and the owner must call it each
    /// frame; Update can be driven by the game's component list.
    /// </summary>
    public class ParticleSystem : GameComponent, IParticleInterface
    {
	#region Class members
	
        /// <summary>
        /// MaxParticles sizes the pool; the other values are pushed into the effect once by
        /// LoadParticleEffect.
        /// </summary>
        private ParticleSettings settings;
        /// <summary>
        /// This system's own clone of the effect, so setting its parameters leaves the caller's
        /// Effect untouched.
        /// </summary>
        private Effect particleEffect;
        /// <summary>
        /// Only the parameters changed per camera or per frame are cached; the fixed ones are set
        /// once in LoadParticleEffect and not kept.
        /// </summary>
        private EffectParameter effectViewParameter;
        private EffectParameter effectProjectionParameter;
        private EffectParameter effectViewportHeightParameter;
        private EffectParameter effectTimeParameter;
        /// <summary>
        /// CPU copy of every vertex, indexed the same as the buffer slots; Time holds the birth
        /// time in seconds while a particle is active and the draw count at retirement afterwards.
        /// </summary>
        private ParticleVertex[] particles;
        private DynamicVertexBuffer vertexBuffer;
        private VertexDeclaration vertexDeclaration;
        /// <summary>
        /// Queue boundaries in ring order retired, active, new, free: active to new is uploaded and
        /// drawn, new to free is written but not yet uploaded, free to retired is empty, and
        /// retired to active waits for the GPU to let go. Each index wraps to 0 at
        /// particles.Length.
        /// </summary>
        private int firstActiveParticle;
        private int firstNewParticle;
        private int firstFreeParticle;
        private int firstRetiredParticle;
        /// <summary>
        /// Seconds since the clock last restarted; particle ages are measured against it.
        /// </summary>
        private float currentTime;
        /// <summary>
        /// Draw calls since the counter last restarted, used to age retired particles.
        /// </summary>
        private int drawCounter;
        /// <summary>
        /// Static, so one generator is shared by every instance.
        /// </summary>
        private static Random random = new Random();
        private Texture2D texture;
	
        #endregion

	#region Construction and loading
	
        /// <summary>
        /// Allocates nothing; the rest of the class fails until LoadSettings has run.
        /// </summary>
        public ParticleSystem(Game game)
            : base(game)
        { }

        // loads the effect, settings and texture used to draw the particles
        public void LoadSettings(Effect effect, ParticleSettings settings, Texture2D texture) {
            // Settings and texture must be stored before ResetContent, which reads MaxParticles
            // and, through LoadParticleEffect, sets the texture parameter on this clone.
            particleEffect = effect.Clone(Game.GraphicsDevice);
            this.settings = settings;
            this.texture = texture;
            ResetContent();
            LoadParticleEffect();
        }

        protected void ResetContent()
        {
            // Replacing the array discards earlier particles; with MaxParticles of 100 there are
            // 100 slots, but AddParticle keeps one empty, so at most 99 are alive.
            particles = new ParticleVertex[settings.MaxParticles];
            LoadParticleEffect();

            vertexDeclaration = new VertexDeclaration(Game.GraphicsDevice, ParticleVertex.VertexElements);

            // The same ParticleVertex.SizeInBytes (32) per particle is the stride in SetSource and
            // AddNewParticlesToVertexBuffer; 100 particles need 3200 bytes.
            int vertexBufferSize = ParticleVertex.SizeInBytes * particles.Length;

            // WriteOnly because the CPU keeps its own copy in particles and never reads the buffer
            // back; Points because the buffer is drawn as a point list.
            vertexBuffer = new DynamicVertexBuffer(Game.GraphicsDevice,
                                                   vertexBufferSize, BufferUsage.WriteOnly |
                                                                     BufferUsage.Points);
        }

        /// <summary>
        /// The four per-frame parameters are only looked up here; all others are fixed for the life
        /// of the settings and set once.
        /// </summary>
        private void LoadParticleEffect() {
            EffectParameterCollection parameters = particleEffect.Parameters;
            
            effectViewParameter = parameters["View"];
            effectProjectionParameter = parameters["Projection"];
            effectViewportHeightParameter = parameters["ViewportHeight"];
            effectTimeParameter = parameters["CurrentTime"];

            EffectParameter durationParameter = parameters["Duration"];

            // Seconds, the same unit as currentTime and each particle's Time.
            durationParameter.SetValue((float) settings.Duration.TotalSeconds);

            EffectParameter durationRandomnessParameter = parameters["DurationRandomness"];

            durationRandomnessParameter.SetValue(settings.DurationRandomness);

            EffectParameter gravityParameter = parameters["Gravity"];

            gravityParameter.SetValue(settings.Gravity);

            EffectParameter endVelocityParameter = parameters["EndVelocity"];

            endVelocityParameter.SetValue(settings.EndVelocity);

            EffectParameter minColorParameter = parameters["MinColor"];

            minColorParameter.SetValue(settings.MinColor.ToVector4());

            EffectParameter maxColorParameter = parameters["MaxColor"];

            maxColorParameter.SetValue(settings.MaxColor.ToVector4());

            EffectParameter rotateSpeedParameter = parameters["RotateSpeed"];

            // Each range is packed as a (min, max) Vector2.
            rotateSpeedParameter.SetValue(new Vector2(settings.MinRotateSpeed,
                                                            settings.MaxRotateSpeed));

            EffectParameter startSizeParameter = parameters["StartSize"];

            startSizeParameter.SetValue(new Vector2(settings.MinStartSize,
                                                          settings.MaxStartSize));

            EffectParameter endSizeParameter = parameters["EndSize"];

            endSizeParameter.SetValue(new Vector2(settings.MinEndSize,
                                                        settings.MaxEndSize));

            // Set the particle texture onto the effect.

            EffectParameter textureParameter = parameters["Texture"];

            // The texture must already be stored, which LoadSettings does before calling
            // ResetContent.
            textureParameter.SetValue(texture);

            // Figure out which effect technique to use for this particle system.

            if ((settings.MinRotateSpeed == 0) && (settings.MaxRotateSpeed == 0))
                particleEffect.CurrentTechnique = particleEffect.Techniques["NonRotatingParticles"];
            else
                particleEffect.CurrentTechnique = particleEffect.Techniques["RotatingParticles"];
        }

	#endregion
	
        /// <summary>
        /// Throws ArgumentNullException on a null gameTime. Retiring runs before freeing, so
        /// particles retired this frame carry the current draw count and, with age 0, stay retired.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");

            // Example: at 60 frames per second each call adds about 0.0167.
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The particle system is organized into sets of particles in a circular queue:
            //      Active particles: still being drawn
            //      Retired particles: expired, waiting until the graphics card no longer uses them
            //      Free particles: ready to be reused
            RetireActiveParticles();
            // Once both passes have run, active equal to free means no particle holds a birth
            // time, so restarting currentTime changes no age; retired equal to active means no
            // particle holds a draw stamp, so drawCounter can restart.
            FreeRetiredParticles();

            // if no more active particles exist, restart the "clock"
            if (firstActiveParticle == firstFreeParticle)
                currentTime = 0;

            // if no retired particles remain, restart the draw counter
            if (firstRetiredParticle == firstActiveParticle)
                drawCounter = 0;
        }

        /// <summary>
        /// Helper for checking when active particles have reached the end of
        /// their life. It moves old particles from the active area of the queue
        /// to the retired section.
        /// </summary>
        private void RetireActiveParticles()
        {
            // Example: duration 2 s and currentTime 2.5; a particle born at 0.4 has age 2.1 and
            // retires, one born at 0.6 has age 1.9 and stops the loop.
            float particleDuration = (float)settings.Duration.TotalSeconds;

            // Only uploaded particles, active to new, are checked; entries not yet sent to the
            // buffer are never retired.
            while (firstActiveParticle != firstNewParticle) {
                // Is this particle old enough to retire?
                // ( currentime - initiation time ) >= duration
                float particleAge = currentTime - particles[firstActiveParticle].Time;

                if (particleAge < particleDuration) {
                    // the particles are added in order, so if this particle isn't old enough,
                    // none of the particles after it will be, either
                    return;
                }

                // remember the draw counter at the time this particle was retired
                particles[firstActiveParticle].Time = drawCounter;

                firstActiveParticle++;

                if (firstActiveParticle >= particles.Length)
                    firstActiveParticle = 0;
            }
        }

        /// <summary>
        /// Drops every particle at once by collapsing all four boundaries to slot 0; currentTime,
        /// drawCounter and the buffer are left alone, and the next particle is written at slot 0.
        /// </summary>
        public void Reset() {
            firstActiveParticle = 0;
            firstFreeParticle = 0;
            firstNewParticle = 0;
            firstRetiredParticle = 0;
        }

        /// <summary>
        /// Helper for checking when retired particles have been kept around long
        /// enough that we can be sure the graphics card is no longer using them.
        /// It moves old particles from the retired area of the queue to the free
        /// section.
        /// </summary>
        private void FreeRetiredParticles()
        {
            // If the Draw function has been called 3 or more times since a particle
            // was retired, it is free to re-use
            while (firstRetiredParticle != firstActiveParticle) {
                // Time holds the draw count stamped at retirement, so this is the number of Draw
                // calls since; stamped at 10 with the counter at 12 gives 2 and the particle
                // waits, at 13 it is freed.
                int age = drawCounter - (int) particles[firstRetiredParticle].Time;

                // this value must be higher than the number of buffers that
                // the graphics device is working with. assuming 2
                if (age < 3)
                    return;

                firstRetiredParticle++;

                if (firstRetiredParticle >= particles.Length)
                    firstRetiredParticle = 0;
            }
        }

        // draw particles in VertexBuffer
        public void Draw() {
            // make sure the graphics card still has the most recent buffer
            if (vertexBuffer.IsContentLost)
                vertexBuffer.SetData(particles);
            
            // upload particles added since the last draw
            if (firstNewParticle != firstFreeParticle)
                AddNewParticlesToVertexBuffer();
            
            // draw the active particles
            if (firstActiveParticle != firstFreeParticle) {
                // Set the particle rendering states
                SetParticleRenderStates(Game.GraphicsDevice.RenderState);
                
                // set the viewport height used to scale the point sizes
                effectViewportHeightParameter.SetValue(Game.GraphicsDevice.Viewport.Height);

                // set time as using a shader (HLSL) file.
                effectTimeParameter.SetValue(currentTime);

                // Set the particle vertex buffer to begin drawing the points.
                Game.GraphicsDevice.Vertices[0].SetSource(vertexBuffer, 0, ParticleVertex.SizeInBytes);
                // Stream source and declaration are both set before Begin so the points are read
                // with the particle vertex layout.
                Game.GraphicsDevice.VertexDeclaration = vertexDeclaration;

                particleEffect.Begin();
                // Each pass draws the whole live range, which includes particles uploaded earlier
                // in this same Draw.
                foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes) {
                    pass.Begin();

                        // draw the particles in the order they were added
                        if (firstActiveParticle < firstFreeParticle) {
                            // the active particles are contiguous in the buffer
                            Game.GraphicsDevice.DrawPrimitives(PrimitiveType.PointList,
                                                               firstActiveParticle,
                                                               firstFreeParticle - firstActiveParticle);
                        }
                        else {
                            // particles are wrapping:
                            // from active particle -> end
                            Game.GraphicsDevice.DrawPrimitives(PrimitiveType.PointList,
                                                               firstActiveParticle,
                                                               particles.Length - firstActiveParticle);

                            // from the start of the buffer -> first free
                            if (firstFreeParticle > 0) {
                                // Example: 100 slots, active 90 and free 10 draw slots 90 to 99
                                // above and 0 to 9 here.
                                Game.GraphicsDevice.DrawPrimitives(PrimitiveType.PointList, 
                                                                   0,
                                                                   firstFreeParticle);
                            }
                        }

                    pass.End();
                }

                particleEffect.End();

                // reset the particle rendering states
                ResetParticleRenderStates(Game.GraphicsDevice.RenderState);
            }
            
            // increment a counter that determines how long to keep a retired particle
            drawCounter++;
        }

        // helper function for updating the VertexBuffer(s)
        private void AddNewParticlesToVertexBuffer()
        {
            // Offsets are in bytes, so slot 95 starts at byte 3040.
            int stride = ParticleVertex.SizeInBytes;

            if (firstNewParticle < firstFreeParticle)
            {
                // NoOverwrite tells the driver these bytes are not in use by pending draws, so it
                // need not stall; the retire-then-wait-three-draws delay is what keeps reused
                // slots out of the GPU's hands.
                vertexBuffer.SetData(firstNewParticle * stride, particles, firstNewParticle, 
                    firstFreeParticle - firstNewParticle, stride, SetDataOptions.NoOverwrite);
            }
            else
            {
                // Wrapped case: with 100 slots, new 95 and free 5, slots 95 to 99 are uploaded
                // here and 0 to 4 below.
                vertexBuffer.SetData(firstNewParticle * stride, particles, firstNewParticle,
                        particles.Length - firstNewParticle, stride, SetDataOptions.NoOverwrite);

                if (firstFreeParticle > 0)
                {
                    vertexBuffer.SetData(0, particles, 0, firstFreeParticle, stride, 
                                        SetDataOptions.NoOverwrite);
                }
            }

            // Everything up to free is now uploaded, so these particles become drawable and can be
            // retired by Update.
            firstNewParticle = firstFreeParticle;
        }

        // helper function for adjusting RenderState settings
        private void SetParticleRenderStates(RenderState renderState)
        {
            // Point sprites draw each vertex as a textured square sized by the effect, capped here
            // at 256.
            renderState.PointSpriteEnable = true;
            renderState.PointSizeMax = 256;

            // should not change:
            renderState.AlphaBlendEnable = true;
            renderState.AlphaBlendOperation = BlendFunction.Add;

            // Blend factors come from the settings, so each particle system can choose its own
            // blending.
            renderState.SourceBlend = settings.SourceBlend;
            renderState.DestinationBlend = settings.DestinationBlend;

            // Alpha test Greater than reference 0 skips fully transparent pixels.
            renderState.AlphaTestEnable = true;
            renderState.AlphaFunction = CompareFunction.Greater;

            renderState.ReferenceAlpha = 0;

            // Depth testing stays on so the table hides particles behind it, but writes are off so
            // overlapping particles do not cut each other out.
            renderState.DepthBufferEnable = true;
            renderState.DepthBufferWriteEnable = false;
        }

        // helper function for restoring RenderState to work with models
        private void ResetParticleRenderStates(RenderState renderState)
        {
            // Turns off point sprites, blending and alpha test and restores depth writes; blend
            // factors, alpha function and point size keep the values the particles set.
            renderState.PointSpriteEnable = false;
            renderState.AlphaBlendEnable = false;
            renderState.AlphaTestEnable = false;
            renderState.DepthBufferWriteEnable = true;
        }

        /// <summary>
        /// Must follow LoadSettings, since the cached parameters are null until then; the values
        /// stay on the clone, so one call per camera change is enough.
        /// </summary>
        public void SetCamera(Matrix view, Matrix projection)
        {
            effectViewParameter.SetValue(view);
            effectProjectionParameter.SetValue(projection);
        }

        /// <summary>
        /// Adds a new particle to the system.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            // Figure out where in the circular queue to allocate the new particle.
            int nextFreeParticle = firstFreeParticle + 1;

            // With 100 slots, free at 99 gives next 0.
            if (nextFreeParticle >= particles.Length)
                nextFreeParticle = 0;
            // The ring is full when the slot after free would reach retired; the particle is then
            // dropped without notice, and this one empty slot is what tells a full ring from an
            // empty one.
            if (nextFreeParticle == firstRetiredParticle)
                return;

            // Emitter velocity is scaled first, so a sensitivity of 0 keeps only the random spread
            // added below.
            velocity *= settings.EmitterVelocitySensitivity;

            // Simple linear interpolation to adjust velocity
            float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity,
                                                       settings.MaxHorizontalVelocity,
                                                       (float)random.NextDouble());

            // Random radian value
            double horizontalVelocityAngle = random.NextDouble() * (MathHelper.Pi * 2);

            // Horizontal speed goes in a random direction on the XZ plane; speed 2 at angle π/2
            // adds about 0 to X and 2 to Z.
            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalVelocityAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalVelocityAngle);

            // Adjust the Y velocity
            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity,
                                                   settings.MaxVerticalVelocity,
                                                   (float)random.NextDouble());

            // Four random bytes stored with the particle for the effect to use.
            Color randomValues = new Color((byte)random.Next(255),
                                           (byte)random.Next(255),
                                           (byte)random.Next(255),
                                           (byte)random.Next(255));

            // Fill in the particle vertex structure.
            particles[firstFreeParticle].Position = position;
            particles[firstFreeParticle].Velocity = velocity;
            particles[firstFreeParticle].Random = randomValues;
            // Birth time in seconds, read back by RetireActiveParticles to compute age.
            particles[firstFreeParticle].Time = currentTime;

            // Advancing free last makes the written slot part of the new range, uploaded by the
            // next Draw.
            firstFreeParticle = nextFreeParticle;
        }

        /* Custom particle helper functions */
        public void UpdateSpray(int count, float radius, Vector2 position) {
            // Adds count particles with no emitter velocity on a ring of the given radius; any
            // beyond the free space are dropped by AddParticle.
            for (int i = 0; i < count; ++i) {
                AddParticle(RandomPointOnCircle(radius, position), Vector3.Zero);
            }
        }

        private Vector3 RandomPointOnCircle(float radius, Vector2 position) {
            double angle = random.NextDouble() * System.Math.PI * 2;
            float x = (float)System.Math.Cos(angle);
            float y = (float)System.Math.Sin(angle);

            // The 2D position's Y becomes world Z at height 0; radius 2, position (3, 4) and angle
            // 0 give (5, 0, 4).
            return new Vector3(position.X + x * radius, 0, position.Y + y * radius);
        }

        /// <summary>
        /// Places 2·countX + 2·countY particles on the outline of a rectangle centred on position,
        /// with half-widths sizeX along X and sizeY along Z; each pair is mirrored through the
        /// centre.
        /// </summary>
        public void UpdateGlow(int countX, int countY, Vector3 position, float sizeX, float sizeY) {
            // horizontal rendering of paricles
            for (int i = 0; i < countX; ++i) {
                // two particles, one each end with diffetent values
                float randomX = MathHelper.Lerp(-sizeX, sizeX, (float)random.NextDouble());
                // Example: sizeY 1 and randomX 0.3 put one particle at (0.3, 0, -1) and its
                // partner at (-0.3, 0, 1), both shifted by position.
                AddParticle(new Vector3(randomX, 0, -sizeY) + position, Vector3.Zero);
                AddParticle(new Vector3(-randomX, 0, sizeY) + position, Vector3.Zero);
            }

            // vertical rendering of particles
            for (int i = 0; i < countY; ++i) {
                // two particles, one each end with diffetent values
                float randomY = MathHelper.Lerp(-sizeY, sizeY, (float)random.NextDouble());
                // Side edges work the same way along Z, at x equal to sizeX and -sizeX.
                AddParticle(new Vector3(sizeX, 0, randomY) + position, Vector3.Zero);
                AddParticle(new Vector3(-sizeX, 0, -randomY) + position, Vector3.Zero);
            }

        }


    }
}
