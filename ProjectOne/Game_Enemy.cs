// Game_Enemy: an enemy of the troop in battle, a battler over an RPG.Enemy of the database
// (made by Game_Troop.setup, listed in Globals.game_troop).
using System;
using System.Collections.Generic;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// Stands for one enemy of the troop in battle. Most of its stats, rewards and resistances are
    /// read through enemy, which indexes Globals.data_enemies by enemy_id - 1, so transform only
    /// has to change enemy_id and refresh the name and graphics. Evasion and critical rate start
    /// from the database value plus a stored bonus. Each state's rate then scales that value, and
    /// each state's flat bonus is added, with clamping to -999..999 along the way. Damage from an
    /// actor whose action makes hate raises that actor's slot in hate and his hate_generated stat.
    /// make_action keeps the database actions whose conditions hold and whose skills are usable,
    /// then draws one by weighted rating and lets the action pick its target.
    /// </summary>
    public class Game_Enemy : Game_Battler
    {
        /// <summary>
        /// A 1-based id into Globals.data_enemies; the enemy property reads index enemy_id - 1.
        /// </summary>
        public int enemy_id;
        /// <summary>
        /// The database name taken at creation, or at a transform into a differently named enemy;
        /// name adds letter to it while plural is set.
        /// </summary>
        public string original_name;
        public string letter;
        public bool plural;
        /// <summary>How much this enemy hates each party member (by party index); smart_target aims at the most hated.</summary>
        public int[] hate;

        public Game_Enemy(int index, int enemy_id)
        {
            friendly_unit_type = Unit_Type.Troop;
            enemy_unit_type = Unit_Type.Party;
            isRightUnit = true;
            _index = index;
            // This is set before the reads of enemy that follow, since enemy resolves through this
            // id.
            this.enemy_id = enemy_id;
            original_name = enemy.name;
            letter = "";
            plural = false;
            battler_name = enemy.battler_name;
            battler_hue = enemy.battler_hue;
            // There is one hate slot per party member, counted at creation; add_hate indexes it by
            // the actor's party index.
            hate = new int[Globals.game_party.members().Count];
            skills_id = new List<int>();
            recover_all();
            // The maxima are cached only after recover_all has run.
            cached_maxhp = maxhp;
            cached_maxmp = maxmp;
        }

        /// <summary>
        /// The entry is looked up on every read rather than stored, so a change of enemy_id through
        /// transform switches every stat, reward and rank table at once.
        /// </summary>
        internal Enemy enemy { get { return Globals.data_enemies[enemy_id - 1]; } }

        internal override string name
        {
            // For example, an original_name of "Slime" with letter "B" and plural set gives
            // "SlimeB"; with plural false the letter is ignored.
            get { return plural ? original_name + letter : original_name; }
        }

        public override string loc_name
        {
            get { return plural ? enemy.loc_name + letter : enemy.loc_name; }
        }

        public override bool hiddenHp { get { return enemy.hiddenHp; } }

        internal override int base_maxhp { get { return enemy.maxhp; } }
        internal override int base_maxmp { get { return enemy.maxmp; } }
        internal override int base_atk { get { return enemy.atk; } }
        internal override int base_def { get { return enemy.def; } }
        internal override int base_spi { get { return enemy.spi; } }
        internal override int base_agi { get { return enemy.agi; } }

        internal override int eva
        {
            get
            {
                // Example: enemy.eva 10, eva_plus 0 and one state with eva_rate 50 and eva_plus 5
                // give 10 * 0.5 = 5, then 5 + 5 = 10. The (int) casts truncate at each clamp.
                double n = enemy.eva + eva_plus;
                foreach (State state in states)
                {
                    n *= (double)state.eva_rate / 100.0;
                    n = Math.Min(Math.Max((int)n, -999), 999);
                }
                foreach (State state in states) n += state.eva_plus;
                n = Math.Min(Math.Max((int)n, -999), 999);
                return (int)n;
            }
            set
            {
                // Setting a value stores its difference from the evasion computed now in eva_plus,
                // so the state effects still apply on top. For example, if eva reads 10 and is set
                // to 15, eva_plus grows by 5.
                eva_plus += (value - eva);
                eva_plus = Math.Min(Math.Max(eva_plus, -999), 999);
            }
        }

        internal override int cri
        {
            get
            {
                // The database critical rate counts only when has_critical is set; otherwise the
                // rate comes from cri_plus and the states alone.
                double n = (enemy.has_critical ? enemy.cri : 0) + cri_plus;
                foreach (State state in states)
                {
                    n *= (double)state.cri_rate / 100.0;
                    n = Math.Min(Math.Max((int)n, -999), 999);
                }
                foreach (State state in states) n += state.cri_plus;
                n = Math.Min(Math.Max((int)n, -999), 999);
                return (int)n;
            }
            set
            {
                // As with eva, the setter keeps the difference from the current computed rate in
                // cri_plus, clamped to -999..999.
                cri_plus += (value - cri);
                cri_plus = Math.Min(Math.Max(cri_plus, -999), 999);
            }
        }

        public override int retribution_factor { get { return enemy.retribution_factor; } }
        public override float syphon_factor { get { return enemy.syphon_factor; } }

        public int exp { get { return enemy.exp; } }
        public int gold { get { return enemy.gold; } }
        public Enemy.DropItem drop_item1 { get { return enemy.drop_item1; } }
        public Enemy.DropItem drop_item2 { get { return enemy.drop_item2; } }

        /// <summary>The weapon the enemy wields (its icon and attack animation), or null.</summary>
        internal Weapon weapon
        {
            // enemy.weapon is a 1-based weapon id, and 0 or below means the enemy has none.
            get { return enemy.weapon > 0 ? Globals.data_weapons[enemy.weapon - 1] : null; }
        }

        public override int element_rate(int element_id)
        {
            // Only the [element_id, 0, 0] entry of the rank table is read; the rank then picks a
            // percentage from the table below.
            int rank = enemy.element_ranks[element_id, 0, 0];
            // Ranks 1 to 6 give 200, 150, 100, 50, 0 and -100 percent, and rank 0 gives 0; rank 2,
            // for example, gives 150.
            int result = new int[7] { 0, 200, 150, 100, 50, 0, -100 }[rank];
            foreach (State state in states)
            {
                // Each state that holds the element halves the rate with integer division, so 150
                // under two such states gives 75, then 37.
                if (state.element_set.Contains(element_id))
                    result /= 2;
            }
            return result;
        }

        public override int state_probability(int state_id)
        {
            // A state marked nonresistance always lands at 100 whatever the enemy's rank.
            if (Globals.data_states[state_id - 1].nonresistance)
                return 100;
            int rank = enemy.state_ranks[state_id, 0, 0];
            // Ranks 1 to 6 give 100, 80, 60, 40, 20 and 0 percent.
            return new int[7] { 0, 100, 80, 60, 40, 20, 0 }[rank];
        }

        public void add_hate(int index, int amount)
        {
            // index is a party index, used both for the hate slot and for
            // Globals.game_party.actor(index).
            hate[index] += amount;
            Globals.game_party.actor(index).stats.hate_generated += amount;
        }

        /// <summary>Damage that a party member deals makes the enemy hate him, unless his action makes no hate.</summary>
        public override void execute_damage(Game_Battler user)
        {
            if (hp_damage > 0 && user is Game_Actor && !user.action.no_hate)
            {
                // The hate gained is the damage capped at hp as it reads before the base call. For
                // example, 50 damage to an enemy that has 30 HP adds 30.
                add_hate(user.index, Math.Min(hp_damage, hp));
            }
            base.execute_damage(user);
        }

        public override void perform_collapse()
        {
            // Only a dead enemy during battle sets collapse and plays the collapse sound.
            if (Globals.game_temp.in_battle && dead)
            {
                collapse = true;
                Globals.Sound.play_enemy_collapse();
            }
        }

        /// <summary>Turns the enemy into another one of the database (event command 336).</summary>
        public void transform(int enemy_id)
        {
            this.enemy_id = enemy_id;
            // Name, letter and plural are reset only when the new enemy's name differs, so a
            // transform into an enemy of the same name keeps its letter.
            if (enemy.name != original_name)
            {
                original_name = enemy.name;
                letter = "";
                plural = false;
            }
            battler_name = enemy.battler_name;
            battler_hue = enemy.battler_hue;
            // A new action is picked at once from the new enemy's action list.
            make_action();
        }

        /// <summary>Picks one of the enemy's actions whose conditions are met, by rating, and its target.</summary>
        public override void make_action()
        {
            // The action is cleared first, so an enemy that can't move, or that has no weighted
            // action, ends with an empty action.
            action.clear();
            if (!movable) return;
            List<Enemy.Action> available_actions = new List<Enemy.Action>();
            int rating_max = 0;
            foreach (Enemy.Action enemy_action in enemy.actions)
            {
                if (!conditions_met(enemy_action)) continue;
                // kind 1 is a skill action; a skill that skill_can_use rejects now drops that
                // action.
                if (enemy_action.kind == 1 && !skill_can_use(Globals.data_skills[enemy_action.skill_id - 1])) continue;
                available_actions.Add(enemy_action);
                rating_max = Math.Max(rating_max, enemy_action.rating);
            }
            int ratings_total = 0;
            // Only actions rated above rating_max - 3 can be picked, each weighted by rating -
            // rating_zero. With a best rating of 5, ratings 5, 4, 3 and 2 weigh 3, 2, 1 and 0.
            int rating_zero = rating_max - 3;
            foreach (Enemy.Action enemy_action in available_actions)
            {
                if (enemy_action.rating > rating_zero)
                    ratings_total += enemy_action.rating - rating_zero;
            }
            // With no weight at all, no action is chosen and the cleared action stays.
            if (ratings_total == 0) return;
            // value falls in 0..ratings_total - 1 and walks the list, losing each weight until it
            // lies inside one. With weights 3, 2, 1 and value 4, the first weight leaves 1, and 1
            // < 2 picks the second action.
            int value = rand.Next(ratings_total);
            foreach (Enemy.Action enemy_action in available_actions)
            {
                if (enemy_action.rating <= rating_zero) continue;
                if (value < enemy_action.rating - rating_zero)
                {
                    action.kind = enemy_action.kind;
                    action.basic = enemy_action.basic;
                    action.skill_id = enemy_action.skill_id;
                    // The target is chosen by the action itself from the picked enemy action.
                    action.decide_random_target(enemy_action);
                    return;
                }
                value -= enemy_action.rating - rating_zero;
            }
        }

        private bool conditions_met(Enemy.Action enemy_action)
        {
            switch (enemy_action.condition_type)
            {
                case 1: // turns
                    int n = Globals.game_troop.turn_count;
                    int a = enemy_action.condition_param1;
                    int b = enemy_action.condition_param2;
                    if (b == 0 && n != a) return false;
                    // With b at 0 the turn must equal a; otherwise the turn must be at least 1 and
                    // fall on a, a + b, a + 2b and so on. For example, a 2 and b 3 match turns 2,
                    // 5 and 8.
                    if (b > 0 && (n < 1 || n < a || n % b != a % b)) return false;
                    break;
                case 2: // HP
                    // HP as a percentage of the maximum must lie within param1..param2 inclusive.
                    // For example, 30 of 120 HP is 25, which passes a range of 20..50.
                    double hp_rate = hp * 100.0 / maxhp;
                    if (hp_rate < enemy_action.condition_param1) return false;
                    if (hp_rate > enemy_action.condition_param2) return false;
                    break;
                case 3: // MP
                    double mp_rate = mp * 100.0 / maxmp;
                    if (mp_rate < enemy_action.condition_param1) return false;
                    if (mp_rate > enemy_action.condition_param2) return false;
                    break;
                case 4: // state
                    // condition_param1 is a state id the enemy must have.
                    if (!state(enemy_action.condition_param1)) return false;
                    break;
                case 5: // party level
                    // This passes when the highest level in the party is at least param1.
                    if (Globals.game_party.max_level < enemy_action.condition_param1) return false;
                    break;
                case 6: // switch
                    // condition_param1 is a switch id that must be on.
                    if (!Globals.game_switches[enemy_action.condition_param1]) return false;
                    break;
            }
            // Any other condition type, such as 0, passes.
            return true;
        }
    }
}
