/*
 * Loads the map used as a battle backdrop and keeps its events, tile passage table, scroll margins
 * and parallax state in the fields inherited from the base map class. setup must run before the
 * other members, because map, width, height and the loop flags all read the loaded battle map.
 * setup picks a passage table, builds the event dictionaries, then computes margins and parallax.
 * update refreshes events, runs each event's battle update, advances looping parallax and updates
 * the screen. passable, bush and counter test flag bits in the chosen passage table.
 */
using System;
using System.Collections.Generic;
using RPG;
namespace ProjectOne
{
    /// <summary>
    /// Handles the backdrop of the battle
    /// Backdrop, map events, scrolling
    /// </summary>
    public class Game_Battle : Game_Set
    {
        public Game_Battle()
            : base()
        {
            initialize();
        }
        public void initialize()
        {
            screen = new Game_Screen();
            display_x = 0;
            display_y = 0;
        }
        /// <summary>
        /// Sets up Game_Battle based
        /// on map_id id
        /// </summary>
        /// <param name="map_id"></param>
        public void setup(int map_id)
        {
            _map_id = map_id;

            // Every setup erases picture 0 on the game map's screen.
            Globals.game_map.screen.pictures[0].erase();

            // The previous battle map is disposed before the new one is loaded, so only one is
            // held at a time.
            if (Globals.data_battle != null) RPG.MC.Dispose(Globals.data_battle);
            Globals.LoadMap(_map_id,out Globals.data_battle);
            // Picks the passage table index. Ids 151 and up give 2, id 76 or ids 85 to 150 give 1,
            // and all others give 0. The five listed ids are forced back to 0 although they fall
            // in the higher ranges, so id 300 gives 2 but id 314 gives 0.
            int outdoors;
            //If id >= 151, use cave setup
            if (map_id >= 151) { outdoors = 2; }
            //if id == 76 or id >= 85, use forest setup
            else if (map_id >= 85 || map_id == 76) { outdoors = 1; }
            else { outdoors = 0; }
            //Use inside otherwise
            if (map_id == 287 || map_id == 288 || map_id == 314 || map_id == 321 || map_id == 322) { outdoors = 0; }
            passages = Globals.data_system.passages[outdoors];
            // This order is needed because the events and the scroll margins read width, height
            // and events from the map loaded just above.
            setup_events();
            setup_scroll();
            setup_parallax();
        }
        /// <summary>
        /// Event setup, for RPG.Events
        /// </summary>
        public void setup_events()
        {
            events = new SDictionary<int, Game_Event>();
            si_update_events = new SDictionary<int, Game_Event>();
            no_update_events = new SDictionary<int, Game_Event>();
            foreach (int ID in Globals.data_battle.events.Keys)
            {
                Event eve = Globals.data_battle.events[ID];
                setup_event(eve, false);
            }
        }
        /// <summary>
        /// Setup for a single RPG.Event
        /// </summary>
        /// <param name="eve">The RPG.Event</param>
        /// <param name="user_created">false for map-defined events, true for events created by commands</param>
        private void setup_event(Event eve, bool user_created)
        {
            Game_Event gloEve = new Game_Event(this.map_id, eve);
            // Add throws on a duplicate key, so event ids must be unique within the map.
            events.Add(eve.id, gloEve);

            // Events that are drawn and not fixed go to si_update_events. All others get one
            // update here at setup and go to no_update_events. Every event also stays in events,
            // which update_events walks.
            if (eve.toDraw && !eve.isFixed)
            {
                si_update_events.Add(eve.id, gloEve);
            } else {

                gloEve.update();
                no_update_events.Add(eve.id, gloEve);

            }
        }
        /// <summary>
        /// Setup screen scroll margins
        /// </summary>
        public void setup_scroll()
        {
            // Gives half the number of tiles the map extends beyond the visible area, at 256 units
            // per tile. For a 20-tile map and a 544-pixel maximum width, (20 - 17) * 256 / 2 =
            // 384. A map narrower than the view gives a negative margin.
            margin_x = (width - (int)Math.Floor(Globals.mapMaxWidth / 32d)) * 256 / 2;
            margin_y = (height - (int)Math.Floor(Globals.mapMaxHeight / 32d)) * 256 / 2;
        }
        /// <summary>
        /// Setup parallax to map type
        /// </summary>
        public void setup_parallax()
        {
            parallax_name = map.parallax_name;
            parallax_loop_x = map.parallax_loop_x;
            parallax_loop_y = map.parallax_loop_y;
            parallax_sx = map.parallax_sx;
            parallax_sy = map.parallax_sy;
            parallax_x = 0;
            parallax_y = 0;
        }
        /// <summary>
        /// Coordinate conversion into World_Offset
        /// </summary>
        public void set_display_pos(int x, int y)
        {
            // Positive coordinates wrap modulo the map size in 256-per-tile units, while zero and
            // negative values pass through unchanged. For a 20-tile map, x = 5200 gives (5200 +
            // 5120) % 5120 = 80. The parallax keeps the unwrapped value.
            if (x > 0)
            {
                display_x = (x + map.width * 256) % (map.width * 256);
            } else {
                display_x = x;
            }
            if (y > 0)
            {
                display_y = (y + map.height * 256) % (map.height * 256);
            } else {
                display_y = y;
            }
            parallax_x = x;
            parallax_y = y;
        }
        /// <summary>
        /// A looping parallax moves at parallax_x / 16. A map that loops horizontally gives 0.
        /// Otherwise the image scrolls in proportion to how far it and the map exceed 544 pixels.
        /// For a 1088-pixel image on a 34-tile map with parallax_x 800, the result is 800 * 544 /
        /// 544 / 8 = 100. Multiplication comes before the integer divisions.
        /// </summary>
        public int calc_parallax_x(Microsoft.Xna.Framework.Graphics.Texture2D bitmap)
        {
            if (bitmap == null) { return 0; }
            if (parallax_loop_x) { return parallax_x / 16; }
            if (loop_horizontal) { return 0; }
            int w1 = bitmap.Width - 544;
            int w2 = map.width * 32 - 544;
            if (w1 <= 0 || w2 <= 0) { return 0; }

            return parallax_x * w1 / w2 / 8;
        }
        /// <summary>
        /// Works the same as calc_parallax_x, but measures the excess height against
        /// Globals.mapMaxHeight instead of a fixed 544.
        /// </summary>
        public int calc_parallax_y(Microsoft.Xna.Framework.Graphics.Texture2D bitmap)
        {
            if (bitmap == null) { return 0; }
            if (parallax_loop_y) { return parallax_y / 16; }
            if (loop_vertical) { return 0; }
            int h1 = bitmap.Height - Globals.mapMaxHeight;
            int h2 = map.height * 32 - Globals.mapMaxHeight;
            if (h1 <= 0 || h2 <= 0) { return 0; }

            return parallax_y * h1 / h2 / 8;
        }
        /// <summary>
        /// Gets data_XML
        /// </summary>
        internal override Map map
        {
            get { return Globals.data_battle; }
        }
        /// <summary>
        /// Gets _map_id
        /// id of map
        /// </summary>
        internal int map_id
        {
            get { return _map_id; }
        }
        internal bool disable_dash { get { return Globals.data_battle.disable_dashing; } }
        internal int[] encounter_list { get { return Globals.data_battle.encounter_list; } }
        internal RPG.ShortTable data { get { return Globals.data_battle.Table; } }

        /// <summary>
        /// On a looping map this wraps a value that is one width out of range: round_x(-1) on a
        /// 20-wide map gives 19. Because C# % keeps the sign, -25 gives -5.
        /// </summary>
        public int round_x(int x)
        {
            return loop_horizontal ? (x + width) % width : x;
        }

        public int round_y(int y)
        {
            return loop_vertical ? (y + height) % height : y;
        }
        /// <summary>
        /// given a location returns event at that location
        /// </summary>
        /// <param name="x">map x coordinate</param>
        /// <param name="y">map y coordinate</param>
        /// <returns></returns>
        public List<Game_Event> events_xy(int x, int y)
        {
            List<Game_Event> list = new List<Game_Event>();
            foreach (Game_Event ev in events.Values)
            {
                if (ev.pos(x, y))
                {
                    list.Add(ev);
                }
            }
            return list;
        }
        /// <summary>
        /// Plays bgm and sfx, when applicable
        /// </summary>
        public void autoplay()
        {
            if (map.autoplay_bgm) { map.bgm.play(); }
            if (map.autoplay_bgs) { map.bgs.play(); }
        }
        public void refresh()
        {
            // Events are refreshed only while map_id is positive.
            if (map_id > 0) foreach (Game_Event ev in events.Values) ev.refresh();
        }

        /// <summary>
        /// Gets bounds
        /// </summary>
        public bool valid(int x, int y)
        {
            return x >= 0 && x < width && y >= 0 && y < height;
        }
        public bool passable(int x, int y)
        {
            return passable(x, y, 0x01);
        }
        /// <summary>
        /// First checks the events standing on the tile, then tile layers 2 down to 0. The first
        /// entry without bit 0x10 decides: passable if none of flag's bits are set, blocked if all
        /// are. An entry with only some bits of a multi-bit flag set falls through to the next.
        /// Events with tile 0, positive priority or through are skipped. A missing layer value, or
        /// 0x10 on every entry, gives false.
        /// </summary>
        public bool passable(int x, int y, byte flag)
        {
            foreach (Game_Event ev in events_xy(x,y))
            {
                // If event tile is not a star and is not overridden by through event command
                if (ev.tile_id != 0 && ev.priority_type <= 0 && !ev.through)
                {
                    // If tile is not overridden
                    
                    int passage = passages.data[ev.tile_id];
                    if (((passage & 0x10) != 0x10) && ((passage & flag) == 0)) { return true; }
                    if (((passage & 0x10) != 0x10) && ((passage & flag) == flag)) { return false; }
                    
                }
            }
           
            for (int i = 2; i >= 0; i--) 
            {
                int? tile_id = map.getValue(x, y, i);
                if (!tile_id.HasValue) { return false; }
                int passage = passages.data[tile_id.Value];

                if (((passage & 0x10) != 0x10) && ((passage & flag) == 0)) { return true; }
                if (((passage & 0x10) != 0x10) && ((passage & flag) == flag)) { return false; }
            }
            return false;
        }
        public bool bush(int x, int y)
        {
            // Reads bit 0x40 of the tile on layer 1. Because valid short-circuits, coordinates
            // outside the map return false before the map is read.
            return valid(x, y) && (passages.data[(int)map.getValue(x, y, 1)] & 0x40) == 0x40;
        }
        public bool counter(int x, int y)
        {
            // Reads bit 0x80 of the tile on layer 0, with the same bounds check as bush.
            return valid(x, y) && (passages.data[(int)map.getValue(x, y, 0)] & 0x80) == 0x80;
        }
        public void update()
        {
            // Runs once per frame in this order: event refresh, then event battle updates, then
            // parallax, then screen.
            refresh();
            update_events();
            update_parallax();
            screen.update();
        }
        public void update_events()
        {
            foreach (Game_Event ev in events.Values) 
            { 
                ev.battleUpdate(); 
            }
        }
        public void update_parallax()
        {
            // A looping parallax advances by speed * 4 per update. Since calc_parallax_x divides
            // by 16, a speed of 1 shifts the image one pixel every four updates.
            if (parallax_loop_x) { parallax_x += parallax_sx * 4; }
            if (parallax_loop_y) { parallax_y += parallax_sy * 4; }
        }  

    }
}
