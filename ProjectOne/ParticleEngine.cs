using System;
using Microsoft.Xna.Framework;
using sdg = System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    // A structure that stores min, max and the difference between them for random 
    // angles, velocities, etc.
    public struct randomBounds
    {
        public float max;
        public float min;
        public float delta; // this is max - min

        /// <summary>
        /// Arguments are min then max. Delta is stored once, so changing min or max later does not
        /// update it.
        /// </summary>
        public randomBounds(float MIN, float MAX)
        {
            max = MAX;
            min = MIN;
            delta = max - min;
        }

        /// <summary>
        /// NextDouble is in [0, 1), so results lie in [min, max) when max &gt; min.
        /// </summary>
        public float nextFloat(System.Random randomGenerator)
        {
            return min + (float)randomGenerator.NextDouble() * delta;
        }
    }

    /// <summary>
    /// A set of physics calculations for a single particle and required data.
    /// </summary>
    class Particle
    {
        // Infor for calculating new position of particle
        float m; // mass
        float I; // moment of inertia
        protected Vector2 x; // position vector
        protected Vector2 v; // velocity vector
        protected float a;   // angle
        protected float w;   // angular velocity



        public Vector2 pos
        {
            get { return x; }
        }

        public float angle
        {
            get { return a; }
        }



        public Particle(float m, Vector2 x, float a)
        {
            // Inertia 1 with zero linear and angular speed.
            Initialize(m, 1, x, Vector2.Zero, a, 0, 0);
        }

        public void Initialize(float mass, float inertiaMoment, Vector2 position, Vector2 speed, float angle, float angleSpeed, int pattern)
        {
            m = mass;
            I = inertiaMoment;
            x = position;
            v = speed;
            a = angle;
            w = angleSpeed;
        }

        /// <summary>
        /// Constant-acceleration step: position and angle use the old speeds, so they must be
        /// updated before v and w. Example: force 2, m 1, dt 0.5 from rest moves 0.25 and ends at
        /// speed 1.
        /// </summary>
        public virtual void Update(float dt, Vector2 force, float moment)
        {
            Vector2 acc = force / m;
            float ar = moment / I;

            x = x + v * dt + acc * dt * dt / 2.0f;
            a = a + w * dt + ar * dt * dt / 2.0f;
            v = v + acc * dt;
            w = w + ar * dt;
        }		

    }


    /// <summary>
    /// Mostly for particles that have a limited lifetime.  Can be used for other thing, just
    /// need a separate way to keep track of life.
    /// </summary>
    class LivingParticle : Particle
    {
        float l; // remaining life
        float totL;


        /// <summary>
        /// 0 at spawn rising to 1; it can exceed 1, since the last step may push l below 0.
        /// </summary>
        public float age
        {
            get { return 1.0f - l / totL; }
        }


        public LivingParticle(float life, float m, Vector2 x, float a)
            : base(m, x, a)
        {
            totL = life;
            l = life;
        }

        public override void Update(float dt, Vector2 force, float moment)
        {
            // A dead particle no longer moves.
            if (alive)
            {
            	l -= dt;
            	base.Update(dt, force, moment);
            }
        }

        public bool alive
        {
            get { return l > 0; }
        }
		
    }

    /// <summary>
    /// Lasts until remaining life reaches 0.  Grows over lifetime.  Can be used by other stuff
    /// that just needs a limited life, like a balloon popping.
    /// </summary>
    class GrowParticle : LivingParticle
    {
        float ss, es;
        public float s;           // Absolute value


        public GrowParticle(float startSize, float endSize, float l, float m, Vector2 x, float a)
            : base(l, m, x, a) {
                this.ss = startSize;
                this.es = endSize;
        }

        public override void Update(float dt, Vector2 force, float moment)
        {
            if (alive)
            {
                //that's a linear interpolation, you can use a non linear if you want something different
                //like ease-in or ease-out effect (you need to check data type of sin(x) or function that returned values of type float if you want ease-in or ease-out effect)
                s = MathHelper.Lerp(ss, es, age); //you can use some kind of interpolation customization, that would be better then this
                base.Update(dt, force, moment);
            }
        }
    }
}
