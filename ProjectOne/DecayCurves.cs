/*
 * Lists four decay curve shapes, numbered 0 to 3 in declaration order.
 */
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    enum DecayMode
    {
        Linear, Exponential, Bubble, Cosine
    }
}
