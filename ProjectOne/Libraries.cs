// The tileset libraries (index into TileMap2D.bitmaps, in the order of Spriteset_Map.tilemap_names)
// and the build's feature switches beyond RPG.Features.
using RPG;

namespace ProjectOne
{
    internal enum Libraries
    {
        /// <summary>
        /// The order is the bitmap index, so reordering shifts every tileset.
        /// </summary>
        A1, A2, A3, A4, A5, B, C, D, E
    }

    internal static class EnabledFeatures
    {
        /// <summary>The map editor: a bit RPG.Constants.EnabledFeatures never holds, as the editor is not part of this build.</summary>
        public const Features Editor = (Features)0x80;
    }
}
