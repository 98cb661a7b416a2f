/*
 * Serves as the base for one side of a battle, built on members(), which subclasses override; the
 * default returns an empty list. The living and dead views are rebuilt from members() on every
 * read. Targeting draws from these views using the shared global random generator. clear_actions
 * leaves every member with a non-null, cleared action and acted set to false.
 */
using System; 
using System.Collections.Generic;
using System.Linq;
using RPG;
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    public abstract class Game_Unit
    {
        /// <summary>
        /// Returns Globals.rangen on each access, so all units draw from one shared random
        /// sequence.
        /// </summary>
        internal System.Random rand { get { return Globals.rangen; } }
        public virtual void initialize() { }
        /// <summary>
        /// 全部隊員減少體力到0
        /// </summary>
        public virtual void kill()
        {
            foreach (Game_Battler battler in members()) battler.hp = 0;
        }
        public abstract Side side { get; }
        public abstract Game_Battler member(int index);
        public abstract int max_level { get; }
        public virtual bool item_can_use(BaseItem item)
        { return false; }
        public virtual List<Game_Battler> members()
        { return new List<Game_Battler>(); }
        internal virtual List<Sprite_BattleCharacter> sprite_members()
        { return new List<Sprite_BattleCharacter>(); }
        internal virtual List<Game_Battler> existing_members
        {
            get
            {
                // A new list is built on each read, so the living set reflects members() at that
                // moment.
                List<Game_Battler> leading = new List<Game_Battler>();
                foreach (Game_Battler battler in members())
                    if (battler.exist) leading.Add(battler);
                return leading;
             }
        }
        internal List<Game_Battler> dead_members
        {
            get
            {
                List<Game_Battler> leading = new List<Game_Battler>();
                foreach (Game_Battler battler in members())
                    if (battler.dead) leading.Add(battler);
                return leading;
            }
        }
        public void clear_actions()
        {
            foreach (Game_Battler battler in members())
            {
                // An existing action is cleared and reused; a missing one is created and bound to
                // this battler.
                if (battler.action != null) battler.action.clear();
                else battler.action = new Game_BattleAction(battler);
                battler.acted = false;
            }
        }
        internal Game_Battler random_target
        {
            get
            {
                List<Game_Battler> target_battlers = new List<Game_Battler>();
                foreach (Game_Battler battler in existing_members)
                    for (int i = 0; i < battler.odds; i++) target_battlers.Add(battler);
                // Returns null when no member exists or every living member has non-positive odds.
                if (target_battlers.Count <= 0) return null;
                return target_battlers[rand.Next(target_battlers.Count)];
            }
        }
        internal Game_Battler random_dead_target
        {
            get
            {
                List<Game_Battler> target_battlers = new List<Game_Battler>();
                foreach (Game_Battler battler in dead_members)
                    target_battlers.Add(battler);
                if (target_battlers.Count <= 0) return null;
                return target_battlers[rand.Next(target_battlers.Count)];
            }
        }
        public Game_Battler smooth_target(int index)
        {
            // index must lie within members(), or the indexing throws.
            Game_Battler battler = members()[index];
            if (battler != null && battler.exist) return battler;
            // Falls back to the first living member, which throws if none exist;
            // smooth_dead_target returns null in that case instead.
            return existing_members[0];
        }
        public Game_Battler smooth_dead_target(int index)
        {
            Game_Battler battler = members()[index];
            if (battler != null && battler.dead) return battler;
            if (dead_members.Count > 0) return dead_members[0];
            return null;
        }
        /// <summary>
        /// 計算隊伍速度平均值。
        /// </summary>
        internal int average_agi
        {
            get
            {
                int total_agi = 0;
                int total_battlers = 0;
                foreach (Game_Battler battler in members())
                {
                    total_agi += battler.agi;
                    total_battlers++;
                }
                // Integer division truncates: agi values of 5 and 6 give 11 / 2 = 5.
                if (total_battlers > 0) total_agi /= total_battlers;
                // An empty party, or an average that truncates to 0, yields 1.
                if (total_agi == 0) total_agi = 1;
                return total_agi;
            }
        }
        /// <summary>
        /// 計算隊伍先攻平均值。
        /// </summary>
        internal int average_ini
        {
            get
            {
                float total_ini = 0;
                int total_battlers = 0;
                foreach (Game_Battler battler in members())
                {
                    total_ini += battler.ini;
                    total_battlers++;
                }
                // The average is taken as a float and truncated by the cast: ini values of 3 and 4
                // give 3.5, which is returned as 3. An average between 0 and 1 passes the zero
                // check and then casts to 0.
                if (total_battlers > 0) total_ini /= total_battlers;
                if (total_ini == 0) total_ini = 1;
                return (int)total_ini;
            }
        }
        public void slip_damage_effect()
        {
            foreach(Game_Battler battler in members())
            {
                battler.slip_damage_effect();
            }
        }

        /// <summary>
        /// The default ignores g_enemy and uses the odds-weighted random pick, which may be null.
        /// </summary>
        internal virtual Game_Battler smart_target(Game_Enemy g_enemy)
        {
            return random_target;
        }

        public virtual void Update()
        {
            foreach (Game_Battler member in members())
                member.Update();
        }
        public virtual bool all_dead
        {
            // True when no member exists, including when the party is empty.
            get { return existing_members.Count == 0; }
        }
    }
}
