/*
 * Runs lists of event commands for the map, an event or a battle troop, one command at a time.
 * update is called repeatedly and loops through execute_command, which dispatches on each
 * command's code to a command_NNN handler. A handler that returns true lets update advance index
 * and go on, while false ends the loop until the next call. Between commands, update stops for a
 * running child interpreter, a shown message, a forced move route, a frame wait, a forced battle
 * action or a pending scene change. Branching handlers store results in branch under the current
 * indent, and later marker commands consume them and use command_skip to jump over blocks. Script
 * commands are split into "#XNA" lines and dispatched by prefix to engine settings, quests,
 * achievements and shops.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using System.IO;
using RPG;
using System.Text.RegularExpressions;

namespace ProjectOne
{
    /// <summary>
    /// ゲームのイベント実行関連のコマンドを扱うインタプリタクラス
    /// このクラスは Game_Map, Game_Troop クラスの内部で使用される
    /// </summary>
    public class Game_Interpreter
    {
        /// <summary>
        /// Actions to be used for script actions
        /// </summary>
        public static Action[] actions;

        /// <summary>
        /// 深さ
        /// </summary>
        int depth;

        /// <summary>
        /// メインフラグ
        /// </summary>
        bool main;

        /// <summary>
        /// インデント
        /// </summary>
        int indent;

        /// <summary>
        /// 分岐
        /// </summary>
        SDictionary<int, int> branch;

        /// <summary>
        /// マップのID
        /// </summary>
        int map_id;

        /// <summary>
        /// このイベントインタプリタのイベントが実際にマップに見えるもとのidはこれ
        /// </summary>
        int original_event_id;

        /// <summary>
        /// このインタプリタを実行しているイベントのid
        /// </summary>
        int event_id;

        /// <summary>
        /// 実行コマンドのリスト
        /// </summary>
        EventCommand[] list;

        /// <summary>
        /// インデックス
        /// </summary>
        int index;

        /// <summary>
        /// メッセージ実行中フラグ
        /// </summary>
        bool message_waiting;

        /// <summary>
        /// 移動ルート設定中キャラクター
        /// </summary>
        Game_Character moving_character;

        /// <summary>
        /// ウェイトカウント
        /// </summary>
        int wait_count;

        /// <summary>
        /// 子のインタプリタ
        /// </summary>
        Game_Interpreter child_interpreter;

        /// <summary>
        /// Wraps the shared Globals.rangen, so random draws here, such as the random range in
        /// command_122, come from the same sequence as the rest of the game.
        /// </summary>
        private Random rand { get { return Globals.rangen; } }


        /// <summary>
        /// Snapshot for saving that holds only depth, indent, main and the branch table. The
        /// command list, index, waits, moving character and child interpreter are not part of it.
        /// </summary>
        public Data_Interpreter get_data()
        {
            return new Data_Interpreter
            {
                branch_keys = this.branch.Keys.ToList(),
                branch_values = this.branch.Values.ToList().ConvertAll(item => (object)item),
                depth = this.depth,
                indent = this.indent,
                main = this.main
            };
        }

        /// <summary>
        /// Restores a snapshot from get_data. Entries are added to the existing branch table rather
        /// than replacing it, so it is meant for an interpreter whose branch table is still empty,
        /// as after clear.
        /// </summary>
        public void set_data(Data_Interpreter data)
        {
            for (int i = 0; i < data.branch_keys.Count; i++)
            {
                // A stored true becomes 1 and false becomes 0, the values command_111 writes, so a
                // restored false condition still lets the matching command_411 at that indent run.
                if (data.branch_values[i] is Boolean) { bool b = (bool)data.branch_values[i]; data.branch_values[i] = b ? 1 : 0; }
                // The key and value lists are read by position, so both lists must have the same
                // length and order, as get_data produces them.
                this.branch.Add(data.branch_keys[i], (int)data.branch_values[i]);
            }
            this.depth = data.depth;
            this.indent = data.indent;
            this.main = data.main;
        }

        public Game_Interpreter()
        {
            // Default interpreter: depth 0, not main, so it never picks up starting events by
            // itself and never unlocks an event when it ends.
            initialize(0, false);
        }
        public Game_Interpreter(int depth)
        {
            // Used for nested interpreters such as the child that command_117 creates with the
            // parent's depth plus one.
            initialize(depth, false);
        }
        public Game_Interpreter(int depth, Boolean main)
        {
            // Only an interpreter built with main set to true searches for new events in update
            // and does the main-only work in cancel_menu_call and command_end.
            initialize(depth, main);
        }
        /// <summary>
        /// Restores the four values in the exact order binary_write writes them. clear is not
        /// called here, so list stays null and the interpreter is not running until setup is
        /// called.
        /// </summary>
        public Game_Interpreter(BinaryReader br)
        {
            depth = br.ReadInt32();
            main = br.ReadBoolean();
            indent = br.ReadInt32();
            // The branch table comes straight from the reader and replaces any earlier table,
            // which is fine because this is a constructor.
            branch = br.ReadDictionaryInt32Int32();
        }

        public void initialize(int depth, Boolean main)
        {
            this.depth = depth;
            this.main = main;
            // Each common event call through command_117 adds one to depth, so a chain of calls
            // that nests more than 100 levels deep throws here instead of recursing without end.
            if (depth > 100)
            {
                throw new Exception("Common event call has exceeded maximum limit.");
            }
            // clear runs after depth and main are set, so those two survive while all per-run
            // state is reset.
            clear();
        }

        /// <summary>
        /// Resets everything tied to a running list, including a fresh branch table and the child
        /// interpreter. depth, main and indent are kept.
        /// </summary>
        public void clear()
        {
            map_id = 0;
            original_event_id = 0;
            event_id = 0;
            list = null;
            index = 0;
            message_waiting = false;
            moving_character = null;
            wait_count = 0;
            child_interpreter = null;
            branch = new SDictionary<int, int>();
        }

        public void setup(EventCommand[] list)
        {
            // Event id 0 means no map event owns the list. With that, self switch commands do
            // nothing, command_214 erases nothing and command_end unlocks nothing.
            setup(list, 0);
        }

        /// <summary>
        /// Starts a new list from its first command. clear runs first, so leftover waits, branch
        /// results or a child from an earlier list cannot leak into the new one.
        /// </summary>
        public void setup(EventCommand[] list, int event_id)
        {
            clear();
            // The map id is recorded so update can notice a map change later and stop treating the
            // event as present.
            map_id = Globals.game_map.map_id;
            // original_event_id keeps the id even after update zeroes event_id on a map change, so
            // self switch commands still address the right event on the right map.
            original_event_id = event_id;
            this.event_id = event_id;
            this.list = list;
            this.index = 0;
            // Starting a new list withdraws a menu request that is still pending, under the
            // conditions in cancel_menu_call.
            cancel_menu_call();
        }

        /// <summary>
        /// Only for the main interpreter: a pending "menu" scene is cleared only when menu_beep is
        /// set. command_351 sets menu_beep to false, so a menu an event asks for is not cancelled
        /// here.
        /// </summary>
        public void cancel_menu_call()
        {
            if (this.main)
            {
                if (Globals.game_temp.next_scene == "menu")
                {
                    if (Globals.game_temp.menu_beep)
                    {
                        Globals.game_temp.next_scene = null;
                        Globals.game_temp.menu_beep = false;
                    }
                }
            }
        }

        /// <summary>
        /// A null list is the only sign of idleness. command_end, command_115 and clear all set it
        /// to null.
        /// </summary>
        public bool running()
        {
            return list != null;
        }

        /// <summary>
        /// イベントの起動設定
        /// </summary>
        public void setup_starting_event()
        {
            // マップが再セットされている場合はマップのリフレッシュを行う
            if (Globals.game_map.need_refresh)
            {
                // Refreshing first lets event pages and starting flags reflect switch changes made
                // since the last refresh, before the search below.
                Globals.game_map.refresh();
            }

            // 予約済みコモンイベントがある場合はセットアップを実施して終了
            if (Globals.game_temp.common_event_id > 0)
            {
                // Common event ids are 1-based and the data array is 0-based: id 3 reads element
                // 2. The reservation is reset to 0 so the event starts only once.
                setup(Globals.data_common_events[Globals.game_temp.common_event_id - 1].list);
                Globals.game_temp.common_event_id = 0;
                return;
            }

            // マップ上に存在しているイベントから起動中のイベントが存在するか確認
            foreach (Game_Event ev in Globals.game_map.events.Values)
            {
                // The first starting event in the dictionary's enumeration order wins. Its
                // starting flag is cleared before setup, so the next search does not pick it
                // again.
                if (ev.starting)
                {
                    ev.clear_starting();
                    setup(ev.list, ev.id);
                    return;
                }
            }

            // マップ上にも起動中のイベントが存在しない場合は並列実効のコモンイベントが存在するか確認
            foreach (CommonEvent event_common in Globals.data_common_events)
            {
                // Trigger 1 with its switch on starts the first such common event only. Because
                // this search runs again whenever the list becomes null, the event runs again
                // after each finish while the switch stays on.
                if (event_common.trigger == 1 && Globals.game_switches[event_common.switch_id] == true)
                {
                    setup(event_common.list);
                    break;
                }
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void update()
        {
            // One call runs as many commands as it can in a single frame. Each pass checks the
            // blocking conditions in this fixed order before running the next command.
            while (true)
            {
                // マップが再セットされている場合はイベントはクリアする
                if (Globals.game_map.map_id != map_id)
                {
                    // After a map change the owning event no longer exists on the current map.
                    // With event_id at 0, get_character(0) finds no event, command_214 erases
                    // nothing and command_end unlocks nothing.
                    event_id = 0;
                }

                // 子のインタプリタが存在、動作中の場合
                if (child_interpreter != null)
                {
                    // The child runs first, and the parent stays blocked while it runs. Once the
                    // child has finished, it is dropped and the parent carries on within the same
                    // call.
                    child_interpreter.update();
                    if (child_interpreter.running())
                    {
                        return;
                    }
                    child_interpreter = null;
                }

                // メッセージ実行中フラグが ON の場合、抜ける
                if (message_waiting == true)
                {
                    // The flag is cleared by the delegate that set_message_waiting adds to
                    // game_message.main_proc, so control returns here only after the message code
                    // has run that callback.
                    return;
                }
                // 移動ルート設定中キャラクターが不許可の場合
                if (moving_character != null)
                {
                    // カスタム移動中は抜ける
                    if (moving_character.move_route_forcing)
                    {
                        // moving_character is set only by command_205 when its route asks for a
                        // wait. The pause lasts while the character is still under a forced route.
                        return;
                    }
                    // 移動中でない場合は NULL をセット
                    moving_character = null;
                }
                // ウェイトカウントが 0 以上の場合
                if (wait_count > 0)
                {
                    // Counts down one per update call. With wait_count 30, the next 30 calls
                    // return here and the 31st goes on to run commands.
                    wait_count--;
                    return;
                }
                // 戦闘強制行動設定中は抜ける
                if (Globals.game_troop.forcing_battler != null)
                {
                    // Set by command_339; while a battler is forced to act, no further commands
                    // run.
                    return;
                }
                // 次シーン変更情報が存在する場合は抜ける
                if (Globals.game_temp.next_scene != null)
                {
                    // Covers scene requests made by the handlers themselves, such as battle, shop
                    // or menu, so nothing more runs until the scene code clears next_scene.
                    return;
                }
                // 実行中のリストが NULL の場合
                if (this.list == null)
                {
                    // Only the main interpreter fetches a new list by itself. Others stay idle
                    // until setup is called on them from outside.
                    if (this.main)
                    {
                        setup_starting_event();
                    }
                    if (list == null)
                    {
                        return;
                    }
                }
                // リスト実行処理に失敗した場合は抜ける　※スクリプト実行時などに失敗する可能性あり
                if (!execute_command())
                {
                    return;
                }
                // インデックス再セット
                index++;
            }
        }

        /// <summary>
        /// Actor selector by database id: 0 yields every party member, and any other value yields
        /// that actor if game_actors has one.
        /// </summary>
        public IEnumerable<Game_Actor> iterate_actor_id(int param)
        {
            if (param == 0)
            {
                foreach (Game_Battler battler in Globals.game_party.members())
                {
                    Game_Actor actor = (Game_Actor)battler;
                    yield return actor;
                }
            }
            else
            {
                Game_Actor actor = Globals.game_actors[param];
                if (actor != null)
                {
                    yield return actor;
                }
            }
        }
        /// <summary>
        /// Actor selector by party position: -1 yields every member, and any other value yields the
        /// member at that position.
        /// </summary>
        public IEnumerable<Game_Actor> iterate_actor_index(int param)
        {
            if (param == -1)
            {
                foreach (Game_Battler battler in Globals.game_party.members())
                {
                    Game_Actor actor = (Game_Actor)battler;
                    yield return actor;
                }
            }
            else
            {
                Game_Actor actor = (Game_Actor)Globals.game_party.members()[param];
                if (actor != null)
                {
                    yield return actor;
                }
            }
        }
        /// <summary>
        /// Enemy selector by troop position: -1 yields all members. ElementAtOrDefault makes an
        /// out-of-range position yield nothing at all.
        /// </summary>
        public IEnumerable<Game_Enemy> iterate_enemy_index(int param)
        {
            if (param == -1)
            {
                foreach (Game_Battler enemy in Globals.game_troop.members())
                {
                    yield return ((Game_Enemy)enemy);
                }
            }
            else
            {
                Game_Enemy enemy = (Game_Enemy)Globals.game_troop.members().ElementAtOrDefault(param);
                if (enemy != null)
                {
                    yield return enemy;
                }
            }
        }

        /// <summary>
        /// Yields nothing outside battle. In battle, param1 0 selects enemies and any other value
        /// selects actors, both by position, with -1 meaning all.
        /// </summary>
        public IEnumerable<Game_Battler> iterate_battler(int param1, int param2)
        {
            if (Globals.game_temp.in_battle)
            {
                if (param1 == 0)
                {
                    foreach (Game_Enemy battler in iterate_enemy_index(param2))
                    {
                        yield return battler;
                    }
                }
                else
                {
                    foreach (Game_Actor battler in iterate_actor_index(param2))
                    {
                        yield return battler;
                    }
                }
            }
        }

        /// <summary>
        /// Screen effects from picture, tone, flash, shake and weather commands go to the troop's
        /// screen in battle and to the map's screen otherwise.
        /// </summary>
        public Game_Screen screen
        {
            get
            {
                if (Globals.game_temp.in_battle)
                {
                    return Globals.game_troop.screen;
                }
                else
                {
                    return Globals.game_map.screen;
                }
            }
        }

        /// <summary>
        /// イベントコマンドの実行 (1 コマンド分)
        /// </summary>
        public Boolean execute_command()
        {
            // Running past the last command ends the list. true is returned, so update increments
            // index and then finds list null on its next pass.
            if (index >= list.Length)
            {
                command_end();
                return true;
            }
            // indent is updated before the handler runs, so every branch lookup and skip inside
            // the handler uses this command's nesting level.
            object[] parameters = list[index].parameters;
            indent = list[index].indent;
            int code = list[index].code;
            switch (code)
            {
                // Code 0 does nothing. Codes with no case, including the 401, 605 and 655 lines
                // when reached directly, also fall through to return true and act as no-ops.
                case 0:
                    break;
                case 101:
                    return command_101(parameters);
                case 102:
                    return command_102(parameters);
                case 402:
                    return command_402(parameters);
                case 403:
                    return command_403(parameters);
                case 103:
                    return command_103(parameters);
                case 111:
                    return command_111(parameters);
                case 411:
                    return command_411(parameters);
                case 112:
                    return command_112(parameters);
                case 413:
                    return command_413(parameters);
                case 113:
                    return command_113(parameters);
                case 115:
                    return command_115(parameters);
                case 117:
                    return command_117(parameters);
                case 118:
                    return command_118(parameters);
                case 119:
                    return command_119(parameters);
                case 121:
                    return command_121(parameters);
                case 122:
                    return command_122(parameters);
                case 123:
                    return command_123(parameters);
                case 124:
                    return command_124(parameters);
                case 125:
                    return command_125(parameters);
                case 126:
                    return command_126(parameters);
                case 127:
                    return command_127(parameters);
                case 128:
                    return command_128(parameters);
                case 129:
                    return command_129(parameters);
                case 132:
                    return command_132(parameters);
                case 133:
                    return command_133(parameters);
                case 134:
                    return command_134(parameters);
                case 135:
                    return command_135(parameters);
                case 136:
                    return command_136(parameters);
                case 201:
                    return command_201(parameters);
                case 202:
                    return command_202(parameters);
                case 203:
                    return command_203(parameters);
                case 204:
                    return command_204(parameters);
                case 205:
                    return command_205(parameters);
                case 206:
                    return command_206(parameters);
                case 211:
                    return command_211(parameters);
                case 212:
                    return command_212(parameters);
                case 213:
                    return command_213(parameters);
                case 214:
                    return command_214(parameters);
                case 221:
                    return command_221(parameters);
                case 222:
                    return command_222(parameters);
                case 223:
                    return command_223(parameters);
                case 224:
                    return command_224(parameters);
                case 225:
                    return command_225(parameters);
                case 230:
                    return command_230(parameters);
                case 231:
                    return command_231(parameters);
                case 232:
                    return command_232(parameters);
                case 233:
                    return command_233(parameters);
                case 234:
                    return command_234(parameters);
                case 235:
                    return command_235(parameters);
                case 236:
                    return command_236(parameters);
                case 241:
                    return command_241(parameters);
                case 242:
                    return command_242(parameters);
                case 245:
                    return command_245(parameters);
                case 246:
                    return command_246(parameters);
                case 249:
                    return command_249(parameters);
                case 250:
                    return command_250(parameters);
                case 251:
                    return command_251(parameters);
                case 301:
                    return command_301(parameters);
                case 302:
                    return command_302(parameters);
                case 303:
                    return command_303(parameters);
                case 311:
                    return command_311(parameters);
                case 312:
                    return command_312(parameters);
                case 313:
                    return command_313(parameters);
                case 314:
                    return command_314(parameters);
                case 315:
                    return command_315(parameters);
                case 316:
                    return command_316(parameters);
                case 317:
                    return command_317(parameters);
                case 318:
                    return command_318(parameters);
                case 319:
                    return command_319(parameters);
                case 320:
                    return command_320(parameters);
                case 321:
                    return command_321(parameters);
                case 322:
                    return command_322(parameters);
                case 323:
                    return command_323(parameters);
                case 331:
                    return command_331(parameters);
                case 332:
                    return command_332(parameters);
                case 333:
                    return command_333(parameters);
                case 334:
                    return command_334(parameters);
                case 335:
                    return command_335(parameters);
                case 336:
                    return command_336(parameters);
                case 337:
                    return command_337(parameters);
                case 339:
                    return command_339(parameters);
                case 340:
                    return command_340(parameters);
                case 351:
                    return command_351();
                case 352:
                    return command_352(parameters);
                case 353:
                    return command_353(parameters);
                case 354:
                    return command_354(parameters);
                case 355:
                    return command_355(parameters);
                case 601:
                    return command_601(parameters);
                case 602:
                    return command_602(parameters);
                case 603:
                    return command_603(parameters);

                case 801:
                    return command_801(parameters);
                case 802:
                    return command_802(parameters);
            }
            return true;
        }

        private Boolean command_801(object[] parameters)
        {
            // The first parameter is passed on as a URL to ApplicationUtilities.open_http.
            string url = (String)parameters[0];
            ApplicationUtilities.open_http(url);
            return true;
        }

        /// <summary>
        /// Runs the registered action at position n when the static array exists, is long enough
        /// and holds a delegate there; otherwise nothing happens. n = 2 needs an array length of at
        /// least 3.
        /// </summary>
        private Boolean command_802(object[] parameters)
        {
            int n = (Int32)parameters[0];
            if (Game_Interpreter.actions != null)
            {
                if (Game_Interpreter.actions.Length >= n + 1)
                {
                    if (Game_Interpreter.actions[n] != null)
                    {
                        Game_Interpreter.actions[n]();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Ends the list. Only the main interpreter unlocks its event, and only while event_id is
        /// still positive, that is, not after a map change.
        /// </summary>
        public void command_end()
        {
            list = null;
            if (main)
            {
                if (event_id > 0)
                {
                    Globals.game_map.events[event_id].unlock();
                }
            }
        }

        /// <summary>
        /// 分岐スキップ
        /// </summary>
        public Boolean command_skip()
        {
            while (list[index + 1].indent > indent)
            {
                index++;
            }
            return true;
        }

        /// <summary>
        /// キャラクター [event_id] の取得
        /// </summary>
        public Game_Character get_character(int param)
        {
            // -1 resolves to the player, 0 to the event running this list, and any other value to
            // the map event with that id. null comes back when no such event exists.
            SDictionary<int, Game_Event> game_events;
            switch (param)
            {
                case -1:
                    return Globals.game_player;
                case 0:
                    // null 以外の場合
                    game_events = Globals.game_map.events;
                    if (game_events != null)
                    {
                        // Returns null when event_id is 0 (a common event or after a map change)
                        // unless the map holds an event keyed 0.
                        if (game_events.ContainsKey(event_id))
                        {
                            return game_events[event_id];
                        }
                        else
                        {
                            // Unexpected situation could happen, maybe in combination with troop related stuff.
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                default:
                    // null 以外の場合
                    game_events = Globals.game_map.events;
                    if (game_events != null)
                    {
                        // Events having unexpected ids could be fetched,
                        // for example those from common events that are automatically placed in the map.
                        if (!game_events.ContainsKey(param))
                        {
                            return null;
                        }
                        return game_events[param];
                    }
                    else
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Builds a signed amount: operand_type 0 takes operand as a constant, and any other value
        /// reads game_variables[operand]. Operation 1 negates it. Operation 1, type 1, operand 5
        /// with variable 5 at 20 gives -20.
        /// </summary>
        public int operate_value(int operation, int operand_type, int operand)
        {
            int value;
            if (operand_type == 0)
            {
                value = operand;
            }
            else
            {
                value = Globals.game_variables[operand];
            }
            if (operation == 1)
            {
                value = -value;
            }
            return value;
        }

        /// <summary>
        /// Shows a message only when none is busy; otherwise it returns false without moving, so
        /// the same command is tried again. It loads face, background and position, then consumes
        /// each following 401 command as a text line.
        /// </summary>
        public Boolean command_101(params object[] paramList)
        {

            if (Globals.game_message.busy == false)
            {
                Globals.game_message.next_face_name = (string)paramList[0];
                Globals.game_message.next_face_index = (int)paramList[1];
                Globals.game_message.background = (int)paramList[2];
                Globals.game_message.position = (int)paramList[3];
                index++;
                while (list[index].code == 401)
                {
                    Globals.game_message.add_texts((string)list[index].parameters[0]);
                    index++;
                }
                // index now points at the first command after the text lines. If that is a 102 or
                // 103, its choices or number input join this same message.
                if (list[index].code == 102)
                {
                    this.setup_choices(list[index].parameters);
                }
                else if (list[index].code == 103)
                {
                    this.setup_num_input(list[index].parameters);
                }
                // Always returns false. After the message closes, execution resumes at index,
                // which is past the text and also past a choice or number input that fitted. If it
                // did not fit, index is still on it, and it runs later as its own command.
                this.set_message_waiting();
            }
            return false;
        }

        /// <summary>
        /// The callback reads the field through this interpreter, so update resumes only after the
        /// message code invokes main_proc.
        /// </summary>
        public void set_message_waiting()
        {
            message_waiting = true;
            Globals.game_message.main_proc += delegate { message_waiting = false; };
        }

        /// <summary>
        /// Shows choices without text, but only when no message is busy; false keeps update waiting
        /// either way.
        /// </summary>
        public Boolean command_102(params object[] paramList)
        {

            if (Globals.game_message.busy == false)
            {
                this.setup_choices(paramList);
                this.set_message_waiting();
            }
            return false;
        }

        /// <summary>
        /// Choices fit only when the existing text lines plus the choices total at most four. With
        /// 2 text lines and 3 choices, 2 &lt;= 1 fails, nothing is set up and index stays on the
        /// choice command.
        /// </summary>
        public void setup_choices(params object[] paramList)
        {
            if (Globals.game_message.texts.Count <= 4 - ((Array)paramList[0]).Length)
            {
                // Choices are placed right after the existing text lines, so choice_start is the
                // number of lines already there.
                Globals.game_message.choice_start = Globals.game_message.texts.Count;
                Globals.game_message.choice_max = ((Array)paramList[0]).Length;
                foreach (string s in (Array)paramList[0])
                {
                    Globals.game_message.add_texts(s);
                }
                Globals.game_message.choice_cancel_type = (int)paramList[1];
                // The callback stores the chosen number under indent as read when it fires. While
                // the message waits no other command runs, so indent still holds the choosing
                // command's level.
                Globals.game_message.choice_proc += delegate(int n)
                {
                    branch[indent] = n;
                };
                // index moves past the choice command so that, after the message, execution
                // continues at the first branch marker.
                index++;
            }
        }

        /// <summary>
        /// Branch marker for one choice: it runs its block and removes the entry when the stored
        /// value equals its own parameter, and otherwise skips its body. After choice 1, the 0
        /// marker is skipped and the 1 marker runs.
        /// </summary>
        public Boolean command_402(params object[] paramList)
        {

            if ((branch.ContainsKey(indent)) && (branch[indent] == (int)paramList[0]))
            {
                branch.Remove(indent);
                return true;
            }
            return command_skip();
        }

        public Boolean command_403(params object[] paramList)
        {

            // Runs its body only when the stored value is 4. The entry is removed so later markers
            // at this indent no longer match.
            if ((branch.ContainsKey(indent)) && (branch[indent] == 4))
            {
                branch.Remove(indent);
                return true;
            }
            return command_skip();
        }

        /// <summary>
        /// Shows a number input on its own when no message is busy, and waits for it like
        /// command_101.
        /// </summary>
        public Boolean command_103(params object[] paramList)
        {

            if (Globals.game_message.busy == false)
            {
                this.setup_num_input(paramList);
                this.set_message_waiting();
            }
            return false;
        }

        /// <summary>
        /// Fits only when fewer than four text lines are already queued. On success index moves
        /// past this command; otherwise it runs later as its own command_103.
        /// </summary>
        public void setup_num_input(params object[] paramList)
        {
            if (Globals.game_message.texts.Count < 4)
            {
                Globals.game_message.num_input_variable_id = (int)paramList[0];
                Globals.game_message.num_input_digits_max = (int)paramList[1];
                index++;
            }
        }

        /// <summary>
        /// Evaluates one condition chosen by paramList[0]. The result goes into branch[indent] as 1
        /// or 0. A true result is removed at once and the body runs. A false result leaves 0 behind
        /// for a command_411 at the same indent, and the body is skipped.
        /// </summary>
        public Boolean command_111(params object[] paramList)
        {
            Boolean result = false;
            int value1;
            int value2;
            SelfSwitchKey key;
            float timer;
            Game_Actor actor;
            Game_Enemy enemy;
            Game_Character character;
            switch ((int)paramList[0])
            {
                // Switch
                case 0:
                    // paramList[2] of 0 asks for the switch to be on and any other value asks for
                    // it to be off; the test compares the switch with that wish.
                    result = (Globals.game_switches[(int)paramList[1]] == ((int)paramList[2] == 0));
                    break;
                // Variable
                case 1:
                    value1 = Globals.game_variables[(int)paramList[1]];
                    if ((int)paramList[2] == 0)
                    {
                        value2 = (int)paramList[3];
                    }
                    else
                    {
                        value2 = Globals.game_variables[(int)paramList[3]];
                    }
                    // paramList[4] picks the comparison: 0 equal, 1 at least, 2 at most, 3
                    // greater, 4 less, 5 not equal. Any other value leaves the result false.
                    switch ((int)paramList[4])
                    {
                        // 値まで等しい
                        case 0:
                            result = (value1 == value2);
                            break;
                        // 値まで以上
                        case 1:
                            result = (value1 >= value2);
                            break;
                        // 値まで以下
                        case 2:
                            result = (value1 <= value2);
                            break;
                        // 値を超える
                        case 3:
                            result = (value1 > value2);
                            break;
                        // 値未満
                        case 4:
                            result = (value1 < value2);
                            break;
                        // 値と等しくない
                        case 5:
                            result = (value1 != value2);
                            break;
                    }
                    break;
                // Self switch
                case 2:
                    // Self switches need an owning event. They are keyed by the recorded map, the
                    // original event id and the first character of the letter string, and
                    // paramList[2] 0 tests for on.
                    if (this.original_event_id > 0)
                    {
                        key = new SelfSwitchKey();
                        key.mapId = this.map_id;
                        key.eventId = this.original_event_id;
                        key.character = ((string)paramList[1])[0];
                        if ((int)paramList[2] == 0)
                        {
                            result = Globals.game_self_switches.getData(key);
                        }
                        else
                        {
                            result = (Globals.game_self_switches.getData(key) == false);
                        }
                    }
                    break;
                // Timer
                case 3:
                    if (Globals.game_system.timer_working)
                    {
                        // The timer counts frames, so dividing by the frame rate gives seconds: a
                        // timer of 600 at 60 frames per second compares 10 against paramList[1].
                        timer = (Globals.game_system.timer / Globals.Graphics.frame_rate);
                        if ((int)paramList[2] == 0)
                        {
                            result = (timer >= (int)paramList[1]);
                        }
                        else
                        {
                            result = (timer <= (int)paramList[1]);
                        }
                    }
                    break;
                // Actor
                case 4:
                    actor = Globals.game_actors[(int)paramList[1]];
                    if (actor != null)
                    {
                        switch ((int)paramList[2])
                        {
                            // パーティメンバーである
                            case 0:
                                result = Globals.game_party.members().Contains(actor);
                                break;
                            // 名前
                            case 1:
                                result = (actor.name == (string)paramList[3]);
                                break;
                            // スキル
                            case 2:
                                // Skill, weapon and armor ids are 1-based against 0-based data
                                // arrays, hence the minus one; id 1 reads element 0.
                                result = actor.skill_learn(Globals.data_skills[(int)paramList[3] - 1].id);
                                break;
                            // 武器
                            case 3:
                                result = actor.weapons.Contains(Globals.data_weapons[(int)paramList[3] - 1]);
                                break;
                            // 防具
                            case 4:
                                result = actor.armors.Contains(Globals.data_armors[(int)paramList[3] - 1]);
                                break;
                            // ステート
                            case 5:
                                result = actor.state((int)paramList[3]);
                                break;
                        }
                    }
                    break;
                // Enemy
                case 5:
                    // Enemies are picked by troop position. An out-of-range position gives null
                    // and leaves the result false.
                    enemy = (Game_Enemy)Globals.game_troop.members().ElementAtOrDefault((int)paramList[1]);
                    if (enemy != null)
                    {
                        switch ((int)paramList[2])
                        {
                            // 出現している
                            case 0:
                                result = enemy.exist;
                                break;
                            // ステート
                            case 1:
                                result = enemy.state((int)paramList[3]);
                                break;
                        }
                    }
                    break;
                // Character
                case 6:
                    character = get_character((int)paramList[1]);
                    if (character != null)
                    {
                        result = (character.direction == (int)paramList[2]);
                    }
                    break;
                // Gold
                case 7:
                    if ((int)paramList[2] == 0)
                    {
                        result = (Globals.game_party.gold >= (int)paramList[1]);
                    }
                    else
                    {
                        result = (Globals.game_party.gold <= (int)paramList[1]);
                    }
                    break;
                // Item
                case 8:
                    result = Globals.game_party.has_item(Globals.data_items[(int)paramList[1] - 1]);
                    break;
                // Weapon
                case 9:
                    // The Boolean third parameter is passed straight to has_item alongside the
                    // weapon; command_127 and command_128 pass the same kind of flag to gain_item.
                    result = Globals.game_party.has_item(Globals.data_weapons[(int)paramList[1] - 1], (Boolean)paramList[2]);
                    break;
                // Armour
                case 10:
                    result = Globals.game_party.has_item(Globals.data_armors[(int)paramList[1] - 1], (Boolean)paramList[2]);
                    break;
                // Button
                case 11:
                    // The button name string is mapped through InputHelper.CommandFromString and
                    // tested with a press check.
                    result = Globals.Input.press(InputHelper.CommandFromString((string)paramList[1]));
                    break;
                // Script
                case 12:
                    // The script text goes to c_eval, which understands only a fixed set of tokens
                    // and an optional leading '!'.
                    result = c_eval((String)paramList[1]);
                    break;
                // Vehicle
                case 13:
                    result = (Globals.game_player.vehicle_type == (int)paramList[1]);
                    break;
            }
            // The result is stored as an int so the same table can also hold choice and battle
            // outcomes.
            branch[indent] = result ? 1 : 0;
            if (branch[indent] != 0)
            {
                branch.Remove(indent);
                return true;
            }
            return command_skip();
        }

        /// <summary>
        /// Else branch: it runs only when the condition at this indent left 0 behind, and it
        /// consumes that entry; otherwise its body is skipped.
        /// </summary>
        public Boolean command_411(params object[] paramList)
        {

            if (((branch.ContainsKey(indent))
                        && (branch[indent] == 0)))
            {
                branch.Remove(indent);
                return true;
            }
            return command_skip();
        }

        /// <summary>
        /// Loop start marker with no effect of its own; command_413 jumps back to it.
        /// </summary>
        public Boolean command_112(params object[] paramList)
        {
            // 戻り値 (値はダミー)
            return true;
        }

        /// <summary>
        /// Loop end: walks index back to the nearest earlier command at the same indent, the loop
        /// start. update's index++ then enters the loop body. With a start at 10, body 11 to 14 and
        /// an end at 15, index becomes 10 and execution resumes at 11.
        /// </summary>
        public Boolean command_413(params object[] paramList)
        {

            do
            {
                --index;
            } while (list[index].indent != indent);
            return true;
        }

        /// <summary>
        /// Breaks a loop by scanning forward to a loop end whose indent is below this command's.
        /// update's index++ then steps past it. If the scan reaches the second-to-last command
        /// first, it returns there.
        /// </summary>
        public Boolean command_113(params object[] paramList)
        {

            do
            {
                index++;
                if (index >= (list.Length - 1))
                {
                    return true;
                }
            } while (!((list[index].code == 413) && (list[index].indent < indent)));
            return true;
        }

        /// <summary>
        /// Ends the list at once; false stops update for this call, and the next call finds list
        /// null.
        /// </summary>
        public Boolean command_115(params object[] paramList)
        {

            this.command_end();
            // 戻り値 (値はダミー)
            return false;
        }

        public Boolean command_117(params object[] paramList)
        {

            // Common event ids are 1-based. A null entry skips the call.
            CommonEvent common_event = Globals.data_common_events[(int)paramList[0] - 1];
            if (common_event != null)
            {
                // The child gets this event_id, so inside the called event, character 0 and
                // self-switch-free commands refer to the caller's event. It first runs in the same
                // update call, on the next loop pass.
                child_interpreter = new Game_Interpreter(depth + 1);
                child_interpreter.setup(common_event.list, this.event_id);
            }
            return true;
        }

        /// <summary>
        /// Label marker with no effect; command_119 searches for it.
        /// </summary>
        public Boolean command_118(params object[] paramList)
        {
            return true;
        }

        /// <summary>
        /// Jumps to the first label command whose name matches exactly. update's index++ then runs
        /// the command after the label. If no label matches, index is unchanged and execution
        /// simply continues.
        /// </summary>
        public Boolean command_119(params object[] paramList)
        {

            string label_name = (string)paramList[0];
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i].code == 118)
                {
                    if ((string)list[i].parameters[0] == label_name)
                    {
                        this.index = i;
                        break;
                    }
                }
            }
            return true;
        }

        public Boolean command_121(params object[] paramList)
        {

            int i;
            // The range is inclusive: switches 3 to 5 means 3, 4 and 5. paramList[2] 0 turns them
            // on, any other value off.
            for (i = (int)paramList[0]; i < ((int)paramList[1] + 1); i++)
            {
                Globals.game_switches[i] = ((int)paramList[2] == 0);
            }
            // Switch changes can change which event pages apply, so the map is flagged for
            // refresh.
            Globals.game_map.need_refresh = true;
            return true;
        }

        /// <summary>
        /// Computes one operand from the source in paramList[3], then applies the operation in
        /// paramList[2] to every variable from paramList[0] to paramList[1] inclusive, clamping
        /// each result.
        /// </summary>
        public Boolean command_122(params object[] paramList)
        {
            int i;
            int value = 0;
            switch ((int)paramList[3])
            {
                case 0:
                    value = (int)paramList[4];
                    break;
                case 1:
                    value = Globals.game_variables[(int)paramList[4]];
                    break;
                case 2:
                    // For a random range, min 5 and max 10 give i = 6. Next(6) returns 0 to 5, so
                    // the value is 5 to 10. If max is below min, i is not positive and the value
                    // stays 0.
                    i = ((int)paramList[5] - (int)paramList[4]) + 1;
                    if (i > 0)
                    {
                        value = ((int)paramList[4] + this.rand.Next(i));
                    }
                    break;
                case 3:
                    // Item ids are 1-based against the data array; the value is how many of that
                    // item the party holds.
                    value = Globals.game_party.item_number(Globals.data_items[(int)paramList[4] - 1]);
                    break;
                case 4:
                    Game_Actor actor = Globals.game_actors[(int)paramList[4]];
                    if (actor != null)
                    {
                        switch ((int)paramList[5])
                        {
                            case 0:
                                value = (actor.level);
                                break;
                            case 1:
                                value = (actor.exp);
                                break;
                            case 2:
                                value = (actor.hp);
                                break;
                            case 3:
                                value = (actor.mp);
                                break;
                            case 4:
                                value = (actor.maxhp);
                                break;
                            case 5:
                                value = (actor.maxmp);
                                break;
                            case 6:
                                value = (actor.atk);
                                break;
                            case 7:
                                value = (actor.def);
                                break;
                            case 8:
                                value = (actor.spi);
                                break;
                            case 9:
                                value = (actor.agi);
                                break;
                        }
                    }
                    break;
                case 5:
                    Game_Enemy enemy = (Game_Enemy)Globals.game_troop.members().ElementAtOrDefault((int)paramList[4]);
                    if (enemy != null)
                    {
                        switch ((int)paramList[5])
                        {
                            case 0:
                                value = enemy.hp;
                                break;
                            case 1:
                                value = enemy.mp;
                                break;
                            case 2:
                                value = enemy.maxhp;
                                break;
                            case 3:
                                value = enemy.maxmp;
                                break;
                            case 4:
                                value = enemy.atk;
                                break;
                            case 5:
                                value = enemy.def;
                                break;
                            case 6:
                                value = enemy.spi;
                                break;
                            case 7:
                                value = enemy.agi;
                                break;
                        }
                    }
                    break;
                case 6:
                    // Uses get_character, so -1 is the player and 0 the running event; a missing
                    // character leaves the value at 0.
                    Game_Character character = get_character((int)paramList[4]);
                    if (character != null)
                    {
                        switch ((int)paramList[5])
                        {
                            case 0:
                                value = character.x;
                                break;
                            case 1:
                                value = character.y;
                                break;
                            case 2:
                                value = character.direction;
                                break;
                            case 3:
                                value = character.screen_x;
                                break;
                            case 4:
                                value = character.screen_y;
                                break;
                        }
                    }
                    break;
                case 7:
                    switch ((int)paramList[4])
                    {
                        case 0:
                            value = (Globals.game_map.map_id);
                            break;
                        case 1:
                            value = (Globals.game_party.members().Count);
                            break;
                        case 2:
                            value = (Globals.game_party.gold);
                            break;
                        case 3:
                            value = (Globals.game_party.steps);
                            break;
                        case 4:
                            // Frame count divided by frame rate gives elapsed play time in
                            // seconds.
                            value = (Globals.Graphics.frame_count / Globals.Graphics.frame_rate);
                            break;
                        case 5:
                            value = (Globals.game_system.timer / Globals.Graphics.frame_rate);
                            break;
                        case 6:
                            value = (Globals.game_system.save_count);
                            break;
                    }
                    break;
            }
            for (i = (int)paramList[0]; i < ((int)paramList[1] + 1); i++)
            {
                switch ((int)paramList[2])
                {
                    case 0:
                        Globals.game_variables[i] = value;
                        break;
                    case 1:
                        Globals.game_variables[i] = Globals.game_variables[i] + value;
                        break;
                    case 2:
                        Globals.game_variables[i] = Globals.game_variables[i] - value;
                        break;
                    case 3:
                        Globals.game_variables[i] = Globals.game_variables[i] * value;
                        break;
                    case 4:
                        // Division and modulo are skipped when the operand is 0, leaving the
                        // variable unchanged. C# integer division truncates toward zero: -7 / 2
                        // gives -3.
                        if (value != 0)
                        {
                            Globals.game_variables[i] = Globals.game_variables[i] / value;
                        }
                        break;
                    case 5:
                        if (value != 0)
                        {
                            Globals.game_variables[i] = Globals.game_variables[i] % value;
                        }
                        break;
                }
                // Each result is clamped to a fixed upper bound and to -99999999 below, after
                // every operation, including plain assignment.
                if (Globals.game_variables[i] > 0x5f5e0ffL)
                {
                    Globals.game_variables[i] = 0x5f5e0ff;
                }
                if (Globals.game_variables[i] < -99999999L)
                {
                    Globals.game_variables[i] = -99999999;
                }
            }
            Globals.game_map.need_refresh = true;
            return true;
        }

        public Boolean command_123(params object[] paramList)
        {

            SelfSwitchKey key;
            // Only works when an event owns the list; otherwise only the refresh flag below is
            // set.
            if (this.original_event_id > 0)
            {
                key = new SelfSwitchKey();
                key.mapId = this.map_id;
                key.eventId = this.original_event_id;
                // Only the first character of the letter string counts, as in the self switch
                // condition of command_111.
                key.character = ((string)paramList[0]).ToCharArray()[0];
                Globals.game_self_switches.setData(key, ((int)paramList[1] == 0));
                if ((Globals.game_map.map_id == this.map_id) && Globals.game_map.events.ContainsKey(this.original_event_id))
                {
                    // Also writes the event's own array when it is on the current map. The letter
                    // is offset from 'A' and then by 4, so 'A' goes to slot 4 and 'D' to slot 7.
                    Globals.game_map.events[this.original_event_id].selfSwitches[key.character - 'A' + 4] = ((int)paramList[1] == 0);
                }
            }
            Globals.game_map.need_refresh = true;
            return true;
        }

        public Boolean command_124(params object[] paramList)
        {

            if ((int)paramList[0] == 0)
            {
                // Mode 0 starts the timer in frames: 60 seconds at 60 frames per second stores
                // 3600. Mode 1 stops it, and other modes do nothing.
                Globals.game_system.timer = (int)paramList[1] * Globals.Graphics.frame_rate;
                Globals.game_system.timer_working = true;
            }
            if ((int)paramList[0] == 1)
            {
                Globals.game_system.timer_working = false;
            }
            return true;
        }

        public Boolean command_125(params object[] paramList)
        {

            // The amount comes from operate_value, so negative amounts remove gold through the
            // same call.
            int value = this.operate_value((int)paramList[0], (int)paramList[1], (int)paramList[2]);
            Globals.game_party.gain_gold(value);
            return true;
        }

        public Boolean command_126(params object[] paramList)
        {

            int value = this.operate_value((int)paramList[1], (int)paramList[2], (int)paramList[3]);
            // Item ids are 1-based. Only positive amounts add to the items_obtained statistic, and
            // the map is flagged for refresh because item counts can change event pages.
            Globals.game_party.gain_item(Globals.data_items[(int)paramList[0] - 1], value);
            if (value > 0)
            {
                Globals.game_party.stats.items_obtained += value;
            }
            Globals.game_map.need_refresh = true;
            return true;
        }

        public Boolean command_127(params object[] paramList)
        {


            int value = this.operate_value((int)paramList[1], (int)paramList[2], (int)paramList[3]);
            // The optional fifth parameter is passed to gain_item only when the command has one,
            // so older five-less parameter lists still work.
            if (paramList.Length > 4)
            {
                Globals.game_party.gain_item(Globals.data_weapons[(int)paramList[0] - 1], value, (Boolean)paramList[4]);
            }
            else
            {
                Globals.game_party.gain_item(Globals.data_weapons[(int)paramList[0] - 1], value);
            }
            if (value > 0)
            {
                Globals.game_party.stats.items_obtained += value;
            }
            return true;
        }

        public Boolean command_128(params object[] paramList)
        {


            int value = this.operate_value((int)paramList[1], (int)paramList[2], (int)paramList[3]);
            if (paramList.Length > 4)
            {
                Globals.game_party.gain_item(Globals.data_armors[(int)paramList[0] - 1], value, (Boolean)paramList[4]);
            }
            else
            {
                Globals.game_party.gain_item(Globals.data_armors[(int)paramList[0] - 1], value);
            }
            if (value > 0)
            {
                Globals.game_party.stats.items_obtained += value;
            }
            return true;
        }

        public Boolean command_129(params object[] paramList)
        {

            // Nothing happens for an id without an actor. paramList[1] 0 adds the actor and any
            // other value removes it.
            Game_Actor actor = Globals.game_actors[(int)paramList[0]];
            if (actor != null)
            {
                if ((int)paramList[1] == 0)
                {
                    // A value of 1 in paramList[2] re-runs the actor's setup before adding, so the
                    // actor joins as freshly set up.
                    if ((int)paramList[2] == 1)
                    {
                        Globals.game_actors[(int)paramList[0]].setup((int)paramList[0]);
                    }
                    Globals.game_party.add_actor((int)paramList[0]);
                }
                else
                {
                    Globals.game_party.remove_actor((int)paramList[0]);
                }
                Globals.game_map.need_refresh = true;
            }
            return true;
        }

        public Boolean command_132(params object[] paramList)
        {

            Globals.game_system.battle_bgm = (BGM)paramList[0];
            return true;
        }

        public Boolean command_133(params object[] paramList)
        {

            Globals.game_system.battle_end_me = (ME)paramList[0];
            return true;
        }

        public Boolean command_134(params object[] paramList)
        {

            // A parameter of 0 sets the disabled flag to true and any other value clears it; the
            // menu and encounter commands below follow the same rule.
            Globals.game_system.save_disabled = ((int)paramList[0] == 0);
            return true;
        }

        public Boolean command_135(params object[] paramList)
        {

            Globals.game_system.menu_disabled = ((int)paramList[0] == 0);
            return true;
        }

        public Boolean command_136(params object[] paramList)
        {
            Globals.game_system.encounter_disabled = ((int)paramList[0] == 0);
            // The encounter count is rebuilt right away so the new setting takes effect from the
            // next step.
            Globals.game_player.make_encounter_count();
            return true;
        }

        public Boolean command_201(params object[] paramList)
        {
            // Does nothing in battle and continues.
            if (Globals.game_temp.in_battle)
            {
                return true;
            }
            // While a transfer is already pending or a message is visible, false is returned
            // without moving, so this command is retried on a later call.
            if (Globals.game_player.transfer
                        || Globals.game_message.visible)
            {
                return false;
            }
            int mapId;
            int x;
            int y;
            int direction;
            // Mode 0 takes map, x and y as constants; otherwise they are read from the variables
            // with those ids. The direction is always a constant.
            if ((int)paramList[0] == 0)
            {
                mapId = (int)paramList[1];
                x = (int)paramList[2];
                y = (int)paramList[3];
                direction = (int)paramList[4];
            }
            else
            {
                mapId = Globals.game_variables[(int)paramList[1]];
                x = Globals.game_variables[(int)paramList[2]];
                y = Globals.game_variables[(int)paramList[3]];
                direction = (int)paramList[4];
            }
            Globals.game_player.reserve_transfer(mapId, x, y, direction);
            // index moves past this command before returning false, so after the transfer,
            // execution continues with the next command instead of repeating the transfer.
            index++;
            return false;
        }

        public Boolean command_202(params object[] paramList)
        {

            int x;
            int y;
            int direction;
            // The same constant-or-variable rule as the transfer, but here the direction is also
            // read from a variable in variable mode.
            if ((int)paramList[1] == 0)
            {
                x = (int)paramList[2];
                y = (int)paramList[3];
                direction = (int)paramList[4];
            }
            else
            {
                x = Globals.game_variables[(int)paramList[2]];
                y = Globals.game_variables[(int)paramList[3]];
                direction = Globals.game_variables[(int)paramList[4]];
            }
            // Vehicle 0 and 1 pick the first two vehicles, and any other value falls to the third.
            switch ((int)paramList[0])
            {
                case 0:
                    Globals.game_map.boat.set_location(x, y, direction);
                    break;
                case 1:
                    Globals.game_map.ship.set_location(x, y, direction);
                    break;
                default:
                    Globals.game_map.airship.set_location(x, y, direction);
                    break;
            }
            return true;
        }

        public Boolean command_203(params object[] paramList)
        {
            Game_Character character = this.get_character((int)paramList[0]);
            if (character != null)
            {
                // Mode 0 moves to constant coordinates, mode 1 to coordinates held in variables,
                // and any other mode swaps places with the character named by paramList[2]. The
                // swap is skipped if that character is missing.
                if ((int)paramList[1] == 0)
                {
                    character.moveto((int)paramList[2], (int)paramList[3]);
                }
                else if ((int)paramList[1] == 1)
                {
                    int x = Globals.game_variables[(int)paramList[2]];
                    int y = Globals.game_variables[(int)paramList[3]];
                    character.moveto(x, y);
                }
                else
                {
                    int old_x = character.x;
                    int old_y = character.y;
                    Game_Character target = this.get_character((int)paramList[2]);
                    if (target != null)
                    {
                        character.moveto(target.x, target.y);
                        target.moveto(old_x, old_y);
                    }
                }
                // Direction codes 8, 6, 2 and 4 turn the character; any other value keeps its
                // facing.
                switch ((int)paramList[4])
                {
                    case 8:
                        character.turn_up();
                        break;
                    case 6:
                        character.turn_right();
                        break;
                    case 2:
                        character.turn_down();
                        break;
                    case 4:
                        character.turn_left();
                        break;
                }
            }
            return true;
        }

        public Boolean command_204(params object[] paramList)
        {

            if (Globals.game_temp.in_battle)
            {
                return true;
            }
            // Does nothing in battle. While a scroll is running, false retries this command next
            // call, so scrolls queue instead of overlapping.
            if (Globals.game_map.scrolling)
            {
                return false;
            }
            Globals.game_map.start_scroll((int)paramList[0], (int)paramList[1], (int)paramList[2]);
            return true;
        }

        public Boolean command_205(params object[] paramList)
        {

            // Refreshing first makes sure the character is looked up on an up-to-date map before
            // its route is forced.
            if (Globals.game_map.need_refresh)
            {
                Globals.game_map.refresh();
            }
            Game_Character character = this.get_character((int)paramList[0]);
            if (character != null)
            {
                character.force_move_route((MoveRoute)paramList[1]);
                // When the route asks to wait, moving_character makes update pause until the
                // character is no longer under a forced route.
                if (((MoveRoute)paramList[1]).wait)
                {
                    moving_character = character;
                }
            }
            return true;
        }

        public Boolean command_206(params object[] paramList)
        {

            Globals.game_player.get_on_off_vehicle();
            return true;
        }

        public Boolean command_211(params object[] paramList)
        {

            // A parameter of 0 makes the player transparent and any other value visible.
            Globals.game_player.transparent = ((int)paramList[0] == 0);
            return true;
        }

        public Boolean command_212(params object[] paramList)
        {

            Game_Character character = this.get_character((int)paramList[0]);
            if (character != null)
            {
                character.animation_id = (int)paramList[1];
            }
            return true;
        }

        public Boolean command_213(params object[] paramList)
        {

            Game_Character character = this.get_character((int)paramList[0]);
            if (character != null)
            {
                character.balloon_id = (int)paramList[1];
            }
            return true;
        }

        public Boolean command_214(params object[] paramList)
        {

            // Erases the owning event if there is one. index is advanced before false is returned,
            // so the rest of the list runs on the next call.
            if (event_id > 0)
            {
                Globals.game_map.events[event_id].erase();
            }
            this.index++;
            return false;
        }

        public Boolean command_221(params object[] paramList)
        {

            // Waits while a message is visible. The fade takes 30 frames and the interpreter waits
            // the same 30 update calls.
            if (Globals.game_message.visible)
            {
                return false;
            }
            Globals.Graphics.fadeout(30);
            wait_count = 30;
            return true;
        }

        public Boolean command_222(params object[] paramList)
        {

            if (Globals.game_message.visible)
            {
                return false;
            }
            Globals.Graphics.fadein(30);
            wait_count = 30;
            return true;
        }

        public Boolean command_223(params object[] paramList)
        {

            // Starts the tone change on the battle or map screen. When the flag is set, the
            // interpreter waits as many update calls as the duration.
            this.screen.start_tone_change((MyTone)paramList[0], (int)paramList[1]);
            if ((Boolean)paramList[2])
            {
                wait_count = (int)paramList[1];
            }
            return true;
        }

        public Boolean command_224(params object[] paramList)
        {
            MyColor originalColor = (MyColor)paramList[0];
            // A fresh MyColor with the same four components is handed to the screen, so the flash
            // does not share the instance stored in the command's parameters.
            MyColor adjustedColor = new MyColor(originalColor.red, originalColor.green, originalColor.blue, originalColor.alpha);
            this.screen.start_flash(adjustedColor, (int)paramList[1]);
            if ((Boolean)paramList[2])
            {
                wait_count = (int)paramList[1];
            }
            return true;
        }

        public Boolean command_225(params object[] paramList)
        {

            this.screen.start_shake((int)paramList[0], (int)paramList[1], (int)paramList[2]);
            if ((Boolean)paramList[3])
            {
                // The third parameter is both the shake duration and the wait length when the wait
                // flag is set.
                wait_count = (int)paramList[2];
            }
            return true;
        }

        public Boolean command_230(params object[] paramList)
        {

            // Sets the number of update calls to idle; update counts it down before any further
            // command runs.
            wait_count = (int)paramList[0];
            return true;
        }

        public Boolean command_231(params object[] paramList)
        {

            int x;
            int y;
            if ((int)paramList[3] == 0)
            {
                // Math.Min with 0 means only a negative display offset shifts the picture. With
                // display_x at -16, x becomes paramList[4] + 2. A positive offset leaves the
                // constant unchanged.
                x = ((int)paramList[4] - (System.Math.Min(Globals.game_map.display_x, 0) / 8));
                y = ((int)paramList[5] - (System.Math.Min(Globals.game_map.display_y, 0) / 8));
            }
            else
            {
                // In variable mode, the coordinates come from the variables and no display offset
                // is applied.
                x = Globals.game_variables[(int)paramList[4]];
                y = Globals.game_variables[(int)paramList[5]];
            }
            this.screen.pictures[(int)paramList[0]].show((string)paramList[1], (int)paramList[2], x, y, (int)paramList[6], (int)paramList[7], (int)paramList[8], (int)paramList[9]);
            return true;
        }

        public Boolean command_232(params object[] paramList)
        {
            int x;
            int y;
            if ((int)paramList[2] == 0)
            {
                x = (int)paramList[3];
                y = (int)paramList[4];
            }
            else
            {
                x = Globals.game_variables[(int)paramList[3]];
                y = Globals.game_variables[(int)paramList[4]];
            }
            // The ninth parameter is the move duration passed to move and also the wait length
            // when the flag in paramList[10] is set.
            this.screen.pictures[(int)paramList[0]].move((int)paramList[1], x, y, (int)paramList[5], (int)paramList[6], (int)paramList[7], (int)paramList[8], (int)paramList[9]);
            if ((Boolean)paramList[10])
            {
                wait_count = (int)paramList[9];
            }
            return true;
        }

        public Boolean command_233(params object[] paramList)
        {
            this.screen.pictures[(int)paramList[0]].rotate((int)paramList[1]);
            return true;
        }

        public Boolean command_234(params object[] paramList)
        {

            // The tone is turned into a Color through its Vector4 before being passed to the
            // picture's tone change.
            this.screen.pictures[(int)paramList[0]].start_tone_change(new Color((paramList[1] as MyTone).ToVector4()), (int)paramList[2]);
            if ((Boolean)paramList[3])
            {
                wait_count = ((int)paramList[2]);
            }
            return true;
        }

        public Boolean command_235(params object[] paramList)
        {

            // Only picture numbers below 20 are erased; higher numbers are ignored.
            if ((int)paramList[0] < 20)
            {
                this.screen.pictures[(int)paramList[0]].erase();
            }
            return true;
        }

        public Boolean command_236(params object[] paramList)
        {
            // Weather is skipped in battle. Otherwise it is set on the screen with the optional
            // wait as above.
            if (Globals.game_temp.in_battle)
            {
                return true;
            }
            this.screen.weather((int)paramList[0], (int)paramList[1], (int)paramList[2]);
            if ((Boolean)paramList[3])
            {
                wait_count = (int)paramList[2];
            }
            return true;
        }

        public Boolean command_241(params object[] paramList)
        {

            ((BGM)paramList[0]).play();
            return true;
        }

        public Boolean command_242(params object[] paramList)
        {

            // The fade time is given in seconds and passed on in milliseconds: 2 becomes 2000.
            BGM.fade((int)paramList[0] * 1000);
            return true;
        }

        public Boolean command_245(params object[] paramList)
        {

            ((BGS)paramList[0]).play();
            return true;
        }

        public Boolean command_246(params object[] paramList)
        {

            BGS.fade((int)paramList[0] * 1000);
            return true;
        }

        public Boolean command_249(params object[] paramList)
        {

            ((ME)paramList[0]).play();
            return true;
        }

        public Boolean command_250(params object[] paramList)
        {

            ((SE)paramList[0]).play();
            return true;
        }

        public Boolean command_251(params object[] paramList)
        {

            ((SE)paramList[0]).stop();
            return true;
        }

        public Boolean command_301(params object[] paramList)
        {
            int troop_id;
            // Does nothing in battle. The troop id is a constant in mode 0 and read from a
            // variable otherwise.
            if (Globals.game_temp.in_battle)
            {
                return true;
            }
            if ((int)paramList[0] == 0)
            {
                troop_id = (int)paramList[1];
            }
            else
            {
                troop_id = Globals.game_variables[(int)paramList[1]];
            }
            // Troop ids are 1-based against the data array. For a missing troop, nothing is set up
            // but index still advances.
            if (Globals.data_troops[troop_id - 1] != null)
            {
                Globals.game_troop.setup(troop_id);
                Globals.game_troop.can_escape = (Boolean)paramList[2];
                Globals.game_troop.can_lose = (Boolean)paramList[3];
                // The battle result is stored under the current indent when battle_proc fires. The
                // 601, 602 and 603 markers read it afterwards.
                Globals.game_temp.battle_proc += delegate(int n) { branch[indent] = n; };
                Globals.game_temp.next_scene = "battle";
            }
            // index moves past this command and false is returned, so the "battle" scene request
            // stops update and execution resumes after this command.
            index++;
            return false;
        }

        public Boolean command_601(params object[] paramList)
        {

            // Battle outcome markers: 601, 602 and 603 run their bodies for stored values 0, 1 and
            // 2 respectively and consume the entry; otherwise they skip their body.
            if ((branch.ContainsKey(indent)) && (branch[indent] == 0))
            {
                branch.Remove(indent);
                return true;
            }
            return command_skip();
        }

        public Boolean command_602(params object[] paramList)
        {

            if ((branch.ContainsKey(indent)) && (branch[indent] == 1))
            {
                branch.Remove(indent);
                return true;
            }
            return command_skip();
        }

        public Boolean command_603(params object[] paramList)
        {

            if ((branch.ContainsKey(indent)) && (branch[indent] == 2))
            {
                branch.Remove(indent);
                return true;
            }
            return command_skip();
        }

        public Boolean command_302(params object[] paramList)
        {
            // Builds a new goods list each time, with the first entry from this command's own
            // parameters.
            Globals.game_temp.next_scene = "shop";
            Globals.game_temp.shop_goods = new List<int[]>();
            Globals.game_temp.shop_goods.Add(new int[] { (int)paramList[0], (int)paramList[1] });
            Globals.game_temp.shop_purchase_only = (Boolean)paramList[2];
            // Each following 605 command adds one more pair of goods. The loop leaves index on the
            // first command that is not a 605, and false keeps update from advancing past it, so
            // that command runs after the shop.
            while (true)
            {
                this.index++;
                if (list[index].code != 605) { break; }
                object[] goods = list[index].parameters;
                Globals.game_temp.shop_goods.Add(new int[] { (int)goods[0], (int)goods[1] });
            }
            return false;
        }

        public Boolean command_303(params object[] paramList)
        {

            // Actor ids are 1-based. The name scene is requested only for an existing actor, but
            // index advances either way.
            if (Globals.data_actors[(int)paramList[0] - 1] != null)
            {
                Globals.game_temp.next_scene = "name";
                Globals.game_temp.name_actor_id = (int)paramList[0];
                Globals.game_temp.name_max_char = (int)paramList[1];
            }
            index++;
            return false;
        }

        public Boolean command_311(params object[] paramList)
        {
            // Changes HP for the selected actors. Dead actors are skipped. When paramList[4] is
            // false, a change that would bring HP to 0 or below leaves 1 instead. For example, HP
            // 30 with -50 becomes 1, and -29 is shown.
            int value = this.operate_value((int)paramList[1], (int)paramList[2], (int)paramList[3]);
            foreach (Game_Actor actor in iterate_actor_id((int)paramList[0]))
            {
                int old_hp = actor.hp;
                if (!actor.dead)
                {
                    if (((Boolean)paramList[4] == false) && ((actor.hp + value) <= 0))
                    {
                        actor.hp = 1;
                    }
                    else
                    {
                        actor.hp = (actor.hp + value);
                    }
                    // perform_collapse runs after each change, and the change shown on the map is
                    // the real difference, not the requested amount.
                    actor.perform_collapse();
                    if (Globals.scene is Scene_Map)
                    {
                        ((Scene_Map)Globals.scene).show_hp_change(actor.hp - old_hp, actor.index);
                    }
                }
            }
            // The party is checked once after all actors are changed; if everyone is dead, the
            // game over scene is requested.
            if (Globals.game_party.all_dead)
            {
                Globals.game_temp.next_scene = "gameover";
            }
            return true;
        }

        public Boolean command_312(params object[] paramList)
        {

            int value = this.operate_value((int)paramList[1], (int)paramList[2], (int)paramList[3]);
            foreach (Game_Actor actor in this.iterate_actor_id((int)paramList[0]))
            {
                // MP is changed by the signed amount with no guard; any limits are up to the
                // actor's mp setter.
                actor.mp = (actor.mp + value);
            }
            return true;
        }

        public Boolean command_313(params object[] paramList)
        {

            foreach (Game_Actor actor in this.iterate_actor_id((int)paramList[0]))
            {
                // paramList[1] 0 adds the state and then runs perform_collapse; any other value
                // removes it without the collapse check.
                if ((int)paramList[1] == 0)
                {
                    actor.add_state((int)paramList[2]);
                    actor.perform_collapse();
                }
                else
                {
                    actor.remove_state((int)paramList[2]);
                }
            }
            return true;
        }

        public Boolean command_314(params object[] paramList)
        {

            foreach (Game_Actor actor in this.iterate_actor_id((int)paramList[0]))
            {
                actor.recover_all();
            }
            return true;
        }

        public Boolean command_315(params object[] paramList)
        {


            int value = this.operate_value((int)paramList[1], (int)paramList[2], (int)paramList[3]);
            foreach (Game_Actor actor in this.iterate_actor_id((int)paramList[0]))
            {
                // The Boolean fifth parameter is passed through to gain_exp and change_level
                // unchanged.
                actor.gain_exp(value, (Boolean)paramList[4]);
            }
            return true;
        }

        public Boolean command_316(params object[] paramList)
        {


            int value = this.operate_value((int)paramList[1], (int)paramList[2], (int)paramList[3]);
            foreach (Game_Actor actor in this.iterate_actor_id((int)paramList[0]))
            {
                // The new level is the current level plus the signed amount: level 5 with -2 asks
                // for level 3.
                actor.change_level(actor.level + value, (Boolean)paramList[4]);
            }
            return true;
        }

        public Boolean command_317(params object[] paramList)
        {


            int value = this.operate_value((int)paramList[2], (int)paramList[3], (int)paramList[4]);
            Game_Actor actor = Globals.game_actors[(int)paramList[0]];
            if (actor != null)
            {
                // paramList[1] picks the stat: 0 to 5 cover max HP, max MP, attack, defense,
                // spirit and agility. Other values change nothing.
                switch ((int)paramList[1])
                {
                    case 0:
                        actor.maxhp += value;
                        break;
                    case 1:
                        actor.maxmp += value;
                        break;
                    case 2:
                        actor.atk += value;
                        break;
                    case 3:
                        actor.def += value;
                        break;
                    case 4:
                        actor.spi += value;
                        break;
                    case 5:
                        actor.agi += value;
                        break;
                }
            }
            return true;
        }

        public Boolean command_318(params object[] paramList)
        {

            Game_Actor actor = Globals.game_actors[(int)paramList[0]];
            if (actor != null)
            {
                if ((int)paramList[1] == 0)
                {
                    actor.acquire_skill((int)paramList[2]);
                    // The skills_obtained statistic goes up on every learn command, whether or not
                    // the actor already had the skill.
                    Globals.game_party.stats.skills_obtained++;
                }
                else
                {
                    actor.unacquire_skill((int)paramList[2]);
                }
            }
            return true;
        }

        public Boolean command_319(params object[] paramList)
        {

            Game_Actor actor = Globals.game_actors[(int)paramList[0]];
            if (actor != null)
            {
                actor.change_equip_by_id((int)paramList[1], (int)paramList[2]);
            }
            return true;
        }

        public Boolean command_320(params object[] paramList)
        {

            Game_Actor actor = Globals.game_actors[(int)paramList[0]];
            if (actor != null)
            {
                actor.name = ((string)paramList[1]);
            }
            return true;
        }

        public Boolean command_321(params object[] paramList)
        {


            Game_Actor actor = Globals.game_actors[(int)paramList[0]];
            // Class ids are 1-based; the class changes only when both the actor and the class
            // exist.
            if ((actor != null) && (Globals.data_classes[(int)paramList[1] - 1] != null))
            {
                actor.class_id = (int)paramList[1];
            }
            return true;
        }

        public Boolean command_322(params object[] paramList)
        {

            Game_Actor actor = Globals.game_actors[(int)paramList[0]];
            if (actor != null)
            {
                actor.set_graphic(paramList[1], paramList[2], paramList[3], paramList[4]);
            }
            // The player is refreshed even when the actor is missing, so the leading character's
            // graphic is rebuilt.
            Globals.game_player.refresh();
            return true;
        }

        public Boolean command_323(params object[] paramList)
        {

            switch ((int)paramList[0])
            {
                case 0:
                    Globals.game_map.boat.set_graphic((string)paramList[1], (int)paramList[2]);
                    break;
                case 1:
                    Globals.game_map.ship.set_graphic((string)paramList[1], (int)paramList[2]);
                    break;
                default:
                    Globals.game_map.airship.set_graphic((string)paramList[1], (int)paramList[2]);
                    break;
            }
            return true;
        }

        public Boolean command_331(params object[] paramList)
        {
            int value = this.operate_value((int)paramList[1], (int)paramList[2], (int)paramList[3]);
            foreach (Game_Enemy enemy in this.iterate_enemy_index((int)paramList[0]))
            {
                // Only enemies with HP above 0 are changed; the same guard against dropping to 0
                // applies as for actors.
                if (enemy.hp > 0)
                {
                    if (((Boolean)paramList[4] == false) && ((enemy.hp + value) <= 0))
                    {
                        enemy.hp = 1;
                    }
                    else
                    {
                        enemy.hp = (enemy.hp + value);
                    }
                    enemy.perform_collapse();
                }
            }
            return true;
        }

        public Boolean command_332(params object[] paramList)
        {

            int value = this.operate_value((int)paramList[1], (int)paramList[2], (int)paramList[3]);
            foreach (Game_Enemy enemy in this.iterate_enemy_index((int)paramList[0]))
            {
                enemy.mp = (enemy.mp + value);
            }
            return true;
        }

        public Boolean command_333(params object[] paramList)
        {

            foreach (Game_Enemy enemy in this.iterate_enemy_index((int)paramList[0]))
            {
                // When the state id is 1, immortal is cleared first, whether the state is then
                // added or removed.
                if ((int)paramList[2] == 1)
                {
                    enemy.immortal = false;
                }
                if ((int)paramList[1] == 0)
                {
                    enemy.add_state((int)paramList[2]);
                    enemy.perform_collapse();
                }
                else
                {
                    enemy.remove_state((int)paramList[2]);
                }
            }
            return true;
        }

        public Boolean command_334(params object[] paramList)
        {

            foreach (Game_Enemy enemy in this.iterate_enemy_index((int)paramList[0]))
            {
                enemy.recover_all();
            }
            return true;
        }

        public Boolean command_335(params object[] paramList)
        {

            Game_Enemy enemy = (Game_Enemy)Globals.game_troop.members().ElementAtOrDefault((int)paramList[0]);
            // A hidden enemy is revealed and the troop's unique names are rebuilt, so name
            // suffixes cover the newly shown enemy.
            if ((enemy != null) && enemy.hidden)
            {
                enemy.hidden = false;
                Globals.game_troop.make_unique_names();
            }
            return true;
        }

        public Boolean command_336(params object[] paramList)
        {

            Game_Enemy enemy = (Game_Enemy)Globals.game_troop.members().ElementAtOrDefault((int)paramList[0]);
            if (enemy != null)
            {
                enemy.transform((int)paramList[1]);
                // After a transform, names are rebuilt the same way because the enemy's base name
                // may have changed.
                Globals.game_troop.make_unique_names();
            }
            return true;
        }

        public Boolean command_337(params object[] paramList)
        {

            // Only existing battlers get the animation; outside battle, iterate_battler yields
            // nothing.
            foreach (Game_Battler battler in this.iterate_battler((int)paramList[0], (int)paramList[1]))
            {
                if (battler.exist)
                {
                    battler.animation_id = (int)paramList[2];
                }
            }
            return true;
        }

        public Boolean command_339(params object[] paramList)
        {
            // Forces an action on the first selected battler that exists, then stops. Action kind
            // 0 stores a basic action and other kinds store a skill id.
            foreach (Game_Battler battler in this.iterate_battler((int)paramList[0], (int)paramList[1]))
            {
                if (battler.exist)
                {
                    battler.action.kind = (int)paramList[2];
                    if (battler.action.kind == 0)
                    {
                        battler.action.basic = (int)paramList[3];
                    }
                    else
                    {
                        battler.action.skill_id = (int)paramList[3];
                    }
                    // Target -2 reuses the last target, -1 picks a random one, and 0 or above is a
                    // direct index. Other negative values leave the target unchanged.
                    if ((int)paramList[4] == -2)
                    {
                        battler.action.decide_last_target();
                    }
                    else if ((int)paramList[4] == -1)
                    {
                        battler.action.decide_random_target();
                    }
                    else if ((int)paramList[4] >= 0)
                    {
                        battler.action.target_index = (int)paramList[4];
                    }
                    battler.action.forcing = true;
                    // forcing_battler blocks update until battle code clears it. index is advanced
                    // first, so the list resumes after this command. If no battler exists, the
                    // command just continues.
                    Globals.game_troop.forcing_battler = battler;
                    this.index++;
                    return false;
                }
            }
            return true;
        }

        public Boolean command_340(params object[] paramList)
        {

            // Scene requests that advance index first resume after this command once the scene
            // code clears next_scene.
            Globals.game_temp.next_scene = "map";
            this.index++;
            return false;
        }

        public Boolean command_351()
        {

            Globals.game_temp.next_scene = "menu";
            // menu_beep is set to false so that cancel_menu_call, which withdraws only menu
            // requests with menu_beep set, leaves this one alone.
            Globals.game_temp.menu_beep = false;
            this.index++;
            return false;
        }

        public Boolean command_352(params object[] paramList)
        {

            Globals.game_temp.next_scene = "save";
            this.index++;
            return false;
        }

        public Boolean command_353(params object[] paramList)
        {

            // Unlike the commands above, index is left on this command when the scene is
            // requested.
            Globals.game_temp.next_scene = "gameover";
            return false;
        }

        public Boolean command_354(params object[] paramList)
        {

            Globals.game_temp.next_scene = "title";
            return false;
        }

        /// <summary>
        /// XNA カスタム用
        /// </summary>
        /// <param name="paramList">パラメータのリスト</param>
        /// <returns>実行結果</returns>
        public Boolean command_355(params object[] paramList)
        {
            // Ignores paramList and reads the current command directly. Each following 655 command
            // adds another line, and index ends on the last of them, so update's index++ moves
            // past the whole script.
            string script = ((string)list[index].parameters[0])+"\n";
            while (true)
            {
                if (list[index + 1].code != 655)
                {
                    break;
                }
                script = script + ((string)list[index + 1].parameters[0]) + "\n";
                index++;
            }
            // eval's result is not used; the script command always continues.
            this.eval(script);
            return true;
        }

        Boolean c_eval(String script)
        {
            // TrimStart removes every leading '!', so "!PC" and "!!PC" both become one negation of
            // "PC".
            if (script.StartsWith("!"))
            {
                return !c_eval2(script.TrimStart('!'));
            }
            return c_eval2(script);
        }

        /// <summary>
        /// Prefix checks run first, then an exact match on the whole string. Any unknown text is
        /// false.
        /// </summary>
        Boolean c_eval2(String script)
        {
            Game_Event ev;
            int x, y, d;

            if (script.StartsWith("player_inline"))
            {
                // Reads the event from game_map.si_update_events, not from events. The test is
                // true when the player shares either its column or its row.
                ev = Globals.game_map.si_update_events[event_id];
                return ev.x == Globals.game_player.x || Globals.game_player.y == ev.y;
            }

            if (script.StartsWith("can_see_player"))
            {
                ev = Globals.game_map.events[event_id];
                x = ev.x;
                y = ev.y;
                d = ev.direction;

                // A quick test first: the player must be on the event's facing line and not behind
                // it. Facing down (2) needs the same x and a player y not less than the event's y.
                switch (d)
                {
                    case 2:
                        //down
                        if (Globals.game_player.x != x) return false;
                        else if (Globals.game_player.y < y) return false;
                        break;
                    case 4:
                        //left
                        if (Globals.game_player.y != y) return false;
                        else if (Globals.game_player.x > x) return false;
                        break;
                    case 6:
                        //right
                        if (Globals.game_player.y != y) return false;
                        else if (Globals.game_player.x < x) return false;
                        break;
                    case 8:
                        //up
                        if (Globals.game_player.x != x) return false;
                        else if (Globals.game_player.y > y) return false;
                        break;
                }

                // Walks one tile at a time in the facing direction and returns true on reaching
                // the player's tile. The visibility check comes after each step, so the first tile
                // ahead is always checked. With the event at (5,5) facing 6 and the player at
                // (8,5), tiles 6 and 7 must be visible.
                do
                {
                    switch (ev.direction)
                    {
                        case 2:
                            //down
                            y++;
                            break;
                        case 4:
                            //left
                            x--;
                            break;
                        case 6:
                            //right
                            x++;
                            break;
                        case 8:
                            //up
                            y--;
                            break;
                    }
                    if (Globals.game_player.x == x && Globals.game_player.y == y)
                    { return true; }
                } while (Globals.game_map.visible(x, y));
                return false;
            }

            // Fixed tokens: "PC" is true, the input tokens compare Globals.Input.favoriteInput,
            // and the other platform tokens are false.
            switch (script)
            {
                case "DEBUG":
                    return false;

                case "PC":
                    return true;

                case "XBOX":
                    return false;

                case "WP7":
                    return false;

                case "W8":
                    return false;

                case "BRAND":
                    return false;

                case "KEYBOARD":
                    return Globals.Input.favoriteInput == InputMode.Keyboard;

                case "GAMEPAD":
                    return Globals.Input.favoriteInput == InputMode.Gamepad;

                case "TOUCH":
                    return Globals.Input.favoriteInput == InputMode.Touch;
                    
                default:
                    return false;
            }
        }

        bool eval(String script)
        {
            string[] lines;
            // With "#ML", every "#ML" and every newline is removed, turning the script into a
            // single line. Otherwise the script is split into lines on '\n'.
            if (script.StartsWith("#ML"))
            {
                lines = new String[]{
                    script.Replace("#ML","").Replace("\n", "")
                };
            }
            else
            {
                lines = script.Split(new char[] { '\n' });
            }
            for (int i = 0; i < lines.Length; i++)
            {
                // Only lines starting with "#XNA" do anything. A SkillShop line hands the whole
                // line array to ParseSkillShop, so the bracketed skill names can come from any
                // line of the script.
                if (lines[i].StartsWith("#XNA"))
                {
                    if (lines[i].StartsWith("#XNA SkillShop Processing"))
                    {
                        ParseSkillShop(lines);
                    }
                    else
                    {
                        // "#XNA:" is first turned into "#XNA", then four characters are cut and
                        // spaces trimmed. "#XNA: ARENA ON" becomes "ARENA ON".
                        ParseXNAScript(lines[i].Replace("#XNA:", "#XNA").Remove(0, 4).TrimStart().TrimEnd(' '));
                    }
                }
            }
            return true;
        }

        void ParseXNAScript(string line)
        {
            // The first matching prefix wins. "AutolightCharacter" also starts with "Autolight",
            // so it goes to ParseAutolight, which handles it.
            if (line.StartsWith("Autolight") || line.StartsWith("SpecialEffect"))
            {
                ParseAutolight(line);
            }
            else if (line.StartsWith("OverrideZ"))
            {
                string substr = line.Replace("OverrideZ=", "");
                // "OverrideZ=5" gives 5, applied to the character for the running event. int.Parse
                // throws on non-numeric text.
                get_character(event_id).overrideZ = int.Parse(substr);
            }
            else if (line.StartsWith("EquipSkill("))
            {
                // "EquipSkill(3,Fire)" splits into "3" and "Fire". Names are compared exactly, so
                // a space after the comma becomes part of the name. Every skill with that name is
                // learned.
                string[] step1 = line.Replace("EquipSkill(", "").Replace(")", "").Split(new char[] { ',' });
                
                int actor_id = int.Parse(step1[0]);
                string s = step1[1];
                foreach (Skill item in Globals.data_skills)
                {
                    if (item.name == s)
                    {
                        //Might get one or another one with same name
                        Globals.game_actors[actor_id].learn_skill(item.id);
                    }
                }
            }
            else if (line.StartsWith("achievement_unlock"))
            {
                // The first run of digits in the line is the achievement number:
                // "achievement_unlock 12" unlocks 12.
                MatchCollection tags = Regex.Matches(line, "\\d+");
                int a = 0;
                
                if (int.TryParse(tags[0].Value, out a))
                {
                    Globals.AchiProvider.unlock(a);
                }
            }
            else if (line.StartsWith("achievement_stepsvar"))
            {
                // The first signed integer is the achievement and the second a variable id.
                // "achievement_stepsvar 4 20" reports variable 20's value as progress for
                // achievement 4.
                Regex r = new Regex("-?\\d+");
                MatchCollection tags = r.Matches(line);
                
                int a = 0;
                int id = 0;
                
                if (int.TryParse(tags[0].Value, out a) &&
                    int.TryParse(tags[1].Value, out id))
                {
                    Globals.AchiProvider.set_progress(a, Globals.game_variables[id]);
                }
            }
            else if (line.StartsWith("ARENA"))
            {
                // "ARENA ON" and "ARENA OFF" set the flag; any other ending leaves it as it is.
                if (line.EndsWith("ON"))
                {
                    Globals.game_temp.arena_mode = true;
                }
                else if (line.EndsWith("OFF"))
                {
                    Globals.game_temp.arena_mode = false;
                }
            }
            else if (line.StartsWith("Http"))
            {
                // Removes "Http(" and every ')' character, then opens what remains as a URL.
                string url = line.Replace("Http(", "").Replace(")", "");
                ApplicationUtilities.open_http(url);
            }
            else if (line.StartsWith("BuyGame"))
            {
                ApplicationUtilities.open_buy_screen();
            }
            else if (line.StartsWith("RateGame"))
            {
                ApplicationUtilities.open_rate_screen();
            }
            else if (line.StartsWith("hide_enemy:"))
            {
                // hide_enemy numbers troop members from 1: "hide_enemy:2" hides the member at
                // position 1.
                int id = int.Parse(line.Replace("hide_enemy:", ""));
                Globals.game_troop.members()[id-1].hidden = true;
            }
            else if (line.StartsWith("log_start_quest"))
            {
                Start_Quest(line);
            }
            else if (line.StartsWith("log_add_quest"))
            {
                Add_Quest(line);
            }
            else if (line.StartsWith("log_end_quest"))
            {
                End_Quest(line);
            }
        }

        #region Binary utilities
        /// <summary>
        /// Collects each run of digits as a positive int. Minus signs are not matched, so "a-3b12"
        /// gives 3 and 12.
        /// </summary>
        static List<int> parse_int_params(string s)
        {
            Regex r = new Regex("\\d+");
            List<int> ints = new List<int>();
            MatchCollection mc = r.Matches(s);
            for (int i = 0; i < mc.Count; i++)
            {
                ints.Add(int.Parse(mc[i].Value));
            }

            return ints;
        }

        /// <summary>
        /// Resolves events by find_events_by_string, then looks up each event's sprite in the
        /// current scene: the battle scene's map spriteset in battle and the map scene's spriteset
        /// otherwise.
        /// </summary>
        List<Sprite> find_sprite_events_by_string(string event_name)
        {
            List<Sprite> sprites = new List<Sprite>();
            
            List<Game_Event> events = find_events_by_string(event_name);
            foreach (var ev in events)
            {
                if (Globals.game_temp.in_battle)
                {
                    sprites.Add((Globals.scene as Scene_Battle).spriteset.mapset.get_sprite_for_event(ev));
                }
                else
                {
                    sprites.Add((Globals.scene as Scene_Map).spriteset.get_sprite_for_event(ev));
                }
            }

            return sprites;
        }

        List<Game_Event> find_events_by_string(string event_name)
        {
            int id = -1;
            List<Game_Event> events = new List<Game_Event>();

            // A number is taken as an event id on the current map and "this" as the running event.
            // Any other text is compared with the lower-cased names of game_set's events, so it
            // must be given in lower case to match.
            if (int.TryParse(event_name, out id))
            {
                events.Add(Globals.game_map.events[id]);
            }
            else if (event_name == "this")
            {
                events.Add(Globals.game_map.events[event_id]);
            }
            else
            {
                events.AddRange(Globals.game_set.events.Values.ToArray().Where(e => e.eve.name.ToLowerInvariant() == event_name));
            }

            return events;
        }

        /// <summary>
        /// The arguments are the title, the first step number and a third value. The step's second
        /// argument is "True" or "False", depending on whether that third value parses as an
        /// integer.
        /// </summary>
        void Start_Quest(string line)
        {
            //title, step number, step number value 
            string[] args = line.Replace("log_start_quest(", "").Replace(")", "").Split(new char[] { ',' });
            string title = args[0];
            int first_step = int.Parse(args[1]);
            int step_num = 0;
            bool is_desc = int.TryParse(args[2], out step_num);
            Quest_Step first_step_instance = new Quest_Step(first_step, is_desc.ToString());

            foreach (Quest_Log quest_log in Globals.game_party.quest_logs)
            {
                // A log with the same title gets the step unless it already contains it and is
                // then marked started. When the step is already there, the call returns without
                // touching isStarted.
                if (quest_log.title == title)
                {
                    if (quest_log.containsStep(first_step_instance)) { return; }

                    quest_log.Add_Step(first_step_instance);
                    quest_log.isStarted = true;
                    return;
                }
            }
            
            // With no log of that title, a new one is created already started.
            Quest_Log log = new Quest_Log(title, first_step_instance);
            log.isStarted = true;
            Globals.game_party.quest_logs.Add(log);
        }
        /// <summary>
        /// Titles are compared with trailing spaces ignored. Every log with a matching title is
        /// marked completed, and a missing title does nothing.
        /// </summary>
        static void End_Quest(string line)
        {
            string[] args = line.Replace("log_end_quest(", "").Replace(")", "").Split(new char[] { ',' });
            string title = args[0];
            foreach (var log in Globals.game_party.quest_logs)
            {
                if (log.title.TrimEnd(' ') == title.TrimEnd(' '))
                { log.isCompleted = true; }
            }
        }    
        /// <summary>
        /// Adds a step to the log with this exact title, unless it is already there. Unlike
        /// Start_Quest, a newly created log is not marked started.
        /// </summary>
        static void Add_Quest(string line)
        {
            string[] args = line.Replace("log_add_quest(", "").Replace(")", "").Split(new char[] { ',' });
            string title = args[0];
            // The step number must fit a short; short.Parse throws otherwise. The third argument
            // is kept as text.
            short step_number = short.Parse(args[1]);
            string discovery_number = args[2];
            Quest_Step step_to_add = new Quest_Step(step_number, discovery_number);
            foreach (Quest_Log log in Globals.game_party.quest_logs)
            {
                if (log.title == title)
                {
                    if (log.containsStep(step_to_add))
                    {
                        return;
                    }
                    log.Add_Step(step_to_add);
                    return;
                }
            }

            Quest_Log newlog = new Quest_Log(title, step_to_add);
            Globals.game_party.quest_logs.Add(newlog);
        }

        /// <summary>
        /// Joins all script lines into one space-separated string and splits it on single spaces. A
        /// token starting with '[' is joined with the following tokens until one ends with ']'.
        /// "[Fire Ball] [Heal]" yields the names "Fire Ball" and "Heal".
        /// </summary>
        void ParseSkillShop(string[] lines)
        {
            List<int> skills_to_be_learned = new List<int>();
            Regex whitespacereg = new Regex("\\s+");
            string whole_text = "";
            int j;
            for (j = 0; j < lines.Length; j++)
            {
                // A space is added only when neither the text so far nor the next line supplies
                // one, so lines are not glued together.
                if (!whole_text.EndsWith(" ") && !lines[j].StartsWith(" "))
                {
                    whole_text += " " + lines[j];
                }
                else
                {
                    whole_text += lines[j];
                }
            }
            string[] step1 = whole_text.Split(new char[] { ' ' });
            for (int i = 0; i < step1.Length; i++)
            {
                string l = step1[i];
                if (l.StartsWith("["))
                {
                    string skillnames = "";
                    while (true)
                    {
                        if (!l.EndsWith("]"))
                        {
                            l = l + " " + step1[i + 1];
                            i++;
                            continue;
                        }
                        skillnames = l.TrimStart('[').TrimEnd(']');
                        break;
                    }
                    // "[All]" adds every skill that is not an empty entry and ends the scan, so
                    // brackets after it are not read.
                    if (skillnames == "All")
                    {
                        for (int k = 0; k < Globals.data_skills.Length; k++)
                        {
                            if (!Globals.data_skills[k].isEmptySkill())
                            {
                                skills_to_be_learned.Add(Globals.data_skills[k].id);
                            }
                        }
                        break;
                    }
                    // Other names resolve through SkillByName, which never returns null.
                    Skill found_skill = SkillByName(skillnames);
                    skills_to_be_learned.Add(found_skill.id);
                }
            }
            Globals.game_temp.next_scene = "skillshop";
            Globals.game_temp.shop_goods = new List<int[]>();
            foreach (int skillid in skills_to_be_learned)
            {
                // Each offered skill is stored as a pair whose first element is 3, in the same
                // goods list the shop scene reads, and the skill shop is purchase-only.
                Globals.game_temp.shop_goods.Add(new int[] { 3, skillid });
            }
            Globals.game_temp.shop_purchase_only = true;
        }

        /// <summary>
        /// Linear search for the first skill whose name matches exactly. When none matches, a
        /// placeholder skill built on the spot with id 522 is returned instead of null.
        /// </summary>
        static Skill SkillByName(string s)
        {
            int i = 0;
            for (i = 0; i < Globals.data_skills.Length; i++)
            {
                if (Globals.data_skills[i].name == s) { break; }
            }
            if (i == Globals.data_skills.Length)
            {
                Skill notfoundskill = new Skill("Sk not found", 44);
                notfoundskill.id = 522;
                notfoundskill.description = "Skill name was not found in data skill Game_Interpreter ln2464";
                return notfoundskill;
            }
            return Globals.data_skills[i];
        }

        static void ParseAutolight(String line)
        {
            //Autolight "ON"/"OFF" Obstruct darkness by event-based obstacles
            if (line.StartsWith("Autolight ON") ||
                line.StartsWith("Autolight MAIN ON"))
            {
                Globals.AutolightSettings.enabled = true;
                return;
            }
            if (line == "Autolight OFF" ||
                line == "Autolight MAIN OFF")
            {
                Globals.AutolightSettings.enabled = false;
                return;
            }

            //Autolight LCOLOR <R> <G> <B> <A> Set the flare color
            if (line.StartsWith("Autolight LCOLOR"))
            {
                // Four digit runs become red, green, blue and alpha scaled from 0 to 255 down to 0
                // to 1: 255 gives 1.0 and 51 gives 0.2. The darkness color below follows the same
                // rule.
                Regex r = new Regex("\\d+");
                MatchCollection tags = r.Matches(line);

                Globals.AutolightSettings.lightColor = new Color(
                    int.Parse(tags[0].Value) / 255.0f,
                    int.Parse(tags[1].Value) / 255.0f,
                    int.Parse(tags[2].Value) / 255.0f,
                    int.Parse(tags[3].Value) / 255.0f);
                return;
            }

            //Autolight DCOLOR <R> <G> <B> <A> Set the darkness color
            if (line.StartsWith("Autolight DCOLOR"))
            {
                Regex r = new Regex("\\d+");
                MatchCollection tags = r.Matches(line);

                Globals.AutolightSettings.darknessColor = new Color(
                    int.Parse(tags[0].Value) / 255.0f,
                    int.Parse(tags[1].Value) / 255.0f,
                    int.Parse(tags[2].Value) / 255.0f,
                    int.Parse(tags[3].Value) / 255.0f);
                return;
            }

            // The obstacle mode names map one-to-one onto ObstacleGenMode values; unmatched text
            // changes nothing.
            if (line == "Autolight OBSTACLES AUTO")
            {
                Globals.AutolightSettings.obstacles = ObstacleGenMode.AUTO;
                return;
            }
            if (line == "Autolight OBSTACLES OFF")
            {
                Globals.AutolightSettings.obstacles = ObstacleGenMode.OFF;
                return;
            }
            if (line == "Autolight OBSTACLES EVENTNAME")
            {
                Globals.AutolightSettings.obstacles = ObstacleGenMode.EVENTNAME;
                return;
            }

            //XNA: AutolightCharacter ON
            if (line == "AutolightCharacter ON")
            {
                Globals.AutolightSettings.character = true;
                return;
            }

            //XNA: AutolightCharacter OFF
            if (line == "AutolightCharacter OFF")
            {
                Globals.AutolightSettings.character = false;
                return;
            }

            // Only "HEAT" and "NONE" are recognized for SpecialEffect; anything else leaves the
            // current effect as it is.
            if (line == "SpecialEffect HEAT")
            {
                Globals.AutolightSettings.specialEffect = SpecialEffect.HEAT;
                return;
            }
            if (line == "SpecialEffect NONE")
            {
                Globals.AutolightSettings.specialEffect = SpecialEffect.NONE;
                return;
            }
        }

        /// <summary>
        /// Writes depth, main, indent and then the branch table, the same order the BinaryReader
        /// constructor reads back, so the two must change together.
        /// </summary>
        internal void binary_write(BinaryWriter bw)
        {
            bw.Write(this.depth);
            bw.Write(this.main);
            bw.Write(this.indent);
            this.branch.binary_write(bw);
        }
        #endregion
    }
}
