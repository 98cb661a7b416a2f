/*
 * Spawns particles at a fixed rate from a moving position, pushes each one by a pluggable force
 * field, drops dead ones and draws the rest fading out. Update carries leftover time between
 * frames and spreads each frame's new particles along the path from the previous position. The
 * field f and its parameters ffp must be set before Update, since every particle's acceleration is
 * f(p.pos, ffp).
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    public struct Point3
    {
        public int x, y, z;
        public Point3(int i, int j, int k)
        {
            this.x = i; this.y = j; this.z = k;
        }
    }

    class ParticleGenerator
    {
        const float SCALE = 0.1f;

        List<LivingParticle> particles;
        int maxParticles;
        float life, period, rem;
        public Vector2 pos;
        public Vector2 old;
        public Color c = Color.White;
        randomBounds ss, es;
        bool createGrowP = false;
        System.Random ran;

        public randomBounds startingSize
        {
            get { return ss; }
            // Setting either size bound switches all later spawns to GrowParticle.
            set { createGrowP = true; ss = value; }
        }

        public randomBounds endingSize
        {
            get { return es; }
            set { createGrowP = true; es = value; }
        }

        public ParticleGenerator(float pps, Vector2 pos, int maxParticles, System.Random ran)
        {
            this.ran = ran;
            // With pps 50 and maxParticles 100, period is 0.02 s and life is 2 s, so about
            // maxParticles particles are alive at a steady rate.
            period = 1 / pps;
            this.pos = pos;
            particles = new List<LivingParticle>();
            this.maxParticles = maxParticles;
            this.life = maxParticles / pps;
            rem = 0;
        }

        public void Update(float dt)
        {
            // Leftover time carries over, e.g. dt 0.05 with period 0.02 gives toAdd 2 and rem
            // 0.01.
            float accB = dt + rem;
            int toAdd = (int)(accB / period);
            rem = accB % period;

            foreach(LivingParticle p in particles)
            {
                Vector2 accel = f(p.pos, ffp);
                p.Update(dt, accel, SCALE);
            }

            particles.RemoveAll((LivingParticle p) =>
            {
                return !p.alive;
            });


            // The divisor toAdd - 0.99 avoids dividing by zero when toAdd is 1 and keeps the last
            // spawn just short of pos; with toAdd 2 the fractions are 0 and about 0.99.
            for (int i = 0; i < toAdd; i++)
            {
                if (createGrowP)
                    particles.Add(new GrowParticle(ss.nextFloat(ran), es.nextFloat(ran), life, SCALE,
                        Vector2.Lerp(old, pos, i / (float)(toAdd-.99)),  0));
                else
                    particles.Add(new LivingParticle(life, SCALE,
                        Vector2.Lerp(old, pos, i / (float)(toAdd-.99)), 0));
            }

           
                // Spawns in the next frame start from here.
                old = pos;
        }

        public void Draw(SpriteBatch s, Texture2D t)
        {
            foreach (LivingParticle p in particles)
            {
                if (p.GetType() == typeof(GrowParticle))
                {
                    // The source rectangle picks 8-pixel frame (int)(age*4), e.g. age 0.6 selects
                    // frame 2 at x 16.
                    s.Draw(t, p.pos, new Rectangle(((int)(p.age*4))*8,0,8,8), new Color((float)c.R,(float)c.G,(float)c.B,1 - p.age),
                    p.angle, new Vector2(8, 8) * 0.5f,((GrowParticle)p).s, SpriteEffects.None, 1);
                    continue;
                }
                s.Draw(t, p.pos, null, new Color((float)c.R, (float)c.G, (float)c.B, 1 - p.age),
                    p.angle, new Vector2(t.Width, t.Height) * 0.5f, 1, SpriteEffects.None, 1);
            }
        }

        public ForceField f;
        public float[] ffp;
#region default force fields
        public delegate Vector2 ForceField(Vector2 v, float[] param);

        public Vector2 RisingFF(Vector2 v, float[] param)
        {
            // param[0] is the band centre and param[1] its half-width; inside the band the upward
            // push peaks at -5 at the centre, and outside it is a downward 2.
            float phase = (v.X - param[0]) / param[1];
            float yAccel = Math.Abs(phase) < 1 ? -5f * (float)Math.Cos(phase * Math.PI / 2d) : 2f;
                return new Vector2(param[2], yAccel );
        }

        public Vector2 RadialFF(Vector2 v, float[] param)
        {
            Vector2 pull = new Vector2(param[0], param[1]);
            // The pull toward the point gets a perpendicular term of 0.15 of the offset, which
            // makes particles swirl; param[2] scales the result.
            Vector2 tangent = (pull - v) + new Vector2((pull - v).Y, (v - pull).X) * 0.15f;
            Vector2 lerp = tangent * param[2];
            return lerp;
        }

#endregion
    }
}
