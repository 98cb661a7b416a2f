/*
 * Stores integer game variables in a dictionary keyed by id. Unset ids read as 0, and setting an
 * id above 5000 throws. Named properties are fixed-id views onto the same indexer, and
 * binary_write and binary_read serialize the whole dictionary.
 */
using System;
using System.IO;

namespace ProjectOne
{
    public class Game_Variables
    {

        public SDictionary<int, int> data = new SDictionary<int, int>();

        public int this[int variable_id]
        {
            get { return data.ContainsKey(variable_id) ? data[variable_id] : 0; }

            // Unlike Game_Switches, which drops such writes, writing an id above 5000 raises an
            // exception here.
            set { if (variable_id <= 5000) data[variable_id] = value;else throw new Exception(); }
        }

        internal void binary_write(BinaryWriter bw)
        {
            data.Compact();
            data.binary_write(bw);
        }

        internal static Game_Variables binary_read(BinaryReader br)
        {
            // The read replaces data entirely with the dictionary taken from the stream.
            return new Game_Variables() { data = br.ReadDictionaryInt32Int32() };
        }

        private const int _leader = 22;
        public int party_leader { get { return this[_leader]; } set { this[_leader] = value; } }

        private const int _battleback_id = 33;
        internal int battleback_id { get { return this[_battleback_id]; } set { this[_battleback_id] = value; } }

        private const int _total_secrets = 113;
        internal int total_secrets { get { return this[_total_secrets]; } set { this[_total_secrets] = value; } }

        private const int _passages_index = 111;
        internal int passages_index { get { return this[_passages_index]; } set { this[_passages_index] = value; } }

        /// <summary>
        /// Tilemap values sit in consecutive variables starting at id 103, offset by p, so p 2
        /// reads variable 105. Both accessors go through the indexer, so set_tilemap_index throws
        /// once 103 + p exceeds 5000, for example at p 4898.
        /// </summary>
        internal int get_tilemap_index(int p)
        {
            return this[_tilemap_index + p];
        }
        internal void set_tilemap_index(int p , int value)
        {
             this[_tilemap_index + p]=value;
        }

        private const int _expected_level_for_battles = 100;
        internal int expected_level_for_battles { get { return this[_expected_level_for_battles]; } set { this[_expected_level_for_battles] = value; } }

        private const int _episode_number = 102;
        internal int episode_number { get { return this[_episode_number]; } set { this[_episode_number] = value; } }

        private const int _game_version = 99;
        internal int game_version { get { return this[_game_version]; } set { this[_game_version] = value; } }

        private const int _menu_suggestion = 30;
        internal int menu_suggestion { get { return this[_menu_suggestion]; } set { this[_menu_suggestion] = value; } }

        private const int _tilemap_index = 103;

        private const int _difficulty = 66;
        internal int difficulty { get { return this[_difficulty]; } set { this[_difficulty] = value; } }

        private const int _extra_follower = 101;
        internal void set_normal_battle()
        {
        }
        public int extra_follower { get { return this[_extra_follower]; } set { this[_extra_follower] = value; } }
        

    }
}
