/*
 * Keeps per-actor battle counters and party-wide unlock records, and saves both to and loads both
 * from binary streams. Each Actor_Stats counter is an array whose slot 0 holds the running total,
 * with further slots indexed by the current episode number and by the actor's level plus 10.
 * Assigning through a property spreads the change into all three slots, while reading returns the
 * slot picked by req_index. Party_Unlocks holds one int per data-table entry for enemies, states,
 * weapons, armors, skills and items, plus area flags and string-keyed kill and quest tallies. Both
 * classes must write their fields in the same order their reader constructors consume them, and
 * shorter stat arrays from older saves are widened on load.
 */
using System;
using System.Linq;

namespace ProjectOne
{
    /// <summary>
    /// Per-actor statistics; every counter array has length Game_Actor.max_level + 11, so the
    /// highest level slot, max_level + 10, is in range.
    /// </summary>
    public class Actor_Stats
    {
        /// <summary>
        /// Selects which slot every getter reads: 0 for the all-time total, an episode number for
        /// that episode's share, or a level plus 10 for what was accumulated at that level. Setters
        /// ignore it and always update slot 0, the current episode slot and the current level slot,
        /// and total_actions_performed follows it because it sums getters.
        /// </summary>
        public int req_index;
        /// <summary>
        /// Index into Globals.game_actors, used by the actor property to find the level to credit
        /// when a counter changes.
        /// </summary>
        public int actor_id;

        /// <summary>
        /// Every change made through a setter adds the same delta to slot 0, to one episode slot
        /// and to one level slot of the array.
        /// </summary>
        public int[] _damage_dealt;
        public int[] _damage_taken;
        public int[] _damage_healed;
        public int[] _hate_generated;
        public int[] _enemies_killed;
        public int[] _party_members_resurrected;
        public int[] _guards_performed;
        public int[] _attacks_performed;
        public int[] _items_used;
        public int[] _skills_used;
        public int[] _ko_turns;
        public int[] _total_turns;
        public int[] _statuses_gotten;
        public int[] _max_statuses_gotten;
        public int[] _statuses_removed;
        public int[] _statuses_inflicted;
        public int[] _deaths;

        /// <summary>
        /// The MP counters use the same slot layout and setter logic as the counters above.
        /// </summary>
        public int[] _mp_damage;
        public int[] _mp_healed;
        public int[] _mp_damage_taken;
        public int[] _mp_spent;

        /// <summary>
        /// Resolved on each access, so a setter credits the level the actor has at the moment of
        /// the change, not the level it had when the stats were created.
        /// </summary>
        private Game_Actor actor
        {
            get
            {
                return Globals.game_actors[actor_id];
            }
        }

        /// <summary>
        /// Setter example: if slot 0 holds 40 and the caller assigns 55, delta is 15. Slot 0
        /// becomes 55, and both the episode slot and slot actor.level + 10 grow by 15. The assigned
        /// value is treated as the new total, measured against slot 0 and not against req_index.
        /// Every counter property below repeats this pattern.
        /// </summary>
        internal int damage_dealt
        {
            get
            {
                return _damage_dealt[req_index];
            }
            set
            {
                // Assigning less than the current total gives a negative delta, which is
                // subtracted from all three slots alike.
                int delta = value - _damage_dealt[0];
                _damage_dealt[0] += delta;
                // The episode number is used directly as an index, so it must lie inside the
                // array, while a level L lands in slot L + 10.
                _damage_dealt[Globals.game_temp.episode] += delta;
                _damage_dealt[actor.level + 10] += delta;
            }
        }
        internal int damage_taken
        {
            get
            {
                return _damage_taken[req_index];
            }
            set
            {
                int delta = value - _damage_taken[0];
                _damage_taken[0] += delta;
                _damage_taken[Globals.game_temp.episode] += delta;
                _damage_taken[actor.level + 10] += delta;
            }
        }
        internal int damage_healed
        {
            get
            {
                return _damage_healed[req_index];
            }
            set
            {
                int delta = value - _damage_healed[0];
                _damage_healed[0] += delta;
                _damage_healed[Globals.game_temp.episode] += delta;
                _damage_healed[actor.level + 10] += delta;
            }
        }
        internal int hate_generated
        {
            get
            {
                return _hate_generated[req_index];
            }
            set
            {
                int delta = value - _hate_generated[0];
                _hate_generated[0] += delta;
                _hate_generated[Globals.game_temp.episode] += delta;
                _hate_generated[actor.level + 10] += delta;
            }
        }
        internal int enemies_killed
        {
            get
            {
                return _enemies_killed[req_index];
            }
            set
            {
                int delta = value - _enemies_killed[0];
                _enemies_killed[0] += delta;
                _enemies_killed[Globals.game_temp.episode] += delta;
                _enemies_killed[actor.level + 10] += delta;
            }
        }
        internal int party_members_resurrected
        {
            get
            {
                return _party_members_resurrected[req_index];
            }
            set
            {
                int delta = value - _party_members_resurrected[0];
                _party_members_resurrected[0] += delta;
                _party_members_resurrected[Globals.game_temp.episode] += delta;
                _party_members_resurrected[actor.level + 10] += delta;
            }
        }
        internal int guards_performed
        {
            get
            {
                return _guards_performed[req_index];
            }
            set
            {
                int delta = value - _guards_performed[0];
                _guards_performed[0] += delta;
                _guards_performed[Globals.game_temp.episode] += delta;
                _guards_performed[actor.level + 10] += delta;
            }
        }
        internal int attacks_performed
        {
            get
            {
                return _attacks_performed[req_index];
            }
            set
            {
                int delta = value - _attacks_performed[0];
                _attacks_performed[0] += delta;
                _attacks_performed[Globals.game_temp.episode] += delta;
                _attacks_performed[actor.level + 10] += delta;
            }
        }
        internal int items_used
        {
            get
            {
                return _items_used[req_index];
            }
            set
            {
                int delta = value - _items_used[0];
                _items_used[0] += delta;
                _items_used[Globals.game_temp.episode] += delta;
                _items_used[actor.level + 10] += delta;
            }
        }
        internal int skills_used
        {
            get
            {
                return _skills_used[req_index];
            }
            set
            {
                int delta = value - _skills_used[0];
                _skills_used[0] += delta;
                _skills_used[Globals.game_temp.episode] += delta;
                _skills_used[actor.level + 10] += delta;
            }
        }
        internal int ko_turns
        {
            get
            {
                return _ko_turns[req_index];
            }
            set
            {
                int delta = value - _ko_turns[0];
                _ko_turns[0] += delta;
                _ko_turns[Globals.game_temp.episode] += delta;
                _ko_turns[actor.level + 10] += delta;
            }
        }
        internal int total_turns
        {
            get
            {
                return _total_turns[req_index];
            }
            set
            {
                int delta = value - _total_turns[0];
                _total_turns[0] += delta;
                _total_turns[Globals.game_temp.episode] += delta;
                _total_turns[actor.level + 10] += delta;
            }
        }
        internal int statuses_gotten
        {
            get
            {
                return _statuses_gotten[req_index];
            }
            set
            {
                int delta = value - _statuses_gotten[0];
                _statuses_gotten[0] += delta;
                _statuses_gotten[Globals.game_temp.episode] += delta;
                _statuses_gotten[actor.level + 10] += delta;
            }
        }
        /// <summary>
        /// Uses the same additive logic as the other counters: slot 0 follows the last assigned
        /// value, and the episode and level slots accumulate its changes.
        /// </summary>
        internal int max_statuses_gotten
        {
            get
            {
                return _max_statuses_gotten[req_index];
            }
            set
            {
                int delta = value - _max_statuses_gotten[0];
                _max_statuses_gotten[0] += delta;
                _max_statuses_gotten[Globals.game_temp.episode] += delta;
                _max_statuses_gotten[actor.level + 10] += delta;
            }
        }
        internal int statuses_removed
        {
            get
            {
                return _statuses_removed[req_index];
            }
            set
            {
                int delta = value - _statuses_removed[0];
                _statuses_removed[0] += delta;
                _statuses_removed[Globals.game_temp.episode] += delta;
                _statuses_removed[actor.level + 10] += delta;
            }
        }
        internal int statuses_inflicted
        {
            get
            {
                return _statuses_inflicted[req_index];
            }
            set
            {
                int delta = value - _statuses_inflicted[0];
                _statuses_inflicted[0] += delta;
                _statuses_inflicted[Globals.game_temp.episode] += delta;
                _statuses_inflicted[actor.level + 10] += delta;
            }
        }
        internal int deaths
        {
            get
            {
                return _deaths[req_index];
            }
            set
            {
                int delta = value - _deaths[0];
                _deaths[0] += delta;
                _deaths[Globals.game_temp.episode] += delta;
                _deaths[actor.level + 10] += delta;
            }
        }
        
        internal int mp_damage
        {
            get
            {
                return _mp_damage[req_index];
            }
            set
            {
                int delta = value - _mp_damage[0];
                _mp_damage[0] += delta;
                _mp_damage[Globals.game_temp.episode] += delta;
                _mp_damage[actor.level + 10] += delta;
            }
        }
        internal int mp_healed
        {
            get
            {
                return _mp_healed[req_index];
            }
            set
            {
                int delta = value - _mp_healed[0];
                _mp_healed[0] += delta;
                _mp_healed[Globals.game_temp.episode] += delta;
                _mp_healed[actor.level + 10] += delta;
            }
        }
        internal int mp_damage_taken
        {
            get
            {
                return _mp_damage_taken[req_index];
            }
            set
            {
                int delta = value - _mp_damage_taken[0];
                _mp_damage_taken[0] += delta;
                _mp_damage_taken[Globals.game_temp.episode] += delta;
                _mp_damage_taken[actor.level + 10] += delta;
            }
        }
        internal int mp_spent
        {
            get
            {
                return _mp_spent[req_index];
            }
            set
            {
                int delta = value - _mp_spent[0];
                _mp_spent[0] += delta;
                _mp_spent[Globals.game_temp.episode] += delta;
                _mp_spent[actor.level + 10] += delta;
            }
        }

        /// <summary>
        /// Allocates each of the 21 counter arrays zero-filled at max_level + 11 slots; actor_id
        /// and req_index stay 0 until the caller sets them.
        /// </summary>
        public Actor_Stats()
        {
            _damage_dealt = new int[Game_Actor.max_level + 11];
            _damage_taken = new int[Game_Actor.max_level + 11];
            _damage_healed = new int[Game_Actor.max_level + 11];
            _hate_generated = new int[Game_Actor.max_level + 11];
            _enemies_killed = new int[Game_Actor.max_level + 11];
            _party_members_resurrected = new int[Game_Actor.max_level + 11];
            _guards_performed = new int[Game_Actor.max_level + 11];
            _attacks_performed = new int[Game_Actor.max_level + 11];
            _items_used = new int[Game_Actor.max_level + 11];
            _skills_used = new int[Game_Actor.max_level + 11];
            _ko_turns = new int[Game_Actor.max_level + 11];
            _total_turns = new int[Game_Actor.max_level + 11];
            _statuses_gotten = new int[Game_Actor.max_level + 11];
            _max_statuses_gotten = new int[Game_Actor.max_level + 11];
            _statuses_removed = new int[Game_Actor.max_level + 11];
            _statuses_inflicted = new int[Game_Actor.max_level + 11];
            _deaths = new int[Game_Actor.max_level + 11];
            _mp_damage = new int[Game_Actor.max_level + 11];
            _mp_healed = new int[Game_Actor.max_level + 11];
            _mp_damage_taken = new int[Game_Actor.max_level + 11];
            _mp_spent = new int[Game_Actor.max_level + 11];
         }

        /// <summary>
        /// Sums four getters, so it reports the slot chosen by req_index. With req_index 0 and 3
        /// guards, 10 attacks, 2 items and 5 skills, it returns 20.
        /// </summary>
        public int total_actions_performed
        {
            get
            {
                return guards_performed + attacks_performed + items_used + skills_used;
            }
        }

        /// <summary>
        /// Reads actor_id and req_index, then the 21 arrays in exactly the order binary_write emits
        /// them. Reordering either side misaligns every later array.
        /// </summary>
        public Actor_Stats(System.IO.BinaryReader br)
        {
            actor_id = br.ReadInt32();
            req_index = br.ReadInt32();

            _damage_dealt = br.ReadArrayInt32();
            _damage_taken = br.ReadArrayInt32();
            _damage_healed = br.ReadArrayInt32();
            _hate_generated = br.ReadArrayInt32();
            _enemies_killed = br.ReadArrayInt32();
            _party_members_resurrected = br.ReadArrayInt32();
            _guards_performed = br.ReadArrayInt32();
            _attacks_performed = br.ReadArrayInt32();
            _items_used = br.ReadArrayInt32();
            _skills_used = br.ReadArrayInt32();
            _ko_turns = br.ReadArrayInt32();
            _total_turns = br.ReadArrayInt32();

            _statuses_gotten = br.ReadArrayInt32();
            _max_statuses_gotten = br.ReadArrayInt32();
            _statuses_removed = br.ReadArrayInt32();
            _statuses_inflicted = br.ReadArrayInt32();
            _deaths = br.ReadArrayInt32();
            
            _mp_damage = br.ReadArrayInt32();
            _mp_healed = br.ReadArrayInt32();
            _mp_damage_taken = br.ReadArrayInt32();
            _mp_spent = br.ReadArrayInt32();

            // Only the length of _damage_dealt is tested, and every array is padded by the same
            // amount, so this relies on all arrays having been saved with one common length.
            // Example: a save made with 61 slots, loaded where max_level + 11 is 110, gets 49 zero
            // slots appended to each array. Old totals are kept and higher levels then index in
            // range, while longer arrays are left untouched.
            if (_damage_dealt.Length < Game_Actor.max_level + 11)
            {
                int delta = Game_Actor.max_level + 11 - _damage_dealt.Length;

                _damage_dealt =             _damage_dealt.Concat(new int[delta]).ToArray();
                _damage_taken =             _damage_taken.Concat(new int[delta]).ToArray();
                _damage_healed =            _damage_healed.Concat(new int[delta]).ToArray();
                _hate_generated =           _hate_generated.Concat(new int[delta]).ToArray();
                _enemies_killed =           _enemies_killed.Concat(new int[delta]).ToArray();
                _party_members_resurrected =_party_members_resurrected.Concat(new int[delta]).ToArray();
                _guards_performed =         _guards_performed.Concat(new int[delta]).ToArray();
                _attacks_performed =        _attacks_performed.Concat(new int[delta]).ToArray();
                _items_used =               _items_used.Concat(new int[delta]).ToArray();
                _skills_used =              _skills_used.Concat(new int[delta]).ToArray();
                _ko_turns =                 _ko_turns.Concat(new int[delta]).ToArray();
                _total_turns =              _total_turns.Concat(new int[delta]).ToArray();
                _statuses_gotten =          _statuses_gotten.Concat(new int[delta]).ToArray();
                _max_statuses_gotten =      _max_statuses_gotten.Concat(new int[delta]).ToArray();
                _statuses_removed =         _statuses_removed.Concat(new int[delta]).ToArray();
                _statuses_inflicted =       _statuses_inflicted.Concat(new int[delta]).ToArray();
                _deaths =                   _deaths.Concat(new int[delta]).ToArray();

                _mp_damage =                _mp_damage.Concat(new int[delta]).ToArray();
                _mp_healed =                _mp_healed.Concat(new int[delta]).ToArray();
                _mp_damage_taken =          _mp_damage_taken.Concat(new int[delta]).ToArray();
                _mp_spent =                 _mp_spent.Concat(new int[delta]).ToArray();
            }
        }

        /// <summary>
        /// Writes the fields in the same order the BinaryReader constructor reads them back.
        /// </summary>
        internal void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(actor_id);
            bw.Write(req_index);

            _damage_dealt.binary_write(bw);
            _damage_taken.binary_write(bw);
            _damage_healed.binary_write(bw);
            _hate_generated.binary_write(bw);
            _enemies_killed.binary_write(bw);
            _party_members_resurrected.binary_write(bw);
            _guards_performed.binary_write(bw);
            _attacks_performed.binary_write(bw);
            _items_used.binary_write(bw);
            _skills_used.binary_write(bw);
            _ko_turns.binary_write(bw);
            _total_turns.binary_write(bw);
            _statuses_gotten.binary_write(bw);
            _max_statuses_gotten.binary_write(bw);
            _statuses_removed.binary_write(bw);
            _statuses_inflicted.binary_write(bw);
            _deaths.binary_write(bw);

            _mp_damage.binary_write(bw);
            _mp_healed.binary_write(bw);
            _mp_damage_taken.binary_write(bw);
            _mp_spent.binary_write(bw);
        }
    }

    /// <summary>
    /// Party-wide unlock data: one int per entry of each data table, 800 area flags, and tallies of
    /// kills keyed by name and of quest completions keyed by description.
    /// </summary>
    public class Party_Unlocks
    {
        public int[] enemies;
        public int[] states;
        public int[] weapons;
        public int[] armors;
        public int[] skills;
        public int[] items;
        public bool[] areas;
        public SDictionary<string, int> kills = new SDictionary<string, int>();
        public SDictionary<string, int> quests = new SDictionary<string, int>();

        /// <summary>
        /// Sizes each array to its data table at construction, so a table that later grows leaves
        /// an existing instance shorter, which isLegal detects.
        /// </summary>
        public Party_Unlocks()
        {
            enemies = new int[Globals.data_enemies.Length];
            states = new int[Globals.data_states.Length];
            weapons = new int[Globals.data_weapons.Length];
            armors = new int[Globals.data_armors.Length];
            skills = new int[Globals.data_skills.Length];
            items = new int[Globals.data_items.Length];
            kills = new SDictionary<string, int>();
            quests = new SDictionary<string, int>();
            areas = new bool[800];
        }

        /// <summary>
        /// Array lengths come from the stream rather than the data tables, so a loaded instance can
        /// differ from the current tables until it is copied into a fresh one with CopyTo.
        /// </summary>
        public Party_Unlocks(System.IO.BinaryReader br)
        {
            enemies = br.ReadArrayInt32();
            states = br.ReadArrayInt32();
            weapons = br.ReadArrayInt32();
            armors = br.ReadArrayInt32();
            skills = br.ReadArrayInt32();
            items = br.ReadArrayInt32();
            areas = br.ReadArrayBool();
            kills = br.ReadDictionaryStringInt32();
            // Quest keys are rebuilt with spaces removed. Two stored keys that differ only by
            // spaces collapse into one, and the value enumerated later wins.
            var temp = br.ReadDictionaryStringInt32();
            quests = new SDictionary<string, int>();
            foreach (string str in temp.Keys)
                quests[str.Replace(" ", "")] = temp[str];
        }

        /// <summary>
        /// Copies the overlapping prefix of each array into new_unlocks. Entries past the shorter
        /// length keep whatever new_unlocks already had, which is zero for a fresh instance, and
        /// extra source entries are dropped. Example: 60 saved weapons copied into a 65-entry array
        /// fill 0..59 and leave 60..64 unchanged.
        /// </summary>
        internal void CopyTo(ref Party_Unlocks new_unlocks)
        {
            // The dictionaries are assigned by reference, so both instances share the same kill
            // and quest tables afterwards.
            new_unlocks.quests = quests;
            new_unlocks.kills = kills;

            for (int i = 0; i < Math.Min(enemies.Length, new_unlocks.enemies.Length); i++)
            {
                new_unlocks.enemies[i] = enemies[i];
            }

            for (int i = 0; i < Math.Min(states.Length, new_unlocks.states.Length); i++)
            {
                new_unlocks.states[i] = states[i];
            }
            for (int i = 0; i < Math.Min(weapons.Length, new_unlocks.weapons.Length); i++)
            {
                new_unlocks.weapons[i] = weapons[i];
            }
            for (int i = 0; i < Math.Min(armors.Length, new_unlocks.armors.Length); i++)
            {
                new_unlocks.armors[i] = armors[i];
            }
            for (int i = 0; i < Math.Min(skills.Length, new_unlocks.skills.Length); i++)
            {
                new_unlocks.skills[i] = skills[i];
            }
            for (int i = 0; i < Math.Min(items.Length, new_unlocks.items.Length); i++)
            {
                new_unlocks.items[i] = items[i];
            }
            for (int i = 0; i < Math.Min(areas.Length, new_unlocks.areas.Length); i++)
            {
                new_unlocks.areas[i] = areas[i];
            }
        }

        /// <summary>
        /// True only when the six per-entry arrays match the current data table lengths; areas and
        /// the dictionaries are not checked.
        /// </summary>
        public bool isLegal
        {
            get
            {
                return
                    enemies.Length == Globals.data_enemies.Length &&
                    states.Length == Globals.data_states.Length &&
                    weapons.Length == Globals.data_weapons.Length &&
                    armors.Length == Globals.data_armors.Length &&
                    skills.Length == Globals.data_skills.Length &&
                    items.Length == Globals.data_items.Length;
            }
        }

        /// <summary>
        /// Names are lower-cased with the invariant culture, so differently capitalized names share
        /// one count; the first kill of a name inserts 1.
        /// </summary>
        internal void add_kills(string name)
        {
            string key = name.ToLowerInvariant();
            if (!kills.ContainsKey(key))
            {
                kills.Add(key, 1);
            }
            else
            {
                kills[key] = kills[key] + 1;
            }
        }

        /// <summary>
        /// Applies the same lower-casing as add_kills and reports 0 for a name never recorded.
        /// </summary>
        internal int get_kills(string name)
        {
            string key = name.ToLowerInvariant();
            if (!kills.ContainsKey(key))
            {
                return 0;
            }
            else
            {
                return kills[key];
            }
        }

        /// <summary>
        /// Marks the sidequest completed and raises its completion count under its description,
        /// starting from 0, so the first call stores 1.
        /// </summary>
        internal void complete_quest_level(Game_Sidequest sq)
        {
            sq.completed = true;
            if (!quests.ContainsKey(sq.description))
            {
                quests.Add(sq.description, 0);
            }
            quests[sq.description] = quests[sq.description] + 1;
        }

        /// <summary>
        /// Returns how many times complete_quest_level has counted this description, or 0 if it
        /// never has.
        /// </summary>
        internal int get_quest_level(Game_Sidequest sq)
        {
            if (!quests.ContainsKey(sq.description))
            {
                return 0;
            }
            else
            {
                return quests[sq.description];
            }
        }

        /// <summary>
        /// The order must match the BinaryReader constructor: six int arrays, then the area flags,
        /// then kills and quests.
        /// </summary>
        internal void binary_write(System.IO.BinaryWriter bw)
        {
            enemies.binary_write(bw);
            states.binary_write(bw);
            weapons.binary_write(bw);
            armors.binary_write(bw);
            skills.binary_write(bw);
            items.binary_write(bw);
            areas.binary_write(bw);
            kills.binary_write(bw);
            quests.binary_write(bw);
        }
    }
}
