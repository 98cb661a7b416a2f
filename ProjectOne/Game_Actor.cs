/*
 * Models one party member as a battler: its identity, graphics, equipment ids, level and
 * experience, and two skill lists (owned and equipped) come from the database actor entry and are
 * kept in public fields. setup copies that entry in and builds the experience table, and
 * binary_write and binary_read save and restore the same fields in a fixed order. Equipment
 * changes go through change_equip, which swaps items with the party inventory and keeps the
 * current HP and MP fractions. Derived values such as max HP, evasion or critical rate are
 * recomputed from atk, spi, def and agi, then equipment, then states. After equipment or skill
 * changes, cached_maxhp and cached_maxmp are refreshed, and the party leader bonus is removed and
 * re-added so it reflects the new stats.
 */
using System;
using System.Collections.Generic;
using IronPython.Hosting;
using IronPython.Runtime;
using Microsoft.Scripting.Hosting;
using RPG;
using System.IO;
using Steamworks;

namespace ProjectOne
{
    public class Game_Actor : Game_Battler, IBinarizable
    {
        /// <summary>
        /// Sets only the side markers. Every actor field keeps its default until initialize or
        /// binary_read fills it.
        /// </summary>
        public Game_Actor()
        {
            friendly_unit_type = Unit_Type.Party;
            enemy_unit_type = Unit_Type.Troop;
            isRightUnit = false;
        }

        /// <summary>
        /// Builds the actor from database entry actor_id (1-based), then marks it as a party unit
        /// fighting the troop on the left side.
        /// </summary>
        public Game_Actor(int actor_id)
        {
            initialize(actor_id);
            friendly_unit_type = Unit_Type.Party;
            enemy_unit_type = Unit_Type.Troop;
            isRightUnit = false;
        }

        /// <summary>
        /// Declared new rather than override, so a call made through a Game_Battler-typed reference
        /// runs only the base version. The write order here must match binary_read field for field,
        /// including the string and int types.
        /// </summary>
        public new void binary_write(BinaryWriter bw)
        {
            base.binary_write(bw);
            bw.Write(_name);
            bw.Write(character_name);
            bw.Write(character_index);
            bw.Write(face_name);
            bw.Write(face_index);
            bw.Write(_class_id);
            bw.Write(weapon_id);
            bw.Write(armor1_id);
            bw.Write(armor2_id);
            bw.Write(armor3_id);
            bw.Write(armor4_id);
            bw.Write(level);
            bw.Write(exp);
            bw.Write(actor_id);
            // The owned-skill id list is written with its own helper and read back with
            // ReadListInt32, so both sides must keep that pairing.
            _skillInventory.binary_write(bw);
            // The optional stats block follows directly after position. Only actors with actor_id
            // below 5 write it, and the reader uses the same test on the actor_id it has just
            // read.
            bw.Write(position);
            //Save stats
            if (actor_id < 5)
                stats.binary_write(bw);
        }
        /// <summary>
        /// Reads the base battler data, then this class's fields, in exactly the order binary_write
        /// emits them.
        /// </summary>
        public new void binary_read(BinaryReader br)
        {
            base.binary_read(br);
            _name = br.ReadString();
            character_name = br.ReadString();
            character_index = br.ReadInt32();
            face_name = br.ReadString();
            face_index = br.ReadInt32();
            _class_id = br.ReadInt32();
            weapon_id = br.ReadInt32();
            armor1_id = br.ReadInt32();
            armor2_id = br.ReadInt32();
            armor3_id = br.ReadInt32(); 
            armor4_id = br.ReadInt32();
            level = br.ReadInt32();
            exp = br.ReadInt32();
            // actor_id must be read before the stats test below, because that test decides whether
            // the stream holds a stats block.
            actor_id = br.ReadInt32();
            _skillInventory = br.ReadListInt32();
            position = br.ReadInt32();

            //Read stats
            if (actor_id < 5)
            {
                // Actor_Stats consumes its own bytes from the reader. exp_list is not in the
                // stream, so it is rebuilt from the formula here.
                stats = new Actor_Stats(br);
                make_exp_list();
            }

            // The caches are refreshed only after equipment, stats and base data are all restored,
            // because max HP and MP are derived from them.
            cached_maxhp = maxhp;
            cached_maxmp = maxmp;
            isRightUnit = false;
        }

        /// <summary>
        /// Backed by _name. setup seeds it from the database actor, and it can be renamed
        /// independently of loc_name.
        /// </summary>
        internal override string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Always reads the database actor's name, so renaming through name does not change what
        /// loc_name returns.
        /// </summary>
        public override string loc_name
        {
            get
            {
                return actor.name;
            }
        }
        /// <summary>
        /// Extra bonus arrays that leader_bonuses appends after the two computed by
        /// leader_bonuses_base.
        /// </summary>
        public List<int[]> leader_bonuses_skills = new List<int[]>();

        public List<int> skillInventory_id
        {
            get
            {
                return _skillInventory;
            }
            set
            {
                _skillInventory = value;
            }
        }

        /// <summary>
        /// leader_bonuses_base builds a new list on each call, so appending here never grows
        /// leader_bonuses_skills. The returned list shares the same array objects, though.
        /// </summary>
        public List<int[]> leader_bonuses(int position)
        {
            List<int[]> baseBonus = leader_bonuses_base(position);
            baseBonus.AddRange(leader_bonuses_skills);
            return baseBonus;
        }

        public List<int[]> leader_bonuses_base(int position)
        {
            int[] lead1;
            int[] lead2;
            int[] lvlBonusses;
            // bscLvl counts 2 per level up to level 10 and 1 per level after that. advLvl counts
            // only levels above 10. anti1 is negative for the first ten levels and then rises.
            // Example at level 15: bscLvl = 20+5 = 25, advLvl = 5, anti1 = -20+5 = -15. At level
            // 5: bscLvl 10, advLvl 0, anti1 -10.
            int bscLvl = Math.Min(10, level) * 2 + Math.Max(level - 10, 0);
            int advLvl = Math.Max(level - 10, 0);
            int anti1 = -Math.Min(10, level) * 2 + Math.Max(level - 10, 0);
            switch (position)
            {
                case 0:
                    // Position 0 puts the strong amount first and the penalty second, position 1
                    // gives both the smaller advanced amount, and every other position swaps the
                    // first case. At level 15, position 2 gives {-15, 25}.
                    lvlBonusses = new int[2] { bscLvl, anti1 };
                    break;
                case 1:
                    lvlBonusses = new int[2] { advLvl, advLvl };
                    break;
                default:
                    lvlBonusses = new int[2] { anti1, bscLvl };
                    break;
            }

            switch (actor_id)
            {
                case 1: //Matternity
                    // Each bonus array starts with a fixed code and then the amount, scaled by the
                    // same conversion factor the stat getters use. For example, actor 3 at level
                    // 15, position 0 gives {1, 25*atk_to_hp} and {8, -15*atk_to_dmg}.
                    lead1 = new int[2] { 2, lvlBonusses[0] * spi_to_mp };
                    lead2 = new int[2] { 10, lvlBonusses[1] * spi_to_matk };
                    break;
                case 2: //Aura
                    lead1 = new int[3] { 13, lvlBonusses[0] * def_to_res, 0 };
                    // Sign times max(|x|/cri_to_def, 1) keeps a nonzero amount at a magnitude of
                    // at least 1 after the division. An amount of exactly 0 stays 0 because
                    // Math.Sign returns 0.
                    lead2 = new int[2] { 9, Math.Sign(lvlBonusses[1]) * Math.Max(Math.Abs(lvlBonusses[1]) / cri_to_def, 1) };
                    break;
                case 3://Paternity
                    lead1 = new int[2] { 1, lvlBonusses[0] * atk_to_hp };
                    lead2 = new int[2] { 8, lvlBonusses[1] * atk_to_dmg };
                    break;
                default: //Proletarian
                    // Same sign-preserving minimum of 1 as above, here with eva_to_agi as the
                    // divisor. The second entry below uses plain integer division, which truncates
                    // toward zero and can become 0.
                    lead1 = new int[2] { 4, Math.Sign(lvlBonusses[0]) * Math.Max(Math.Abs(lvlBonusses[0]) / eva_to_agi, 1) };
                    lead2 = new int[2] { 11, lvlBonusses[1] / ini_to_agi };
                    break;
            }
            return new List<int[]> { lead1, lead2 };
        }

        /// <summary>
        /// Bounds that maxcp is clamped to.
        /// </summary>
        private static int CP_MAX = 20;
        private static int CP_MIN = 0;

        /// <summary>
        /// Returns how much the CP total from characteristics would rise if the characteristic at
        /// index (0 atk, 1 spi, 2 def, 3 agi) were one higher. Any other index leaves the array
        /// unchanged and yields 0.
        /// </summary>
        public double CP_CALC_DELTA_PLUS1(int index)
        {
            int[] chars = new int[] { atk, spi, def, agi };
            // Example: atk 20 gives char_to_pp 1, and atk 21 gives 2, so index 0 at atk 20 returns
            // 1.
            if (index >= 0 && index < 4)
                chars[index] += 1;
            int char_pp = 0;
            for (int i = 0; i < 4; i++)
                char_pp += char_to_pp(chars[i]);
            return char_pp - CP_CALC_EXP;
        }

        public double CP_CALC_EXP
        {
            get
            {
                // The total CP earned is the sum of char_to_pp over the four base characteristics.
                int[] chars = new int[] { atk, spi, def, agi };
                int char_pp = 0;
                for (int i = 0; i < 4; i++)
                    char_pp += char_to_pp(chars[i]);
                return char_pp;
            }
        }
        public double CP_CALC_USED
        {
            get
            {
                int cp_used = 0;
                // The CP in use is the sum of the pp cost of every equipped skill.
                foreach (var skill in skills)
                    cp_used += skill.pp;
                return cp_used;
            }
        }


        public int cp
        {
            get
            {
                // Free CP is earned minus used, floored at 0 so that over-spending shows 0 and
                // never a negative value.
                return (int)Math.Max(CP_CALC_EXP - CP_CALC_USED, 0);
            }
        }
        public int maxcp
        {
            get
            {
                // Earned CP plus cp_plus, clamped to the CP_MIN..CP_MAX range of 0 to 20.
                return (int)Math.Max(Math.Min(CP_CALC_EXP + cp_plus, CP_MAX), CP_MIN);
            }
        }

        public bool all_78
        {
            // True only when all four base characteristics are at least 78.
            get { return (atk >= 78 && def >= 78 && agi >= 78 && spi >= 78); }
        }

        public void initialize(int actor_id)
        {
            // The base initialize runs first. setup then stores actor_id itself before reading the
            // database entry. The stats object is created last and tagged with the same id.
            initialize();
            setup(actor_id);
            last_skill_id = 0;
            stats = new Actor_Stats();
            stats.actor_id = actor_id;
        }

        public void setup(int actor_id)
        {
            this.actor_id = actor_id;


            // Everything below is copied from the database actor, so actor_id has to be set first
            // for the actor getter to index the right entry.
            name = actor.name;
            character_name = actor.character_name;
            character_index = actor.character_index;
            face_name = actor.face_name;
            face_index = actor.face_index;
            _class_id = actor.class_id;
            weapon_id = actor.weapon_id;
            armor1_id = actor.armor1_id;
            armor2_id = actor.armor2_id;
            armor3_id = actor.armor3_id;
            armor4_id = actor.armor4_id;
            level = actor.initial_level;
            // A 101-entry table covers levels 0 to 100, because exp_list[level + 1] is read at
            // level 99.
            exp_list = new int[101];
            make_exp_list();
            // Starting exp is exactly the threshold of the initial level, so change_exp neither
            // levels up nor down right away.
            exp = exp_list[level];
            // Equipped skills start empty. The owned-skill inventory is not reset here.
            skills_id = new List<int>();
            clear_extra_values();
            recover_all();
            // Cached once HP and MP have been restored by recover_all.
            cached_maxhp = maxhp;
            cached_maxmp = maxmp;
        }

        internal override bool isActor { get { return true; } }
        internal int id { get { return actor_id; } }

        internal int party_id
        {
            get
            {
                // Position of this actor's id in the party's id list, or -1 when it is not in the
                // party.
                for (int i = 0;
                         i < Globals.game_party.actors.Count;
                         i++)
                {
                    if (Globals.game_party.actors[i] == id)
                        return i;
                }
                return -1;
            }
        }

        public override int index
        {
            get
            {
                // Matches by name against the party's member list, so the first member with an
                // equal name wins.
                List<Game_Battler> party = Globals.game_party.members();
                for (int i = 0; i < party.Count; i++)
                {
                    if (((Game_Actor)party[i]).name == name)
                        return i;
                }
                // Falls back to 0 when no member has this name, the same value the first member
                // gets, which isLeader treats as leader.
                return 0;
            }
        }
        /// <summary>
        /// Database tables are 0-based while actor and class ids are 1-based, hence the -1.
        /// </summary>
        internal override Actor actor { get { return Globals.data_actors[actor_id - 1]; } }
        internal Class data_class { get { return Globals.data_classes[_class_id - 1]; } }
        internal List<Skill> skill_inventory
        {
            get
            {
                List<Skill> result = new List<Skill>();
                // Order follows skillInventory_id, which sortSkills keeps in priority order.
                foreach (int skill_id in skillInventory_id)
                    result.Add(Globals.data_skills[skill_id - 1]);
                return result;
            }
        }
        internal List<Weapon> weapons
        {
            get
            {
                // Always a single-entry list. The entry is null when weapon_id is 0 or less.
                return new List<RPG.Weapon>(){ weapon_id > 0 ? Globals.data_weapons[weapon_id - 1] : null};
            }
        }

        internal List<Armor> armors
        {
            get
            {
                // Always four entries in slot order 1 to 4, with null for an empty slot (id 0).
                return new List<RPG.Armor>(){
                                      armor1_id == 0 ? null : Globals.data_armors[armor1_id - 1]
                                   ,armor2_id == 0 ? null : Globals.data_armors[armor2_id - 1]
                    ,armor3_id == 0 ? null : Globals.data_armors[armor3_id - 1]
                    ,armor4_id == 0 ? null : Globals.data_armors[armor4_id - 1]
                };
            }
        }

        internal List<BaseItem> equips
        {
            get
            {
                // Five entries: index 0 is the weapon and 1 to 4 are the armor slots, which is why
                // equip_type indexes this list directly in change_equip.
                List<BaseItem> result = new List<BaseItem>();
                foreach (BaseItem item in weapons)
                    result.Add(item);
                foreach (BaseItem item in armors)
                    result.Add(item);
                return result;
            }
        }


        public List<int> _skillInventory = new List<int>();
        public string _name;
        public string character_name;
        public int character_index;
        public string face_name;
        public int face_index;
        public int _class_id;
        public int weapon_id;
        public int armor1_id;
        public int armor2_id;
        public int armor3_id;
        public int armor4_id;
        public int level;
        public int exp;
        public int actor_id; // id is already used for party-compat
        public int[] exp_list;
        public int position = 1; // 0 = Front, 1 = Middle, 2 = Back
        public Actor_Stats stats;
        public int levelup_points; // Points spent in character screen because of level-up

        public static int max_level = 99;

        public void make_exp_list()
        {

            // Experience needed for level i is 50*i*(i-1): level 2 needs 100, level 3 needs 300,
            // level 4 needs 600, and level 99 needs 485100.
            exp_list = new int[101];
            // Index 100 stays 0, and change_exp and the exp_s strings read that 0 as "no next
            // level", which caps progress at 99. Index 0 is also 0.
            exp_list[1] = exp_list[100] = 0;
            for (int i = 2; i < 100; i++)
            {
                // Each step adds (i-1)*100 to the previous threshold, e.g. exp_list[5] = 600 + 400
                // = 1000.
                exp_list[i] = exp_list[i - 1] + (i - 1) * 100;
            }
        }

        public override int element_rate(int element_id)
        {
            // The class rank for this element picks a percentage from the table: rank 1 gives 200,
            // rank 3 gives 100, rank 6 gives -100.
            int result = data_class.element_ranks[element_id, 0, 0];
            result = new int[7] { 0, 200, 150, 100, 50, 0, -100 }[result];
            foreach (Armor armor in armors)
            {
                // Each equipped armor listing the element halves the rate with integer division,
                // so 200 with two such armors becomes 50, and -100 becomes -50.
                if (armor != null && armor.element_set.Contains(element_id))
                    result /= 2;
            }
            foreach (State state in states)
            {
                // Each current state listing the element halves it again in the same way.
                if (state != null && state.element_set.Contains(element_id))
                    result /= 2;
            }
            return result;
        }

        public override int state_probability(int state_id)
        {
            // States flagged nonresistance always land at 100. Otherwise the chance drops by res
            // points, so a res above 100 gives a negative value.
            if (Globals.data_states[state_id - 1].nonresistance)
                return 100;
            // res ranges over -999..999, so this result can fall anywhere from -899 to 1099.
            return 100 - res;
        }

        public override bool state_resist(int state_id)
        {
            foreach (Armor armor in armors)
            {
                if (armor != null && armor.state_set.Contains(state_id))
                    return true;
            }
            return false;
        }

        internal override List<int> element_set
        {
            get
            {
                List<int> result = new List<int>();
                // Collects the elements of the equipped weapon. With an empty weapon slot the list
                // is empty.
                if (weapons.Count == 0) return new List<int>() { 1 };
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) result.AddRange(weapon.element_set);
                }
                return result;
            }
        }

        internal override List<int> plus_state_set
        {
            get
            {
                List<int> result = new List<int>();
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) result.AddRange(weapon.state_set);
                }
                return result;
            }
        }

        internal override int maxhp_limit
        {
            get { return 9999; }
        }

        internal override int base_maxhp
        {
            get
            {
                // Max HP starts at 100 plus atk scaled by atk_to_hp, and then adds the flat
                // maxhp_plus of every piece of equipment. maxhp_limit caps it at 9999.
                int n = 100 + (atk * atk_to_hp);
                foreach (Armor armor in armors)
                {
                    if (armor != null) n += armor.maxhp_plus;
                }
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) n += weapon.maxhp_plus;
                }
                return n;
            }
        }

        internal override int base_maxmp
        {
            get
            {
                int n = 50 + (spi * spi_to_mp);
                foreach (Armor armor in armors)
                {
                    if (armor != null) n += armor.maxmp_plus;
                }
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) n += weapon.maxmp_plus;
                }
                return n;
            }
        }

        internal override int base_atk
        {
            get
            {
                // The base value comes from the database actor's parameters table at [2,1,0]. def,
                // spi and agi below use indices 3, 4 and 5 in the same position and add equipment
                // the same way.
                int n = actor.parameters[2, 1, 0];
                foreach (Armor armor in armors)
                {
                    if (armor != null) n += armor.atk;
                }
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) n += weapon.atk;
                }
                return n;
            }
        }

        internal override int base_def
        {
            get
            {
                int n = actor.parameters[3, 1, 0];
                foreach (Armor armor in armors)
                {
                    if (armor != null) n += armor.def;
                }
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) n += weapon.def;
                }
                return n;
            }
        }

        internal override int base_spi
        {
            get
            {
                int n = actor.parameters[4, 1, 0];
                foreach (Armor armor in armors)
                {
                    if (armor != null) n += armor.spi;
                }
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) n += weapon.spi;
                }
                return n;
            }
        }

        internal override int base_agi
        {
            get
            {
                int n = actor.parameters[5, 1, 0];
                foreach (Armor armor in armors)
                {
                    if (armor != null) n += armor.agi;
                }
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) n += weapon.agi;
                }
                return n;
            }
        }

        internal override int eva
        {
            get
            {
                // Built in layers: agi-derived base plus eva_plus, then flat equipment bonuses,
                // then state multipliers, then flat state bonuses. Multipliers apply before the
                // state flat bonuses, so the latter are never scaled.
                double n = (agi / eva_to_agi + eva_plus);
                foreach (Armor armor in armors)
                    n += armor == null ? 0 : armor.eva;
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) n += weapon.eva_plus;
                }
                foreach (State state in states)
                {
                    // Each state rate is a percentage. The value is truncated and clamped to
                    // -999..999 after every state. Example: 20 with one state at rate 50 and
                    // eva_plus 5 gives 10, then 15.
                    n *= (double)state.eva_rate / 100.0;
                    n = Math.Min(Math.Max((int)n, -999), 999);
                }
                foreach (State state in states) n += state.eva_plus;
                n = Math.Min(Math.Max((int)n, -999), 999);
                return (int)n;
            }
            set
            {
                // Shifts eva_plus by the gap between the wanted and current value. Because state
                // multipliers scale eva_plus, a state at rate 50 lets only half of the shift show
                // in the getter.
                eva_plus += (value - eva);
                eva_plus = Math.Min(Math.Max(eva_plus, -999), 999);
            }
        }
        internal override int res
        {
            get
            {
                // Same layering as eva, starting from def scaled by def_to_res plus res_plus. The
                // setter below adjusts res_plus the same way.
                double n = def * def_to_res + (double)res_plus;
                foreach (Armor armor in armors)
                    n += armor == null ? 0 : armor.res_plus;
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) n += weapon.res_plus;
                }
                foreach (State state in states)
                {
                    n *= (double)state.res_rate / 100.0;
                    n = Math.Min(Math.Max((int)n, -999), 999);
                }
                foreach (State state in states) n += state.res_plus;
                n = Math.Min(Math.Max((int)n, -999), 999);
                return (int)n;
            }
            set
            {
                res_plus += (value - res);
                res_plus = Math.Min(Math.Max(res_plus, -999), 999);
            }
        }
        internal override int cri
        {
            get
            {
                // Same layering as eva, starting from def/cri_to_def plus cri_plus. The actor's
                // critical_bonus flag and the weapon's flag each add a flat 5 before any state
                // multiplier.
                double n = def / cri_to_def + cri_plus;
                if (actor.critical_bonus) n += 5;
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null)
                    {
                        if (weapon.critical_bonus) n += 5;
                        n += (double)weapon.cri_plus;
                    }
                }
                foreach (Armor armor in armors)
                {
                    if (armor != null) n += armor.cri_plus;
                }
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
                cri_plus += (value - cri);
                cri_plus = Math.Min(Math.Max(cri_plus, -999), 999);
            }
        }
        internal override int base_dmg
        {
            get
            {
                // Physical damage is atk times atk_to_dmg plus flat equipment bonuses. mdmg below
                // uses spi and spi_to_matk, and ini uses agi/ini_to_agi.
                int n = atk * atk_to_dmg;
                foreach (Armor armor in armors)
                {
                    if (armor != null) n += armor.dmg_plus;
                }
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) n += weapon.dmg_plus;
                }
                return n;
            }
        }
        internal override int base_mdmg
        {
            get
            {
                int n = spi * spi_to_matk;
                foreach (Armor armor in armors)
                {
                    if (armor != null) n += armor.mdmg_plus;
                }
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) n += weapon.mdmg_plus;
                }
                return n;
            }
        }
        internal override int base_ini
        {
            get
            {
                int n = agi / ini_to_agi;
                foreach (Armor armor in armors)
                {
                    if (armor != null) n += armor.ini_plus;
                }
                foreach (Weapon weapon in weapons)
                {
                    if (weapon != null) n += weapon.ini_plus;
                }
                return n;
            }
        }

        internal int atk_animation_id
        {
            get
            {
                // Uses the equipped weapon's animation, or 1 when unarmed.
                if (weapons[0] != null) return weapons[0].animation_id;
                return 1;
            }
        }

        internal int atk_animation_id2
        {
            get
            {
                return 0;
            }
        }

        internal string exp_s
        {
            // At level 99, exp_list[100] is 0, so all three strings show dashes instead of
            // numbers. Otherwise this gives current exp, the next threshold, and the amount still
            // missing.
            get { if (exp_list[level + 1] > 0) return exp.ToString(); else return "-------"; }
        }
        internal string next_exp_s
        {
            get { if (exp_list[level + 1] > 0) return exp_list[level + 1].ToString(); else return "-------"; }
        }
        internal string next_rest_exp_s
        {
            get { if (exp_list[level + 1] > 0) return (exp_list[level + 1] - exp).ToString(); else return "-------"; }
        }

        public void change_equip_by_id(int equip_type, int item_id)
        {
            change_equip_by_id(equip_type, item_id, false);
        }

        public void change_equip_by_id(int equip_type, int item_id, bool test)
        {
            // Slot 0 looks up the weapon table and every other slot looks up the armor table.
            // item_id is the 1-based database id.
            if (equip_type == 0)
                change_equip(equip_type, Globals.data_weapons[item_id - 1], test);
            else
                change_equip(equip_type, Globals.data_armors[item_id - 1], test);
        }

        public void change_equip(BaseItem item, bool test)
        {
            int type = -1;
            // Consumable items leave the equipment unchanged. The item is expected to be a weapon
            // or an armor.
            if (item is UsableItem)
                return;
            if (item is Weapon)
                type = 0;
            else if (item is Armor)
                type = item.kind + 1;
            // A weapon maps to slot 0 and an armor maps to its kind plus one, so kind 0 goes to
            // armor slot 1.
            change_equip(type, item, test);
        }

        public void change_equip(int equip_type, BaseItem item)
        {
            change_equip(equip_type, item, false);
        }

        public void change_equip(int equip_type, BaseItem item, bool test)
        {
            BaseItem old_eq;
            // equips is rebuilt from the id fields, so old_eq is whatever currently occupies the
            // slot.
            old_eq = equips[equip_type];

            if (test == false)
            {
                // A real change needs the item in the party's stock. The old piece goes back to
                // the inventory and the new one is taken out, so the total item count is kept.
                // With test set, the inventory is left alone.
                if (item != null && Globals.game_party.item_number(item) == 0) return;
                if (old_eq != null) Globals.game_party.gain_item(old_eq, 1);
                if (item != null) Globals.game_party.lose_item(item, 1);
            }

            int item_id = item == null ? 0 : item.id;
            // HP and MP are kept as fractions of the old maxima so they can be rescaled to the new
            // maxima after the slot changes.
            float hp = (float)this.hp / (float)maxhp;
            float mp = (float)this.mp / (float)maxmp;
            switch (equip_type)
            {
                case 0:
                    weapon_id = item_id;
                    // A two-handed weapon cannot share with armor slot 1. The recursive call
                    // empties the other slot with the same test flag, so outside test mode that
                    // piece returns to the inventory.
                    if (!two_hands_legal)
                        change_equip(1, null, test);
                    break;
                case 1:
                    armor1_id = item_id;
                    // Equipping armor slot 1 while holding a two-handed weapon removes the weapon
                    // instead. Inside that nested call the pair is legal again, so it stops there.
                    if (!two_hands_legal)
                        change_equip(0, null, test);
                    break;
                case 2:
                    armor2_id = item_id;
                    break;
                case 3:
                    armor3_id = item_id;
                    break;
                case 4:
                    armor4_id = item_id;
                    break;
            }
            // Adding 0.5 before truncation rounds to nearest. Example: 50/100 HP with a new maxhp
            // of 120 gives (int)(60 + 0.5) = 60.
            this.hp = (int)((hp * (float)maxhp) + 0.5f);
            this.mp = (int)((mp * (float)maxmp) + 0.5f);
            cached_maxhp = maxhp;
            cached_maxmp = maxmp;
        }

        public void discard_equip(BaseItem item)
        {
            // Clears the slot holding this item without returning anything to the party. The
            // exact-type check means subclasses of Weapon or Armor match neither branch.
            if (item.GetType() == typeof(Weapon))
            {
                if (weapon_id == item.id)
                {
                    weapon_id = 0;
                }
            }
            else if (item.GetType() == typeof(Armor))
            {
                // Only the first armor slot holding this id is cleared. Current HP and MP are not
                // rescaled here.
                if (armor1_id == item.id)
                {
                    armor1_id = 0;
                }
                else if (armor2_id == item.id)
                    armor2_id = 0;
                else if (armor3_id == item.id)
                    armor3_id = 0;
                else if (armor4_id == item.id)
                    armor4_id = 0;
            }
            cached_maxhp = maxhp;
            cached_maxmp = maxmp;
        }

        internal bool two_hands_legal
        {
            get
            {
                // Illegal when the equipped weapon is two-handed and armor slot 1 is also
                // occupied.
                if (weapons[0] != null && weapons[0].two_handed && armor1_id != 0)
                    return false;
                if (weapons.Count > 1 && weapons[1] != null && weapons[1].two_handed && weapon_id != 0)
                    return false;
                return true;
            }
        }

        public bool equippable(BaseItem item)
        {
            if (item != null)
            {
                // Allowed only when the class's weapon or armor set lists the item id. A null item
                // is never equippable.
                if (item.GetType() == typeof(Weapon))
                    return data_class.weapon_set.Contains(item.id);
                else if (item.GetType() == typeof(Armor))
                    return data_class.armor_set.Contains(item.id);
            }
            return false;
        }

        public override void execute_damage(Game_Battler user)
        {
            if (hp_damage < 0 && user is Game_Actor)
            {
                // A negative hp_damage is healing. add is the HP actually restored after the maxhp
                // cap. Example: hp 80, maxhp 100, hp_damage -50 gives min(130, 100) - 80 = 20.
                int add = Math.Max(Math.Min(hp - hp_damage, maxhp) - hp, 0);
                // The division happens inside the loop, so an empty troop performs no division.
                int count = Globals.game_troop.existing_members.Count;
                foreach (Game_Enemy enemy in Globals.game_troop.existing_members)
                {
                    // Each living enemy gains an equal share of hate toward the healer, by integer
                    // division: 20 split over 3 enemies gives 6 each.
                    enemy.add_hate(user.index, add / count);
                }
            }
            // Runs after the hate share, so hp above still holds its pre-healing value.
            base.execute_damage(user);
        }

        public void change_exp(int exp, bool show)
        {
            int last_level = level;
            List<Skill> last_skills = skills;
            // Experience is clamped to 0..exp_list[99], i.e. 0 to 485100.
            this.exp = Math.Max(Math.Min(exp, exp_list[max_level]), 0);
            // Levels up one step at a time. Example: level 3 with exp set to 650 passes
            // exp_list[4] = 600 and stops below exp_list[5] = 1000, ending at level 4.
            while (this.exp >= exp_list[level + 1] && exp_list[level + 1] > 0)
            {
                level_up();
            }
            // Lowering experience walks the level back down until it is again at or above its
            // threshold.
            while (this.exp < exp_list[level])
            {

                level_down();
            }
            // Only gains in level show a message. The skills captured before the change are
            // compared with the current ones for the display.
            if (show && level > last_level)
            {
                display_level_up(Ext_Generic.Remove(skills, last_skills));
            }
        }

        public void level_up()
        {
            // A leader's bonus depends on level, so it is removed before the level changes and
            // re-added afterwards to pick up the new value.
            if (isLeader) Globals.game_party.remove_leader_bonus();
            level += 1;
            // Each level grants 3 points, and level_down takes 3 back.
            levelup_points += 3;
            if (isLeader) Globals.game_party.add_leader_bonus();
        }

        public void level_down()
        {
            level -= 1;
            levelup_points -= 3;
        }

        public void display_level_up(List<Skill> new_skills)
        {
            // Starts a new message page and adds one formatted level-up line.
            Globals.game_message.new_page();
            string text = string.Format(Vocab.LevelUp, loc_name, Vocab.level, level) + "\\n";
            Globals.game_message.texts.Add(text);
        }

        public void gain_exp(int exp, bool show)
        {
            change_exp(this.exp + exp, show);
        }

        public void change_level(int level, bool show)
        {
            // The local parameter is clamped to 1..99, and experience is then set to that level's
            // exact threshold.
            level = Math.Max(Math.Min(level, max_level), 1);
            change_exp(exp_list[level], show);
        }

        public void learn_skill(int skill_id)
        {
            // Only skills not yet in the equipped list are added, so learning twice does not stack
            // passive effects.
            if (!skill_learn(skill_id))
            {
                Globals.AchiProvider.check_achi(AchievementContext.SidequestStateChanged);
           
                skills_id.Add(skill_id);
                // Every stat modifier of the skill is added whether or not it is flagged passive.
                add_Skill_Passive_Effects(skill_id);
                sortSkills();
                cached_maxhp = maxhp;
                cached_maxmp = maxmp;
            }
        }

        public bool isLeader
        {
            // Leader means first in the party's member list as found by index.
            get { return (index == 0); }
        }

        private void add_Skill_Passive_Effects(int skill_id)
        {
            // Each plus field added here must be subtracted again in remove_Skill_Passive_Effects,
            // or unequipping leaves a lasting change.
            maxhp_plus += Globals.data_skills[skill_id - 1].maxhp_plus;
            maxmp_plus += Globals.data_skills[skill_id - 1].maxmp_plus;
            spi_plus += Globals.data_skills[skill_id - 1].spi_plus;
            eva_plus += Globals.data_skills[skill_id - 1].eva_plus;
            atk_plus += Globals.data_skills[skill_id - 1].atk_plus;
            def_plus += Globals.data_skills[skill_id - 1].def_plus;
            agi_plus += Globals.data_skills[skill_id - 1].agi_plus;
            dmg_plus += Globals.data_skills[skill_id - 1].dmg_plus;
            cri_plus += Globals.data_skills[skill_id - 1].cri_plus;
            mdmg_plus += Globals.data_skills[skill_id - 1].mdmg_plus;
            ini_plus += Globals.data_skills[skill_id - 1].ini_plus;
            res_plus += Globals.data_skills[skill_id - 1].res_plus;
            // The leader bonus is rebuilt after the stats change so it reflects them.
            if (isLeader) Globals.game_party.remove_leader_bonus();
            if (isLeader) Globals.game_party.add_leader_bonus();
        }

        public void acquire_skill(int skill_id)
        {
            // Adds to the owned inventory without checking for duplicates, and bumps the party's
            // unlock counter for this skill.
            skillInventory_id.Add(skill_id);
            Globals.AchiProvider.check_achi(AchievementContext.SkillLearnt);
            sortSkills();
            Globals.game_party.unlocks.skills[skill_id - 1] += 1;                           
        }

        internal void unacquire_skill(int skill_id)
        {
            // An equipped copy is unequipped first, which also removes its stat effects. Then one
            // occurrence is removed from the inventory.
            if (skill_learn(skill_id))
                unequip_skill(skill_id);
            if (skill_acquired(skill_id))
                skillInventory_id.Remove(skill_id);
            sortSkills();
        }

        public void sortSkills()
        {
            // Both lists are kept in the same priority order so menus read them consistently.
            skillInventory_id.Sort(Comparers.skillPriorityComparer);
            skills_id.Sort(Comparers.skillPriorityComparer);
        }

        public void unequip_skill(int skill_id)
        {
            skills_id.Remove(skill_id);
            remove_Skill_Passive_Effects(skill_id);
            sortSkills();
            cached_maxhp = maxhp;
            cached_maxmp = maxmp;
        }

        private void remove_Skill_Passive_Effects(int skill_id)
        {
            // Mirrors add_Skill_Passive_Effects field for field.
            maxhp_plus -= Globals.data_skills[skill_id - 1].maxhp_plus;
            maxmp_plus -= Globals.data_skills[skill_id - 1].maxmp_plus;
            spi_plus -= Globals.data_skills[skill_id - 1].spi_plus;
            eva_plus -= Globals.data_skills[skill_id - 1].eva_plus;
            atk_plus -= Globals.data_skills[skill_id - 1].atk_plus;
            def_plus -= Globals.data_skills[skill_id - 1].def_plus;
            agi_plus -= Globals.data_skills[skill_id - 1].agi_plus;
            dmg_plus -= Globals.data_skills[skill_id - 1].dmg_plus;
            mdmg_plus -= Globals.data_skills[skill_id - 1].mdmg_plus;
            ini_plus -= Globals.data_skills[skill_id - 1].ini_plus;
            cri_plus -= Globals.data_skills[skill_id - 1].cri_plus;
            res_plus -= Globals.data_skills[skill_id - 1].res_plus;
            if (isLeader) Globals.game_party.remove_leader_bonus();
            if (isLeader) Globals.game_party.add_leader_bonus();
        }

        public bool skill_learn(int id)
        {
            return (skills_id.Contains(id));
        }

        public bool skill_acquired(int id)
        {
            return (skillInventory_id.Contains(id) || skill_learn(id));
        }

        internal bool skill_can_learn(RPG.Skill skill_)
        {
            // Learnable means not already equipped, and listed in the class learnings at a level
            // at or below the current one.
            if (skill_learn(skill_.id))
                return false;
            foreach (Learning learning in data_class.learnings)
            {
                if (learning.level <= level && learning.skill_id == skill_.id)
                    return true;
            }
            return false;
        }

        internal override bool skill_can_acquire(RPG.Skill skill_)
        {
            if (skill_acquired(skill_.id))
                return false;
            // Same level test as skill_can_learn, but anything already owned or equipped is
            // excluded.
            foreach (Learning learning in data_class.learnings)
            {
                if (learning.level <= level && learning.skill_id == skill_.id)
                    return true;
            }
            return false;
        }

        internal bool skill_can_acquire_or_acquired(RPG.Skill skill_)
        {
            // Only the class and level test is applied, so owned skills still return true.
            foreach (Learning learning in data_class.learnings)
            {
                if (learning.level <= level && learning.skill_id == skill_.id)
                    return true;
            }
            return false;
        }

        public override bool skill_can_use(Skill skill)
        {
            // In battle a skill must be equipped. The menu variant below skips that test.
            if (skill == null || !skill_learn(skill.id)) return false;
            return base.skill_can_use(skill);
        }

        public bool skill_can_use_menu(Skill skill)
        {
            if (skill == null) return false;
            return base.skill_can_use(skill);
        }

        public int class_id
        {
            set
            {
                _class_id = value;
                // Checks equips indices 0 to 3, the weapon and armor slots 1 to 3, against the new
                // class. Empty slots also go through change_equip with null, which only rescales
                // HP and MP.
                for (var i = 0; i < 4; ++i)
                {
                    if (!equippable(equips[i]))
                        change_equip(i, null);
                }
            }
        }

        public void set_graphic(string character_name, int character_index,
                                    string face_name, int face_index)
        {
            this.character_name = character_name;
            this.character_index = character_index;
            this.face_name = face_name;
            this.face_index = face_index;
        }

        internal void set_graphic(object character_name, object character_index, object face_name, object face_index)
        {
            // The unboxing casts need exactly a string and a boxed int. A boxed value of any other
            // numeric type throws InvalidCastException.
            this.character_name = (string)character_name;
            this.character_index = (int)character_index;
            this.face_name = (string)face_name;
            this.face_index = (int)face_index;
        }

        internal override bool use_sprite
        {
            get { return false; }
        }

        public override void perform_collapse()
        {
            // The collapse flag and sound apply only in battle and only while dead.
            if (Globals.game_temp.in_battle && dead)
            {
                collapse = true;
                Globals.Sound.play_actor_collapse();
            }
        }

        public override void make_action()
        {
            // An immobile actor is left with the cleared action.
            action.clear();
            if (!movable) return;
            List<Game_BattleAction> actions = new List<Game_BattleAction>();
            // The plain attack is both the first candidate and the fallback: if no candidate
            // scores above 0, it stays the chosen action.
            action = new Game_BattleAction(this);
            action.set_attack();
            action.evaluate();
            actions.Add(action);
            // One candidate is built and scored for each equipped skill.
            foreach (Skill skill in skills)
            {
                Game_BattleAction temp_action = new Game_BattleAction(this);
                temp_action.set_skill(skill.id);
                temp_action.evaluate();
                actions.Add(temp_action);
            }
            {

                float value = 0;
                foreach (Game_BattleAction temp_action in actions)
                {
                    // Only a strictly higher value replaces the current choice, so ties keep the
                    // earlier candidate, which is the attack before the skills.
                    if (temp_action.value > value)
                    {
                        action = temp_action;
                        value = action.value;
                    }
                }
            }
        }

        internal Game_Actor clone()
        {
            // MemberwiseClone is a shallow copy, so fields such as _skillInventory, exp_list,
            // stats and leader_bonuses_skills are shared with the original.
            Game_Actor clone = (Game_Actor)this.MemberwiseClone();
            clone.is_clone = true;
            // The equipped-skill list is copied so the clone can change its skills without
            // affecting the original.
            clone.skills_id = new List<int>(skills_id);
            return clone;
        }
        /// <summary>
        /// Set to true only by clone.
        /// </summary>
        bool is_clone;
        // Maps a numeric characteristic index to its value.
        internal int GetChar(int i)
        {
            // Indices 0 to 3 follow the same atk, spi, def, agi order as the CP arrays, and 4 to
            // 12 cover the derived values. Any other index gives -1.
            int result = -1;
            switch (i)
            {
                case 0: result = atk;
                    break;
                case 1: result = spi;
                    break;
                case 2: result = def;
                    break;
                case 3: result = agi;
                    break;
                case 4: result = maxhp;
                    break;
                case 5: result = dmg;
                    break;
                case 6: result = maxmp;
                    break;
                case 7: result = mdmg;
                    break;
                case 8: result = res;
                    break;
                case 9: result = cri;
                    break;
                case 10: result = eva;
                    break;
                case 11: result = ini;
                    break;
                case 12: result = cp;
                    break;
                default: result = -1;
                    break;
            }
            return result;
        }
        internal static int char_to_pp(int chara)
        {
            // Each step costs one more than the last, starting at 6, and counts one point.
            // Example: 15 gives 1, 20 gives 1, 21 gives 2, 28 gives 3. Values of 14 or less give
            // 0.
            int pp = 5;
            int ppplus = 0;
            while (chara > 14)
            {
                ppplus++;
                pp += 1;
                chara -= pp;
            }
            return ppplus;
        }
        internal static int pp_to_char(int pp)
        {
            // Inverse of char_to_pp for pp of 1 or more: it returns the lowest characteristic
            // reaching that many points, 1 to 15, 2 to 21, 3 to 28. pp 0 or less returns 10.
            int result = 10;
            int add = 5;
            for (; pp > 0; pp--)
            {
                result += add;
                add++;
            }
            return result;
        }
        internal void clear_secondary_bonuses()
        {

            dmg_plus = 0;
            // HP and MP fractions are taken before maxhp_plus and maxmp_plus are zeroed, then
            // reapplied to the new maxima on the _hp and _mp fields directly.
            float hp = (float)this._hp / (float)maxhp;
            float mp = (float)this._mp / (float)maxmp;
            maxhp_plus = 0;
            maxmp_plus = 0;
            this._hp = (int)((hp * (float)maxhp) + 0.5f);
            this._mp = (int)((mp * (float)maxmp) + 0.5f);
            mdmg_plus = 0;
            cri_plus = 0;
            res_plus = 0;
            eva_plus = 0;
            ini_plus = 0;
            // atk, def, spi and agi plus fields are not reset here.
            xpbon_plus = 0;
        }
        internal void apply_passive_skill_effects()
        {
            // Re-adds effects for equipped skills flagged passive only, keeping the HP and MP
            // fractions as in clear_secondary_bonuses.
            float hp = (float)this._hp / (float)maxhp;
            float mp = (float)this._mp / (float)maxmp;
            foreach (int skillid in skills_id)
            {
                if (Globals.data_skills[skillid - 1].isPassive)
                {
                    this.add_Skill_Passive_Effects(skillid);
                }
            }
            this._hp = (int)((hp * (float)maxhp) + 0.5f);
            this._mp = (int)((mp * (float)maxmp) + 0.5f);
        }
        public override int retribution_factor
        {
            get
            {
                // Depends only on armor slot 2 holding armor id 334: 2 if so, 0 otherwise.
                if (armor2_id != 334)
                    return 0;
                return 2;
            }
        }
        public override float syphon_factor
        {
            get
            {
                // 4 when armor slot 2 holds armor id 335, otherwise 0.
                return armor2_id == 335 ? 4 : 0;
            }
        }
        public override int critical_factor
        {
            get
            {
                // 4 when armor slot 2 holds armor id 336, otherwise 2.
                if (armor2_id != 336)
                    return 2;
                return 4;
            }
        }
        public override bool counter_attack
        {
            get
            {
                // True only when armor slot 2 holds armor id 337.
                return armor2_id == 337;
            }
        }
    }
}
