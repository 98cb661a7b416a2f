/*
 * Holds one character class record and moves it to and from a binary stream. The stream carries no
 * field tags, so binary_read and binary_write must keep exactly the same order: id, name,
 * position, weapon ids, armor ids, the two rank tables, learnings, then the skill name flag and
 * text. LoadArray reads a count followed by that many records. Learning entries pair a level with
 * a skill id and are read and written inline in the learnings block.
 */
using System.IO;

namespace RPG {
    [Preserve(AllMembers = true)]
    public class Class : IBinarizable {
        public int id;
        public int position;
        public bool skill_name_valid;
        public string name = "";
        public int[] weapon_set = new int[0];
        public int[] armor_set = new int[0];
        public Table element_ranks = new Table(1);
        public Table state_ranks = new Table(1);
        public Learning[] learnings = new Learning[0];
        public string skill_name = "";

        public Class() {
        }

        public Class(BinaryReader br) {
            binary_read(br);
        }

        public void binary_read(BinaryReader br) {
            id = br.ReadInt32();
            name = br.ReadString();
            position = br.ReadInt32();
            // Each id list is stored as its length followed by that many ints. A stored length of
            // 0 gives an empty array, and a negative one makes the array allocation throw.
            weapon_set = new int[br.ReadInt32()];
            for (int i = 0; i < weapon_set.Length; i++) {
                weapon_set[i] = br.ReadInt32();
            }
            armor_set = new int[br.ReadInt32()];
            for (int i = 0; i < armor_set.Length; i++) {
                armor_set[i] = br.ReadInt32();
            }
            // The two rank tables are read by Table itself and must sit at this point in the
            // stream, between the armor ids and the learnings.
            element_ranks = new Table(br);
            state_ranks = new Table(br);
            // Each learning takes two ints, level then skill id, so 3 learnings take 24 bytes
            // after their 4-byte count.
            learnings = new Learning[br.ReadInt32()];
            for (int i = 0; i < learnings.Length; i++) {
                learnings[i] = new Learning(br);
            }
            skill_name_valid = br.ReadBoolean();
            skill_name = br.ReadString();
        }

        public void binary_write(BinaryWriter bw) {
            bw.Write(id);
            bw.Write(name);
            bw.Write(position);
            bw.Write(weapon_set.Length);
            for (int i = 0; i < weapon_set.Length; i++) {
                bw.Write(weapon_set[i]);
            }
            bw.Write(armor_set.Length);
            for (int i = 0; i < armor_set.Length; i++) {
                bw.Write(armor_set[i]);
            }
            element_ranks.binary_write(bw);
            state_ranks.binary_write(bw);
            bw.Write(learnings.Length);
            for (int i = 0; i < learnings.Length; i++) {
                learnings[i].binary_write(bw);
            }
            bw.Write(skill_name_valid);
            bw.Write(skill_name);
        }

        /// <summary>
        /// Reads a count and then that many class records one after another, so the whole array
        /// must come from one stream written in this layout.
        /// </summary>
        public static Class[] LoadArray(BinaryReader br) {
            int length = br.ReadInt32();
            Class[] objects = new Class[length];
            for (int i = 0; i < length; i++) {
                objects[i] = new Class(br);
            }
            return objects;
        }
    }

    public class Learning {
        public int level = 1;
        public int skill_id = 1;

        public Learning() {
        }

        public Learning(BinaryReader br) {
            level = br.ReadInt32();
            skill_id = br.ReadInt32();
        }

        internal void binary_write(BinaryWriter bw) {
            bw.Write(level);
            bw.Write(skill_id);
        }
    }
}
