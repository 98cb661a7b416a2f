// Scene_Battle: the battle, the party against Globals.game_troop (set up by the caller: Game_Interpreter
// command 301 or the map's encounter), drawn over the battle map of Spriteset_Battle. Each battler acts in
// turn order (the lowest turn first, the higher initiative on a tie); an action costs turns by its speed, less the
// battler's turn reduction.
// It ends in victory (Window_Victory: experience, level up, gold and drops), escape or defeat, then goes back
// to the map where it began, or to Scene_Gameover.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The battle: the party against a troop, on the map where the battle began.
    /// </summary>
    class Scene_Battle : Scene_Base
    {
        private enum Phase { Start, NextTurn, Input, Action, AfterAction, Victory, Ending, End }

        /// <summary>The turns a guard can last (Window_Guard).</summary>
        private const int GUARD_MAX = 3;
        private const int GUARD_MIN = 1;

        internal Spriteset_Battle spriteset;
        internal Game_Battler active_battler;
        /// <summary>The battler the target windows point at.</summary>
        private Game_Battler selected_battler;

        /// <summary>
        /// Only updated outside the Input phase, and hidden while an actor picks a command, a
        /// skill, an item or a target; end_input and command_escape show it again.
        /// </summary>
        private Window_Log log_window;
        private Window_BattleStatus status_window;
        private Window_PartyCommand party_command_window;
        private Window_ActorCommand actor_command_window;
        private Window_TargetEnemy target_enemy_window;
        private Window_BattleHelp help_window;
        private Window_Skill skill_window;
        private Window_Item item_window;
        private Window_Guard guard_window;
        private Window_BattleMessage message_window;
        private Window_Victory victory_window;
        private Window_VictoryMessage victorymessage_window;

        private Phase phase;
        /// <summary>
        /// Frames left to wait. wait adds to it, and Update takes one off per frame while it is
        /// above zero; update_basic still runs during the wait, but no phase advances.
        /// </summary>
        private int wait_count;
        /// <summary>The turn the battle is at: the turn of the battler acting.</summary>
        private int clock;
        /// <summary>
        /// Chance of escape out of 100, compared with Globals.rangen.Next(100) in command_escape.
        /// Set once in start and raised by 10 on each failed attempt.
        /// </summary>
        private int escape_ratio;
        /// <summary>How the battle ends once its last animations are over: 1 escape, 2 defeat.</summary>
        private int end_result;
        /// <summary>For the actor picking a target: the window it came from, to go back to.</summary>
        private Window_Selectable target_from;
        /// <summary>
        /// The existing enemies at the moment target selection starts. target_enemy_window's index
        /// is read as a position in this list, so the window must list the same enemies in the same
        /// order.
        /// </summary>
        private List<Game_Enemy> target_enemies = new List<Game_Enemy>();
        /// <summary>Turns each party member spent knocked out, for the experience it loses.</summary>
        private int[] ko_turns;

        public override Screen_Type screen_type { get { return Screen_Type.GamePlayScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Battle; } }

        public Scene_Battle()
        {
            // The scene sets itself up as soon as it is built, so the caller only needs to push
            // it.
            start();
        }

        public override void start()
        {
            can_pause = true;
            Globals.game_temp.in_battle = true;
            // The shared statics (animations, shadow, balloon, number fonts) are loaded on the
            // first battle only; later battles reuse them.
            if (Animations.DefAanimation == null)
            {
                Animations.Init();
            }
            if (Sprite_BattleCharacter.shadow == null)
            {
                Sprite_BattleCharacter.shadow = Cache.System("Shadow");
            }
            if (GameplayMessage.bigBalloon == null)
            {
                GameplayMessage.bigBalloon = Cache.System("Balloon");
            }
            if (GameplayMessage.numbers == null)
            {
                // the damage numbers' font, the same for each kind (Spriteset_Battle: 0 to 8)
                GameplayMessage.numbers = Enumerable.Repeat(Cache.Font("Numbers"), 9).ToArray();
            }
            // The log, the actions, each battler's turn, its guard and its action results are
            // reset, so nothing carries over from an earlier battle.
            Globals.game_battlelog.Clear();
            Globals.game_party.clear_actions();
            Globals.game_troop.clear_actions();
            foreach (Game_Battler battler in all_battlers)
            {
                battler.turn = 0;
                battler.guarding = false;
                battler.clear_action_results();
            }
            // One slot per party member, by position in members() at the start of the battle;
            // process_victory reads it at the same positions as the experience array.
            ko_turns = new int[Globals.game_party.members().Count];
            // Integer arithmetic, multiplied before dividing. Example: troop average agility 50
            // and party 100 gives 150 - 5000/100 = 100, an escape that always succeeds; equal
            // agility gives 50.
            escape_ratio = 150 - 100 * Globals.game_troop.average_agi / Globals.game_party.average_agi;
            Globals.game_party.stats.battles_fought++;
            spriteset = new Spriteset_Battle();
            create_windows();
            // The clock starts at 0 with every battler at turn 0, so the first battler chosen acts
            // without any turn_passed call.
            clock = 0;
            // The troop's turn is increased once before anyone acts; turn_passed increases it
            // again for each step of the clock.
            Globals.game_troop.increase_turn();
            // Update only leaves Start after the troop's names are logged and a 30 frame wait.
            phase = Phase.Start;
            base.start();
        }

        private void create_windows()
        {
            log_window = new Window_Log();
            log_window.setXY(0, 0);
            // The log spans the whole 544 pixel width at the top of the screen.
            log_window.rectangle.Width = 544;

            status_window = new Window_BattleStatus(Globals.game_party);
            // The status window sits to the right of the 128 pixel wide command column; the party
            // and actor command windows share the column at 0,288 and only one of them is shown at
            // a time.
            status_window.setXY(128, 288);

            party_command_window = new Window_PartyCommand();
            party_command_window.setXY(0, 288);
            party_command_window.visible = false;

            actor_command_window = new Window_ActorCommand();
            actor_command_window.setXY(0, 288);
            actor_command_window.visible = false;

            target_enemy_window = new Window_TargetEnemy(Unit_Type.Troop);
            // Hidden and inactive until an attack or an opponent-targeting power needs a target;
            // it also clears selected_battler.
            hide_target_enemy_window();

            help_window = new Window_BattleHelp();
            help_window.visible = false;

            skill_window = new Window_Skill(0, 56, 544, 232, null);
            // The skill and item windows share the battle help window.
            skill_window.help_window = help_window;
            skill_window.visible = false;
            skill_window.active = false;

            item_window = new Window_Item(0, 56, 544, 232);
            item_window.help_window = help_window;
            item_window.visible = false;
            item_window.active = false;

            // Built with the shortest guard chosen; update_actor_command sets it up again each
            // time the guard command is picked.
            guard_window = new Window_Guard(GUARD_MIN, GUARD_MAX, GUARD_MIN);
            guard_window.setXY(0, 224);
            guard_window.visible = false;
            guard_window.active = false;

            message_window = new Window_BattleMessage();
            message_window.visible = false;

            victorymessage_window = new Window_VictoryMessage();
            victorymessage_window.visible = false;
            // The victory window is given the message window so it can drive it through the
            // victory modes.
            victory_window = new Window_Victory(victorymessage_window);
            victory_window.visible = false;
        }

        public override void terminate()
        {
            // The spriteset is disposed here rather than in battle_end, after the scene has been
            // popped.
            spriteset.dispose();
            base.terminate();
        }

        /// <summary>
        /// Left empty: the battle leaves only through battle_end, which pops the scene or pushes
        /// Scene_Gameover itself.
        /// </summary>
        protected override void returnScene()
        {
        }

        private List<Game_Battler> all_battlers
        {
            get
            {
                // Party members come first and troop members after them. next_battler keeps the
                // first battler found on a full tie, so on equal turn and initiative an actor goes
                // before an enemy.
                List<Game_Battler> battlers = Globals.game_party.members();
                battlers.AddRange(Globals.game_troop.members());
                return battlers;
            }
        }

        #region Frame

        public void wait(int duration)
        {
            // Waits add up: two calls of 30 in the same frame hold the phases for 60 frames.
            wait_count += duration;
        }

        public override void Update()
        {
            // Time in battle is counted before the pause check, so paused frames are counted too.
            Globals.game_party.stats.time_spent_in_battle += (long)Globals.ElapsedGameTime.TotalMilliseconds;
            base.Update();
            // base.Update decides whether the game is paused this frame; if it is, nothing of the
            // battle updates.
            if (paused_this_frame)
            {
                return;
            }
            update_basic();
            if (wait_count > 0)
            {
                wait_count--;
                return;
            }
            // A phase never advances while a battle animation plays or a game message is shown, so
            // damage, collapses and troop event messages finish first.
            if (spriteset.animation || Globals.game_message.visible)
            {
                return;
            }
            switch (phase)
            {
                case Phase.Start:
                    // Each enemy's name is logged once as the battle opens, then the scene waits
                    // 30 frames before the first turn.
                    foreach (string name in Globals.game_troop.enemy_names)
                    {
                        Globals.game_battlelog.AddLine(string.Format(Vocab.Emerge, name));
                    }
                    wait(30);
                    phase = Phase.NextTurn;
                    break;
                case Phase.NextTurn:
                    // The phases below each run once per frame; the methods they call set the next
                    // phase themselves.
                    next_turn();
                    break;
                case Phase.Input:
                    update_input();
                    break;
                case Phase.Action:
                    execute_action();
                    break;
                case Phase.AfterAction:
                    end_action();
                    break;
                case Phase.Victory:
                    update_victory();
                    break;
                case Phase.Ending:
                    // end_result holds 1 or 2 here; victory reaches battle_end through
                    // next_victory_mode instead. battle_end sets Phase.End, which has no case in
                    // this switch, so the battle does nothing more.
                    battle_end(end_result);
                    break;
            }
        }

        /// <summary>The sprites, the battle map, the troop's screen and events, and the windows that show the battle.</summary>
        private void update_basic()
        {
            // The spriteset gets the acting battler and the battler under the target cursor, which
            // the pointer follows.
            spriteset.update(active_battler, selected_battler);
            Globals.game_troop.update();
            Globals.game_party.Update();
            Globals.game_troop.Update();
            // The log is only updated outside the Input phase and only when it is visible.
            if (phase != Phase.Input && log_window.visible)
            {
                log_window.Update();
            }
            // While the status window is active, update_target_actor updates it, so it is not
            // updated twice in one frame.
            if (!status_window.active)
            {
                status_window.Update();
            }
            message_window.Update();
            // The battle message window is shown exactly while a game message is open, so troop
            // events can show text during the battle.
            message_window.visible = Globals.game_message.visible;
        }

        #endregion

        #region Turns

        /// <summary>The battler whose turn comes first: the lowest turn, the higher initiative on a tie.</summary>
        internal Game_Battler next_battler()
        {
            Game_Battler next = null;
            foreach (Game_Battler battler in all_battlers)
            {
                // Battlers that do not exist (dead or hidden) never get a turn.
                if (!battler.exist)
                {
                    continue;
                }
                // Example: turns 4, 3 and 3 with initiatives 10, 7 and 9 choose the battler at
                // turn 3 with initiative 9. The strict comparisons keep the earlier battler on a
                // full tie.
                if (next == null || battler.turn < next.turn || (battler.turn == next.turn && battler.ini > next.ini))
                {
                    next = battler;
                }
            }
            return next;
        }

        private void next_turn()
        {
            // Victory and defeat are checked before each turn, so a knockout during the last
            // action ends the battle before anyone else acts.
            if (judge_win_loss())
            {
                return;
            }
            // A running troop event holds the turn; the battle goes on once the interpreter stops.
            if (process_battle_event())
            {
                return;
            }
            active_battler = next_battler();
            // The clock catches up with the chosen battler's turn one step at a time. Example:
            // clock 4 and turn 7 call turn_passed three times, and the clock ends at 7.
            while (clock < active_battler.turn)
            {
                clock++;
                turn_passed();
            }
            Game_Battler battler = active_battler;
            // A guard lasts until its battler's next turn starts, so it covers every action taken
            // in between.
            battler.guarding = false;
            battler.action.clear();
            // States that wear off are removed, and shown, before slip damage is dealt for the
            // turn.
            battler.remove_states_auto();
            spriteset.display_removed_states(battler);
            battler.slip_damage_effect();
            // A battler that cannot move loses one turn: its turn goes up by 1 with no action, the
            // phase stays NextTurn, and the next frame picks the next battler again.
            if (!battler.movable)
            {
                spriteset.display_remained_states(battler);
                battler.turn += 1;
                active_battler = null;
                return;
            }
            // Only a party member that can take input and is not on auto battle, berserk or
            // confused waits for the player; every other battler picks its own action.
            if (battler is Game_Actor && battler.inputable && !battler.auto_battle && !battler.berserker && !battler.confusion)
            {
                start_actor_command(battler);
                return;
            }
            battler.make_action();
            battler.action.prepare();
            // An action that cannot be carried out after prepare becomes a plain attack on a
            // random target.
            if (!battler.action.valid)
            {
                battler.action.set_attack();
                battler.action.decide_random_target();
            }
            phase = Phase.Action;
        }

        /// <summary>A turn of the troop is over: its events turn, and the party's knocked out count it.</summary>
        private void turn_passed()
        {
            Globals.game_troop.increase_turn();
            List<Game_Battler> members = Globals.game_party.members();
            for (int i = 0; i < members.Count; i++)
            {
                // The cast holds because members() of the party lists actors; index i lines up
                // with ko_turns, which was sized from the same list at the start.
                Game_Actor actor = (Game_Actor)members[i];
                actor.stats.total_turns++;
                // Only actors knocked out when a turn passes count it, both in their lasting stats
                // and in this battle's ko_turns.
                if (actor.dead)
                {
                    actor.stats.ko_turns++;
                    ko_turns[i]++;
                }
            }
        }

        /// <summary>Runs the troop's battle event whose conditions are met; true while it runs.</summary>
        private bool process_battle_event()
        {
            // setup_battle_event is called each time a turn is about to start, and the running
            // interpreter is then updated by next_turn on each frame until it stops.
            Globals.game_troop.setup_battle_event();
            if (!Globals.game_troop.interpreter.running())
            {
                return false;
            }
            Globals.game_troop.interpreter.update();
            return true;
        }

        /// <summary>The whole party knocked out is defeat, the whole troop victory.</summary>
        internal bool judge_win_loss()
        {
            // Defeat is checked first, so if both sides fall together the battle is lost.
            if (Globals.game_party.all_dead)
            {
                process_defeat();
                return true;
            }
            if (Globals.game_troop.all_dead)
            {
                process_victory();
                return true;
            }
            return false;
        }

        public void on_battler_death(Game_Battler battler)
        {
            if (battler is Game_Enemy)
            {
                // Only enemies collapse; an actor that falls keeps its sprite. Either side loses
                // its guard.
                battler.sprite.Collapse();
            }
            battler.guarding = false;
        }

        public void on_battler_resurrection(Game_Battler battler)
        {
            // a battler back on its feet takes its next turn from now on
            battler.turn = Math.Max(battler.turn, clock + 1);
        }

        #endregion

        #region Actor commands

        private void start_actor_command(Game_Battler actor)
        {
            // Phase Input makes update_input route each frame to whichever window is active.
            phase = Phase.Input;
            spriteset.show_pointer = true;
            selected_battler = null;
            actor_command_window.setup(actor);
            actor_command_window.visible = true;
            actor_command_window.active = true;
            // The status window highlights the acting actor; end_action puts it back to -1.
            status_window.index = actor.index;
            help_window.set_battler(actor);
            help_window.visible = true;
            // The log is hidden while the actor chooses, and end_input shows it again.
            log_window.visible = false;
        }

        private void update_input()
        {
            // Only the first active window in this chain is updated each frame, so the handlers
            // must deactivate one window before activating the next.
            if (party_command_window.active)
            {
                party_command_window.Update();
                update_party_command();
            }
            else if (actor_command_window.active)
            {
                actor_command_window.Update();
                update_actor_command();
            }
            else if (target_enemy_window.active)
            {
                target_enemy_window.Update();
                update_target_enemy();
            }
            else if (status_window.active)
            {
                update_target_actor();
            }
            else if (skill_window.active)
            {
                skill_window.Update();
                update_skill_selection();
            }
            else if (item_window.active)
            {
                item_window.Update();
                update_item_selection();
            }
            else if (guard_window.active)
            {
                guard_window.Update();
                update_guard_selection();
            }
        }

        private static bool accepted
        {
            // A click or a stored delayed accept both count. Each handler clears delayedAccept
            // once it acts on it, so one press is never taken twice.
            get { return Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept; }
        }

        private void update_party_command()
        {
            // Backing out of the party command returns to the actor command instead of leaving the
            // input phase.
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                party_command_window.active = false;
                party_command_window.visible = false;
                actor_command_window.visible = true;
                actor_command_window.active = true;
                return;
            }
            if (!accepted)
            {
                return;
            }
            Globals.Input.delayedAccept = false;
            // Entry 0 goes back to the actor command; every other entry tries to escape. A refused
            // escape leaves this window open.
            if (party_command_window.index == 0)
            {
                Globals.Sound.play_decision();
                party_command_window.active = false;
                party_command_window.visible = false;
                actor_command_window.visible = true;
                actor_command_window.active = true;
            }
            else
            {
                command_escape();
            }
        }

        private void update_actor_command()
        {
            // Backing out of the actor command opens the party command with its cursor on the
            // first entry.
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                actor_command_window.active = false;
                actor_command_window.visible = false;
                party_command_window.index = 0;
                party_command_window.visible = true;
                party_command_window.active = true;
                return;
            }
            if (!accepted)
            {
                return;
            }
            Globals.Input.delayedAccept = false;
            Globals.Sound.play_decision();
            // The actor command is deactivated but left visible so it shows behind the next
            // window; end_input and back_to_actor_command set it again.
            actor_command_window.active = false;
            // Entries in order: 0 attack, 1 skill, 2 guard, 3 item. Attack goes straight to
            // picking an enemy; the others open their own window.
            switch (actor_command_window.index)
            {
                case 0:
                    active_battler.action.set_attack();
                    start_target_enemy_selection(actor_command_window);
                    break;
                case 1:
                    skill_window.index = 0;
                    skill_window.setup(active_battler);
                    skill_window.visible = true;
                    skill_window.active = true;
                    log_window.visible = false;
                    break;
                case 2:
                    // The guard window starts again at the shortest guard each time the command is
                    // picked.
                    guard_window.setup(GUARD_MIN, GUARD_MAX, GUARD_MIN);
                    guard_window.visible = true;
                    guard_window.active = true;
                    break;
                case 3:
                    item_window.refresh();
                    item_window.visible = true;
                    item_window.active = true;
                    log_window.visible = false;
                    break;
            }
        }

        private void update_skill_selection()
        {
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                back_to_actor_command(skill_window);
                return;
            }
            if (!accepted)
            {
                return;
            }
            Globals.Input.delayedAccept = false;
            Skill skill = skill_window.skill;
            // A skill that cannot be used is refused with the buzzer, and the skill window stays
            // open.
            if (!active_battler.skill_can_use(skill))
            {
                Globals.Sound.play_buzzer();
                return;
            }
            Globals.Sound.play_decision();
            // The last skill is recorded before the action is set, as soon as the choice is
            // accepted, even if the player then backs out of the target selection.
            active_battler.last_skill_id = skill.id;
            active_battler.action.set_skill(skill.id);
            skill_window.active = false;
            skill_window.visible = false;
            determine_object(skill, skill_window);
        }

        private void update_item_selection()
        {
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                back_to_actor_command(item_window);
                return;
            }
            if (!accepted)
            {
                return;
            }
            Globals.Input.delayedAccept = false;
            Item item = item_window.item as Item;
            // As for skills, an item the party cannot use is refused with the buzzer and the
            // window stays open.
            if (!Globals.game_party.item_can_use(item))
            {
                Globals.Sound.play_buzzer();
                return;
            }
            Globals.Sound.play_decision();
            Globals.game_party.last_item_id = item.id;
            active_battler.action.set_item(item.id);
            item_window.active = false;
            item_window.visible = false;
            determine_object(item, item_window);
        }

        /// <summary>A power or an item: its target is chosen when it has one to choose, else it acts.</summary>
        private void determine_object(UsableItem obj, Window_Selectable from)
        {
            // A power or item that needs no chosen target ends the input at once.
            if (!obj.need_selection)
            {
                end_input();
            }
            else if (obj.for_opponent)
            {
                start_target_enemy_selection(from);
            }
            else
            {
                // Friendly powers and items target the party through the status window;
                // for_dead_friend limits the choice to knocked out members.
                start_target_actor_selection(from, obj.for_dead_friend);
            }
        }

        private void update_guard_selection()
        {
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                back_to_actor_command(guard_window);
                return;
            }
            if (!accepted)
            {
                return;
            }
            Globals.Input.delayedAccept = false;
            Globals.Sound.play_decision();
            // Only the guard is set here; end_action reads its length from guard_window.duration,
            // so the window must keep its value until that action is over.
            active_battler.action.set_guard();
            guard_window.active = false;
            guard_window.visible = false;
            end_input();
        }

        private void back_to_actor_command(Window window)
        {
            window.active = false;
            window.visible = false;
            help_window.set_battler(active_battler);
            // The log stays hidden because the actor is back to choosing a command.
            log_window.visible = false;
            actor_command_window.visible = true;
            actor_command_window.active = true;
        }

        private void start_target_enemy_selection(Window_Selectable from)
        {
            target_from = from;
            // A snapshot of the enemies that exist now; enemies that fall later are not removed
            // from it during this selection.
            target_enemies = Globals.game_troop.members().Where(e => e.exist).Cast<Game_Enemy>().ToList();
            target_enemy_window.initialize(Unit_Type.Troop);
            target_enemy_window.setXY(128, 288);
            // z 110 and full back opacity put the target window in front of the status window at
            // the same place.
            target_enemy_window.z = 110;
            target_enemy_window.back_opacity = 255;
            target_enemy_window.index = 0;
            target_enemy_window.visible = true;
            target_enemy_window.active = true;
            help_window.visible = true;
        }

        private void hide_target_enemy_window()
        {
            target_enemy_window.visible = false;
            target_enemy_window.active = false;
            selected_battler = null;
        }

        private void update_target_enemy()
        {
            // selected_battler follows the cursor on each frame, before any key is checked, so the
            // help window and the pointer show the enemy under it.
            selected_battler = target_enemies[target_enemy_window.index];
            help_window.set_battler(selected_battler);
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                hide_target_enemy_window();
                back_from_target();
                return;
            }
            if (!accepted)
            {
                return;
            }
            Globals.Input.delayedAccept = false;
            Globals.Sound.play_decision();
            // The target is stored as the enemy's index in the troop, not its position in
            // target_enemies.
            active_battler.action.target_index = selected_battler.index;
            hide_target_enemy_window();
            end_input();
        }

        private void start_target_actor_selection(Window_Selectable from, bool only_dead)
        {
            target_from = from;
            status_window.only_dead = only_dead;
            status_window.targeting = true;
            status_window.index = 0;
            status_window.active = true;
            help_window.visible = true;
        }

        private void update_target_actor()
        {
            status_window.Update();
            // The status window's index is taken directly as a position in the party's members.
            selected_battler = Globals.game_party.members()[status_window.index];
            help_window.set_battler(selected_battler);
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                end_target_actor_selection();
                back_from_target();
                return;
            }
            if (!accepted)
            {
                return;
            }
            Globals.Input.delayedAccept = false;
            Globals.Sound.play_decision();
            // For friendly targets, the status index is the target index itself.
            active_battler.action.target_index = status_window.index;
            end_target_actor_selection();
            end_input();
        }

        private void end_target_actor_selection()
        {
            status_window.active = false;
            status_window.targeting = false;
            status_window.only_dead = false;
            // The status window goes back to highlighting the acting actor.
            status_window.index = active_battler.index;
            selected_battler = null;
        }

        private void back_from_target()
        {
            // An attack came from the actor command, so the full command screen is restored; a
            // skill or item target returns to its list, which was hidden when the choice was
            // accepted.
            if (target_from == actor_command_window)
            {
                back_to_actor_command(target_from);
            }
            else
            {
                target_from.visible = true;
                target_from.active = true;
            }
        }

        /// <summary>The actor's action is chosen: it acts.</summary>
        private void end_input()
        {
            // The input windows close, the log comes back, and the next frame runs the chosen
            // action.
            actor_command_window.visible = false;
            help_window.visible = false;
            log_window.visible = true;
            spriteset.show_pointer = false;
            phase = Phase.Action;
        }

        /// <summary>
        /// The party command's escape: refused when the troop cannot be escaped (an event battle that forbids it),
        /// else it succeeds by the escape ratio (the troop's agility against the party's), which grows with each failure.
        /// </summary>
        internal bool command_escape()
        {
            // A refused escape returns false and changes nothing, so the party command stays
            // active.
            if (!Globals.game_troop.can_escape)
            {
                Globals.Sound.play_buzzer();
                return false;
            }
            Globals.Sound.play_decision();
            party_command_window.active = false;
            party_command_window.visible = false;
            help_window.visible = false;
            log_window.visible = true;
            spriteset.show_pointer = false;
            Globals.game_battlelog.AddLine(string.Format(Vocab.EscapeStart, Globals.game_party.name));
            wait(30);
            // Example: with escape_ratio 50, a draw from 0 to 49 escapes, 50 to 99 fails.
            if (Globals.rangen.Next(100) < escape_ratio)
            {
                Globals.Sound.play_escape();
                Globals.game_party.stats.battles_fled++;
                foreach (Game_Battler actor in Globals.game_party.existing_members)
                {
                    spriteset.battler_do_animation(actor, "Escape");
                }
                end_result = 1;
                // The battle ends only after the escape animations and the 30 frame wait, because
                // Update holds the phases until both are over.
                phase = Phase.Ending;
            }
            else
            {
                // Each failed attempt adds 10 to the chance for the rest of this battle.
                escape_ratio += 10;
                Globals.game_battlelog.AddLine(Vocab.EscapeFailure);
                wait(30);
                // A failed escape costs the acting actor its turn: the action is cleared and
                // end_action runs as for any other action.
                active_battler.action.clear();
                phase = Phase.AfterAction;
            }
            return true;
        }

        #endregion

        #region Actions

        private void execute_action()
        {
            Game_BattleAction action = active_battler.action;
            // Attack and guard are checked first; a skill or an item runs only if it is still
            // valid, else the battler is logged as waiting.
            if (action.attack)
            {
                execute_action_attack();
            }
            else if (action.guard)
            {
                execute_action_guard();
            }
            else if (action.isSkill && action.valid)
            {
                execute_action_skill();
            }
            else if (action.isItem && action.valid)
            {
                execute_action_item();
            }
            else
            {
                Globals.game_battlelog.AddLine(string.Format(Vocab.DoWait, active_battler.loc_name));
                wait(20);
            }
            // Every action, even a wait, goes through end_action on a later frame, after its waits
            // and animations are over.
            phase = Phase.AfterAction;
        }

        private void execute_action_attack()
        {
            Game_BattleAction action = active_battler.action;
            List<Game_Battler> targets = action.make_targets();
            spriteset.display_targeting_message(active_battler, null);
            if (active_battler is Game_Actor)
            {
                ((Game_Actor)active_battler).stats.attacks_performed++;
            }
            AnimationType type = AnimationType.Attack;
            // Actors use their first weapon slot and enemies their one weapon; with no weapon the
            // plain Attack animation is used.
            Weapon weapon = active_battler is Game_Actor ? ((Game_Actor)active_battler).weapons[0] : ((Game_Enemy)active_battler).weapon;
            if (weapon != null)
            {
                type = weapon.animation_type;
            }
            // The effects are put on the sprite before the animation starts, so the animation can
            // deal them as it plays.
            set_action_effects(targets, null);
            spriteset.display_animation(targets, -1, active_battler.sprite.weapon_icon_index, animation_type(type));
            // If no animation started, the effects are dealt here at once.
            apply_effects_without_animation();
        }

        private void execute_action_guard()
        {
            Globals.game_battlelog.AddLine(string.Format(Vocab.DoGuard, active_battler.loc_name));
            // The guard lasts until this battler's next turn begins or it is knocked out.
            active_battler.guarding = true;
            if (active_battler is Game_Actor)
            {
                ((Game_Actor)active_battler).stats.guards_performed++;
            }
            // The guard animation is played with no targets.
            spriteset.display_animation(new List<Game_Battler>(), 0, AnimationType.Guard);
            wait(20);
        }

        private void execute_action_skill()
        {
            Skill skill = active_battler.action.skill;
            List<Game_Battler> targets = active_battler.action.make_targets();
            spriteset.display_targeting_message(active_battler, skill);
            // The cost is taken before the effects are dealt, and the actor's statistics count the
            // same amount.
            int mp_cost = active_battler.calc_mp_cost(skill);
            active_battler.mp -= mp_cost;
            if (active_battler is Game_Actor)
            {
                ((Game_Actor)active_battler).stats.skills_used++;
                ((Game_Actor)active_battler).stats.mp_spent += mp_cost;
            }
            Globals.Sound.play_use_skill();
            set_action_effects(targets, skill);
            spriteset.display_animation(targets, skill.animation_id, skill.icon_index, animation_type(skill.animation_type));
            apply_effects_without_animation();
            // Only a positive id is stored, in game_temp, where code outside this scene can pick
            // up the common event.
            if (skill.common_event_id > 0)
            {
                Globals.game_temp.common_event_id = skill.common_event_id;
            }
        }

        private void execute_action_item()
        {
            Item item = active_battler.action.item;
            List<Game_Battler> targets = active_battler.action.make_targets();
            Globals.game_battlelog.AddLine(string.Format(Vocab.UseItem, active_battler.loc_name, item.loc_name));
            // The item is used up before its effects are dealt.
            Globals.game_party.consume_item(item);
            if (active_battler is Game_Actor)
            {
                ((Game_Actor)active_battler).stats.items_used++;
            }
            Globals.Sound.play_use_item();
            set_action_effects(targets, item);
            spriteset.display_animation(targets, item.animation_id, item.icon_index, animation_type(item.animation_type));
            apply_effects_without_animation();
            if (item.common_event_id > 0)
            {
                Globals.game_temp.common_event_id = item.common_event_id;
            }
        }

        /// <summary>
        /// The animation of a kind as Spriteset_Battle shows it: a spell is cast (StandardCast), a thrown object is
        /// thrown (StandardItem), a custom one goes by the power's name.
        /// </summary>
        private static AnimationType animation_type(AnimationType type)
        {
            // Spell becomes Standard, Throw becomes Item, Custom becomes None; every other kind
            // passes through unchanged.
            switch (type)
            {
                case AnimationType.Spell:
                    return AnimationType.Standard;
                case AnimationType.Throw:
                    return AnimationType.Item;
                case AnimationType.Custom:
                    return AnimationType.None;
                default:
                    return type;
            }
        }

        /// <summary>
        /// The effects the active battler's animation deals: the first part (hit or evaded) on all targets, then
        /// the damage on each target and what it shows.
        /// </summary>
        private void set_action_effects(List<Game_Battler> targets, UsableItem obj)
        {
            Sprite_BattleCharacter sprite = active_battler.sprite;
            // obj null means a normal attack, else a skill or an item; the same value picks the
            // effect methods below.
            sprite.setup_animation(obj);
            // Part one is a single delegate that handles every target in one call.
            sprite.action1EffectsProc = delegate(Game_Battler user)
            {
                foreach (Game_Battler target in targets)
                {
                    if (obj == null)
                        target.attack_effect_part1(user);
                    else if (obj is Skill)
                        target.skill_effect_part1(user, (Skill)obj);
                    else
                        target.item_effect_part1(user, (Item)obj);
                }
            };
            // Part two gets a new list each time, one delegate per target, so each target's damage
            // can be dealt and shown on its own.
            sprite.action2EffectsProc = new List<dealDamageDelegate>();
            foreach (Game_Battler target in targets)
            {
                // Each delegate keeps its own copy of the target, so every delegate deals its
                // damage to a different battler.
                Game_Battler t = target;
                sprite.action2EffectsProc.Add(delegate(Game_Battler user)
                {
                    if (obj == null)
                        t.attack_effect_part2(user);
                    else if (obj is Skill)
                        t.skill_effect_part2(user, (Skill)obj);
                    else
                        t.item_effect_part2(user, (Item)obj);
                    spriteset.display_action_effects(t, obj);
                });
            }
        }

        /// <summary>An action whose animation did not start deals its effects at once.</summary>
        private void apply_effects_without_animation()
        {
            Sprite_BattleCharacter sprite = active_battler.sprite;
            // While the sprite animates, the effects stay on it for the animation to deal; only
            // when nothing started are they dealt here.
            if (sprite.isAnimation)
            {
                return;
            }
            if (sprite.action1EffectsProc != null)
            {
                sprite.action1EffectsProc(active_battler);
            }
            foreach (dealDamageDelegate effect in sprite.action2EffectsProc)
            {
                effect(active_battler);
            }
            // The effects are cleared once dealt, so they cannot be dealt a second time.
            sprite.action1EffectsProc = null;
            sprite.action2EffectsProc = new List<dealDamageDelegate>();
        }

        /// <summary>The action is over: its cost in turns (a guard lasts the turns chosen).</summary>
        private void end_action()
        {
            Game_Battler battler = active_battler;
            Game_BattleAction action = battler.action;
            // Attacks, guards and waits have speed 0, skills and items their own speed.
            int speed = 0;
            if (action.isSkill)
            {
                speed = action.skill.speed;
            }
            else if (action.isItem)
            {
                speed = action.item.speed;
            }
            // Only an actor's guard lasts the turns chosen in guard_window; an enemy's guard costs
            // turns by the speed rule below.
            if (action.guard && battler is Game_Actor)
            {
                battler.turn += guard_window.duration;
            }
            else
            {
                // Every action costs at least one turn. Example: speed 5 and turn reduction 2 add
                // 3; speed 0 with no reduction adds 1.
                battler.turn += Math.Max(speed - battler.turn_red, 1);
            }
            battler.action.clear();
            active_battler = null;
            // status_window.index -1 clears the highlight until the next actor's input.
            status_window.index = -1;
            phase = Phase.NextTurn;
        }

        #endregion

        #region End of the battle

        private void process_victory()
        {
            // Phase Victory makes update_victory run on each frame after the 50 frame wait below.
            phase = Phase.Victory;
            active_battler = null;
            Globals.Sound.stop_BGM();
            if (Globals.game_system.battle_end_me != null)
            {
                Globals.game_system.battle_end_me.play();
            }
            Globals.game_battlelog.AddLine(string.Format(Vocab.Victory, Globals.game_party.name));
            Globals.game_party.stats.battles_won++;
            int[] exp = Globals.game_party.make_exp();
            int[] ko_percent = new int[exp.Length];
            for (int i = 0; i < exp.Length; i++)
            {
                // Example: knocked out for 3 of 10 troop turns gives 100 - 300/10 = 70, so 200
                // experience becomes 140. Max(turn_count, 1) keeps the divisor at least 1.
                ko_percent[i] = 100 - 100 * ko_turns[i] / Math.Max(Globals.game_troop.turn_count, 1);
                exp[i] = exp[i] * ko_percent[i] / 100;
            }
            // The experience each member earns, the knockout percentages, the troop's gold and its
            // drops are passed on together to the victory window.
            victory_window.Setup(exp, ko_percent, Globals.game_troop.gold_total, Globals.game_troop.make_drop_items());
            wait(50);
        }

        /// <summary>Window_Victory's modes one after another: experience, level up, gold and drops, side quests.</summary>
        private void update_victory()
        {
            // On the first frame the log and status windows give way to the victory windows, and
            // the first mode starts.
            if (!victory_window.visible)
            {
                log_window.visible = false;
                status_window.visible = false;
                victory_window.visible = true;
                victorymessage_window.visible = true;
                next_victory_mode();
                return;
            }
            victory_window.Update();
            // The victory window decides when its mode is done; nothing moves on until then.
            if (!victory_window.readyForNextMode)
            {
                return;
            }
            next_victory_mode();
        }

        private void next_victory_mode()
        {
            int state = victory_window.battle_state + 1;
            // Mode 4 is skipped when there is no side quest to show, so the battle ends after mode
            // 3.
            if (state == 4 && victory_window.sidequests_to_show.Count == 0)
            {
                state = 5;
            }
            if (state > 4)
            {
                // Victory ends the battle straight from here, with result 0.
                battle_end(0);
                return;
            }
            victory_window.battle_state = state;
            victory_window.readyForNextMode = false;
            // A random member of the party speaks the line for each mode; the message tables are
            // indexed by actor_id - 1.
            Game_Actor speaker = Globals.game_party.actor(Globals.rangen.Next(Globals.game_party.actors.Count));
            victorymessage_window.actor = speaker;
            // Mode 2 sets no new text, so the line from mode 1 stays.
            switch (state)
            {
                case 1:
                    victorymessage_window.text = Vocab.VictoryExperience[speaker.actor_id - 1];
                    break;
                case 3:
                    victorymessage_window.text = Vocab.VictoryItems[speaker.actor_id - 1];
                    break;
                case 4:
                    victorymessage_window.text = Vocab.VictoryQuests[speaker.actor_id - 1];
                    break;
            }
        }

        private void process_defeat()
        {
            Globals.game_battlelog.AddLine(string.Format(Vocab.Defeat, Globals.game_party.name));
            active_battler = null;
            wait(60);
            // Phase Ending runs battle_end with result 2 after the 60 frame wait.
            end_result = 2;
            phase = Phase.Ending;
        }

        /// <summary>
        /// The battle's end: 0 victory, 1 escape, 2 defeat. A defeat the troop cannot lose is the game's end;
        /// otherwise the party recovers, the event that started the battle goes on by the result, and the map comes back.
        /// </summary>
        private void battle_end(int result)
        {
            // Phase.End has no case in Update, so nothing more runs in this scene once battle_end
            // is called.
            phase = Phase.End;
            // A lost battle the troop does not allow to be lost clears the whole scene stack and
            // opens Scene_Gameover; recovery, the callback and the map music are skipped.
            if (result == 2 && !Globals.game_troop.can_lose)
            {
                Globals.game_temp.in_battle = false;
                Globals.game_temp.battle_proc = null;
                Globals.clear_stack();
                Globals.scene_stack_push(new Scene_Gameover());
                return;
            }
            // The party recovers according to the result, and the troop is cleared for the next
            // battle.
            Globals.game_party.battle_recovery(result);
            Globals.game_troop.clear();
            if (Globals.game_temp.battle_proc != null)
            {
                // The callback gets the result once and is then removed, so it cannot run again.
                Globals.game_temp.battle_proc(result);
                Globals.game_temp.battle_proc = null;
            }
            if (Globals.game_temp.map_bgm != null)
            {
                Globals.game_temp.map_bgm.play();
            }
            if (Globals.game_temp.map_bgs != null)
            {
                Globals.game_temp.map_bgs.play();
            }
            Globals.game_temp.in_battle = false;
            // Popping the battle returns to the scene below it, the map where the battle began.
            Globals.scene_stack_pop_last();
        }

        #endregion

        #region Drawing

        public override void pre_draw()
        {
            spriteset.pre_Draw();
        }

        public override void draw()
        {
            if (spriteset.has_parallax)
            {
                // The parallax is drawn before and outside the map sprite batch, so it lies behind
                // it.
                spriteset.DrawParallax(false);
            }
            // FrontToBack sorts the battle's sprites by their layer depth.
            Globals.SpriteBatchBegin(DrawContext.Map, SpriteSortMode.FrontToBack);
            spriteset.Draw();
            Globals.SpriteBatch.End();
            if (spriteset.hasMessages)
            {
                // The messages go in a second batch, drawn after the battle, in the order they are
                // drawn.
                Globals.SpriteBatchBegin(DrawContext.Map, SpriteSortMode.Deferred);
                spriteset.DrawMessages();
                Globals.SpriteBatch.End();
            }
        }

        #endregion
    }
}
