/*
 * Keeps party-wide statistics in two forms: counters such as steps, gold, battles and time that
 * this class stores itself, and figures added up on demand from each actor's own stats object.
 * Each stored counter is an array of buckets: slot 0 holds the running total, one slot is indexed
 * by Globals.game_temp.episode, and one is indexed by party.min_level + 10. Reading a counter
 * returns the bucket chosen by req_index, and setting req_index also pushes that index to every
 * current actor's stats. Writing a counter takes the difference from slot 0 and adds it to all
 * three buckets at once. binary_write saves the arrays and req_index, and the reader constructor
 * restores them in the same order, padding shorter saved arrays with zeros.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectOne
{
    public class Party_Stats
    {
        #region Attributes
        /// <summary>
        /// Bucket index that every stored-counter getter reads, where 0 selects the running total.
        /// It is kept raw here, and the req_index property is the way to change it so that the
        /// actors' stats get the same index.
        /// </summary>
        internal int _req_index;

        /// <summary>
        /// After the default constructor, each stored counter array has Game_Actor.max_level + 11
        /// slots. Slot 0 is the running total, and the slots reached by the episode number and by
        /// min_level + 10 hold the split-out tallies.
        /// </summary>
        public int[] _steps;
        public int[] _items_obtained;
        public int[] _items_used_map;
        public int[] _skills_obtained;
        public int[] _skills_used_map;
        public int[] _gold_spent;
        public int[] _gold_earned;
        public int[] _battles_fought;
        public int[] _battles_won;
        public int[] _battles_fled;
        /// <summary>
        /// The four time counters hold long values. total_time adds them together and scales the
        /// sum down by 1000.
        /// </summary>
        public long[] _time_spent_in_menus;
        public long[] _time_spent_in_shops;
        public long[] _time_spent_in_battle;
        public long[] _time_spent_in_map;
        #endregion

        #region File Attributes
        /// <summary>
        /// The setter first copies the value to stats.req_index of every actor in the party, then
        /// stores it here. Only actors present at that moment are updated; an actor added later
        /// keeps whatever index its stats already had.
        /// </summary>
        internal  int req_index
        {
            get { return _req_index; }
            set {
                    for (int i = 0; i < party.actors.Count; i++)
                    { party.actor(i).stats.req_index = value; }
                    _req_index = value;
                }
        }
        #endregion


        #region Read-Only Attributes
        /// <summary>
        /// Read from Globals.game_party on every access, so the aggregate properties below walk the
        /// party as it is at that moment, not a stored copy.
        /// </summary>
        internal Game_Party party
        {
            get { return Globals.game_party; }
        }
        /// <summary>
        /// Each underscore-prefixed aggregate builds a fresh array with one entry per actor, in
        /// party order: entry i comes from party.actor(i).stats. An empty party yields an empty
        /// array. The matching property without the underscore adds the same per-actor values into
        /// one number, which is 0 for an empty party.
        /// </summary>
        internal int[] _damage_dealt
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.damage_dealt; }
                return output;
            }
        }
        /// <summary>
        /// Recomputed on every read. For example, two actors with damage_dealt 120 and 80 give 200.
        /// The other summing properties that follow use the same loop.
        /// </summary>
        internal int damage_dealt
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.damage_dealt; }
                return output;
            }
        }

        internal int[] _damage_taken
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.damage_taken; }
                return output;
            }
        }
        internal int damage_taken
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.damage_taken; }
                return output;
            }
        }

        internal int[] _damage_healed
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.damage_healed; }
                return output;
            }
        }
        internal int damage_healed
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.damage_healed; }
                return output;
            }
        }

        internal int[] _hate_generated
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.hate_generated; }
                return output;
            }
        }
        internal int hate_generated
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.hate_generated; }
                return output;
            }
        }

        internal int[] _enemies_killed
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.enemies_killed; }
                return output;
            }
        }
        internal int enemies_killed
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.enemies_killed; }
                return output;
            }
        }

        internal int[] _party_members_resurrected
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.party_members_resurrected; }
                return output;
            }
        }
        internal int party_members_resurrected
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.party_members_resurrected; }
                return output;
            }
        }

        internal int[] _guards_performed
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.guards_performed; }
                return output;
            }
        }
        internal int guards_performed
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.guards_performed; }
                return output;
            }
        }

        internal int[] _attacks_performed
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.attacks_performed; }
                return output;
            }
        }
        internal int attacks_performed
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.attacks_performed; }
                return output;
            }
        }
        /// <summary>
        /// Sum of four other sums, so one read walks the party four times. For example, guards 2,
        /// attacks 10, items 3 and skills 5 give 20.
        /// </summary>
        public int total_actions_performed { get { return guards_performed + attacks_performed + items_used + skills_used; } }

        internal int[] _items_used
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.items_used; }
                return output;
            }
        }
        internal int items_used
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.items_used; }
                return output;
            }
        }

        internal int[] _skills_used
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.skills_used; }
                return output;
            }
        }
        internal int skills_used
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.skills_used; }
                return output;
            }
        }

        internal int[] _ko_turns
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.ko_turns; }
                return output;
            }
        }
        internal int ko_turns
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.ko_turns; }
                return output;
            }
        }

        internal int[] _total_turns
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.total_turns; }
                return output;
            }
        }
        internal int total_turns
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.total_turns; }
                return output;
            }
        }

        internal int[] _statuses_gotten
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.statuses_gotten; }
                return output;
            }
        }
        internal int statuses_gotten
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.statuses_gotten; }
                return output;
            }
        }

        internal int[] _max_statuses_gotten
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.max_statuses_gotten; }
                return output;
            }
        }
        /// <summary>
        /// Unlike its neighbours, this keeps the largest per-actor value rather than a total. It
        /// starts from 0, so an empty party, or one whose actors are all at 0, gives 0. For
        /// example, actors with 3, 5 and 1 give 5.
        /// </summary>
        internal int max_statuses_gotten
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output = Math.Max(output, party.actor(i).stats.max_statuses_gotten); }
                return output;
            }
        }

        internal int[] _statuses_removed
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.statuses_removed; }
                return output;
            }
        }
        internal int statuses_removed
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.statuses_removed; }
                return output;
            }
        }

        internal int[] _statuses_inflicted
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.statuses_inflicted; }
                return output;
            }
        }
        internal int statuses_inflicted
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.statuses_inflicted; }
                return output;
            }
        }

        internal int[] _deaths
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.deaths; }
                return output;
            }
        }
        internal int deaths
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.deaths; }
                return output;
            }
        }

        internal int[] _mp_damage
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.mp_damage; }
                return output;
            }
        }
        internal int mp_damage
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.mp_damage; }
                return output;
            }
        }

        internal int[] _mp_healed
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.mp_healed; }
                return output;
            }
        }
        internal int mp_healed
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.mp_healed; }
                return output;
            }
        }

        internal int[] _mp_damage_taken
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.mp_damage_taken; }
                return output;
            }
        }
        internal int mp_damage_taken
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.mp_damage_taken; }
                return output;
            }
        }

        internal int[] _mp_spent
        {
            get
            {
                int[] output = new int[party.actors.Count];
                for (int i = 0; i < party.actors.Count; i++)
                { output[i] = party.actor(i).stats.mp_spent; }
                return output;
            }
        }
        internal int mp_spent
        {
            get
            {
                int output = 0;
                for (int i = 0; i < party.actors.Count; i++)
                { output += party.actor(i).stats.mp_spent; }
                return output;
            }
        }


        /// <summary>
        /// The getter returns the bucket selected by req_index. The setter treats the assigned
        /// value as a new running total. It measures the change against slot 0, not against the
        /// bucket the getter read, and adds that change to slot 0, to the current episode slot and
        /// to the slot at party.min_level + 10.
        /// </summary>
        internal int steps
        {
            get { return _steps[req_index];}
            set
            {
                // For example, if slot 0 holds 50 and 53 is assigned, val is 3: slot 0 becomes 53
                // and the episode and level slots each grow by 3. Assigning a smaller value makes
                // val negative, and it is taken off all three slots.
                int val = value - _steps[0];
                _steps[0] += val;
                _steps[Globals.game_temp.episode] += val;
                // With max_level + 11 slots the top index is max_level + 10, so this write stays
                // in range only while min_level is between -10 and max_level. A min_level, or an
                // episode number, outside the array throws IndexOutOfRangeException.
                _steps[party.min_level + 10] += val;
            }
        }
        /// <summary>
        /// Same three-bucket update as steps, applied to the items-obtained tally.
        /// </summary>
        internal int items_obtained
        {
            get { return _items_obtained[req_index]; }
            set
            {
                int val = value - _items_obtained[0];
                _items_obtained[0] += val;
                _items_obtained[Globals.game_temp.episode] += val;
                _items_obtained[party.min_level + 10] += val;
            }
        }
        internal int items_used_map
        {
            get { return _items_used_map[req_index]; }
            set
            {
                int val = value - _items_used_map[0];
                _items_used_map[0] += val;
                _items_used_map[Globals.game_temp.episode] += val;
                _items_used_map[party.min_level + 10] += val;
            }
        }
        internal int skills_obtained
        {
            get { return _skills_obtained[req_index]; }
            set
            {
                int val = value - _skills_obtained[0];
                _skills_obtained[0] += val;
                _skills_obtained[Globals.game_temp.episode] += val;
                _skills_obtained[party.min_level + 10] += val;
            }
        }
        internal int skills_used_map
        {
            get { return _skills_used_map[req_index]; }
            set
            {
                int val = value - _skills_used_map[0];
                _skills_used_map[0] += val;
                _skills_used_map[Globals.game_temp.episode] += val;
                _skills_used_map[party.min_level + 10] += val;
            }
        }
        /// <summary>
        /// Same pattern as the counters above. Spending is tracked apart from earning, and no net
        /// gold figure is derived in this class.
        /// </summary>
        internal int gold_spent
        {
            get { return _gold_spent[req_index]; }
            set
            {
                int val = value - _gold_spent[0];
                _gold_spent[0] += val;
                _gold_spent[Globals.game_temp.episode] += val;
                _gold_spent[party.min_level + 10] += val;
            }
        }
        internal int gold_earned
        {
            get { return _gold_earned[req_index]; }
            set
            {
                int val = value - _gold_earned[0];
                _gold_earned[0] += val;
                _gold_earned[Globals.game_temp.episode] += val;
                _gold_earned[party.min_level + 10] += val;
            }
        }
        /// <summary>
        /// battles_fought, battles_won and battles_fled are separate arrays, so each one's buckets
        /// change only when that property is assigned. Nothing here ties won plus fled to fought.
        /// </summary>
        internal int battles_fought
        {
            get { return _battles_fought[req_index]; }
            set
            {
                int val = value - _battles_fought[0];
                _battles_fought[0] += val;
                _battles_fought[Globals.game_temp.episode] += val;
                _battles_fought[party.min_level + 10] += val;
            }
        }
        internal int battles_won
        {
            get { return _battles_won[req_index]; }
            set
            {
                int val = value - _battles_won[0];
                _battles_won[0] += val;
                _battles_won[Globals.game_temp.episode] += val;
                _battles_won[party.min_level + 10] += val;
            }
        }
        internal int battles_fled
        {
            get { return _battles_fled[req_index]; }
            set
            {
                int val = value - _battles_fled[0];
                _battles_fled[0] += val;
                _battles_fled[Globals.game_temp.episode] += val;
                _battles_fled[party.min_level + 10] += val;
            }
        }
        /// <summary>
        /// The time counters use long arrays and a long difference, but their bucket update is the
        /// same as for the int counters.
        /// </summary>
        internal long time_spent_in_menus
        {
            get { return _time_spent_in_menus[req_index]; }
            set
            {
                long val = value - _time_spent_in_menus[0];
                _time_spent_in_menus[0] += val;
                _time_spent_in_menus[Globals.game_temp.episode] += val;
                _time_spent_in_menus[party.min_level + 10] += val;
            }
        }
        internal long time_spent_in_shops
        {
            get { return _time_spent_in_shops[req_index]; }
            set
            {
                long val = value - _time_spent_in_shops[0];
                _time_spent_in_shops[0] += val;
                _time_spent_in_shops[Globals.game_temp.episode] += val;
                _time_spent_in_shops[party.min_level + 10] += val;
            }
        }
        internal long time_spent_in_battle
        {
            get { return _time_spent_in_battle[req_index]; }
            set
            {
                long val = value - _time_spent_in_battle[0];
                _time_spent_in_battle[0] += val;
                _time_spent_in_battle[Globals.game_temp.episode] += val;
                _time_spent_in_battle[party.min_level + 10] += val;
            }
        }
        internal long time_spent_in_map
        {
            get { return _time_spent_in_map[req_index]; }
            set
            {
                long val = value - _time_spent_in_map[0];
                _time_spent_in_map[0] += val;
                _time_spent_in_map[Globals.game_temp.episode] += val;
                _time_spent_in_map[party.min_level + 10] += val;
            }
        }
        /// <summary>
        /// Adds the four time values at the current req_index as longs, divides by 1000 in float
        /// arithmetic, and truncates toward zero when casting to int. For example, 90000 + 30000 +
        /// 4000 + 1500 = 125500, which gives 125.5 and then 125.
        /// </summary>
        internal int total_time() { return (int)((time_spent_in_battle + time_spent_in_map + 
            time_spent_in_menus + time_spent_in_shops) / 1000.0f); }
        #endregion

        #region Constructors
        /// <summary>
        /// Allocates every counter with max_level + 11 zeroed slots, so any bucket index up to
        /// max_level + 10 can be written without growing an array. req_index starts at 0, the
        /// running-total slot.
        /// </summary>
        public Party_Stats()
        {
            _steps = new int[Game_Actor.max_level + 11];
            _items_obtained = new int[Game_Actor.max_level + 11];
            _items_used_map = new int[Game_Actor.max_level + 11];
            _skills_obtained = new int[Game_Actor.max_level + 11];
            _skills_used_map = new int[Game_Actor.max_level + 11];
            _gold_spent = new int[Game_Actor.max_level + 11];
            _gold_earned = new int[Game_Actor.max_level + 11];
            _battles_fought = new int[Game_Actor.max_level + 11];
            _battles_won = new int[Game_Actor.max_level + 11];
            _battles_fled = new int[Game_Actor.max_level + 11];
            _time_spent_in_menus = new long[Game_Actor.max_level + 11];
            _time_spent_in_shops = new long[Game_Actor.max_level + 11];
            _time_spent_in_battle = new long[Game_Actor.max_level + 11];
            _time_spent_in_map = new long[Game_Actor.max_level + 11];
        }
        /// <summary>
        /// Reads fields in exactly the order binary_write emits them: req_index first, then the ten
        /// int arrays, then the four long arrays. Changing the order in one method without the
        /// other would misalign every later field.
        /// </summary>
        public Party_Stats(System.IO.BinaryReader br)
        {
            // Assigned to the backing field directly rather than through the req_index property,
            // so no actor's stats are touched while loading.
            _req_index = br.ReadInt32();
            _steps = BinaryExtensions.ReadArrayInt32(br);
            _items_obtained = BinaryExtensions.ReadArrayInt32(br);
            _items_used_map = BinaryExtensions.ReadArrayInt32(br);
            _skills_obtained = BinaryExtensions.ReadArrayInt32(br);
            _skills_used_map = BinaryExtensions.ReadArrayInt32(br);
            _gold_spent = BinaryExtensions.ReadArrayInt32(br);
            _gold_earned = BinaryExtensions.ReadArrayInt32(br);
            _battles_fought = BinaryExtensions.ReadArrayInt32(br);
            _battles_won = BinaryExtensions.ReadArrayInt32(br);
            _battles_fled = BinaryExtensions.ReadArrayInt32(br);
            _time_spent_in_menus = BinaryExtensions.ReadArrayInt64(br);
            _time_spent_in_shops = BinaryExtensions.ReadArrayInt64(br);
            _time_spent_in_battle = BinaryExtensions.ReadArrayInt64(br);
            _time_spent_in_map = BinaryExtensions.ReadArrayInt64(br);

            // Runs when saved arrays are shorter than the size the default constructor uses, so
            // that level slots up to max_level + 10 exist after loading. Arrays at or above that
            // length are kept as they are.
            if (_steps.Length < (Game_Actor.max_level + 11))
            {
                // The pad count comes from _steps alone and is appended to all fourteen arrays.
                // For example, max_level 20 needs 31 slots, so a 26-slot save gives num 5.
                int num = Game_Actor.max_level + 11 - _steps.Length;
                // Concat appends num zeros after the saved values, so existing slots keep their
                // indexes, including the running total at 0.
                _steps = new List<int>(_steps.Concat(new int[num])).ToArray();
                _items_obtained = new List<int>(_items_obtained.Concat(new int[num])).ToArray();
                _items_used_map = new List<int>(_items_used_map.Concat(new int[num])).ToArray();
                _skills_obtained = new List<int>(_skills_obtained.Concat(new int[num])).ToArray();
                _skills_used_map = new List<int>(_skills_used_map.Concat(new int[num])).ToArray();
                _gold_spent = new List<int>(_gold_spent.Concat(new int[num])).ToArray();
                _gold_earned = new List<int>(_gold_earned.Concat(new int[num])).ToArray();
                _battles_fought = new List<int>(_battles_fought.Concat(new int[num])).ToArray();
                _battles_won = new List<int>(_battles_won.Concat(new int[num])).ToArray();
                _battles_fled = new List<int>(_battles_fled.Concat(new int[num])).ToArray();
                _time_spent_in_menus = new List<long>(_time_spent_in_menus.Concat(new long[num])).ToArray();
                _time_spent_in_shops = new List<long>(_time_spent_in_shops.Concat(new long[num])).ToArray();
                _time_spent_in_battle = new List<long>(_time_spent_in_battle.Concat(new long[num])).ToArray();
                _time_spent_in_map = new List<long>(_time_spent_in_map.Concat(new long[num])).ToArray();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Serialises the fields the reader constructor expects, in the same order. Each array goes
        /// through a binary_write extension, and the reader reads that output back with
        /// ReadArrayInt32 or ReadArrayInt64.
        /// </summary>
        internal void binary_write(System.IO.BinaryWriter bw)
        {
            // Only the party's own fields are saved here; the per-actor figures behind the
            // aggregate properties are not written by this method.
            bw.Write(_req_index);
            _steps.binary_write(bw);
            _items_obtained.binary_write(bw);
            _items_used_map.binary_write(bw);
            _skills_obtained.binary_write(bw);
            _skills_used_map.binary_write(bw);
            _gold_spent.binary_write(bw);
            _gold_earned.binary_write(bw);
            _battles_fought.binary_write(bw);
            _battles_won.binary_write(bw);
            _battles_fled.binary_write(bw);
            _time_spent_in_menus.binary_write(bw);
            _time_spent_in_shops.binary_write(bw);
            _time_spent_in_battle.binary_write(bw);
            _time_spent_in_map.binary_write(bw);
        }
        #endregion
    }
}
