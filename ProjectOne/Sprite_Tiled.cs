/*
 * Collects Point3 draw locations alongside a set of source rectangles and a bitmap index.
 * Locations are added, read by index, counted and removed through the members below, in insertion
 * order.
 */
namespace ProjectOne
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;

    internal class Sprite_Tiled : Sprite
    {
        /// <summary>
        /// RemoveAt shifts later entries down, so an index read through the indexer points at a
        /// different location after a removal.
        /// </summary>
        private List<Point3> DrawLocations = new List<Point3>();
        private static Rectangle supportRect = default(Rectangle);
        private Rectangle[] sourceRects;
        private int bitmapIndex;

        public Sprite_Tiled(Rectangle[] sourceRects, int bitmapIndex)
        {
            this.sourceRects = sourceRects;
            this.bitmapIndex = bitmapIndex;
            this.initialize();
        }

        public override void initialize()
        {
            base.initialize();
        }

        public override void dispose()
        {
            base.dispose();
        }

        internal void Add(Point3 point3)
        {
            this.DrawLocations.Add(point3);
        }

        public int Count
        {
            get
            {
                return this.DrawLocations.Count;
            }
        }

        internal Point3 this[int i]
        {
            get
            {
                return this.DrawLocations[i];
            }
        }

        internal void RemoveAt(int i)
        {
            this.DrawLocations.RemoveAt(i);
        }

        public override void Draw(int shake)
        {
        }
    }
}
