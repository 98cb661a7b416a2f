// MessageItem and its two kinds, TextToDraw and IconToDraw: the pieces of text and the icons that
// Window_Base.DrawText draws (Window_Message lays them out one after another with right and bottom).
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    /// <summary>
    /// right and bottom give an item's far edges in content coordinates, so the next item can be
    /// placed after it.
    /// </summary>
    internal abstract class MessageItem
    {
        /// <summary>Position in the window's contents.</summary>
        public Vector2 pos;

        public abstract float right { get; }
        public abstract float bottom { get; }
    }

    internal class TextToDraw : MessageItem
    {
        public string text;
        public Color color;

        public override float right
        {
            // Measured with Fonts[0] on each call, so the text must be drawn in that font for
            // layout to match.
            get { return pos.X + Globals.Fonts[0].MeasureString(text).X; }
        }

        public override float bottom
        {
            // Text height is the fixed line height, whatever the font's size.
            get { return pos.Y + Window_Base.WLH; }
        }
    }

    internal class IconToDraw : MessageItem
    {
        /// <summary>Index in the IconSet (24x24 icons, 16 a row).</summary>
        public int index;

        public override float right
        {
            get { return pos.X + 24; }
        }

        public override float bottom
        {
            get { return pos.Y + 24; }
        }
    }
}
