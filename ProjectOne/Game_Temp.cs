using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    class Game_Temp
    {
        public string next_scene;                     // Next screen transition
        public BGM map_bgm;                   // Map BGM memory
        public BGS map_bgs;                   // Map BGS memory
        public int common_event_id;              // Common event ID
        private bool _in_battle;                    // Battle flag
        public MyIntDelegate battle_proc;                   // Battle calling process
        public List<int[]> shop_goods;                  // Shop item list
        public bool shop_purchase_only;               // Shop purchase-only flag
        public int name_actor_id;                  // Name input actor ID
        public int name_max_char;                  // Name input max character count
        public bool menu_beep;                    // Decision sound played flag
        public int last_file_index;                 // Save/load files last file index
        public int debug_top_row;                  // Debug screen top row
        public int debug_index;                    // Debug screen cursor position
        public bool show_passages = true;
        public Texture2D background_bitmap;             // Battle back (loser screenshot)
        public List<short> playerControlledEventsId;
        public bool arena_mode = false;
        
        
        
        /// <summary>
        /// Setting this also swaps Globals.game_set between the battle and map objects. Because
        /// initialize assigns false, constructing Game_Temp points game_set at the map.
        /// </summary>
        public bool in_battle {
            get { return _in_battle; }
            set
            {
                if (value == true)
                    Globals.game_set = Globals.game_battle;
                else
                    Globals.game_set = Globals.game_map;
                _in_battle = value;
            }
        }
        /// <summary>
        /// Both flags always report false, and assigned values are discarded. The assignment in
        /// initialize therefore has no effect.
        /// </summary>
        public bool isMultiplayer { get { return false; } set { } }
        public bool isMultiplayerBattle { get { return false; } set { } }

        public Game_Temp()
        {
            this.initialize();
        }

        /// <summary>
        /// Leaves show_passages, arena_mode and playerControlledEventsId as they were, so a
        /// re-initialise keeps their values.
        /// </summary>
        public void initialize()
        {
            next_scene = null;
            map_bgm = null;
            map_bgs = null;
            common_event_id = 0;
            in_battle = false;
            battle_proc = null;
            shop_goods = null;
            shop_purchase_only = false;
            name_actor_id = 0;
            name_max_char = 0;
            menu_beep = false;
            last_file_index = 0;
            debug_top_row = 0;
            debug_index = 0;
            background_bitmap = null;
            isMultiplayer = false;
        }

        /// <summary>
        /// Never below 1. An unset episode variable reads 0 and gives 1; a stored 3 gives 3.
        /// </summary>
        public int episode
        {
            get { return Math.Max(Globals.game_variables.episode_number, 1); }

        }
    }
}
