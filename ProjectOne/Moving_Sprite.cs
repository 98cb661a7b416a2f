using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    /// <summary>
    /// This explains itself, easily.
    /// A sprite that can move and do whatever you want!
    /// Including spawning stuff :D
    /// </summary>
    class Moving_Sprite : Sprite_Base
    {
        /// <summary>
        /// Actually unused. Just here for helping to identify the sprite.
        /// </summary>
        public String name; //unused
            
        /// <summary>
        /// Whether or not the sprite should move absolutely on the screen or in 
        /// relation to the previous sprite.
        /// </summary>
        public PositionType posType
        {
            // After StorePosition, x/y/z/angle hold parent plus own offset and temp* hold the own
            // offset; RestorePosition undoes this. The two must stay paired.
            get { return _posType; }
            set {
                _posType = value;
                if (_posType == PositionType.Absolute)
                    this.StorePosition();
            }
        }

        /// <summary>
        /// The actual movement type
        /// </summary>
        public MovementType moveType;

        /// <summary>
        /// Speed used during Move Animation type movement
        /// simply needs the target position and speed. Applys to RELATIVE ONLY!
        /// </summary>
        public Vector3 speed;
        /// <summary>
        /// Speed used during Move Animation type movement
        /// simply needs the target rotation and speed. 
        /// </summary>
        public float rotSpeed;


        //Ignore all but parent, this is just internal culculations
        private Sprite _parent;
        /// <summary>
        /// PARENT SPRITE MUST BE DRAWN BEFORE ANY CHILD SPRITES OR THIS GOES TU PURITY!
        /// Anyway, whatever, chlid sprite will be drawn relative to this sprites position.
        /// </summary>
        public Sprite parent
        {
            get
            {
                return _parent;
            }
            set
            {
                // Removes the old parent's offset before the new parent's offset is added.
                RestorePosition();
                _parent = value;
                // Relative sprites store again on every update, so only Absolute needs it here.
                if (posType == PositionType.Absolute)
                    StorePosition();
            }
        }
        private PositionType _posType = PositionType.Absolute;
        /// <summary>
        /// Carries fractional movement, since x/y/z are ints. Example: speed 30 at dt 1/60 gives
        /// delta 0.5, so there is no move and rem is 0.5; the next delta of 1.0 moves one pixel.
        /// </summary>
        private Vector3 rem = Vector3.Zero;

        private Curve x_path;
        private Curve y_path;
        private Curve rot_path;

        private float oldTime;

        private int tempX;
        private int tempY;
        private int tempZ;
        private int tempAngle;

        bool stored = false;

        public StarTrailGenerator trail;
        
        public override void dispose()
        {
            if (trail != null)
                trail.dispose();
            base.dispose();
        }

        /// <summary>
        /// Initializes sprite.
        /// </summary>
        /// <param name="name">Unused actually. Just here for easy access to sprite</param>
        /// <param name="startingPos">Absolute starting position for spawn</param>
        /// <param name="startingRot">Absolute starting rotation for spawn</param>
        /// <param name="startTime">Start time of life, starts from 0 elapsed time usually</param>
        public Moving_Sprite(string name, Vector3 startingPos, float startingRot, float startTime)
        {
            this.name = name;
            this.x = (int)startingPos.X;
            this.y = (int)startingPos.Y;
            this.z = (int)startingPos.Z;
            this.angle = (int)startingRot;
            // The first Uniform step then measures time from spawn.
            this.oldTime = startTime;
        }

        /// <summary>
        /// Updates Sprite postion, including any animation postioning.
        /// Animations update every fourth frame, this always updates
        /// </summary>
        /// <param name="time">Elapsed time since life start</param>
        public void update(float time)
        {
            switch (posType)
            {
                case PositionType.Absolute: UpdatePosition(time);
                    break;
                // Takes the own offset out, moves it, then adds the parent's current position
                // again, so the sprite follows the parent each frame.
                case PositionType.Relative: RestorePosition();
                    UpdatePosition(time);
                    StorePosition();
                    break;
            }
        }

        //Gets the sprite ready for further movement, should be before any movement code is called.
        private void RestorePosition()
        {
            if (this.stored)
            {
                this.x = this.tempX;
                this.y = this.tempY;
                this.z = this.tempZ;
                this.angle = this.tempAngle;
                // Reverses the parent offset that StorePosition added to the animation sprites.
                if (isAnimation && this.parent != null)
                    foreach (Sprite s in this.animation_sprites)
                        if (s.bitmap != null)
                        {
                            s.x -= this.parent.x;
                            s.y -= this.parent.y;
                            s.z -= this.parent.z;
                        }
            }
        }

        //Gets any animation sprites ready to be just like normal sprites, which they are
        private void StorePosition()
        {
            //Add the parent sprite for the animations to compensate
            if (isAnimation && this.parent != null)
                foreach (Sprite s in this.animation_sprites)
                    if (s.bitmap != null)
                    {
                        s.x += this.parent.x;
                        s.y += this.parent.y;
                        s.z += this.parent.z;
                    }

            this.tempX = this.x;
            this.tempY = this.y;
            this.tempZ = this.z;
            this.tempAngle = this.angle;

            if (parent != null)
            {
                this.x = parent.x + this.x;
                this.y = parent.y + this.y;
                this.z = parent.z + this.z;
                // Angle also inherits the parent's angle; animation sprites only get the position.
                this.angle = parent.angle + this.angle;
            }

            this.stored = true;
            
        }

        private void UpdatePosition(float time)
        {
            switch (this.moveType)
            {
                case MovementType.Uniform: 
                    float timet = time - oldTime;
                    Vector3 delta = speed * timet + rem;
                    this.x += (int)delta.X;
                    this.y += (int)delta.Y;
                    this.z += (int)delta.Z;
                    this.angle += (int)(rotSpeed * timet);
                    // float % keeps the sign of delta: delta -1.5 moves -1 and leaves -0.5.
                    rem = new Vector3(delta.X%1, delta.Y%1, delta.Z%1);
                    break;
                case MovementType.Curves: 
                    this.x = (int)x_path.Evaluate(time);
                    this.y = (int)y_path.Evaluate(time);
                    this.angle = (int)rot_path.Evaluate(time);
                    break;
            }
            // The trail updates after the move, so new stars spawn from the new position.
            base.update();
            oldTime = time;
            if (this.trail != null)
                this.trail.update(time);
        }

        public override void Draw(int shake)
        {
            base.Draw(shake);
            if (this.trail != null)
                this.trail.draw();
        }
    }

    /// <summary>
    /// Generates a trail after a sprite. 
    /// Used internally for Moving_Sprite.
    /// You'll prolly never need to use it.
    /// </summary>
    class StarTrailGenerator
    {
        private System.Random ranGen { get { return Globals.rangen; } }
        private List<Moving_Sprite> stars;
        private Moving_Sprite parent;

        private int icon_indx = 286;

        public StarTrailGenerator(Moving_Sprite parent_sprite, float time, int indx)
        {
            this.icon_indx = indx;
            stars = new List<Moving_Sprite>();
            this.parent = parent_sprite;
        }

        public void update(float time)
        {
            // The bound is redrawn on every check, so 0 to 2 stars spawn each update.
            for (int i = 0; i < ranGen.Next(3); i++)
            {
                // Spawns 10 units behind the sprite plus 10 to 19 more, turned -30 to 29 degrees.
                // A zero parent speed normalizes to NaN.
                Vector3 pos = -Vector3.Normalize(parent.speed) * 10 + 
                    Vector3.Transform((float)-(10 + ranGen.Next(10)) * Vector3.Normalize(parent.speed), Matrix.CreateRotationZ((float)((ranGen.Next(60) - 30) / 180f * 3.14159265)));
                Moving_Sprite newMovingSprite = new Moving_Sprite("Star", 
                    new Vector3(parent.x, parent.y, parent.z) + pos, 0.0f, time);
                newMovingSprite.bitmap = RPG.Cache.System("IconSet");
                // 24x24 cells, 16 a row: index 286 is column 14, row 17, so (336, 408).
                newMovingSprite.src_rect = new Rectangle(this.icon_indx % 16 * 24, this.icon_indx / 16 * 24, 24, 24);
                // Half the parent's speed, reversed and turned -45 to 44 degrees.
                newMovingSprite.speed = -Vector3.Transform((parent.speed * 0.5f), Matrix.CreateRotationZ((float)((ranGen.Next(90) - 45) / 180f * 3.14159265)));
                newMovingSprite.rotSpeed = 90 * (ranGen.Next(10) - 5);
                newMovingSprite.oPos = new Vector2(newMovingSprite.width, newMovingSprite.height) / 2;
                newMovingSprite.zoom_x = 75;
                newMovingSprite.zoom_y = 75;
                stars.Add(newMovingSprite);
            }
            // Stars fade by 15 each update and are dropped once below 20.
            stars.RemoveAll(star => star.opacity < 20);
            foreach (Moving_Sprite star in stars)
            {
                star.opacity -= 15;
                // A star updated in its spawn frame has zero elapsed time, since oldTime equals
                // time.
                star.update(time);
            }
        }

        public void draw()
        {
            foreach (Moving_Sprite star in stars)
            {
                star.Draw(0);
            }
        }

        internal void dispose()
        {
            foreach (Moving_Sprite star in stars)
                star.dispose();
            stars.Clear();
        }
    }
}
