/*
 * Shared static sampler and blend states, built once when the class is first used. Each lightMap
 * state sets both source and destination factors to One and differs from the others only in its
 * blend functions, so each channel becomes the sum, difference, maximum or minimum of incoming and
 * existing values. Names give the color function first and the alpha function second:
 * lightMapMinMax uses Min for color and Max for alpha.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    static class GraphicStates
    {
        #region SamplerStates
        /// <summary>
        /// Wrap addressing on both axes makes the texture repeat outside the 0-1 coordinate range.
        /// </summary>
        public static SamplerState wrappingSampler = new SamplerState { AddressU = TextureAddressMode.Wrap, AddressV = TextureAddressMode.Wrap };
        #endregion
        public static BlendState lightMapMaxMax = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Max,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Max,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        public static BlendState lightMapMinMax = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Min,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Max,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        /// <summary>
        /// ReverseSubtract computes destination minus source, so alpha falls by the drawn alpha
        /// while color adds: destination alpha 0.8 under source alpha 0.3 becomes 0.5.
        /// </summary>
        public static BlendState lightMapAddSub = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.ReverseSubtract,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        public static BlendState lightMapAdd = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Add,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        public static BlendState lightMapMaxMin = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Max,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Min,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        public static BlendState lightMapMinMin = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Min,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Min,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };

        /// <summary>
        /// Subtracts the drawn color and alpha from what is already in the target: 0.6 minus 0.2
        /// gives 0.4.
        /// </summary>
        public static BlendState blendSubtract = new BlendState()
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.ReverseSubtract,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.ReverseSubtract,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        /// <summary>
        /// Source factor Zero and destination factor SourceColor leave destination times source, a
        /// multiply blend: white keeps the target unchanged and black clears it.
        /// </summary>
        public static BlendState blendMult = new BlendState()
        {
            ColorDestinationBlend = Blend.SourceColor,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.Zero,
            AlphaBlendFunction = BlendFunction.Add,
            AlphaDestinationBlend = Blend.SourceColor,
            AlphaSourceBlend = Blend.Zero
        };
    };
}
