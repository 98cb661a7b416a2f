/*
 * Models the enemy side of a battle. setup clears all state, builds one Game_Enemy per troop
 * member that has enemy data, and letters duplicate names. setup_battle_event then starts troop
 * pages, gated by conditions_met and by event_flags, and increase_turn resets part of those flags
 * each turn. Experience, gold and drops are totaled from the base unit's dead_members; hidden
 * enemies are left out of experience and gold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RPG;

namespace ProjectOne
{
    public class Game_Troop : Game_Unit
    {
        internal Game_Screen screen;
        internal Game_Interpreter interpreter;
        /// <summary>
        /// Records pages that have already started. A true entry blocks that page in conditions_met
        /// until increase_turn or clear resets it.
        /// </summary>
        internal SDictionary<Page, bool> event_flags;
        public int turn_count;
        public int name_counts;
        public bool can_escape     ;
        public bool can_lose       ;
        public bool preemptive     ;
        public bool surprise       ;
        public bool turn_ending    ;
        internal Game_Battler forcing_battler   ;
        internal List<Game_Enemy> enemies;

        /// <summary>
        /// Counts how many enemies of each original_name have received a letter. It persists
        /// between make_unique_names calls until clear runs.
        /// </summary>
        private SDictionary<string, int> names_count;
        private int troop_id;

        public override Side side {get { return Side.Right;}}
        
        public Game_Troop()
        {
            this.initialize();
        }

        public override void initialize()
        {
            base.initialize();
            this.screen = new Game_Screen();
            this.interpreter = new Game_Interpreter();
            this.event_flags = new SDictionary<Page, bool>();
            this.enemies = new List<Game_Enemy>();
            this.clear();
        }


        public override Game_Battler member(int index)
        {
            return this.enemies[index];
        }
        /// <summary>
        /// Enemies come first, so an index below the enemy count means the same enemy here as in
        /// member(index) and in the enemy_index used by conditions_met. Base members follow them.
        /// </summary>
        public override List<Game_Battler> members()
        {
            List<Game_Battler> list = this.enemies.Select(e => (Game_Battler)e).ToList();
            list.AddRange(base.members());
            return list;
        }
        internal override System.Collections.Generic.List<Sprite_BattleCharacter> sprite_members()
        {
            System.Collections.Generic.List<Sprite_BattleCharacter> enlist = this.enemies.Select(e => e.sprite).ToList();
            enlist.AddRange(base.sprite_members());
            return enlist;
        }

        private string[] LETTER_TABLE = new string[] { " A", " B", " C", " D", " E", " F", " G", " H", " I", " J", " K", " L", " M", " N", " O", " P", " Q", " R", " S", " T", " U", " V", " W", " X", " Y", " Z" };

        public void clear()
        {
            this.screen.clear();
            this.interpreter.clear();
            this.event_flags.Clear();
            this.enemies = new List<Game_Enemy>();
            this.turn_count = 0;
            this.names_count = new SDictionary<string, int>();
            this.can_escape = false;
            this.can_lose = false;
            this.preemptive = false;
            this.surprise = false;
            this.turn_ending = false;
            this.forcing_battler = null;
        }

        /// <summary>
        /// troop_id is 1-based, so id 1 reads data_troops[0].
        /// </summary>
        public Troop troop { get { return Globals.data_troops[this.troop_id - 1]; } }

        public void setup(int troop_id)
        {
            this.clear();
            this.troop_id = troop_id;
            int j=0;
            // Members whose enemy data slot is null are skipped. enemies.Count is taken before
            // Add, so each enemy's index equals its position in enemies even when some members are
            // skipped.
            foreach (var ene in this.troop.members)
            {
                if (Globals.data_enemies[ene.enemy_id-1]!=null)
                {
                    Game_Enemy member = new Game_Enemy(enemies.Count, ene.enemy_id);
                    member.hidden = ene.hidden;
                    member.immortal = ene.immortal;
                    member.screen_x = ene.x;
                    member.screen_y = ene.y;
                    enemies.Add(member);
                    j++;
                }

            }
            this.make_unique_names();

        }
        /// <summary>
        /// Only existing members with an empty letter get one, so calling this again after setup
        /// letters just the new arrivals and continues the count. Example: three enemies named
        /// Slime get A, B and C, and a 27th would wrap back to A. The second pass marks every
        /// member whose name was lettered at least twice as plural, including members that already
        /// had a letter.
        /// </summary>
        public void make_unique_names()
        {
            foreach (Game_Enemy member in members())
            {
                if (member.exist && member.letter=="")
                {
                    int n = this.names_count.ContainsKey(member.original_name) ? this.names_count[member.original_name] : 0;
                    member.letter = LETTER_TABLE[n % LETTER_TABLE.Length];
                    this.names_count[member.original_name] = n + 1;
                }
            }
            foreach (Game_Enemy member in members())
            {
                if (this.names_count.ContainsKey(member.original_name))
                {
                    int count = this.names_count[member.original_name];
                    if (count >= 2)
                    {
                        member.plural = true;
                    }
                }
            }
        }
        public void update()
        {
            this.screen.update();
        }
        public List<string> enemy_names
        {
            get
            {
                List<string> list = new List<string>();
                foreach (Game_Enemy member in this.members())
                {
                    if (member.exist && !list.Contains(member.original_name))
                    {
                        list.Add(member.original_name);
                    }
                }
                return list;

            }
           }

        
        /// <summary>
        /// Every enabled condition must hold. A page with no condition enabled never fires, and a
        /// page already flagged in event_flags is rejected before any test.
        /// </summary>
        public bool conditions_met(Page page)
        {
            Page.Condition co = page.condition;

            if (!co.turn_ending && !co.turn_valid && !co.enemy_valid && !co.actor_valid && !co.switch_valid)
                return false;

            if (this.event_flags.ContainsKey(page) && this.event_flags[page])
            {
                return false;
            }

            if (co.turn_ending && !this.turn_ending)
                return false;

            // With turn_b 0, the page needs exactly turn turn_a. Otherwise it matches turns from
            // turn_a onward that share turn_a's remainder modulo turn_b, and never turn 0.
            // Example: a 2 and b 3 give turns 2, 5, 8; a 0 and b 2 give 2, 4, 6.
            if (co.turn_valid)
            {
                int n = this.turn_count;
                int a = co.turn_a;
                int b = co.turn_b;
                if (b == 0 && n != a)
                    return false;
                if (b > 0 && ((n < 1) || (n < a) || (n % b != a % b)))
                    return false;
            }
            if (co.enemy_valid)
            {
                // ElementAtOrDefault yields null for an out-of-range index, which fails the
                // condition instead of throwing. The HP test passes when the HP percentage is at
                // most enemy_hp: 30 of 120 HP is 25 percent, which meets a limit of 50.
                Game_Enemy enemy = (Game_Enemy)Globals.game_troop.members().ElementAtOrDefault(co.enemy_index);
                if (enemy==null)
                    return false;
                if (enemy.hp * 100.0 / enemy.maxhp > co.enemy_hp)
                {
                    return false;
                }
            }
            if (co.actor_valid)
            {
                Game_Actor actor = Globals.game_actors[co.actor_id];
                if (actor == null)
                    return false;
                if (actor.hp * 100.0 / actor.maxhp > co.actor_hp)
                {
                    return false;
                }
            }
            if (co.switch_valid)
            {
                if (!Globals.game_switches[co.switch_id])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A running interpreter is never interrupted. A pending common event takes priority over
        /// troop pages, and its id is reset to 0 so it starts only once. Otherwise at most one
        /// page, the first whose conditions hold, starts per call. Pages with span at most 1 are
        /// flagged so they do not start again. increase_turn clears the flags of span 1 pages but
        /// not span 0 ones, and pages with a larger span are never flagged.
        /// </summary>
        public void setup_battle_event()
        {
            if (interpreter.running()) return;

            if (Globals.game_temp.common_event_id>0)
            {
                CommonEvent common_event = Globals.data_common_events[Globals.game_temp.common_event_id - 1];
                this.interpreter.setup(common_event.list);
                Globals.game_temp.common_event_id = 0;
                return;
            }
            foreach (var page in this.troop.pages)
            {
                if (this.conditions_met(page))
                {
                    this.interpreter.setup(page.list);
                    if (page.span <= 1)
                    {
                        this.event_flags[page] = true;
                    }
                    break;
                }
            }

        }

        /// <summary>
        /// Flags are reset before turn_count rises, so span 1 pages can fire again on the new turn.
        /// </summary>
        public void increase_turn()
        {
            foreach (var page in this.troop.pages)
            {
                if (page.span == 1)
                {
                    this.event_flags[page] = false;
                }
            }
            this.turn_count++;
        }
        public int exp_total
        {
            get
            {
                int exp = 0;
                foreach (Game_Enemy member in this.dead_members)
	            {
                    if (!member.hidden)
                        exp += member.exp;
	            }
                return exp;
            }
        }

        public int gold_total
        {
            get
            {
                int gold = 0;
                foreach (Game_Enemy member in this.dead_members)
                {
                    if (!member.hidden)
                        gold += member.gold;
                }
                return gold;
            }
        }

        public List<BaseItem> make_drop_items()
        {
            List<BaseItem> list = new List<BaseItem>();
            foreach (Game_Enemy enemy in this.dead_members)
            {
                // Each enemy has two drop slots, and kind 0 means no drop. A denominator of 0
                // always drops; otherwise the slot drops when rand.Next(denominator) returns 0,
                // for example one draw in four for denominator 4. Kinds 1, 2 and 3 pick an item,
                // weapon or armor by 1-based id, and any other kind adds nothing.
                foreach (var drop in new Enemy.DropItem[] { enemy.drop_item1, enemy.drop_item2 })
                {
                    if (drop.kind != 0)
                    {
                        if (drop.denominator == 0 || rand.Next(drop.denominator) == 0)
                        {
                            if (drop.kind == 1)
                            {
                                list.Add(Globals.data_items[drop.item_id-1]);//also subtract 1
                            }
                            else
                                if (drop.kind == 2)
                                {
                                    list.Add(Globals.data_weapons[drop.weapon_id - 1]);

                                }
                                else
                                    if (drop.kind == 3)
                                    {
                                        list.Add(Globals.data_armors[drop.armor_id - 1]);
                                    }
                        }
                    }
				         
                }
            }
            return list;
        }

        internal int resource_count(int p)
        {
            return 0;
        }


        public override int max_level
        {
            get
            {
                return 0;
            }
        }
    }
}
