/*
 * Holds platform options: a surface format and a hardware-scaling flag fixed at compile time, plus
 * three static settings that other code can change at run time.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RPG
{
    /// <summary>
    /// Configuration/platform options.
    /// </summary>
    public static class Constants
    {
        #region Nuts and Bolts
        public const SurfaceFormat favoriteSurfaceFormat = SurfaceFormat.Color;
        public const bool DeviceHasHWScaling = false;
        public static bool PreferMemoryOverPerformance = true;
        public static Features EnabledFeatures = Features.All;
        public static bool IsLowMemory = false;
        #endregion
    }
}
