/*
 * Defines two small data holders: MoveRouteNode stores a grid position with an integer value, and
 * MyBatchItem pairs a texture or font object with a depth and turns both into a readable key in
 * ToString.
 */
using System;
using ProjectOne;
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    internal struct MoveRouteNode
    {
        public int x, y;
        public int value;

        public MoveRouteNode(int x, int y, int value)
        {
            this.x = x;
            this.y = y;
            this.value = value;
        }
    }
    internal class MyBatchItem
    {
        public Object Texture;
        public float Depth;

        public MyBatchItem(Object texture, float layer)
        {
            Texture = texture;
            Depth = layer;
        }
        public override string ToString()
        {
            if (this.Texture is Microsoft.Xna.Framework.Graphics.Texture2D)
            {
                // Depth is scaled by 2000 and truncated, so a texture named Hero at depth 0.5
                // prints Hero_1000.
                return (this.Texture as Microsoft.Xna.Framework.Graphics.Texture2D).Name + "_" +
                    ((int)(this.Depth * 2000));
            }
            if (this.Texture is Microsoft.Xna.Framework.Graphics.SpriteFont)
            {
                return "SpriteFont_" + (int)(this.Depth * 2000);
            }
                    
            return base.ToString();
        }
    }
}
