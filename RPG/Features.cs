/*
 * Feature flags stored in one byte, each base member a single bit, combined with bitwise OR.
 */
using System;

namespace RPG
{
    /// <summary>
    /// 実装機能の等級
    /// </summary>
    [Flags]
    public enum Features : byte
    {
        None = 0x00,
        MenuBack = 0x01,
        FrameBufferScaling = 0x02,
        Lighting = 0x04,
        MaxiTiles = 0x08,
        All = MenuBack | FrameBufferScaling | Lighting | MaxiTiles,
        /// <summary>
        /// These aliases reuse existing bits rather than adding new ones.
        /// </summary>
        HaveImages = MenuBack,
        LIGHT_EFFECTS = Lighting,
        MAXITILES_FBO = MaxiTiles
    }
}
