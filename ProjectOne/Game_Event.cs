// Game_Event: a map event (RPG.Event) as a character on the map. It shows and runs the last of its
// pages whose conditions are met; a parallel-process page runs its commands in its own interpreter.
using System.IO;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// Puts a database event on the map as a character and keeps it on the right page. refresh
    /// picks the last page, counting from the end, whose conditions hold, or no page when the event
    /// is erased. setup then copies that page's graphic, movement, trigger and command list onto
    /// the character. Trigger 3 starts the event whenever refresh or update checks it; trigger 2
    /// starts it on a touch check at the player's position; a trigger 4 page gets its own
    /// interpreter, which update sets up again each time it stops. start flags the event and asks
    /// the map interpreter to take it up when that interpreter is idle. Saved data keeps the page
    /// by its index and rebuilds trigger, list and interpreter from it.
    /// </summary>
    public class Game_Event : Game_Character
    {
        /// <summary>
        /// The map this event belongs to; together with eve.id it keys the self switches in
        /// Globals.game_self_switches.
        /// </summary>
        int map_id;
        public RPG.Event eve;               // イベント
        RPG.Event.Page page;                // 現在のページ
        public int trigger = -1;            // トリガー (ページなしは -1)
        public EventCommand[] list;         // 実行内容
        public bool starting;               // 起動中フラグ
        bool erased;                        // 一時消去フラグ
        /// <summary>
        /// This exists only while the page's trigger is 4 and is null otherwise.
        /// </summary>
        Game_Interpreter interpreter;       // 並列処理用インタプリタ

        /// <summary>
        /// The event's self switches A..D, as the interpreter sets them: index character - 'A' + 4.
        /// </summary>
        public bool[] selfSwitches = new bool[8];

        /// <summary>
        /// Moved by a player (its id is in Globals.game_temp.playerControlledEventsId).
        /// </summary>
        public bool controlledByPlayer
        {
            get
            {
                // A null list means that no event is player-controlled.
                return Globals.game_temp.playerControlledEventsId != null &&
                    Globals.game_temp.playerControlledEventsId.Contains((short)this.id);
            }
        }

        public Game_Event() { }

        public Game_Event(int map_id, RPG.Event eve)
        {
            this.initialize();
            this.map_id = map_id;
            this.eve = eve;
            this.id = eve.id;
            this.erased = false;
            this.starting = false;
            this.through = true;
            // Self switches are read before refresh, since page conditions may test them.
            this.load_self_switches();
            this.moveto(eve.x, eve.y);
            // refresh picks the first page, and an autorun page may already start here, because
            // the page changes from none.
            this.refresh();
        }

        void load_self_switches()
        {
            // One key is reused for all four letters; only character changes.
            SelfSwitchKey key = new SelfSwitchKey();
            key.mapId = this.map_id;
            key.eventId = this.eve.id;
            for (char ch = 'A'; ch <= 'D'; ch++)
            {
                key.character = ch;
                // Only slots 4 to 7 of the eight are filled here.
                this.selfSwitches[ch - 'A' + 4] = Globals.game_self_switches.getData(key);
            }
        }

        public void clear_starting()
        {
            this.starting = false;
        }

        // イベント起動
        public void start()
        {
            if (this.list.Length <= 1) return;  // 実行内容が空
            this.starting = true;
            // Triggers below 3 call lock_; autorun and parallel pages don't.
            if (this.trigger < 3) this.lock_();
            // While the map interpreter is busy, only the starting flag is set here.
            if (!Globals.game_map.interpreter.running())
                Globals.game_map.interpreter.setup_starting_event();
        }

        // 一時消去
        public void erase()
        {
            this.erased = true;
            // refresh then finds no page, so setup clears the graphic, trigger and list.
            this.refresh();
        }

        // イベントページの条件合致判定
        bool conditions_met(RPG.Event.Page page)
        {
            RPG.Event.Page.Condition c = page.condition;
            // Every enabled condition must hold, and pages with no enabled condition always pass.
            if (c.switch1_valid && !Globals.game_switches[c.switch1_id]) return false;
            if (c.switch2_valid && !Globals.game_switches[c.switch2_id]) return false;
            // The variable passes when its value is at least variable_value.
            if (c.variable_valid && Globals.game_variables[c.variable_id] < c.variable_value) return false;
            if (c.self_switch_valid && !this.selfSwitches[c.self_switch_ch - 'A' + 4]) return false;
            // item_id is 1-based into Globals.data_items.
            if (c.item_valid && !Globals.game_party.has_item(Globals.data_items[c.item_id - 1])) return false;
            // The actor must be in the current party, not merely exist.
            if (c.actor_valid && !Globals.game_party.members().Contains(Globals.game_actors[c.actor_id])) return false;
            return true;
        }

        // イベントページのセットアップ
        void setup(RPG.Event.Page new_page)
        {
            // With no page, the event shows nothing, has trigger -1, no list and no interpreter,
            // and lets characters pass.
            this.page = new_page;
            if (this.page == null)
            {
                this.tile_id = 0;
                this.character_name = "";
                this.character_index = 0;
                this.move_type = 0;
                this.through = true;
                this.trigger = -1;
                this.list = null;
                this.interpreter = null;
            }
            else
            {
                this.tile_id = this.page.graphic.tile_id;
                this.character_name = this.page.graphic.character_name;
                this.character_index = this.page.graphic.character_index;
                // Direction is reset only when the page's direction differs from the one last
                // taken from a page. A page change with the same graphic direction therefore keeps
                // the way the event faces now.
                if (this.original_direction != this.page.graphic.direction)
                {
                    this.direction = this.page.graphic.direction;
                    this.original_direction = this.direction;
                    this.prelock_direction = 0;
                }
                if (this.original_pattern != this.page.graphic.pattern)
                {
                    this.pattern = this.page.graphic.pattern;
                    this.original_pattern = this.pattern;
                }
                this.move_type = this.page.move_type;
                this.move_speed = this.page.move_speed;
                this.move_frequency = this.page.move_frequency;
                this.move_route = this.page.move_route;
                // The page's move route starts from its first command and is not forced.
                this.move_route_index = 0;
                this.move_route_forcing = false;
                this.walk_anime = this.page.walk_anime;
                this.step_anime = this.page.step_anime;
                this.direction_fix = this.page.direction_fix;
                this.through = this.page.through;
                this.priority_type = this.page.priority_type;
                this.trigger = this.page.trigger;
                this.list = this.page.list;
                // Every page change replaces the interpreter, so a parallel run in progress is
                // dropped.
                this.interpreter = this.trigger == 4 ? new Game_Interpreter() : null;
            }
            this.update_bush_depth();
        }

        // 接触イベントの起動判定 (イベントから接触)
        public override bool check_event_trigger_touch(int x, int y)
        {
            // No touch start is allowed while the map interpreter runs.
            if (Globals.game_map.interpreter.running()) return false;
            // Trigger 2 starts only when the player stands at x, y, the event isn't jumping and
            // its priority_type is 1.
            if (this.trigger == 2 && Globals.game_player.pos(x, y) && !this.jumping && this.priority_type == 1)
            {
                this.start();
                return true;
            }
            return false;
        }

        // 自動イベントの起動判定
        void check_event_trigger_auto()
        {
            if (this.trigger == 3) this.start();
        }

        // リフレッシュ
        public void refresh()
        {
            RPG.Event.Page new_page = null;
            if (!this.erased)
            {
                // Pages are tried from the last, so a later page whose conditions hold wins over
                // earlier ones.
                for (int i = this.eve.pages.Length - 1; i >= 0; i--)
                {
                    if (this.conditions_met(this.eve.pages[i]))
                    {
                        new_page = this.eve.pages[i];
                        break;
                    }
                }
            }
            // Setup runs only on a change of page, so a page that stays keeps its move route
            // progress and its interpreter.
            if (new_page != this.page)
            {
                // Any pending start is cleared before the new page's autorun check.
                this.clear_starting();
                this.setup(new_page);
                this.check_event_trigger_auto();
            }
        }

        // フレーム更新
        public override void update()
        {
            base.update();
            // An autorun page is offered a start on every frame.
            this.check_event_trigger_auto();
            if (this.interpreter != null)
            {
                // When the parallel interpreter finishes, it is set up again with the page's list,
                // so the page loops.
                if (!this.interpreter.running())
                    this.interpreter.setup(this.list, this.eve.id);
                this.interpreter.update();
            }
        }

        /// <summary>
        /// Frame update of an event of the battle backdrop: it moves and animates, and runs no commands.
        /// </summary>
        public void battleUpdate()
        {
            // Only the character's own update runs here, with no autorun check and no parallel
            // interpreter.
            base.update();
        }

        public override void binary_read(BinaryReader br)
        {
            base.binary_read(br);
            // The loaded move route and event both go through DigestParameters before use.
            if (this.move_route != null)
                this.move_route.DigestParameters();
            // The read order must match binary_write: base, map_id, event, page index, erased,
            // starting.
            this.map_id = br.ReadInt32();
            this.eve = new RPG.Event(br);
            this.eve.DigestParameters();
            int page_index = br.ReadInt32();
            // A page index of -1 means no page.
            this.page = page_index >= 0 ? this.eve.pages[page_index] : null;
            this.trigger = this.page != null ? this.page.trigger : -1;
            this.list = this.page != null ? this.page.list : null;
            // A parallel page gets a new interpreter, so after loading, update sets it up again
            // from the first command.
            this.interpreter = this.trigger == 4 ? new Game_Interpreter() : null;
            this.erased = br.ReadBoolean();
            this.starting = br.ReadBoolean();
            // Self switches are not saved with the event; they are read back from
            // Globals.game_self_switches.
            this.load_self_switches();
        }

        public override void binary_write(BinaryWriter bw)
        {
            base.binary_write(bw);
            bw.Write(this.map_id);
            this.eve.binary_write(bw);
            // The page is saved as its index in eve.pages, or -1 for none.
            bw.Write(this.page != null ? System.Array.IndexOf(this.eve.pages, this.page) : -1);
            bw.Write(this.erased);
            bw.Write(this.starting);
        }
    }
}
