#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
#endregion

namespace Motoblast
{
    /// <summary>
    /// Base class of the particle systems. Particles are stored with their birth
    /// data in a ring of quads in a dynamic vertex buffer; the particle effect
    /// animates them on the GPU, so the CPU only adds and retires them.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        #region Fields

        /// <summary>
        /// Filled by the derived class in Initialize. MaxParticles must be final before the arrays
        /// are sized.
        /// </summary>
        ParticleSettings settings = new ParticleSettings();
        ContentManager content;

        Effect particleEffect;
        EffectParameter effectViewParameter;
        EffectParameter effectProjectionParameter;
        EffectParameter effectViewportScaleParameter;
        EffectParameter effectTimeParameter;

        // four vertices per particle
        ParticleVertex[] particles;
        DynamicVertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;

        // Ring buffer: active particles are being drawn, new ones are not yet
        // in the vertex buffer, free ones are unused, retired ones have expired
        // but may still be in use by the GPU for a few frames.
        int firstActiveParticle;
        int firstNewParticle;
        int firstFreeParticle;
        int firstRetiredParticle;

        float currentTime;
        int drawCounter;

        /// <summary>
        /// Shared by all particle systems.
        /// </summary>
        static Random random = new Random();

        #endregion

        #region Initialization

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
        }

        /// <summary>
        /// Lets a derived class fill in its settings.
        /// </summary>
        protected abstract void InitializeSettings(ParticleSettings settings);

        public override void Initialize()
        {
            InitializeSettings(settings);

            // Each particle is a quad of four vertices that share all data except Corner, which
            // the effect uses to spread the quad.
            particles = new ParticleVertex[settings.MaxParticles * 4];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                particles[i * 4 + 0].Corner = new Short2(-1, -1);
                particles[i * 4 + 1].Corner = new Short2(1, -1);
                particles[i * 4 + 2].Corner = new Short2(1, 1);
                particles[i * 4 + 3].Corner = new Short2(-1, 1);
            }

            base.Initialize();
        }

        /// <summary>
        /// Loads the effect and texture and creates the vertex and index buffers.
        /// </summary>
        protected override void LoadContent()
        {
            // the loaded effect is shared by the content manager, so each system clones it
            particleEffect = content.Load<Effect>(@"Effects\ParticleEffect").Clone();

            EffectParameterCollection parameters = particleEffect.Parameters;
            effectViewParameter = parameters["View"];
            effectProjectionParameter = parameters["Projection"];
            effectViewportScaleParameter = parameters["ViewportScale"];
            effectTimeParameter = parameters["CurrentTime"];

            // These effect values are fixed here, so later changes to settings do not reach the
            // GPU.
            parameters["Duration"].SetValue((float)settings.Duration.TotalSeconds);
            parameters["DurationRandomness"].SetValue(settings.DurationRandomness);
            parameters["Gravity"].SetValue(settings.Gravity);
            parameters["EndVelocity"].SetValue(settings.EndVelocity);
            parameters["MinColor"].SetValue(settings.MinColor.ToVector4());
            parameters["MaxColor"].SetValue(settings.MaxColor.ToVector4());
            parameters["RotateSpeed"].SetValue(new Vector2(settings.MinRotateSpeed, settings.MaxRotateSpeed));
            parameters["StartSize"].SetValue(new Vector2(settings.MinStartSize, settings.MaxStartSize));
            parameters["EndSize"].SetValue(new Vector2(settings.MinEndSize, settings.MaxEndSize));
            parameters["Texture"].SetValue(content.Load<Texture2D>(settings.TextureName));

            vertexBuffer = new DynamicVertexBuffer(GraphicsDevice, ParticleVertex.VertexDeclaration,
                settings.MaxParticles * 4, BufferUsage.WriteOnly);

            // Six indices per quad make triangles (0,1,2) and (0,2,3). The indices are 16-bit, so
            // MaxParticles * 4 must stay within 65536 for the ushort casts to hold.
            ushort[] indices = new ushort[settings.MaxParticles * 6];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                int v = i * 4;
                indices[i * 6 + 0] = (ushort)v;
                indices[i * 6 + 1] = (ushort)(v + 1);
                indices[i * 6 + 2] = (ushort)(v + 2);
                indices[i * 6 + 3] = (ushort)v;
                indices[i * 6 + 4] = (ushort)(v + 2);
                indices[i * 6 + 5] = (ushort)(v + 3);
            }
            indexBuffer = new IndexBuffer(GraphicsDevice, IndexElementSize.SixteenBits, indices.Length, BufferUsage.WriteOnly);
            indexBuffer.SetData(indices);
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Move expired particles from active to retired (their Time now holds the draw frame).
            float duration = (float)settings.Duration.TotalSeconds;
            // Particles are added in time order, so the scan stops at the first one that has not
            // expired. Only the first vertex's Time is read.
            while (firstActiveParticle != firstNewParticle
                && currentTime - particles[firstActiveParticle * 4].Time >= duration)
            {
                particles[firstActiveParticle * 4].Time = drawCounter;
                firstActiveParticle = (firstActiveParticle + 1) % settings.MaxParticles;
            }

            // Free retired particles once the GPU has surely finished drawing them.
            while (firstRetiredParticle != firstActiveParticle
                && drawCounter - (int)particles[firstRetiredParticle * 4].Time >= 3)
            {
                firstRetiredParticle = (firstRetiredParticle + 1) % settings.MaxParticles;
            }

            // Restart the clocks when idle, to keep float precision.
            if (firstActiveParticle == firstFreeParticle)
                currentTime = 0;
            // drawCounter may reset only when nothing is retired, since retired particles are
            // compared against it.
            if (firstRetiredParticle == firstActiveParticle)
                drawCounter = 0;

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice device = GraphicsDevice;

            if (firstNewParticle != firstFreeParticle)
                AddNewParticlesToVertexBuffer();

            if (firstActiveParticle != firstFreeParticle)
            {
                device.BlendState = settings.BlendState;
                // Particles test depth but do not write it, so they do not hide each other. The
                // default is restored after drawing.
                device.DepthStencilState = DepthStencilState.DepthRead;

                // Scales the quad corners to the aspect ratio, with Y flipped. For example, 16:9
                // gives (0.28125, -0.5).
                effectViewportScaleParameter.SetValue(new Vector2(0.5f / device.Viewport.AspectRatio, -0.5f));
                effectTimeParameter.SetValue(currentTime);

                device.SetVertexBuffer(vertexBuffer);
                device.Indices = indexBuffer;

                foreach (EffectPass pass in particleEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // The range from firstActive to firstFree includes the new particles uploaded
                    // above; each particle is two triangles.
                    if (firstActiveParticle < firstFreeParticle)
                    {
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, firstActiveParticle * 6,
                            (firstFreeParticle - firstActiveParticle) * 2);
                    }
                    else
                    {
                        // the active range wraps around the end of the ring
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, firstActiveParticle * 6,
                            (settings.MaxParticles - firstActiveParticle) * 2);
                        // Wrapped case example: with 100 slots, active 90 and free 10, this draws
                        // 90..99 and then 0..9.
                        if (firstFreeParticle > 0)
                            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, firstFreeParticle * 2);
                    }
                }

                device.DepthStencilState = DepthStencilState.Default;
            }

            drawCounter++;
            base.Draw(gameTime);
        }

        /// <summary>
        /// Uploads the particles added since the last draw.
        /// </summary>
        void AddNewParticlesToVertexBuffer()
        {
            int stride = ParticleVertex.SizeInBytes;
            if (firstNewParticle < firstFreeParticle)
            {
                // NoOverwrite is allowed because only slots outside the range being drawn are
                // written. Offsets are in bytes, four vertices per particle.
                vertexBuffer.SetData(firstNewParticle * stride * 4, particles, firstNewParticle * 4,
                    (firstFreeParticle - firstNewParticle) * 4, stride, SetDataOptions.NoOverwrite);
            }
            else
            {
                vertexBuffer.SetData(firstNewParticle * stride * 4, particles, firstNewParticle * 4,
                    (settings.MaxParticles - firstNewParticle) * 4, stride, SetDataOptions.NoOverwrite);
                if (firstFreeParticle > 0)
                    vertexBuffer.SetData(0, particles, 0, firstFreeParticle * 4, stride, SetDataOptions.NoOverwrite);
            }
            firstNewParticle = firstFreeParticle;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the camera view and projection matrices.
        /// </summary>
        public void SetCamera(Matrix view, Matrix projection)
        {
            effectViewParameter.SetValue(view);
            effectProjectionParameter.SetValue(projection);
        }

        /// <summary>
        /// Adds a particle; it is dropped when the ring is full.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            // One slot always stays empty, so full and empty can be told apart; at most
            // MaxParticles - 1 are live. The test is against retired, so slots the GPU may still
            // read are not reused.
            int nextFreeParticle = (firstFreeParticle + 1) % settings.MaxParticles;
            if (nextFreeParticle == firstRetiredParticle)
                return;

            velocity *= settings.EmitterVelocitySensitivity;

            // random horizontal velocity in a random direction, plus random vertical velocity
            float horizontalVelocity = MathHelper.Lerp(settings.MinHorizontalVelocity,
                settings.MaxHorizontalVelocity, (float)random.NextDouble());
            double horizontalAngle = random.NextDouble() * MathHelper.TwoPi;
            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);
            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity,
                settings.MaxVerticalVelocity, (float)random.NextDouble());

            // Next(255) yields 0..254, so these components never reach 255.
            Color randomValues = new Color((byte)random.Next(255), (byte)random.Next(255),
                (byte)random.Next(255), (byte)random.Next(255));

            for (int i = firstFreeParticle * 4; i < firstFreeParticle * 4 + 4; i++)
            {
                particles[i].Position = position;
                particles[i].Velocity = velocity;
                particles[i].Random = randomValues;
                // Birth time, which Update compares against Duration.
                particles[i].Time = currentTime;
            }

            firstFreeParticle = nextFreeParticle;
        }

        #endregion
    }
}
