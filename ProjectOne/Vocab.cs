/*
 * Holds the game's on-screen text as static fields of one class. Assigning a localized dictionary
 * to vocab_dictionary runs Update, which copies each entry's first string, or its whole array,
 * into the field of the matching name. Until that runs, the fields without initializers are null
 * and only the literals near the end of the class carry text. Helper methods then turn numeric
 * codes into words by indexing the loaded arrays with a fallback slot, build control hints from
 * the input mode read from Globals.Input on each call, expand placeholders in text, and rename
 * picture assets for the current lang. Update must therefore run before any lookup or hint
 * property here is used.
 */
using System;
using System.Collections.Generic;
using RPG;

namespace ProjectOne
{

    #region ============================ VOCABOLARIO ============================


    /// <summary>
    /// Static and never instantiated, so all text is process-wide shared state. A later assignment
    /// to vocab_dictionary overwrites every field Update sets, and readers see the new language on
    /// their next access.
    /// </summary>
    internal static class Vocab
    {
        /// <summary>
        /// Like the other string fields with no initializer, this stays null until Update copies
        /// the dictionary entry whose key spells the same name.
        /// </summary>
        public static string PartyName;

        // Performances
        public static string Emerge;
        public static string Preemptive;
        public static string Surprise;
        public static string EscapeStart;
        public static string EscapeFailure;
        public static string Victory;
        public static string Defeat;

        // Loot
        public static string ObtainExp;
        public static string ObtainGold;
        public static string ObtainItem;
        public static string LevelUp;
        public static string ObtainSkill;

        // Combat
        public static string DoAttack;
        public static string DoGuard;
        public static string DoEscape;
        public static string DoWait;
        public static string UseItem;
        /// <summary>
        /// This class never formats the combat texts; they are stored exactly as loaded, including
        /// any format slots they contain.
        /// </summary>
        public static string CriticalToEnemy;
        public static string CriticalToActor;
        public static string ActorDamage;
        public static string ActorLoss;
        public static string ActorDrain;
        public static string ActorNoDamage;
        public static string ActorNoHit;
        public static string ActorEvasion;
        public static string ActorRecovery;
        public static string EnemyDamage;
        public static string EnemyLoss;
        public static string EnemyDrain;
        public static string EnemyNoDamage;
        public static string EnemyNoHit;
        public static string EnemyEvasion;
        public static string EnemyRecovery;
        public static string ActionFailure;

        // Options
        public static string powers;
        public static string leader;
        public static string tactics;
        public static string stats;
        public static string completion;
        public static string options;

        // Victory
        public static string[] VictoryItems;
        /// <summary>
        /// The victory arrays keep every string of their dictionary entry, unlike the single-word
        /// fields, which keep only the first element.
        /// </summary>
        public static string[] VictoryExperience;
        public static string[] VictoryLevel;
        public static string[] VictoryQuests;

        // OnePedia
        public static string op_help;
        public static string op_skills;
        public static string op_enemies;
        public static string op_items;
        public static string op_weapons;
        public static string op_armors;
        public static string op_states;
        public static string onepedia;

        // Help
        public static string[] HelpPagesNames;
        /// <summary>
        /// Update assigns none of the three help arrays, so they are null until something assigns
        /// them directly.
        /// </summary>
        public static string[] HelpPages;
        public static string[] HelpPagesCompiled;

        // Difficulties
        public static string easy;
        public static string normal;
        public static string hard;

        // Inventory
        public static string inventory;
        public static string op_main_quests;
        public static string op_side_quests;
        public static string op_completed_quests;
        public static string questlog;

        // Quits
        public static string credits;

        // Tokens
        public static string tokens;

        // System
        public static string xp_plus;
        public static string bon;
        public static string res;
        public static string cri;
        public static string ini;
        public static string eva;
        public static string mdmg;
        public static string initiative_roll;

        // State change messages
        public static string StatusChange;
        public static string Ko;

        // Global
        public static string level;         // 1
        public static string level_a;       // 2
        public static string hp;            // 3
        public static string hp_a;          // 4
        public static string mp;            // 5
        public static string mp_a;          // 6
        public static string dmg;           // 7
        /// <summary>
        /// cp_a and cp are loaded like their neighbours; cp is also the label GetCharName returns
        /// for index 12.
        /// </summary>
        public static string cp_a;          // 8
        public static string cp;            // 9
        public static string atk;           // 10
        public static string def;           // 11
        public static string spi;           // 12
        public static string agi;           // 13
        public static string weapon;        // 14
        public static string armor1;        // 15
        public static string armor2;        // 16
        public static string armor3;        // 17
        public static string armor4;        // 18
        public static string weapon1;       // 19
        public static string weapon2;       // 20
        public static string attack;        // 21
        public static string skill;         // 22
        public static string guard;         // 23
        public static string item;          // 24
        public static string equip;         // 25
        public static string status;        // 26
        public static string save;          // 27
        public static string game_end;      // 28
        public static string fight;         // 29
        public static string escape;        // 30
        public static string new_game;      // 31
        public static string continue_;     // 32
        public static string shutdown;      // 33
        public static string to_title;      // 34
        public static string resume;        // 35
        public static string save_game;     // 36
        public static string cancel;        // 37
        public static string gold;       // 38
        private static string[] elements;
        #endregion

        public static string quest_defeat;
        public static string quest_recover;
        public static string quest_discover;

        public static string stats_total;
        public static string stats_episode;
        public static string stats_level;

        public static string cast;
        public static string quest_overall;

        // ======================================================================


        #region ============================ ONEPEDIA ============================

        public static string help_to_use_an_item;
        public static string help_to_equip_a_weapon;
        public static string help_to_equip_gear;
        public static string help_to_use_a_healing;
        public static string help_to_equip_a_power;
        public static string help_to_equip_utility;
        public static string help_to_equip_ring;
        public static string help_to_equip_armor;
        public static string help_to_equip_accessory;
        public static string help_key_items;


        public static string[] inventory_categories;


        /// <summary>
        /// The six lookup arrays below are indexed by the number-to-text helpers near the end of
        /// the class, and each of those helpers falls back to a fixed slot when the number is out
        /// of range.
        /// </summary>
        public static string[] Scopes;
        public static string[] occasions;
        /// <summary>
        /// Not read from the dictionary under its own name: Update builds it from the four armor
        /// labels plus NotSet once those are loaded.
        /// </summary>
        public static string[] armorKinds;
        public static string[] stateRestrictions;
        public static string[] elementRanks;
        public static string[] stateRanks;


        //AchievementsSection
        public static string[] achi;
        public static string[] achi_descr;
        #endregion

        //FOrmationSection
        public static string help_formation;
        public static string help_formation_bis;

        public static string state_no_more;
        public static string state_has_still;
        public static string item_found;

        /// <summary>
        /// Loaded from the dictionary and separate from lang; Update never sets lang, so the two
        /// can disagree.
        /// </summary>
        public static string language_abbrev;


        /// <summary>
        /// Maps a stat index to its short label: 0 atk, 1 spi, 2 def, 3 agi, 4 hp, 5 dmg, 6 mp, 7
        /// mdmg, 8 res, 9 cri, 10 eva, 11 ini, 12 cp. This order differs from the numbered Global
        /// list above, so indices must follow this table. For example, GetCharName(2) returns the
        /// loaded def text. Labels are read at call time, so the result follows the most recent
        /// Update.
        /// </summary>
        public static string GetCharName(int i)
        {
            // Starts empty, but every switch arm assigns x, so this initial value is never
            // returned.
            string x = "";
            switch (i)
            {
                case 0: x = atk; break;
                case 1: x = spi; break;
                case 2: x = def; break;
                case 3: x = agi; break;
                case 4: x = hp; break;
                case 5: x = dmg; break;
                case 6: x = mp; break;
                case 7: x = mdmg; break;
                case 8: x = res; break;
                case 9: x = cri; break;
                case 10: x = eva; break;
                case 11: x = ini; break;
                case 12: x = cp; break;

                // Indices below 0 or above 12 return a fixed literal instead of throwing, so a bad
                // index produces unexpected text rather than an exception.
                default: x = "Boh"; break;
            }
            return x;
        }

        public static string always_active;
        public static string to_equip;
        public static string usable_on;

        public static string default_costs;
        public static string nondefault_costs;
        public static string damages;
        /// <summary>
        /// SkillToSpecial uses this as a format string whose {0} receives the mp label.
        /// </summary>
        public static string stat_damage;
        public static string heals;
        public static string variance;

        public static string specials;
        public static string removes;

        public static string element;
        public static string effect;
        public static string skills;
        public static string stun_res;
        public static string drops;
        public static string state_resistances;
        public static string elemental_resistances;

        public static string NotSet;
        /// <summary>
        /// Also what SkillToSpecial returns for a skill that has neither special flag set.
        /// </summary>
        public static string None;

        public static string AbsorbEffect;
        public static string GuardsFrom;
        public static string AfterBattles;
        public static string Consumable;
        public static string XPercentYFixedDamage;
        public static string XPercentYFixedHealing;

        public static string OrReceivesDamage;

        public static string CancelsAfterXTurnsYProb;
        public static string CancelsEveryTurnXProb;
        public static string CancelsAfterXTurns;
        public static string LastsUntilRemoved;
        public static string restriction;
        public static string ImmunityTo;


        public static string PriceIsX;



        public static string Causes;
        public static string BaseDmg;
        public static string BaseHeal;
        public static string ItemVariance;
        public static string AttackForce;
        public static string SpiritForce;
        public static string XRecoveredY;



        public static string[] stat_names_single;
        public static string[] stat_names_team;

        public static string[] options_helps;
        public static string[] options_names;


        // PRESS A!

        static string _lang;

        public static object @false;

        public static object @true;

        public static string achi_locked;

        public static string achi_perc;

        /// <summary>
        /// Recomputed on every read from the current favoriteInput, so the prompt follows a device
        /// switch without reloading any text. Gamepad yields the _Press word plus " A", keyboard
        /// _Press plus " Z"; touch, None and any other mode share the _Right_TAP phrase.
        /// </summary>
        public static string press_a
        {
            get
            {
                switch (Globals.Input.favoriteInput)
                {
                    // Before Update runs, _Press is null, and C# string concatenation treats null
                    // as empty, so this yields just " A" instead of throwing.
                    case InputMode.Gamepad: return _Press + " A";
                    case InputMode.Keyboard: return _Press + " Z";
                    case InputMode.Touch: return _Right_TAP;
                    case InputMode.None: return _Right_TAP;
                    default: return _Right_TAP;
                }
            }
        }

        /// <summary>
        /// Same mapping as press_a but built from _press and _right_TAP instead of _Press and
        /// _Right_TAP.
        /// </summary>
        public static string press_a_lc
        {
            get
            {
                switch (Globals.Input.favoriteInput)
                {
                    case InputMode.Gamepad: return _press + " A";
                    case InputMode.Keyboard: return _press + " Z";
                    case InputMode.Touch: return _right_TAP;
                    case InputMode.None: return _right_TAP;
                    default: return _right_TAP;
                }
            }
        }

        /// <summary>
        /// Private, so only this class reads it; Compile uses it to fill the &lt;Move&gt;
        /// placeholder.
        /// </summary>
        private static string movement
        {
            get
            {
                switch (Globals.Input.favoriteInput)
                {
                    case InputMode.Gamepad: return _Use_Left_Analog;
                    case InputMode.Keyboard: return _Use_Arrow_Keys;
                    case InputMode.Touch: return _Drag_left;
                    case InputMode.None: return _Drag_left;
                    default: return _Drag_left;
                }
            }
        }

        /// <summary>
        /// Gamepad gives _Hold plus " X". Keyboard joins _Hold and _Shift with one space, so words
        /// "Hold" and "Shift" become "Hold Shift". Every other mode shares _Drag_right_right.
        /// </summary>
        public static string run
        {
            get
            {
                switch (Globals.Input.favoriteInput)
                {
                    case InputMode.Gamepad: return _Hold + " X";
                    case InputMode.Keyboard: return _Hold + " " + _Shift;
                    case InputMode.Touch: return _Drag_right_right;
                    case InputMode.None: return _Drag_right_right;
                    default: return _Drag_right_right;
                }
            }
        }



        /// <summary>
        /// Builds the special-effect line for a skill from two flags. With neither flag set it
        /// returns the None text. With only damage_to_mp set it returns stat_damage formatted with
        /// the mp label, and with only absorb_damage it returns AbsorbEffect. A null skill throws
        /// NullReferenceException on the first flag read.
        /// </summary>
        public static string SkillToSpecial(UsableItem skill)
        {
            // count only records whether the MP text was written; the absorb branch uses it to
            // choose between replacing str and appending to it.
            int count = 0;
            string str = None;
            // string.Format puts the mp label into {0} of stat_damage. A format item above {0} in
            // the loaded text makes it throw FormatException, and text with no placeholder simply
            // drops the label.
            if (skill.damage_to_mp)
            {
                str = string.Format(stat_damage, mp);
                count += 1;
            }
            if (skill.absorb_damage)
            {
                if (count == 0)
                {
                    str = AbsorbEffect;
                }
                else
                {
                    // With both flags set, the result is the formatted MP text immediately
                    // followed by AbsorbEffect, with no separator added by this code.
                    str = str + AbsorbEffect;
                }
            }
            return str;
        }

        /// <summary>
        /// Replaces every occurrence of &lt;Action&gt;, &lt;Move&gt; and &lt;Run&gt; in p with the
        /// control hints for the current input mode. The hints are evaluated at call time, so text
        /// compiled before a device switch keeps the old hints until it is compiled again. A null p
        /// throws NullReferenceException.
        /// </summary>
        internal static string Compile(string p)
        {
            return p.Replace("<Action>", press_a)
                    .Replace("<Move>", movement)
                    .Replace("<Run>", run);
        }

        /// <summary>
        /// Write-only: assigning runs Update at once, and the dictionary object itself is not
        /// stored in any field; only the values copied out of it remain.
        /// </summary>
        public static LocalDictionary vocab_dictionary
        {
            set { Update(value); }
        }

        /// <summary>
        /// Returns the first string of the array stored under key and ignores any others. A missing
        /// key throws KeyNotFoundException from the Dictionary indexer, and an empty array throws
        /// IndexOutOfRangeException. Either way Update stops partway, so fields assigned before the
        /// bad key hold the new language and those after it keep their previous values.
        /// </summary>
        private static string Word(Dictionary<string, string[]> dic, string key)
        {
            return dic[key][0];
        }

        private static void Update(LocalDictionary _vocab_dictionary)
        {
            // Single words are read through Word below, while list-valued entries are taken whole
            // with the indexer.
            Dictionary<string, string[]> dic = (Dictionary<string, string[]>)_vocab_dictionary;

            // A fresh dictionary is built on every load, so a reference to tagdic taken earlier
            // keeps the previous language's words.
            tagdic = new Dictionary<string, string>();
            // Each tag is looked up under "tagdic_" plus its name; for example, "wolf" reads the
            // entry "tagdic_wolf". All ten keys must be present, or Update throws here before any
            // other field is loaded.
            string[] tags = new string[] { "undead", "wolf", "orckin", "chicken", "spellcaster", "lizard", "robot", "goldemon", "spaghetti", "dragon" };
            foreach (string tag in tags)
                tagdic[tag] = Word(dic, "tagdic_" + tag);

            skills_equipped = Word(dic, "skills_equipped");
            start_message = Word(dic, "start_message");
            // data_folder, help, language, apply, notifications, achi_word, achi_earned_descr and
            // achi_earned start with literal defaults further down. Update replaces them, so those
            // defaults only show until a load reaches their line.
            data_folder = Word(dic, "data_folder");
            language_abbrev = Word(dic, "language_abbrev");
            item_found = Word(dic, "item_found");
            always_active = Word(dic, "always_active");
            to_equip = Word(dic, "to_equip");
            to_unequip = Word(dic, "to_unequip");
            usable_on = Word(dic, "usable_on");
            default_costs = Word(dic, "default_costs");
            nondefault_costs = Word(dic, "nondefault_costs");
            damages = Word(dic, "damages");
            stat_damage = Word(dic, "stat_damage");
            heals = Word(dic, "heals");
            variance = Word(dic, "variance");
            specials = Word(dic, "specials");
            removes = Word(dic, "removes");
            element = Word(dic, "element");
            effect = Word(dic, "effect");
            skills = Word(dic, "skills");
            stun_res = Word(dic, "stun_res");
            drops = Word(dic, "drops");
            state_resistances = Word(dic, "state_resistances");
            elemental_resistances = Word(dic, "elemental_resistances");
            NotSet = Word(dic, "NotSet");
            None = Word(dic, "None");
            AbsorbEffect = Word(dic, "AbsorbEffect");
            GuardsFrom = Word(dic, "GuardsFrom");
            AfterBattles = Word(dic, "AfterBattles");
            Consumable = Word(dic, "Consumable");
            XPercentYFixedDamage = Word(dic, "XPercentYFixedDamage");
            XPercentYFixedHealing = Word(dic, "XPercentYFixedHealing");
            OrReceivesDamage = Word(dic, "OrReceivesDamage");
            CancelsAfterXTurnsYProb = Word(dic, "CancelsAfterXTurnsYProb");
            CancelsEveryTurnXProb = Word(dic, "CancelsEveryTurnXProb");
            CancelsAfterXTurns = Word(dic, "CancelsAfterXTurns");
            LastsUntilRemoved = Word(dic, "LastsUntilRemoved");
            restriction = Word(dic, "restriction");
            ImmunityTo = Word(dic, "ImmunityTo");
            PriceIsX = Word(dic, "PriceIsX");
            Causes = Word(dic, "Causes");
            BaseDmg = Word(dic, "BaseDmg");
            BaseHeal = Word(dic, "BaseHeal");
            ItemVariance = Word(dic, "ItemVariance");
            AttackForce = Word(dic, "AttackForce");
            SpiritForce = Word(dic, "SpiritForce");
            XRecoveredY = Word(dic, "XRecoveredY");
            quest_defeat = Word(dic, "quest_defeat");
            quest_recover = Word(dic, "quest_recover");
            quest_discover = Word(dic, "quest_discover");
            cp_a = Word(dic, "cp_a");
            cp = Word(dic, "cp");
            ShopBuy = Word(dic, "ShopBuy");
            ShopSell = Word(dic, "ShopSell");
            ShopCancel = Word(dic, "ShopCancel");
            Possession = Word(dic, "Possession");
            ExpTotal = Word(dic, "ExpTotal");
            ExpNext = Word(dic, "ExpNext");
            SaveMessage = Word(dic, "SaveMessage");
            LoadMessage = Word(dic, "LoadMessage");
            File = Word(dic, "File");
            PartyName = Word(dic, "PartyName");
            Emerge = Word(dic, "Emerge");
            Preemptive = Word(dic, "Preemptive");
            Surprise = Word(dic, "Surprise");
            EscapeStart = Word(dic, "EscapeStart");
            EscapeFailure = Word(dic, "EscapeFailure");
            Victory = Word(dic, "Victory");
            Defeat = Word(dic, "Defeat");
            ObtainExp = Word(dic, "ObtainExp");
            ObtainGold = Word(dic, "ObtainGold");
            ObtainItem = Word(dic, "ObtainItem");
            LevelUp = Word(dic, "LevelUp");
            ObtainSkill = Word(dic, "ObtainSkill");
            DoAttack = Word(dic, "DoAttack");
            DoGuard = Word(dic, "DoGuard");
            DoEscape = Word(dic, "DoEscape");
            DoWait = Word(dic, "DoWait");
            UseItem = Word(dic, "UseItem");
            CriticalToEnemy = Word(dic, "CriticalToEnemy");
            CriticalToActor = Word(dic, "CriticalToActor");
            ActorDamage = Word(dic, "ActorDamage");
            ActorLoss = Word(dic, "ActorLoss");
            ActorDrain = Word(dic, "ActorDrain");
            ActorNoDamage = Word(dic, "ActorNoDamage");
            ActorNoHit = Word(dic, "ActorNoHit");
            ActorEvasion = Word(dic, "ActorEvasion");
            ActorRecovery = Word(dic, "ActorRecovery");
            EnemyDamage = Word(dic, "EnemyDamage");
            EnemyLoss = Word(dic, "EnemyLoss");
            EnemyDrain = Word(dic, "EnemyDrain");
            EnemyNoDamage = Word(dic, "EnemyNoDamage");
            EnemyNoHit = Word(dic, "EnemyNoHit");
            EnemyEvasion = Word(dic, "EnemyEvasion");
            EnemyRecovery = Word(dic, "EnemyRecovery");
            StatusChange = Word(dic, "StatusChange");
            ActionFailure = Word(dic, "ActionFailure");
            initiative_roll = Word(dic, "initiative_roll");
            powers = Word(dic, "powers");
            leader = Word(dic, "leader");
            tactics = Word(dic, "tactics");
            stats = Word(dic, "stats");
            completion = Word(dic, "completion");
            options = Word(dic, "options");
            no_item_found = Word(dic, "no_item_found");
            some_item_found = Word(dic, "some_item_found");
            some_gold_found = Word(dic, "some_gold_found");
            gold_owned = Word(dic, "gold_owned");
            victory_next = Word(dic, "victory_next");
            victory_exp = Word(dic, "victory_exp");
            victory_ko = Word(dic, "victory_ko");
            levelup_points = Word(dic, "levelup_points");
            op_help = Word(dic, "op_help");
            op_skills = Word(dic, "op_skills");
            op_enemies = Word(dic, "op_enemies");
            op_items = Word(dic, "op_items");
            op_weapons = Word(dic, "op_weapons");
            op_armors = Word(dic, "op_armors");
            op_states = Word(dic, "op_states");
            onepedia = Word(dic, "onepedia");
            easy = Word(dic, "easy");
            normal = Word(dic, "normal");
            hard = Word(dic, "hard");
            inventory = Word(dic, "inventory");
            op_main_quests = Word(dic, "op_main_quests");
            op_side_quests = Word(dic, "op_side_quests");
            op_completed_quests = Word(dic, "op_completed_quests");
            questlog = Word(dic, "questlog");
            credits = Word(dic, "credits");
            tokens = Word(dic, "tokens");
            resume = Word(dic, "resume");
            save_game = Word(dic, "save_game");
            dmg = Word(dic, "dmg");
            xp_plus = Word(dic, "xp_plus");
            bon = Word(dic, "bon");
            res = Word(dic, "res");
            cri = Word(dic, "cri");
            ini = Word(dic, "ini");
            eva = Word(dic, "eva");
            mdmg = Word(dic, "mdmg");
            agi = Word(dic, "agi");
            spi = Word(dic, "spi");
            def = Word(dic, "def");
            atk = Word(dic, "atk");
            Ko = Word(dic, "Ko");
            new_game = Word(dic, "new_game");
            weapon2 = Word(dic, "weapon2");
            level = Word(dic, "level");
            level_a = Word(dic, "level_a");
            save = Word(dic, "save");
            armor2 = Word(dic, "armor2");
            to_title = Word(dic, "to_title");
            guard = Word(dic, "guard");
            mp = Word(dic, "mp");
            gold = Word(dic, "gold");
            escape = Word(dic, "escape");
            weapon1 = Word(dic, "weapon1");
            status = Word(dic, "status");
            armor1 = Word(dic, "armor1");
            shutdown = Word(dic, "shutdown");
            skill = Word(dic, "skill");
            hp_a = Word(dic, "hp_a");
            fight = Word(dic, "fight");
            armor4 = Word(dic, "armor4");
            equip = Word(dic, "equip");
            weapon = Word(dic, "weapon");
            continue_ = Word(dic, "continue_");
            attack = Word(dic, "attack");
            hp = Word(dic, "hp");
            game_end = Word(dic, "game_end");
            armor3 = Word(dic, "armor3");
            cancel = Word(dic, "cancel");
            item = Word(dic, "item");
            mp_a = Word(dic, "mp_a");
            stats_total = Word(dic, "stats_total");
            stats_episode = Word(dic, "stats_episode");
            stats_level = Word(dic, "stats_level");
            cast = Word(dic, "cast");
            quest_overall = Word(dic, "quest_overall");
            help_to_use_an_item = Word(dic, "help_to_use_an_item");
            help_to_equip_a_weapon = Word(dic, "help_to_equip_a_weapon");
            help_to_equip_gear = Word(dic, "help_to_equip_gear");
            help_to_use_a_healing = Word(dic, "help_to_use_a_healing");
            help_to_equip_a_power = Word(dic, "help_to_equip_a_power");
            help_to_equip_utility = Word(dic, "help_to_equip_utility");
            help_to_equip_ring = Word(dic, "help_to_equip_ring");
            help_to_equip_armor = Word(dic, "help_to_equip_armor");
            help_to_equip_accessory = Word(dic, "help_to_equip_accessory");
            help_key_items = Word(dic, "help_key_items");
            // List-valued entries share the array object the dictionary holds rather than copying
            // it, so changing an element through either reference changes it for both.
            VictoryItems = dic["VictoryItems"];
            VictoryExperience = dic["VictoryExperience"];
            VictoryLevel = dic["VictoryLevel"];
            VictoryQuests = dic["VictoryQuests"];
            elements = dic["elements"];
            inventory_categories = dic["inventory_categories"];
            Scopes = dic["Scopes"];
            occasions = dic["occasions"];
            stateRestrictions = dic["stateRestrictions"];
            elementRanks = dic["elementRanks"];
            stateRanks = dic["stateRanks"];
            stat_names_single = dic["stat_names_single"];
            stat_names_team = dic["stat_names_team"];
            help_formation = Word(dic, "help_formation");
            help_formation_bis = Word(dic, "help_formation_bis");
            state_no_more = Word(dic, "state_no_more");
            state_has_still = Word(dic, "state_has_still");
            options_helps = dic["options_helps"];
            options_names = dic["options_names"];
            // @false and @true are typed object, but they receive plain strings here, so readers
            // need a cast or ToString to use them as text.
            @false = Word(dic, "@false");
            @true = Word(dic, "@true");
            ShopConfirm = Word(dic, "ShopConfirm");
            ShopFor = Word(dic, "ShopFor");
            Yes = Word(dic, "Yes");
            No = Word(dic, "No");
            // These underscore-prefixed words are the pieces press_a, press_a_lc, movement and run
            // combine by input mode.
            _press = Word(dic, "_press");
            _Right_TAP = Word(dic, "_Right_TAP");
            _Press = Word(dic, "_Press");
            _right_TAP = Word(dic, "_right_TAP");
            _Hold = Word(dic, "_Hold");
            _Use_Left_Analog = Word(dic, "_Use_Left_Analog");
            _Use_Arrow_Keys = Word(dic, "_Use_Arrow_Keys");
            _Drag_left = Word(dic, "_Drag_left");
            _Shift = Word(dic, "_Shift");
            _Drag_right_right = Word(dic, "_Drag_right_right");
            help = Word(dic, "help");
            privacy = Word(dic, "privacy");
            privacy_title = Word(dic, "privacy_title");
            created = Word(dic, "created");
            dateFormat = Word(dic, "dateFormat");
            import_saved_games = Word(dic, "import_saved_games");
            export_saved_games = Word(dic, "export_saved_games");
            ShareTitleW8 = Word(dic, "ShareTitleW8");
            ShareDescriptionW8 = Word(dic, "ShareDescriptionW8");
            IncreseSizeToPlay = Word(dic, "IncreseSizeToPlay");
            extra = Word(dic, "extra");
            save_and_continue = Word(dic, "save_and_continue");
            restore_defaults = Word(dic, "restore_defaults");
            press_a_button_to_assign_to = Word(dic, "press_a_button_to_assign_to");
            silent_mode = Word(dic, "silent_mode");
            key_configuration = Word(dic, "key_configuration");
            could_file_management = Word(dic, "could_file_management");
            gallery = Word(dic, "gallery");
            performances = Word(dic, "performances");
            advanced_settings = Word(dic, "advanced_settings");
            downloading_saves_to_device = Word(dic, "downloading_saves_to_device");
            uploading_saves = Word(dic, "uploading_saves");
            cloud_error = Word(dic, "cloud_error");
            downloading = Word(dic, "downloading");
            uploading = Word(dic, "uploading");
            cleaning_up = Word(dic, "cleaning_up");
            extracting_files = Word(dic, "extracting_files");
            cloud_completed = Word(dic, "cloud_completed");
            compressing = Word(dic, "compressing");
            no_saved_games_found_to_upload = Word(dic, "no_saved_games_found_to_upload");
            press_a_key_to_assign_to = Word(dic, "press_a_key_to_assign_to");
            gamepad = Word(dic, "gamepad");
            keyboard = Word(dic, "keyboard");
            skydrive_not_reachable = Word(dic, "skydrive_not_reachable");
            save_to_cloud = Word(dic, "save_to_cloud");
            save_to_device = Word(dic, "save_to_device");
            login_to_ = Word(dic, "login_to_");
            create_cloud_account = Word(dic, "create_cloud_account");
            unable_to_connect_to_account = Word(dic, "unable_to_connect_to_account");
            login_timeout = Word(dic, "login_timeout");
            logging_in = Word(dic, "logging_in");
            completed = Word(dic, "completed");
            story = Word(dic, "story");
            side_quests = Word(dic, "side_quests");
            secrets = Word(dic, "secrets");
            guard_duration = Word(dic, "guard_duration");
            language = Word(dic, "language");
            apply = Word(dic, "apply");
            automatic = Word(dic, "automatic");
            notifications = Word(dic, "notifications");
            // The keys differ from the field names here: achi reads "achievements", achi_word
            // reads "achi_name" and achi_descr reads "achievements_descr".
            achi = dic["achievements"];
            achi_word = Word(dic, "achi_name");
            achi_descr = dic["achievements_descr"];
            achi_earned_descr = Word(dic, "achi_earned_descr");
            achi_earned = Word(dic, "achi_earned");
            achi_locked = Word(dic, "achi_locked");
            achi_perc = Word(dic, "achi_perc");

            // Must stay after the armor1 to armor4 and NotSet loads above. It copies their current
            // values into a five-slot array, with NotSet at index 4 as the fallback used by
            // armorKindToString. Placed earlier, it would capture null or the previous language's
            // strings.
            armorKinds = new string[] { armor1, armor2, armor3, armor4, NotSet };
        }

        /// <summary>
        /// Returns "_cn" only when lang equals "cn" exactly, which is a case-sensitive comparison.
        /// Every other value, including null or "CN", returns "_rus".
        /// </summary>
        public static string Font_Suffix
        {
            get
            {
                // String == compares by value, so an equal string built at runtime matches, and a
                // null lang does not throw here.
                if (lang == "cn")
                    return "_cn";
                return "_rus";
            }
        }



        public static string start_message;
        //localization

        public static string to_unequip;
        public static string skills_equipped;

        /// <summary>
        /// Plain wrapper over _lang with no validation. Update never sets it, so it must be
        /// assigned on its own and stays null until then.
        /// </summary>
        public static string lang
        {
            get { return _lang; }
            set { _lang = value; }
        }

        /// <summary>
        /// Lower-cases lang with the invariant culture and prefixes an underscore; for example,
        /// lang "CN" gives "_cn". Throws NullReferenceException if lang is null.
        /// </summary>
        private static string localization_substring
        {
            get { return "_" + lang.ToLowerInvariant(); }
        }

        /// <summary>
        /// Only names ending in "_eng" are changed, but Replace then rewrites every "_eng" in the
        /// name, not just the suffix. With lang "cn", "bg_eng" becomes "bg_cn" and "a_eng_b_eng"
        /// becomes "a_cn_b_cn". Other names are returned unchanged, and a null picture_name throws.
        /// </summary>
        internal static string localize(string picture_name)
        {
            if (picture_name.EndsWith("_eng"))
                return picture_name.Replace("_eng", localization_substring);
            else
                return picture_name;
        }

        /// <summary>
        /// Indices 1 up to Scopes.Length - 1 return their own entry. Zero, negatives and anything
        /// past the end all return Scopes[0], so slot 0 doubles as the fallback. With five scopes,
        /// 4 returns Scopes[4] and 7 returns Scopes[0]. Needs a non-empty Scopes array loaded by
        /// Update.
        /// </summary>
        internal static string ScopeToString(int scope)
        {
            if (scope > 0 && scope < Scopes.Length)
                return Scopes[scope];
            return Scopes[0];
        }

        /// <summary>
        /// Unlike the scope lookup, 0 is a valid index here. Out-of-range values fall back to
        /// occasions[3]; for example, 9 with four entries gives occasions[3]. The loaded array
        /// therefore needs at least four entries, or the fallback itself throws.
        /// </summary>
        internal static string OccasionToString(int occasion)
        {
            if (occasion >= 0 && occasion < occasions.Length)
            {
                return occasions[occasion];
            }
            return occasions[3];
        }

        /// <summary>
        /// Kinds 0 to 4 map directly. Any other value returns slot 4, the NotSet text Update places
        /// there, so kind -1 gives NotSet.
        /// </summary>
        internal static string armorKindToString(int kind)
        {
            if (kind >= 0 && kind < armorKinds.Length)
            {
                return armorKinds[kind];
            }
            return armorKinds[4];
        }

        /// <summary>
        /// Same rule as ScopeToString: slot 0 answers both restriction 0 and any out-of-range value
        /// such as -3.
        /// </summary>
        internal static string stateRestrictionToString(int restriction)
        {
            if (restriction > 0 && restriction < stateRestrictions.Length)
            {
                return stateRestrictions[restriction];
            }
            return stateRestrictions[0];
        }

        /// <summary>
        /// Rank 0 and out-of-range ranks both return elementRanks[0]; the array must be non-empty.
        /// </summary>
        internal static string elementRankToString(int ranklevel)
        {
            if (ranklevel > 0 && ranklevel < elementRanks.Length)
            {
                return elementRanks[ranklevel];
            }
            return elementRanks[0];
        }

        /// <summary>
        /// Same fallback as elementRankToString, using slot 0 of the state rank array for rank 0
        /// and for any out-of-range value.
        /// </summary>
        internal static string stateRankToString(int ranklevel)
        {
            if (ranklevel > 0 && ranklevel < stateRanks.Length)
            {
                return stateRanks[ranklevel];
            }
            return stateRanks[0];
        }

        /// <summary>
        /// Keys are the ten tag names listed in Update, such as "dragon"; the indexer throws
        /// KeyNotFoundException for any other tag.
        /// </summary>
        public static Dictionary<string, string> tagdic;

        public static string victory_next;

        public static string victory_exp;

        public static string victory_ko;

        public static string levelup_points;

        public static string no_item_found;

        public static string some_item_found;

        public static string some_gold_found;

        public static string gold_owned;

        public static string ShopBuy;

        public static string ShopSell;

        public static string ShopCancel;

        public static string ShopConfirm;

        public static string ShopFor;

        public static string Possession;

        public static string ExpTotal;

        public static string ExpNext;

        public static string SaveMessage;

        public static string LoadMessage;

        public static string File;

        public static string Yes;

        public static string No;

        public static string _press;

        public static string _Right_TAP;

        public static string _Press;

        public static string _right_TAP;

        public static string _Hold;

        public static string _Use_Left_Analog;

        public static string _Use_Arrow_Keys;

        public static string _Drag_left;

        public static string _Shift;

        public static string _Drag_right_right;

        public static string privacy;

        public static string privacy_title;
        public static string created;
        public static string dateFormat;
        public static string import_saved_games;
        public static string export_saved_games;
        public static string ShareTitleW8;

        public static string ShareDescriptionW8;

        public static string IncreseSizeToPlay;

        public static string extra;

        public static string save_and_continue;

        public static string restore_defaults;

        public static string press_a_button_to_assign_to;



        //Options Menu Initial



        public static string silent_mode;

        public static string key_configuration;

        public static string could_file_management;

        public static string gallery;

        public static string performances;

        public static string advanced_settings;



        //Cloud Frame


        public static string downloading_saves_to_device;

        public static string uploading_saves;

        public static string cloud_error;

        public static string downloading;

        public static string uploading;

        public static string cleaning_up;

        public static string extracting_files;

        public static string cloud_completed;

        public static string compressing;

        public static string no_saved_games_found_to_upload;



        //Controls

        public static string press_a_key_to_assign_to;

        public static string gamepad;

        public static string keyboard;



        //Storage

        public static string skydrive_not_reachable;

        public static string save_to_cloud;

        public static string save_to_device;

        public static string login_to_;

        public static string create_cloud_account;



        public static string unable_to_connect_to_account;

        public static string login_timeout;

        public static string logging_in;

        public static string completed;


        public static string story;

        public static string side_quests;

        public static string secrets;



        //Battle Menu

        public static string guard_duration;

        /// <summary>
        /// Private, though Update still loads it with the other text.
        /// </summary>
        static string automatic;

        /// <summary>
        /// Fields from here on start with fixed literals. Those that Update does not assign, such
        /// as game_service, login_format, sync_status_format and the backup messages, keep these
        /// values whatever language is loaded.
        /// </summary>
        public static string game_service = "Steam";
        public static string achi_word = "Achievement";
        public static string achi_earned_descr = "Great job!  You earned an achievement: {0}";
        public static string achi_earned = "Achievement Earned";
        public static string push_new_message_received = "News from Doom and Destiny!";
        /// <summary>
        /// login_format and logout_format each take one string.Format argument in {0}.
        /// </summary>
        public static string login_format = "{0} Login";
        public static string logout_format = "{0} Logout";
        public static string show_achievements = "Show Achievements";
        public static string sync_achievements = "Sync Achievements";
        /// <summary>
        /// Has two format items, {0} and {1}, so formatting it with a single argument throws
        /// FormatException.
        /// </summary>
        public static string sync_status_format = "Synchronizing {0}/{1}";
        public static string buy_now = "Shop";
        public static string maybe_later = "No thanks";
        public static string data_folder = "Data";
        public static string help = "Help";
        public static string language = "Language";
        public static string apply = "Apply";
        public static string multiplayer = "Multiplayer";
        public static string best_match = "Best Match";
        public static string host_game = "Host Game";
        public static string join_game = "Join Game";
        public static string notifications = "Notifications";
        public static string download_saves_warning = "WARNING: This will overwrite all local data";
        public static string create_backup = "Create Backup";
        public static string recover_backup = "Recover Backup";
        /// <summary>
        /// The literal already ends with the unit after {0}, so the caller supplies only the
        /// number.
        /// </summary>
        public static string clear_backups = "Clear All Backups {0} kB";
        public static string backup_success = "Backup Success";
        public static string delete_backups_success = "Cleared all backups";
        public static string recover_backup_success = "Recover Backup Success";
    }
}
