/*
 * Describes one battle state and carries it through a binary stream. binary_read and binary_write
 * visit the fields in the same order they are declared. LoadArray reads a whole list in which each
 * slot is flagged as present or absent. Integer arrays are written as a length followed by their
 * items, and strings use BinaryWriter's length-prefixed form.
 */
using System.IO;

namespace RPG
{
    [Preserve(AllMembers = true)]
    public class State : IBinarizable
    {
        public int id;
        public string name = "";
        public int icon_index;
        public int restriction;
        /// <summary>
        /// These initial values survive only when a State is built without a reader, since
        /// binary_read assigns every field.
        /// </summary>
        public int priority = 5;
        public int atk_rate = 100;
        public int def_rate = 100;
        public int spi_rate = 100;
        public int agi_rate = 100;
        public int dmg_rate = 100;
        public int hp_rate = 100;
        public int mdmg_rate = 100;
        public int mp_rate = 100;
        public int ini_rate = 100;
        public int cri_rate = 100;
        public int eva_rate = 100;
        public int res_rate = 100;
        public int atk_plus;
        public int def_plus;
        public int spi_plus;
        public int agi_plus;
        public int dmg_plus;
        public int hp_plus;
        public int mdmg_plus;
        public int mp_plus;
        public int ini_plus;
        public int cri_plus;
        public int eva_plus;
        public int res_plus;
        public bool nonresistance;
        public bool offset_by_opposite;
        public bool slip_damage;
        public bool reduce_hit_ratio;
        public bool battle_only = true;
        public bool release_by_damage;
        public int hold_turn;
        public int auto_release_prob;
        public string message1 = "";
        public string message2 = "";
        public string message3 = "";
        public string message4 = "";
        public int[] element_set = new int[0];
        public int[] state_set = new int[0];
        public string note = "";
        public int slip_damage_ratio;
        public int slip_damage_fixed;

        /// <summary>
        /// Layout is an int32 count, then for each slot a boolean flag, followed by a State only
        /// when the flag is true. A false flag leaves the slot null, so callers indexing the result
        /// must allow for null entries.
        /// </summary>
        public static State[] LoadArray(BinaryReader br)
        {
            int n = br.ReadInt32();
            var array = new State[n];
            for (int i = 0; i < n; i++)
            {
                var valid = br.ReadBoolean();
                if (valid)
                    array[i] = new State(br);
            }
            return array;
        }

        public State() { }
        public State(BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// This must stay field-for-field in step with binary_write below. Adding a field to only
        /// one of them shifts every later read.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            name = br.ReadString();
            icon_index = br.ReadInt32();
            restriction = br.ReadInt32();
            priority = br.ReadInt32();

            atk_rate = br.ReadInt32();
            def_rate = br.ReadInt32();
            spi_rate = br.ReadInt32();
            agi_rate = br.ReadInt32();
            dmg_rate = br.ReadInt32();
            hp_rate = br.ReadInt32();
            mdmg_rate = br.ReadInt32();
            mp_rate = br.ReadInt32();
            ini_rate = br.ReadInt32();
            cri_rate = br.ReadInt32();
            eva_rate = br.ReadInt32();
            res_rate = br.ReadInt32();

            atk_plus = br.ReadInt32();
            def_plus = br.ReadInt32();
            spi_plus = br.ReadInt32();
            agi_plus = br.ReadInt32();
            dmg_plus = br.ReadInt32();
            hp_plus = br.ReadInt32();
            mdmg_plus = br.ReadInt32();
            mp_plus = br.ReadInt32();
            ini_plus = br.ReadInt32();
            cri_plus = br.ReadInt32();
            eva_plus = br.ReadInt32();
            res_plus = br.ReadInt32();

            nonresistance = br.ReadBoolean();
            offset_by_opposite = br.ReadBoolean();
            slip_damage = br.ReadBoolean();
            reduce_hit_ratio = br.ReadBoolean();
            battle_only = br.ReadBoolean();
            release_by_damage = br.ReadBoolean();
            hold_turn = br.ReadInt32();
            auto_release_prob = br.ReadInt32();
            message1 = br.ReadString();
            message2 = br.ReadString();
            message3 = br.ReadString();
            message4 = br.ReadString();
            // The length comes first and sizes the array; a length of 0 yields an empty array,
            // never null.
            element_set = new int[br.ReadInt32()];
            for (int i = 0; i < element_set.Length; i++)
                element_set[i] = br.ReadInt32();
            state_set = new int[br.ReadInt32()];
            for (int i = 0; i < state_set.Length; i++)
                state_set[i] = br.ReadInt32();
            note = br.ReadString();
            slip_damage_ratio = br.ReadInt32();
            slip_damage_fixed = br.ReadInt32();
        }

        /// <summary>
        /// Strings and arrays are written as they stand, so none may be null here;
        /// BinaryWriter.Write throws on a null string.
        /// </summary>
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(icon_index);
            bw.Write(restriction);
            bw.Write(priority);

            bw.Write(atk_rate);
            bw.Write(def_rate);
            bw.Write(spi_rate);
            bw.Write(agi_rate);
            bw.Write(dmg_rate);
            bw.Write(hp_rate);
            bw.Write(mdmg_rate);
            bw.Write(mp_rate);
            bw.Write(ini_rate);
            bw.Write(cri_rate);
            bw.Write(eva_rate);
            bw.Write(res_rate);

            bw.Write(atk_plus);
            bw.Write(def_plus);
            bw.Write(spi_plus);
            bw.Write(agi_plus);
            bw.Write(dmg_plus);
            bw.Write(hp_plus);
            bw.Write(mdmg_plus);
            bw.Write(mp_plus);
            bw.Write(ini_plus);
            bw.Write(cri_plus);
            bw.Write(eva_plus);
            bw.Write(res_plus);

            bw.Write(nonresistance);
            bw.Write(offset_by_opposite);
            bw.Write(slip_damage);
            bw.Write(reduce_hit_ratio);
            bw.Write(battle_only);
            bw.Write(release_by_damage);
            bw.Write(hold_turn);
            bw.Write(auto_release_prob);
            bw.Write(message1);
            bw.Write(message2);
            bw.Write(message3);
            bw.Write(message4);
            // Arrays use the same length-then-items form that binary_read expects.
            bw.Write(element_set.Length);
            foreach (int i in element_set)
                bw.Write(i);
            bw.Write(state_set.Length);
            foreach (int i in state_set)
                bw.Write(i);
            bw.Write(note);
            bw.Write(slip_damage_ratio);
            bw.Write(slip_damage_fixed);
        }
    }
}
