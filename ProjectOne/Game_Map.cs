/*
 * Holds the state of the current map (display and scroll position, parallax offsets, events,
 * common events, vehicles and the passage table), rebuilds it through setup and steps it each
 * frame through update. setup loads the map data, then builds passages, vehicles, events, scroll
 * and parallax in turn, and finally re-applies the display position. update first refreshes events
 * when need_refresh is set, then advances scrolling, per-frame events, common events, vehicles,
 * parallax and the screen. Display and parallax positions are kept in 1/256-tile units, so 256
 * equals one tile. binary_write and binary_read store and restore this state, and both must keep
 * the same field order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;
using System.IO;
using System.Linq;

namespace ProjectOne
{
    public class Game_Map : Game_Set, IBinarizable
    {
        /// <summary>
        /// Map-level interpreter. setup_levelup replaces its contents, and setting map_id clears
        /// it.
        /// </summary>
        internal Game_Interpreter interpreter;
        /// <summary>
        /// One entry per common event in Globals.data_common_events. Every entry is updated each
        /// frame in update_events.
        /// </summary>
        private Game_CommonEvent[] common_events;
        /// <summary>
        /// Direction codes are 2 down, 4 left, 6 right and 8 up, the same codes x_with_direction
        /// and y_with_direction use.
        /// </summary>
        private int scroll_direction;
        /// <summary>
        /// Distance still to scroll, in 1/256-tile units. scrolling stays true while this is above
        /// zero.
        /// </summary>
        private int scroll_rest;
        /// <summary>
        /// Exponent, not a step size: update_scroll moves 2^scroll_speed units per frame, so the
        /// default of 4 moves 16.
        /// </summary>
        private int scroll_speed;
        /// <summary>
        /// Fixed slots: 0 is boat, 1 is ship and 2 is airship, matching the properties below.
        /// </summary>
        public Game_Vehicle[] vehicles;
        /// <summary>
        /// When set, the next update calls refresh before anything else and then clears this flag.
        /// </summary>
        public bool need_refresh;

        /// <summary>
        /// Buffer that events_xy reuses and returns. Each call clears and refills it, so a caller
        /// must finish with the list before calling events_xy again.
        /// </summary>
        List<Game_Event> eq_result = new List<Game_Event>();

        /// <summary>
        /// Creates the screen, interpreter and vehicles only. events and common_events stay unset
        /// until setup_events or binary_read runs.
        /// </summary>
        public Game_Map()
        {
            initialize();
        }

        #region IBinarizable Members

        /// <summary>
        /// Rebuilds state in exactly the order binary_write stores it, so any field added to one
        /// method must be added to the other at the same position.
        /// </summary>
        public void binary_read(BinaryReader br)
        {

            initialize();

            // Common events are not read from the stream. They are rebuilt from the current
            // common-event data, as setup_events also does.
            common_events = new Game_CommonEvent[Globals.data_common_events.Length];
            for (int i = 0; i < Globals.data_common_events.Length; i++)
            {
                common_events[i] = new Game_CommonEvent(i);
            }

            // The screen is read into a fresh instance that replaces the one initialize just
            // created.
            Game_Screen gs = new Game_Screen();
            gs.binary_read(br);
            screen = gs;

            this.display_x = br.ReadInt32();
            this.display_y = br.ReadInt32();

            // A presence flag comes before the parallax name. When the flag is false,
            // parallax_name keeps whatever value it had before.
            if (br.ReadBoolean())
            {
                this.parallax_name = br.ReadString();
            }

            // Event keys arrive as a separate list ahead of the events. Entry i of this list is
            // the dictionary key of event i below.
            List<int> keys = br.ReadListInt32();

            // Each event carries its own presence flag. A false flag adds a null so that indexes
            // still line up with keys.
            int c = br.ReadInt32();
            List<Game_Event> es = new List<Game_Event>(c);
            for (int i = 0; i < c; i++)
            {
                if (br.ReadBoolean())
                {
                    Game_Event e = new Game_Event();
                    e.binary_read(br);
                    es.Add(e);
                }
                else
                {
                    es.Add(null);
                }
            }

            // The dictionaries are rebuilt from scratch. Null entries are skipped, so their keys
            // are simply absent after loading.
            this.events = new SDictionary<int, Game_Event>();
            si_update_events = new SDictionary<int, Game_Event>();
            no_update_events = new SDictionary<int, Game_Event>();
            
            // Events are sorted by the same rule setup_event uses. Unlike setup_event, events that
            // go into no_update_events get no initial update() call here.
            for (int i = 0; i < c; i++)
            {
                if (es[i] != null)
                {
                    this.events[keys[i]] = es[i];
                    if (es[i].eve.toDraw && !es[i].eve.isFixed)
                    {
                        this.si_update_events[keys[i]] = es[i];
                    }
                    else
                    {
                        this.no_update_events[keys[i]] = es[i];
                    }
                }
            }

            // The vehicle array is sized by the stream count rather than the three slots
            // create_vehicles makes. Slots whose flag is false stay null.
            c = br.ReadInt32();
            this.vehicles = new Game_Vehicle[c];
            for (int i = 0; i < c; i++)
            {
                if (br.ReadBoolean())
                {
                    Game_Vehicle veh = new Game_Vehicle();
                    veh.binary_read(br);
                    this.vehicles[i] = veh;
                }
            }

            // These scalar fields follow the vehicles in the same order binary_write uses, from
            // need_refresh through parallax_y.
            this.need_refresh = br.ReadBoolean();
            this._map_id = br.ReadInt32();
            this.scroll_direction = br.ReadInt32();
            this.scroll_rest = br.ReadInt32();
            this.scroll_speed = br.ReadInt32();
            this.margin_x = br.ReadInt32();
            this.margin_y = br.ReadInt32();
            this.parallax_loop_x = br.ReadBoolean();
            this.parallax_loop_y = br.ReadBoolean();
            this.parallax_sx = br.ReadInt32();
            this.parallax_sy = br.ReadInt32();
            this.parallax_x = br.ReadInt32();
            this.parallax_y = br.ReadInt32();
        }

        /// <summary>
        /// Writes screen, display position, the flagged parallax name, events, vehicles and then
        /// the scalars. binary_read expects this exact order.
        /// </summary>
        public void binary_write(BinaryWriter bw)
        {
            screen.binary_write(bw);
            bw.Write(display_x);
            bw.Write(display_y);

            // A boolean flag is written first so that a null parallax name can be stored.
            // BinaryWriter cannot write a null string.
            if (this.parallax_name != null)
            {
                bw.Write(true);
                bw.Write(this.parallax_name);
            }
            else
            {
                bw.Write(false);
            }

            events.binary_write(bw);

            this.vehicles.binary_write(bw);

            bw.Write(need_refresh);
            bw.Write(_map_id);
            bw.Write(scroll_direction);
            bw.Write(scroll_rest);
            bw.Write(scroll_speed);
            bw.Write(margin_x);
            bw.Write(margin_y);
            bw.Write(parallax_loop_x);
            bw.Write(parallax_loop_y);
            bw.Write(parallax_sx);
            bw.Write(parallax_sy);
            bw.Write(parallax_x);
            bw.Write(parallax_y);
        }

        #endregion

        /// <summary>
        /// Resets display_x and display_y to 0 here. setup later passes these values to
        /// set_display_pos, so a fresh map starts at the top-left corner.
        /// </summary>
        public void initialize()
        {
            screen = new Game_Screen();
            interpreter = new Game_Interpreter(0, true); // 深さ 0 にはマップイベント実行用インタプリタを定義

            display_x = 0;
            display_y = 0;

            // Any vehicles already in place are replaced by three new ones for ids 0 to 2.
            create_vehicles();
        }

        /// <summary>
        /// Order matters here. The map data must be loaded before passages, events, scroll margins
        /// and parallax can read it, and _map_id must be set first because
        /// choosePassagesEBasedOnMapId reads it.
        /// </summary>
        public void setup(int map_id)
        {
            this._map_id = map_id;

            // 消去
            Globals.game_map.screen.pictures[0].erase();

            // マップのロード
            if (Globals.data_map != null)
            {
                // The previous map data is disposed before the new map is loaded into the same
                // Globals.data_map slot.
                MC.Dispose(Globals.data_map);
            }
            // Loads the new map data into Globals.data_map, which the map property returns.
            Globals.LoadMap(_map_id, out Globals.data_map);

            // Runs after the new map data is in Globals.data_map, so the global reset sees the new
            // map.
            Globals.Initialize(false);

            // 通行可能テーブルのセットアップ
            setup_passages();

            // 乗り物を再配置
            referesh_vehicles();
            // setup_events, setup_scroll and setup_parallax each read the newly loaded map data.
            setup_events();
            setup_scroll();
            setup_parallax();

            // Cleared because setup_events has just built fresh events, so an extra refresh on the
            // next update is not forced.
            need_refresh = false;
            
            // Re-applies the current display position so it wraps to the new map size. For
            // example, a 20-tile-wide map spans 5120 units, and x = 5376 becomes (5376 + 5120) %
            // 5120 = 256.
            set_display_pos(display_x, display_y);
        }

        /// <summary>
        /// A nonzero passages_index game variable selects an entry directly, shifted by one so that
        /// 0 can mean "choose by map id".
        /// </summary>
        internal void setup_passages()
        {
            int p_index = Globals.game_variables.passages_index;
            // For example, passages_index 2 selects Globals.data_system.passages[1].
            if (p_index != 0)
            {
                passages = Globals.data_system.passages[p_index - 1];
            }
            else
            {
                choosePassagesEBasedOnMapId();
            }
        }

        /// <summary>
        /// The table is chosen by map id ranges first, then fixed id lists override the range
        /// result. Map 300 gives 2, map 304 gives 1 (listed) and map 287 gives 0 (listed).
        /// </summary>
        private void choosePassagesEBasedOnMapId()
        {
            int p_index = 0;
            // Ranges are checked from the highest down, so 76 counts only through its explicit
            // test, while 77 through 84 fall to 0.
            if (map_id >= 151)
            {
                p_index = 2;
            }
            else if(map_id >= 85 || map_id == 76)
            {
                p_index = 1;
            }
            else
            {
                p_index = 0;
            }

            // exceptions
            if(map_id == 285 || map_id == 304 || map_id == 318 || map_id == 391 || map_id == 444)
            {
                p_index = 1; //overworldMaps
            }
            else if(map_id == 287 || map_id == 288 || map_id == 314 || map_id == 321 || map_id == 322)
            {
                p_index = 0;
            }
            // The lists in this method name map ids only. Any id outside them uses the range
            // result.
            passages = Globals.data_system.passages[p_index];
        }

        /// <summary>
        /// The slot order fixes which vehicle each of boat, ship and airship returns.
        /// </summary>
        public void create_vehicles()
        {
            vehicles = new Game_Vehicle[3];
            vehicles[0] = new Game_Vehicle(0);
            vehicles[1] = new Game_Vehicle(1);
            vehicles[2] = new Game_Vehicle(2);
        }

        /// <summary>
        /// Iterates every slot. Runs in setup after setup_passages.
        /// </summary>
        public void referesh_vehicles()
        {
            foreach (Game_Vehicle v in vehicles)
                v.refresh();
        }

        // 乗り物の初期化
        internal Game_Vehicle boat { get { return vehicles[0]; } }
        /// <summary>
        /// These properties index the vehicles array directly, so they depend on the three-slot
        /// layout from create_vehicles.
        /// </summary>
        internal Game_Vehicle ship { get { return vehicles[1]; } }
        internal Game_Vehicle airship { get { return vehicles[2]; } }

        // イベントの初期化
        public void setup_events()
        {
            // Common events and all event dictionaries are recreated here, which drops every event
            // from the previous map.
            common_events = new Game_CommonEvent[Globals.data_common_events.Length];
            for (int i = 0; i < Globals.data_common_events.Length; i++)
            {
                common_events[i] = new Game_CommonEvent(i);
            }

            // events holds every event. Each event is also placed in exactly one of
            // si_update_events or no_update_events.
            events = new SDictionary<int, Game_Event>();
            si_update_events = new SDictionary<int, Game_Event>();
            no_update_events = new SDictionary<int, Game_Event>();

            // Every event defined in the loaded map data is added, using its id as the key.
            foreach (int key in Globals.data_map.events.Keys)
            {
                Event eve = Globals.data_map.events[key];
                setup_event(eve, false);
            }
        }

        /// <summary>
        /// user_created is not read in this method. Add throws if an event id is already present.
        /// </summary>
        private void setup_event(Event eve, bool user_created)
        {
            Game_Event e = new Game_Event(map_id, eve);
            events.Add(eve.id, e);
            // Drawn, non-fixed events are updated every frame. All others get one update() call
            // here and are then only refreshed.
            if (eve.toDraw && !eve.isFixed)
            {
                si_update_events.Add(eve.id, e);
            }
            else
            {
                // This single update is the only per-frame update these events receive, since
                // update_events never visits no_update_events.
                e.update();
                no_update_events.Add(eve.id, e);
            }
        }

        // スクロールの初期化
        public void setup_scroll()
        {
            // The defaults are downward scrolling, no scroll pending and speed exponent 4.
            scroll_direction = 2;
            scroll_rest = 0;
            scroll_speed = 4;

            // Half of the size beyond the visible area, in 1/256-tile units. For example, a
            // 25-tile map with a 17-tile scroll width gives (25 - 17) * 256 / 2 = 1024.
            margin_x = (width - scrollWidth) * 256 / 2;
            margin_y = (height - scrollHeight) * 256 / 2;
        }

        public void setup_parallax()
        {
            // Parallax settings are copied from the loaded map, and its offset is reset to the
            // origin.
            parallax_name = map.parallax_name;
            parallax_loop_x = map.parallax_loop_x;
            parallax_loop_y = map.parallax_loop_y;
            parallax_sx = map.parallax_sx;
            parallax_sy = map.parallax_sy;
            // set_display_pos, called at the end of setup, overwrites both offsets with the
            // display position.
            parallax_x = 0;
            parallax_y = 0;
        }

        // 表示位置の指定
        public void set_display_pos(int x, int y)
        {
            // Only positive values are wrapped. Zero and negative values are stored unchanged.
            if (x > 0)
            {
                // Adding one full map width before the modulo keeps the result in range for values
                // up to twice the map span.
                display_x = (x + map.width * 256) % (map.width * 256);
            }
            else
            {
                display_x = x;
            }
            if (y > 0)
            {
                display_y = (y + map.height * 256) % (map.height * 256);
            }
            else
            {
                display_y = y;
            }

            // Parallax takes the raw, unwrapped position, not the wrapped display value.
            parallax_x = x;
            parallax_y = y;
        }

        // 遠景(X 方向)の計算
        public int calc_parallax_x(Texture2D bitmap)
        {
            // Returns a pixel offset for the parallax bitmap. A null bitmap or a non-scrolling
            // case gives 0.
            if (bitmap == null)
            {
                return 0;
            }
            // A looping parallax moves at 1/16 of parallax_x, so 256 units (one tile) gives 16.
            if (parallax_loop_x)
            {
                return parallax_x / 16;
            }
            if (loop_horizontal)
            {
                return 0;
            }
            // 544 is the view width in pixels here. The ratio w1 / w2 maps the map's scrollable
            // width onto the bitmap's.
            int w1 = bitmap.Width - 544;
            int w2 = (this.map.width * 32) - 544;
            if (w1 <= 0 || w2 <= 0)
            {
                return 0;
            }
            // For example, a 1088-pixel bitmap on a 40-tile map gives w1 = 544 and w2 = 736, so
            // parallax_x 2560 yields 2560 * 544 / 736 = 1892, then 1892 / 8 = 236.
            return parallax_x * w1 / w2 / 8;
        }

        // 遠景(Y 方向)の計算
        public int calc_parallax_y(Texture2D bitmap)
        {
            if (bitmap == null)
            {
                return 0;
            }
            // Vertical counterpart of calc_parallax_x, using Globals.mapMaxHeight as the view
            // height.
            if (this.parallax_loop_y)
            {
                return this.parallax_y / 16;
            }
            if (this.loop_vertical)
            {
                return 0;
            }
            // If either the bitmap or the map is no taller than the view, the ratio is undefined
            // and 0 is returned.
            int h1 = bitmap.Height - Globals.mapMaxHeight;
            int h2 = (this.map.height * 32) - Globals.mapMaxHeight;
            if (h1 <= 0 || h2 <= 0)
            {
                return 0;
            }
            // Integer division truncates at each step, so small movements can give the same
            // offset.
            return this.parallax_y * h1 / h2 / 8;
        }

        //Map
        internal override Map map { get { return Globals.data_map; } }

        #region プロパティ
        // マップ ID
        internal int map_id
        {
            // Returns the stored id, which only setup and binary_read assign.
            get
            {
                return _map_id;
            }
            // Setting a value clears the interpreter and events, then reserves a player transfer
            // to that map at the player's current position and facing.
            set
            {
                interpreter.clear();
                events.Clear();
                Globals.game_player.reserve_transfer(value,
                    Globals.game_player.x, Globals.game_player.y, Globals.game_player.direction);
            }
        }

        // ダッシュ禁止
        internal bool disable_dash { get { return Globals.data_map.disable_dashing; } }

        // エンカウント リスト
        internal int[] encounter_list
        {
            // Reads and writes go straight to the loaded map data, so the list resets when a new
            // map is loaded.
            get
            {
                return Globals.data_map.encounter_list;
            }
            set
            {
                Globals.data_map.encounter_list = value;
            }
        }

        // エンカウント歩数
        internal int encounter_step { get { return (int)(Globals.data_map.encounter_step * level_modifier); } }

        // レベル差によりエンカウント修正
        internal float level_modifier
        {
            // The result scales encounter_step. Values above 1 mean more steps between encounters.
            // For example, step 30 at 1.5 gives 45.
            get
            {
                // Hunting returns at once, so hiding has no effect while hunting.
                if (Globals.game_party.hunting)
                {
                    return 0.5f; //so hunters have an easier time encountering the high levels
                }
                int eLevel = Globals.game_variables.expected_level_for_battles;
                float ourLevel = Globals.game_party.avg_level;

                // Each level above the expected one adds 0.25, capped at 2. With expected 10 and
                // average 12 the result is 1.5, and hiding adds 0.5 for 2.0.
                if (ourLevel > eLevel)
                {
                    return Math.Min(1f + ((ourLevel - eLevel) * 0.25f), 2f) + ((Globals.game_party.hiding) ? 0.5f : 0f);
                }
                // Each level below the expected one subtracts 0.25, floored at 0.5. With expected
                // 10 and average 6 the result is 0.5, or 1.0 when hiding.
                return Math.Max(1f - ((eLevel - ourLevel) * 0.25f), 0.5f) + ((Globals.game_party.hiding) ? 0.5f : 0f);
            }
        }


        // マップ データ
        internal ShortTable data { get { return Globals.data_map.data; } }
        #endregion



        // X 座標の補正
        public int round_x(int x)
        {
            // Wraps by only one width, so values from -width up to 2*width-1 come out in range.
            // For width 20, -1 becomes 19 and 20 becomes 0.
            if (loop_horizontal)
            {
                // Without looping, coordinates are returned unchanged, even when they fall off the
                // map.
                return (x + width) % width;
            }
            return x;
        }

        // Y 座標の補正
        public int round_y(int y)
        {
            if (loop_vertical)
            {
                return (y + height) % height;
            }
            return y;
        }

        public int x_with_direction(int x, int direction)
        {
            // Uses numpad direction codes: 6 steps right, 4 steps left, and any other code leaves
            // x as it is.
            return round_x(x + (direction == 6 ? 1 : (direction == 4 ? -1 : 0)));
        }

        public int y_with_direction(int y, int direction)
        {
            // 2 steps down, 8 steps up, and any other code leaves y as it is.
            return round_y(y + (direction == 2 ? 1 : (direction == 8 ? -1 : 0)));
        }

        public List<Game_Event> events_xy(int x, int y)
        {
            // Scans every event in Globals.game_map and keeps those whose pos(x, y) is true.
            eq_result.Clear();
            foreach (Game_Event ev in Globals.game_map.events.Values)
            {
                if (ev.pos(x, y))
                {
                    eq_result.Add(ev);
                }
            }
            // Returns the shared buffer, so the result changes on the next call.
            return eq_result;
        }
        
        // 自動再生の BGM と BGS の演奏
        public void autoplay()
        {
            // The two checks are independent, so a map can start either track alone or both.
            if (this.map.autoplay_bgm)
            {
                this.map.bgm.play();
            }
            if (this.map.autoplay_bgs)
            {
                this.map.bgs.play();
            }
        }

        // リフレッシュ
        public void refresh()
        {
            // Refreshes every event, including those in no_update_events, but only when the map id
            // is positive.
            if (map_id > 0)
            {
                foreach (Game_Event ge in events.Values)
                {
                    ge.refresh();
                }
            }
            // The flag is cleared even when map_id is 0 and no event was refreshed.
            need_refresh = false;
        }

        /// <summary>
        /// Visible width in tiles: the smaller of the view width (Globals.mapMaxWidth at 32 pixels
        /// per tile) and the map width.
        /// </summary>
        int scrollWidth
        {
            get
            {
                // On a map narrower than the view this equals width, so the scroll methods do
                // nothing.
                return Math.Min(Globals.mapMaxWidth / 32, width);
            }
        }

        int scrollHeight
        {
            get
            {
                return Math.Min(Globals.mapMaxHeight / 32, height);
            }
        }

        // 下にスクロール
        public void scroll_down(int distance)
        {
            // On a looping map the display wraps and parallax moves by the full distance.
            if (Globals.game_map.height > scrollHeight)
            {
                if (loop_vertical)
                {
                    // Downward movement on a looping map needs no offset before the modulo,
                    // because display_y only grows here.
                    display_y += distance;
                    display_y %= map.height * 256;
                    parallax_y += distance;
                }
                else
                {
                    // On a non-looping map the display clamps at the bottom edge, and parallax
                    // moves only by how far the display really moved.
                    int last_y = display_y;
                    display_y = Math.Min(display_y + distance,
                        (height - scrollHeight) * 256);
                    // For example, with height 30 and scrollHeight 15 the limit is 3840, so from
                    // 3800 a 64-unit scroll stops at 3840 and parallax_y gains 40.
                    parallax_y += display_y - last_y;
                }
            }
        }

        // 左にスクロール
        public void scroll_left(int distance)
        {
            if (Globals.game_map.width > scrollWidth)
            {
                // Adding the full map span before the modulo keeps display_x from going negative
                // when it moves left.
                if (loop_horizontal)
                {
                    // For example, on a 20-tile map (5120 units), display_x 0 moved left by 16
                    // becomes 5104.
                    display_x += map.width * 256 - distance;
                    display_x %= map.width * 256;
                    parallax_x -= distance;
                }
                else
                {
                    int last_x = display_x;
                    // The display clamps at the left edge, and parallax follows only the actual
                    // movement.
                    display_x = Math.Max(display_x - distance, 0);
                    parallax_x += display_x - last_x;
                }
            }
        }

        // 右にスクロール
        public void scroll_right(int distance)
        {
            if (Globals.game_map.width > scrollWidth)
            {
                if (loop_horizontal)
                {
                    display_x += distance;
                    display_x %= map.width * 256;
                    parallax_x += distance;
                }
                else
                {
                    int last_x = display_x;
                    // The display clamps at (width - scrollWidth) * 256, the right-most position.
                    if (width - scrollWidth > 0)
                    {
                        display_x = Math.Min(display_x + distance,
                            (width - scrollWidth) * 256);
                        parallax_x += display_x - last_x;
                    }
                }
            }
        }

        // 上にスクロール
        public void scroll_up(int distance)
        {
            if (Globals.game_map.height > scrollHeight)
            {
                if (loop_vertical)
                {
                    // Adds the full height before subtracting so the modulo never sees a negative
                    // value.
                    display_y += map.height * 256 - distance;
                    display_y %= map.height * 256;
                    parallax_y -= distance;
                }
                else
                {
                    int last_y = display_y;
                    display_y = Math.Max(display_y - distance, 0);
                    parallax_y += display_y - last_y;
                }
            }
        }

        // 有効な座標か判定
        public bool valid(int x, int y)
        {
            // This is a plain bounds check on the tile grid. It ignores map looping.
            return x >= 0 && x < width && y >= 0 && y < height;
        }

        // 通行可能判定
        public bool passable(int x, int y)
        {
            return passable(x, y, 1);
        }

        // 遮蔽判定
        public bool visible(int x, int y)
        {
            foreach (Game_Event ev in events_xy(x, y))
            {
                if (ev.priority_type > 0)
                {
                    return false;
                }
            }
            return passable(x, y);
        }

        // 通行可能判定
        public bool passable(int x, int y, byte flag)
        {
            // Events on the tile are checked first. A tile-graphic event that is not above
            // characters and not through can decide the result on its own.
            foreach (Game_Event ev in events_xy(x, y))
            {
                // Only events with a tile graphic count. Character events never block or allow
                // passage here.
                if (ev.tile_id != 0 && ev.priority_type <= 0 && !ev.through)
                {
                    int tile = passages.data[ev.tile_id];
                    // Bit 16 marks a tile that does not decide passage, so the check moves on.
                    if ((tile & 16) != 16)
                    {
                        if ((tile & flag) == 0)
                        {
                            return true;
                        }
                        else if ((tile & flag) == flag)
                        {
                            return false;
                        }
                    }
                }
            }

            int i;
            // Tile layers are checked from top (2) to bottom (0). The first layer whose tile lacks
            // bit 16 decides the result.
            for (i = 2; i >= 0; i--)
            {

                // A missing value for any layer makes the position impassable.
                int? itemValue = map.getValue(x, y, i);
                if (!itemValue.HasValue)
                {
                    // This also covers positions that getValue cannot resolve.
                    return false;
                }

                // The tile id indexes the passage table. Its flag bits say whether the given mode
                // (walk 1, boat 2, ship 4, airship landing 8) is blocked.
                int tile = passages.data[itemValue.Value];

                // For example, with flag 1, a tile value of 0 passes, a value of 1 blocks, and a
                // value with bit 16 set is skipped.
                if ((tile & 16) != 16)
                {
                    if ((tile & flag) == 0)
                    {
                        return true;
                    }
                    else if ((tile & flag) == flag)
                    {
                        return false;
                    }
                }
            }
            // Reached only when every layer had bit 16 set.
            return false;
        }

        // 小型の船の通行可能判定
        public bool boat_passable(int x, int y)
        {
            // boat_passable, ship_passable and airship_land_ok reuse passable, each with its own
            // bit.
            return passable(x, y, 2);
        }

        // 大型の船の通行可能判定
        public bool ship_passable(int x, int y)
        {
            return passable(x, y, 4);
        }

        // 飛行船の着陸可能判定
        public bool airship_land_ok(int x, int y)
        {
            return passable(x, y, 8);
        }

        // ブッシュの判定
        public bool bush(int x, int y)
        {
            // Out-of-bounds positions are never bush, so getValue is not called for them.
            if (!valid(x, y))
            {
                return false;
            }
            // Only layer 1 is checked, for bit 64 of its passage entry.
            return (passages.data[map.getValue(x, y, 1)] & 64) == 64;
        }

        // カウンターの判定
        public bool counter(int x, int y)
        {
            if (!valid(x, y))
            {
                return false;
            }
            // Only layer 0 is checked, for bit 128 of its passage entry.
            return (passages.data[map.getValue(x, y, 0)] & 128) == 128;
        }

        // スクロール開始
        public void start_scroll(int direction, int distance, int speed)
        {
            // Distance is given in tiles and stored in 1/256-tile units. For example, 3 tiles at
            // speed 4 gives 768 units, or 48 frames of 16.
            scroll_direction = direction;
            scroll_rest = distance * 256;
            scroll_speed = speed;
        }

        // スクロール中判定
        public bool scrolling
        {
            get
            {
                // update_scroll keeps stepping until this becomes false.
                return scroll_rest > 0;
            }
        }

        // 更新
        public void update()
        {
            // Refreshing first means events are updated with the pages selected this frame.
            if (Globals.game_map.need_refresh)
            {
                refresh();
            }
            // Scrolling runs before events, vehicles, parallax and the screen within the same
            // frame.
            update_scroll();
            update_events();
            update_vehicles();
            update_parallax();
            screen.update();
        }

        // スクロールの更新
        public void update_scroll()
        {
            if (scroll_rest > 0)
            {
                // If the remaining distance is not a multiple of d, the last step overshoots and
                // scroll_rest ends below zero.
                int d = (int)Math.Pow(2, scroll_speed); // 1, 2, 4, 8
                switch (scroll_direction)
                {
                    case 2: // 下へスクロール
                        scroll_down(d);
                        break;
                    case 4: // 左へスクロール
                        scroll_left(d);
                        break;
                    case 6: // 右へスクロール
                        scroll_right(d);
                        break;
                    case 8: // 上へスクロール
                        scroll_up(d);
                        break;
                }
                // The distance is consumed even when the scroll method made no move, such as at an
                // edge or on a small map, so the scroll still ends on time.
                scroll_rest -= d;
            }
        }

        // イベントの更新
        public void update_events()
        {
            // Only drawn, non-fixed events are updated per frame. After that, every common event
            // is updated.
            foreach (Game_Event ge in si_update_events.Values)
            {
                ge.update();
            }
            foreach (Game_CommonEvent gce in common_events)
            {
                gce.update();
            }
        }

        // 乗り物の更新
        public void update_vehicles()
        {
            // Updates every vehicle slot in array order.
            foreach (Game_Vehicle gv in vehicles)
            {
                {
                    gv.update();
                }
            }
        }

        // 遠景の更新
        public void update_parallax()
        {
            // Only looping parallax drifts on its own, at 4 units per frame for each unit of
            // scroll speed.
            if (parallax_loop_x)
            {
                parallax_x += parallax_sx * 4;
            }
            if (parallax_loop_y)
            {
                parallax_y += parallax_sy * 4;
            }
        }


        //Interaction pushing
        internal void multiplayer_bonus_speed(int event_id, short speed_boost)
        {
            // Every player-controlled event standing on the same tile as event_id gains
            // speed_boost, which would include event_id itself if it is in the list.
            foreach (short i in Globals.game_temp.playerControlledEventsId)
            {
                int eventIdTest = i;
                // Events are looked up by id in this map's dictionary, so each listed id and
                // event_id must be present in it.
                if (this.events[eventIdTest].x == this.events[event_id].x &&
                    this.events[eventIdTest].y == this.events[event_id].y)
                {
                    this.events[eventIdTest].move_speed += speed_boost;
                }
            }
        }

        /// <summary>
        /// True only for map ids 285, 304, 318, 391, 423, 424 and 444.
        /// </summary>
        public bool isOverworldMap
        {
            get
            {
                return map_id == 285 || Globals.game_map.map_id == 304 || Globals.game_map.map_id == 318 || Globals.game_map.map_id == 423 ||
                    Globals.game_map.map_id == 424 || Globals.game_map.map_id == 391 || Globals.game_map.map_id == 444;
            }
        }

        /// <summary>
        /// Special method for setting up level up
        /// </summary>
        internal void setup_levelup(int actor_id)
        {
            // Builds an event-command list that shows a level-up message and three stat choices,
            // then runs it on the map interpreter.
            List<EventCommand> list = new List<EventCommand>();
            EventCommand item = new EventCommand();
            item.code = 101;
            item.parameters = new object[] { "A_1", 3, 0, 2 };
            list.Add(item);

            item = new EventCommand();
            item.code = 401;
            item.parameters = new object[] { string.Format(Vocab.LevelUp, Globals.game_actors[actor_id].loc_name, Vocab.level, Globals.game_actors[actor_id].level) };
            list.Add(item);

            List<string> levelup_options_strs = new List<string>();

            // Choice i is labelled with the two stat names from levelup_choice[actor_id][i], for
            // example "+1 A , +1 B".
            for (int i = 0; i < 3; i++)
            {
                int option_1_id = Game_Actors.levelup_choice[actor_id][i][0];
                int option_2_id = Game_Actors.levelup_choice[actor_id][i][1];

                levelup_options_strs.Add(string.Format("+1 {0} , +1 {1}", Vocab.GetCharName(option_1_id), Vocab.GetCharName(option_2_id)));
            }

            // The string array holds the three choice labels. The second parameter is 1.
            item = new EventCommand();
            item.code = 102;
            item.parameters = new object[] { levelup_options_strs.ToArray(), 1 };
            list.Add(item);

            // Each choice gets a branch command at indent 0 holding its indent-1 commands: two 317
            // commands and a 115.
            for (int i = 0; i < 3; i++)//well three options
            {
                int option_1_id = Game_Actors.levelup_choice[actor_id][i][0];
                int option_2_id = Game_Actors.levelup_choice[actor_id][i][1];

                // Selection of option (i) : 
                item = new EventCommand();
                // The branch parameter is the choice index i, which ties this branch to the i-th
                // label.
                item.code = 402;
                item.indent = 0;
                item.parameters = new object[] { i };

                list.Add(item);

                // Increase level of actor
                item = new EventCommand();
                // Each stat id is offset by 10 before it is passed as the second parameter.
                item.code = 317;
                item.indent = 1;
                item.parameters = new object[] { actor_id, option_1_id + 10, 0, 0, 1 };

                list.Add(item);

                item = new EventCommand();
                item.code = 317;
                item.indent = 1;
                item.parameters = new object[] { actor_id, option_2_id + 10, 0, 0, 1 };

                list.Add(item);

                // This closes the branch's indent-1 body, placed after both 317 commands.
                item = new EventCommand();
                item.code = 115;
                item.indent = 1;
                list.Add(item);

            }

            //End list
            item = new EventCommand();
            // Code 0 ends the list.
            item.code = 0;
            list.Add(item);

            // Clearing first drops any list the interpreter was running, so the level-up list
            // replaces it.
            interpreter.clear();
            interpreter.setup(list.ToArray());

        }
    }
}
