/*
 * Short-lived particle burst. The constructor scatters particles from one point with random speeds
 * and lifetimes. Update moves them, and once every particle has expired the effect kills itself so
 * Game drops it. Render draws each living particle as a 15-pixel quad whose alpha falls from 1 to
 * 0 over its lifetime.
 */
using System;
using Elf2D.Render;
using Elf2D.Maths;
using Elf2D;
namespace TheStory.Effects {
    class Explosion : Effect  {
        Texture texture;
        Particle[] particles;

        #region Override
        internal override void Update(GameTime time) {
            // Each frame the speed shrinks by Length * 2 * DeltaTime; at 1/60 s that is about 3.3
            // percent per frame.
            const float Deacceleration = 2f;

            int i;
            int num = particles.Length;
            int deadParticles = 0;
            for(i=0; i<num; ++i) {
                if(particles[i].dead) {
                    deadParticles++;
                    continue;
                }

                particles[i].time += time.DeltaTime;
                // Time is pinned to lifeTime so Render's alpha ends at exactly 0; the particle
                // still moves once on the frame it expires.
                if(particles[i].time > particles[i].lifeTime) {
                    particles[i].time = particles[i].lifeTime;
                    particles[i].dead = true;
                    deadParticles++;
                }
                particles[i].position += particles[i].velocity * time.DeltaTime;
                particles[i].velocity.Length -= particles[i].velocity.Length * Deacceleration * time.DeltaTime;
            }

            if(deadParticles == num) {
                Kill();
            }
        }
        internal override void Render() {
            texture.Bind();
            Quads.Begin();

            foreach(Particle p in particles) {
                if(p.dead) continue;

                Vector pos = p.position;
                float size = 15f;
                float alpha = 1f - p.time / p.lifeTime;
                // The low 24 bits keep the colour white and alpha goes in the top byte; e.g. time
                // 0.25 of lifeTime 1 gives alpha 0.75 and a top byte of 191.
                uint colour = 0x00FFFFFF | ((uint)(alpha * 255f) << 24);

                Quads.SetColour(colour);
                Quads.SetTextureRectangle(0f, 0f, 1f, 1f);
                Quads.DrawRectangleCentered(pos.x, pos.y, size, size);
            }

            Quads.End();
        }
        #endregion

        internal Explosion(Texture texture, Vector position, int particlesNum) {
            this.texture = texture;
            this.particles = new Particle[particlesNum];
            Random random = new Random();
            for(int i=0; i<particlesNum; ++i) {
                particles[i].position = position;
                // Random direction with a speed of 50 to 250, and a lifetime of 0.5 to 1.5
                // seconds.
                particles[i].velocity = Vector.RandomNormalized * (50f + (float)random.NextDouble() * 200f);
                particles[i].lifeTime = 0.5f + (float)random.NextDouble();
            }
        }
    }
}
