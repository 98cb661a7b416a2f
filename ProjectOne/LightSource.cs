/*
 * Value type describing one light: its world position, radius, decay mode, colour, owning
 * character, and an optional game-variable index that can drive its radius.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    struct LightSource
    {
        public Game_Character character;
        public Vector2 pos;
        public float radius;
        public DecayMode decay;
        public Color color;
        public int variable;
        public int id;

        /// <summary>
        /// Colour defaults to the autolight setting, and variable −1 leaves the radius untied to
        /// any game variable.
        /// </summary>
        public LightSource(Vector2 pos, float r, DecayMode d,int id, Game_Character character)
        {
            this.character = character;
            this.pos = pos;
            this.radius = r;
            this.decay = d;
            this.color = Globals.AutolightSettings.lightColor;
            this.variable = -1;
            this.id = id;
        }
        public LightSource(Vector2 pos, float r, DecayMode d, Color c, int id, Game_Character character)
        {
            this.character = character;
            this.pos = pos;
            this.radius = r;
            this.decay = d;
            this.color = c;
            this.variable = -1;
            this.id = id;
        }
        public LightSource(Vector2 pos, float r, DecayMode d, Color c, int variable, int id, Game_Character character)
        {
            this.character = character;
            this.pos = pos;
            this.radius = r;
            this.decay = d;
            this.color = c;
            this.variable = variable;
            this.id = id;
        }

        /// <summary>
        /// Re-reads the tied variable as a radius in 32nds, so 320 gives 10, then stores it and
        /// returns true when it differs. Because this is a struct, the update lands only on the
        /// copy the getter runs on. An index of 0 or less never changes the radius.
        /// </summary>
        public bool changed
        {
            get
            {
                if (variable > 0)
                {
                    float temp_r = Globals.game_variables[variable] / 32f;
                    if (radius != temp_r)
                    {
                        radius = temp_r;
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only clears the character reference.
        /// </summary>
        public void Dispose()
        {
            character = null;
        }
    }
}
