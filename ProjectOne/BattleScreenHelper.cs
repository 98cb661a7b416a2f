/*
 * Drives two per-frame screen effects held in static state: a colour flash that fades linearly to
 * nothing, and a shake offset that swings between plus and minus its power. Each start call sets
 * an effect up, and the matching update must then run once per frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    public static class BattleScreenHelper
    {
        public static Vector4 flash_color;
        public static Color premultiplied_flash_color;
        static int flash_duration;
        public static void start_flash(Color color, int duration)
        {
            flash_color = color.ToVector4();
            flash_duration = duration;
        }
        public static void update_flash()
        {
            if (flash_duration > 0)
            {
                float d = flash_duration;
                // Scaling by (d-1)/d each frame gives a linear fade: for duration 4 the colour
                // goes to 3/4, 1/2, 1/4, then zero.
                flash_color = (flash_color * (d - 1)) / d;
                premultiplied_flash_color = new Color(flash_color);
                flash_duration -= 1;
            }
        }
        public static bool flash_visible { get { return flash_duration > 0; } }
        static int shake_power, shake_speed, shake_duration, shake_direction = 1;
        public static float shake;
        public static void start_shake(int power, int speed, int duration)
        {
            shake_power = Math.Abs(power);
            shake_speed = speed;
            shake_duration = duration;
            // Sign of the absolute power, so the shake starts moving positive for any nonzero
            // power and does not move at all for zero.
            shake_direction = Math.Sign(shake_power);
            Globals.Input.set_rumble(power + 0.1f, (duration + 5));
        }
        public static void update_shake()
        {
            if (shake_duration >= 1 || shake != 0)
            {
                // With power 5 and speed 4 each frame moves the offset by 5*4/20 = 1; once the
                // duration has run out, a step that would cross zero snaps to 0 so the shake ends
                // centred.
                float delta = (shake_power * shake_speed * shake_direction) / 20f;
                if (shake_duration <= 1 && shake * (shake + delta) < 0)
                    shake = 0;
                else
                    shake += delta;

                if (shake > shake_power)
                    shake_direction = -1;
                if (shake < -shake_power)
                    shake_direction = 1;
                if (shake_duration >= 1)
                    shake_duration -= 1;
            }
        }
    }
}
