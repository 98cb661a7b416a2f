/*
 * Serves as the base for displayed, scrollable maps. A subclass supplies map, and this class
 * derives the size, loop flags and screen-relative coordinates from it. It also holds the event
 * dictionaries, the passage table and the scroll and parallax fields that the subclass fills.
 */
using RPG;
namespace ProjectOne
{
    /// <summary>
    /// Common base for maps that are displayed and scrolled
    /// </summary>
    public abstract class Game_Set
    {
        private const int default_width = 17;
        private const int default_height = 13;
        public Game_Screen screen;
        public int display_x;
        public int display_y;
        public string parallax_name;
        public int _map_id;
        internal RPG.ShortTable passages;
        internal SDictionary<int, Game_Event> events;
        internal SDictionary<int, Game_Event> si_update_events;
        internal SDictionary<int, Game_Event> no_update_events;
        protected int margin_x;
        protected int margin_y;
        protected bool parallax_loop_x;
        protected bool parallax_loop_y;
        protected int parallax_sx;
        protected int parallax_sy;
        protected int parallax_x;
        protected int parallax_y;
        /// <summary>
        /// Gets the map data
        /// </summary>
        internal abstract RPG.Map map { get; }

        /// <summary>
        /// Converts a position in 256-per-tile units to one relative to display_x. On a looping
        /// map, positions left of the margin move one map width forward. For a 20-tile map with
        /// display_x 4000, margin 384 and x 100, the result is 100 - 4000 + 5120 = 1220.
        /// </summary>
        public int adjust_x(int x)
        {
            if (loop_horizontal && x < display_x - margin_x)
            {
                return x - display_x + map.width * 256;
            }
            return x - display_x;
        }
        public int adjust_y(int y)
        {
            if (loop_vertical && y < display_y - margin_y)
            {
                return y - display_y + map.height * 256;
            }
            return y - display_y;
        }
        internal int width
        {
            // With no map loaded, the size falls back to 17 by 13 tiles.
            get { return map != null ? map.width : default_width; }
        }
        internal int height
        {
            get { return map != null ? map.height : default_height; }
        }
        internal bool loop_horizontal
        {
            // A scroll_type of 2 or 3 loops horizontally and 1 or 3 loops vertically, so 3 loops
            // both ways.
            get { return map.scroll_type == 2 || map.scroll_type == 3; }
        }
        internal bool loop_vertical
        {
            get { return map.scroll_type == 1 || map.scroll_type == 3; }
        }
        protected Game_Set()
        {
        }
    }
}
