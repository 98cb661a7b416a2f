/*
 * Stores boolean game switches in a dictionary keyed by switch id. Reading an unset id returns
 * false, and writes to ids above 5000 are silently dropped. The named properties are fixed-id
 * views onto the same indexer, so the same rules apply to them. binary_write and binary_read
 * serialize the whole dictionary. store_save_point copies follower, caterpillar, encounter and
 * autolight state from the globals into reserved ids, and restore_save_point later copies it back.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace ProjectOne
{
    public class Game_Switches
    {
        private const int _is_trial = 400;
        private const int _is_free = 549;
        private const int _disable_to_title = 487;
        private const int _show_followers = 100;
        private const int _show_caterpillar = 300;
        public SDictionary<int, bool> data;

        public Game_Switches()
        {
            data = new SDictionary<int, bool>();

        }
        public bool this[int switch_id]
        {

            get { return data.ContainsKey(switch_id) ? data[switch_id] : false; }

            set { if (switch_id <= 5000) data[switch_id] = value; }
        }

        internal List<int> getAllKeys()
        {
            return data.Keys.ToList();
        }
        internal List<bool> getAllData()
        {
            return data.Values.ToList();
        }
        internal void binary_write(BinaryWriter bw)
        {
            // Compact is called on the live dictionary itself, not on a copy, just before it is
            // serialized.
            data.Compact();
            data.binary_write(bw);
        }
        internal static Game_Switches binary_read(BinaryReader br)
        {
            return new Game_Switches() { data = br.ReadDictionaryInt32Bool() };
        }

        public bool is_free { get { return this[_is_free]; } set { this[_is_free] = value; } }
        public bool is_trial { get { return this[_is_trial]; } set { this[_is_trial] = value; } }
        public bool disable_to_title { get { return this[_disable_to_title]; } set { this[_disable_to_title] = value; } }
        public bool show_followers { get { return this[_show_followers]; } set { this[_show_followers] = value; } }
        public bool show_caterpillar { get { return this[_show_caterpillar]; } set { this[_show_caterpillar] = value; } }

        /// <summary>
        /// Ids 1000 to 1002 fall back to false when never stored, so restoring without an earlier
        /// store_save_point turns followers, caterpillar and encounter_disabled off. Ids 1005 and
        /// 1006 are applied only when present, so older data leaves the autolight settings as they
        /// are.
        /// </summary>
        internal void restore_save_point()
        {
            this.show_followers = this[1000];
            this.show_caterpillar = this[1001];
            Globals.game_system.encounter_disabled = this[1002];
            if (data.ContainsKey(1005))
            {
                Globals.AutolightSettings.enabled = data[1005];
            }

            if (data.ContainsKey(1006))
            {
                Globals.AutolightSettings.character = data[1006];
            }
        }

        /// <summary>
        /// Writes go straight to data rather than through the indexer. These ids are all below
        /// 5000, so the result is the same either way. They must stay in step with the ids
        /// restore_save_point reads.
        /// </summary>
        internal void store_save_point()
        {
            data[1000] = show_followers;
            data[1001] = show_caterpillar;
            data[1002] = Globals.game_system.encounter_disabled;

            data[1005] = Globals.AutolightSettings.enabled;
            data[1006] = Globals.AutolightSettings.character;
        }
    }


}
