/*
 * Holds the state of one numbered on-screen picture and advances it one step per update call. Each
 * step can fade it in or out by fixed opacity amounts, ease position, zoom and opacity toward
 * targets set by move, ease the tone toward a target, and spin it by a fixed angle. show sets a
 * picture up and clears any pending motion, and erase blanks its name so update stops advancing
 * it. binary_write and binary_read store and restore every field in one shared order.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    public class Game_Picture : IBinarizable
    {
        public Game_Picture() { }

        public int number;
        public string name;
        public int origin;
        public double x, y;
        public float zoom_x, zoom_y;
        public double opacity;
        public int blend_type;
        /// <summary>
        /// Remaining update calls for the move toward the target_ fields; 0 means no move is
        /// running.
        /// </summary>
        private int duration;
        public Color tone = new Color(0, 0, 0, 0);
        private Color tone_target = new Color(0, 0, 0, 0);
        private int tone_duration;
        public double angle;
        private int rotate_speed;
        private double target_x;
        private double target_y;
        private float target_zoom_x;
        private float target_zoom_y;
        private double target_opacity;

        /// <summary>
        /// fading_in is checked first in update, so when both flags are set only the fade-in runs.
        /// </summary>
        public bool fading_in = false;
        public bool fading_out = false;

        public Game_Picture(int number)
        {
            this.number = number;
            name = "";
            origin = 0;
            x = 0;
            y = 0;
            zoom_x = 100;
            zoom_y = 100;
            opacity = 255;
            blend_type = 1;
            duration = 0;
            target_x = x;
            target_y = y;
            target_zoom_x = zoom_x;
            target_zoom_y = zoom_y;
            target_opacity = opacity;
            tone = new Color(0, 0, 0, 0);
            tone_target = new Color(0, 0, 0, 0);
            tone_duration = 0;
            angle = 0;
            rotate_speed = 0;
        }

        public void binary_read(System.IO.BinaryReader br)
        {
            number = br.ReadInt32();
            name = br.ReadString();
            origin = br.ReadInt32();
            x = br.ReadDouble();
            y = br.ReadDouble();
            zoom_x = br.ReadSingle();
            zoom_y = br.ReadSingle();
            opacity = br.ReadDouble();
            blend_type = br.ReadInt32();
            tone = br.ReadColor();
            angle = br.ReadDouble();
            duration = br.ReadInt32();
            target_x = br.ReadDouble();
            target_y = br.ReadDouble();
            target_zoom_x = br.ReadSingle();
            target_zoom_y = br.ReadSingle();
            target_opacity = br.ReadDouble();
            tone_target = br.ReadColor();
            tone_duration = br.ReadInt32();
            rotate_speed = br.ReadInt32();
            fading_in = br.ReadBoolean();
            fading_out = br.ReadBoolean();
        }

        /// <summary>
        /// Places the picture at once: current and target values are made equal, duration is set to
        /// 0, and tone and rotation are reset. The fade flags are left as they were.
        /// </summary>
        public void show(string name, int origin, int x, int y, int zoom_x, int zoom_y, int opacity, int blend_type)
        {
            this.name = name;
            this.origin = origin;
            this.x = x;
            this.y = y;
            this.zoom_x = zoom_x;
            this.zoom_y = zoom_y;
            this.opacity = opacity;
            this.blend_type = blend_type;
            duration = 0;
            target_x = x;
            target_y = y;
            target_zoom_x = zoom_x;
            target_zoom_y = zoom_y;
            target_opacity = opacity;
            tone = new Color(0, 0, 0, 0);
            tone_target = new Color(0, 0, 0, 0);
            tone_duration = 0;
            angle = 0;
            rotate_speed = 0;
        }
        
        /// <summary>
        /// Sets targets only; update then closes 1/duration of the remaining gap on each call and
        /// reaches the targets on the last one.
        /// </summary>
        public void move(int origin, int x, int y, int zoom_x, int zoom_y, int opacity, int blend_type, int duration)
        {
            this.origin = origin;
            this.target_x = x;
            this.target_y = y;
            this.target_zoom_x = zoom_x;
            this.target_zoom_y = zoom_y;
            this.target_opacity = opacity;
            this.blend_type = blend_type;
            this.duration = duration;
        }
        
        public void rotate(int speed)
        {
            rotate_speed = speed;
        }
        
        /// <summary>
        /// A duration of 0 applies the tone immediately, since update only blends while
        /// tone_duration is at least 1.
        /// </summary>
        public void start_tone_change(Color tone, int duration)
        {
            tone_target = tone;
            tone_duration = duration;
            if (tone_duration == 0)
            {
                this.tone = tone_target;
            }
        }
        
        public void erase()
        {
            name = "";
        }
        
        public void update()
        {
            // An erased picture, one with an empty name, is frozen: no fade, move, tone or
            // rotation step runs.
            if (name == "")
            {
                return;
            }
            // Fade-in example starting from 0: 25, 50, ... 250, then clamped to 255 on the
            // eleventh call; the flag clears on the call after that.
            if (fading_in)
            {
                if (opacity != 255)
                {
                    opacity += 25;
                    opacity = Math.Min(255, opacity);
                }
                else
                {
                    fading_in = false;
                }
            }
            else if (fading_out)
            {
                // Once opacity reaches 0, the next call clears the flag, erases the picture and
                // returns before the move, tone and rotation steps.
                if (opacity != 0)
                {
                    opacity -= 25;
                    opacity = Math.Max(0, opacity);
                }
                else
                {
                    fading_out = false;
                    erase();
                    return;
                }
            }
            // Each call moves 1/d of the remaining distance: x going from 0 toward 100 with d 4
            // gives 25, 50, 75, 100. Opacity is blended here after any fade step, so a running
            // move also pulls it toward target_opacity.
            if (duration >= 1)
            {
                int d = duration;
                x = (x * (d - 1) + target_x) / d;
                y = (y * (d - 1) + target_y) / d;
                zoom_x = (zoom_x * (d - 1) + target_zoom_x) / d;
                zoom_y = (zoom_y * (d - 1) + target_zoom_y) / d;
                opacity = (opacity * (d - 1) + target_opacity) / d;
                duration--;
            }
            if (tone_duration >= 1)
            {
                int d = tone_duration;
                // Each channel is computed in int and truncated by the byte cast, but at d 1 every
                // channel equals its target exactly.
                tone.R = (byte)((tone.R * (d - 1) + tone_target.R) / d);
                tone.G = (byte)((tone.G * (d - 1) + tone_target.G) / d);
                tone.B = (byte)((tone.B * (d - 1) + tone_target.B) / d);
                tone.A = (byte)((tone.A * (d - 1) + tone_target.A) / d);
                tone_duration--;
            }
            if (rotate_speed != 0)
            {
                // Adds half the speed per call. Negative angles are lifted by 360 before the
                // modulo, so speed -3 from 0 gives -1.5 and then 358.5.
                angle += rotate_speed / 2.0;
                while (angle < 0)
                {
                    angle += 360;
                }
                angle %= 360;
            }
        }

        /// <summary>
        /// Uses the same field order as binary_read; tones are written as the Color's packed value.
        /// </summary>
        public void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(number);
            bw.Write(name);
            bw.Write(origin);
            bw.Write(x);
            bw.Write(y);
            bw.Write(zoom_x);
            bw.Write(zoom_y);
            bw.Write(opacity);
            bw.Write(blend_type);
            bw.Write(tone.PackedValue);
            bw.Write(angle);
            bw.Write(duration);
            bw.Write(target_x);
            bw.Write(target_y);
            bw.Write(target_zoom_x);
            bw.Write(target_zoom_y);
            bw.Write(target_opacity);
            bw.Write(tone_target.PackedValue);
            bw.Write(tone_duration);
            bw.Write(rotate_speed);
            bw.Write(fading_in);
            bw.Write(fading_out);
        }
    }
}
