/*
 * Stores the auto-light options: enabled and character flags, obstacle mode, light and darkness
 * colors, and a special effect. binary_write writes the fields in the same order that binary_read
 * reads them, colors as their packed uint and enums as int, so a saved record loads back field for
 * field.
 */
using System.IO;
using Microsoft.Xna.Framework;
namespace ProjectOne
{
    public class Autolight_Settings : IBinarizable
    {
        bool _enabled;

        public bool character;
        public Color lightColor;
        public Color darknessColor;
        public SpecialEffect specialEffect;
        public ObstacleGenMode obstacles;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Autolight_Settings()
        {
        }

        public Autolight_Settings(bool enabled, bool character, ObstacleGenMode obstacles)
        {
            this._enabled = enabled;
            this.character = character;
            this.obstacles = obstacles;
            // Black with alpha 0, which makes it fully transparent.
            lightColor = new Color(Color.Black.R, Color.Black.G, Color.Black.B, (byte)0);
            // The int Color constructor clamps each channel to 0–255, so alpha 256 becomes 255 and
            // the result is opaque black.
            darknessColor = new Color(0, 0, 0, 256);
            specialEffect = SpecialEffect.NONE;
        }

        public void binary_read(System.IO.BinaryReader br)
        {
            _enabled = br.ReadBoolean();
            character = br.ReadBoolean();
            obstacles = (ObstacleGenMode)(br.ReadInt32());
            lightColor = br.ReadColor();
            darknessColor = br.ReadColor();
            specialEffect = (SpecialEffect)br.ReadInt32();
        }

        public void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(_enabled);
            bw.Write(character);
            bw.Write((int)obstacles);
            bw.Write(lightColor.PackedValue);
            bw.Write(darknessColor.PackedValue);
            bw.Write((int)specialEffect);
        }

    }

}
