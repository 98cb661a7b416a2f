/*
 * Holds one actor record and converts it to and from a fixed binary layout. binary_read and
 * binary_write visit the same fields in the same order, so a field added to one must be added at
 * the same position in the other. The parameterless constructor builds a default record with a
 * generated parameter table. The BinaryReader constructor and LoadArray rebuild records from a
 * stream, LoadArray reading an Int32 count followed by that many records.
 */
using System.IO;

namespace RPG
{
    [Preserve(AllMembers = true)]
    public class Actor : IBinarizable
    {
        public int id;
        public string name = "";
        public int class_id = 1;
        public int initial_level = 1;
        public int exp_basis = 25;
        public int exp_inflation = 35;
        public string character_name = "";
        public int character_index;
        public string face_name = "";
        public int face_index;

        /// <summary>
        /// The constructor addresses this table as 100 rows of six values, with entry k of row i at
        /// data[k + 6 * i].
        /// </summary>
        public Table parameters = new Table(6, 100);
        public int weapon_id;
        public int armor1_id;
        public int armor2_id;
        public int armor3_id;
        public int armor4_id;
        public bool two_swords_style;
        public bool fix_equipment;
        public bool auto_battle;
        public bool super_guard;
        public bool pharmacology;
        public bool critical_bonus;

        public Actor()
        {
            // Each row grows linearly with i, and integer division truncates the fractional steps:
            // for i = 10 the row is 900, 180, 27, 27, 45, 45, since 15 + 50 / 4 = 15 + 12.
            for (int i = 0; i < 100; i++)
            {
                parameters.data[0 + 6 * i] = 400 + i * 50;
                parameters.data[1 + 6 * i] = 80 + i * 10;
                parameters.data[2 + 6 * i] = 15 + (i * 5) / 4;
                parameters.data[3 + 6 * i] = 15 + (i * 5) / 4;
                parameters.data[4 + 6 * i] = 20 + (i * 5) / 2;
                parameters.data[5 + 6 * i] = 20 + (i * 5) / 2;
            }
        } /* end of Actor */

        /// <summary>
        /// Field initializers still run first, but binary_read replaces every field, including the
        /// parameter table, so the generated defaults of the parameterless constructor are never
        /// computed here.
        /// </summary>
        public Actor(BinaryReader br) { binary_read(br); } /* end of Actor */

        /// <summary>
        /// Legge un'istanza della classe da un BinaryReader
        /// </summary>
        /// <param name="br">BinaryReader corrente</param>
        public void binary_read(BinaryReader br)
        {
            id = br.ReadInt32();
            // ReadString expects the length-prefixed encoding that BinaryWriter.Write(string)
            // produces.
            name = br.ReadString();
            class_id = br.ReadInt32();
            initial_level = br.ReadInt32();
            exp_basis = br.ReadInt32();
            exp_inflation = br.ReadInt32();
            character_name = br.ReadString();
            character_index = br.ReadInt32();
            face_name = br.ReadString();
            face_index = br.ReadInt32();
            //----------
            parameters = new Table(br);
            weapon_id = br.ReadInt32();
            armor1_id = br.ReadInt32();
            armor2_id = br.ReadInt32();
            armor3_id = br.ReadInt32();
            armor4_id = br.ReadInt32();
            two_swords_style = br.ReadBoolean();
            fix_equipment = br.ReadBoolean();
            auto_battle = br.ReadBoolean();
            super_guard = br.ReadBoolean();
            pharmacology = br.ReadBoolean();
            critical_bonus = br.ReadBoolean();
        } /* end of binary_read */

        /// <summary>
        /// Scrive questa istanza della classe in un BinaryWriter
        /// </summary>
        /// <param name="bw">BinaryWriter corrente</param>
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(name);
            bw.Write(class_id);
            bw.Write(initial_level);
            bw.Write(exp_basis);
            bw.Write(exp_inflation);
            bw.Write(character_name);
            bw.Write(character_index);
            bw.Write(face_name);
            bw.Write(face_index);
            //----------
            parameters.binary_write(bw);
            bw.Write(weapon_id);
            bw.Write(armor1_id);
            bw.Write(armor2_id);
            bw.Write(armor3_id);
            bw.Write(armor4_id);
            bw.Write(two_swords_style);
            bw.Write(fix_equipment);
            bw.Write(auto_battle);
            bw.Write(super_guard);
            bw.Write(pharmacology);
            bw.Write(critical_bonus);
        } /* end of binary_write */

        /// <summary>
        /// Legge un array di Actor da un BinaryReader
        /// </summary>
        /// <param name="br">BinaryReader corrente</param>
        /// <returns>Actor[]</returns>
        public static Actor[] LoadArray(BinaryReader br)
        {
            // A truncated stream throws EndOfStreamException partway through a record, and a
            // negative count makes the array allocation throw.
            int len = br.ReadInt32();
            Actor[] array = new Actor[len];
            for (int i = 0; i < len; i++)
                array[i] = new Actor(br);
            return array;
        }	/* end of LoadArray */
    }	// end of Actor
}
