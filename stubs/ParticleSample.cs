/*
 * Stand-in for the particle library that the game uses (namespace ParticleSample): a small working
 * replacement. Each AddParticles starts one effect, a handful of particles that spread from the
 * point, fade and vanish; the number given to the constructor is how many effects may run at once,
 * and a new effect past it takes the place of the oldest. The component draws over the scene.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleSample
{
    public abstract class ParticleSystem : DrawableGameComponent
    {
        class Particle
        {
            public Vector2 Position, Velocity;
            public float Age, Life;
        }

        readonly int maxEffects;
        readonly List<List<Particle>> effects = new List<List<Particle>>();
        readonly Random random = new Random();
        SpriteBatch spriteBatch;
        Texture2D dot;

        readonly int count;
        readonly float minSpeed, maxSpeed, life;
        readonly Color color;

        /// <summary>Each effect is count particles at minSpeed to maxSpeed px/s that live up to life seconds.</summary>
        protected ParticleSystem(Game game, int howManyEffects, int count, float minSpeed, float maxSpeed, float life, Color color) : base(game)
        {
            maxEffects = howManyEffects;
            this.count = count;
            this.minSpeed = minSpeed;
            this.maxSpeed = maxSpeed;
            this.life = life;
            this.color = color;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            dot = new Texture2D(GraphicsDevice, 6, 6);
            Color[] pixels = new Color[36];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = Color.White;
            dot.SetData(pixels);
        }

        public void AddParticles(Vector2 where)
        {
            if (effects.Count >= maxEffects)
                effects.RemoveAt(0);
            List<Particle> effect = new List<Particle>();
            for (int i = 0; i < count; i++)
            {
                double angle = random.NextDouble() * Math.PI * 2;
                float speed = minSpeed + (float)random.NextDouble() * (maxSpeed - minSpeed);
                effect.Add(new Particle
                {
                    Position = where,
                    Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * speed,
                    Life = life * (0.5f + (float)random.NextDouble() / 2)
                });
            }
            effects.Add(effect);
        }

        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            foreach (List<Particle> effect in effects)
            {
                foreach (Particle p in effect)
                {
                    p.Position += p.Velocity * dt;
                    p.Age += dt;
                }
                effect.RemoveAll(p => p.Age >= p.Life);
            }
            effects.RemoveAll(e => e.Count == 0);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            foreach (List<Particle> effect in effects)
                foreach (Particle p in effect)
                    spriteBatch.Draw(dot, p.Position, color * (1 - p.Age / p.Life));
            spriteBatch.End();
        }
    }

    public class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(Game game, int howManyEffects) : base(game, howManyEffects, 16, 120, 260, 0.6f, Color.Orange) { }
    }

    public class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, int howManyEffects) : base(game, howManyEffects, 8, 10, 40, 1f, Color.Gray) { }
    }

    public class ExplosionSmokeParticleSystem : ParticleSystem
    {
        public ExplosionSmokeParticleSystem(Game game, int howManyEffects) : base(game, howManyEffects, 8, 20, 60, 1f, Color.DarkGray) { }
    }
}
