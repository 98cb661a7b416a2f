/*
 * Describes one enemy record, with its nested action and drop entries, and round-trips it through
 * a binary stream. binary_read and binary_write list the fields in one fixed order, which differs
 * from the declaration order. Every nested part (drop items, rank tables, actions, tags) is
 * written inline at its own position, so a new field must go at the same spot in both methods.
 * LoadArray reads a count and then that many records from one stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RPG {
    [Preserve(AllMembers = true)]
    public class Enemy : IBinarizable {
        public int id;
        public int battler_hue;
        public int exp;
        public int gold;
        public int cri;
        public int retribution_factor;
        public int syphon_factor;
        public bool nomana;
        public bool levitate;
        public bool has_critical;
        public bool hiddenHp;
        public int priority;
        public string name = "";
        public string battler_name = "";
        public string loc_name = "";
        public int maxhp = 10;
        public int maxmp = 10;
        public int atk = 10;
        public int def = 10;
        public int spi = 10;
        public int agi = 10;
        public int hit = 95;
        public int eva = 5;
        public DropItem drop_item1 = new DropItem();
        public DropItem drop_item2 = new DropItem();
        public Table element_ranks = new Table(1);
        public Table state_ranks = new Table(1);
        public Action[] actions = new Action[1];
        public string note = "";
        public int weapon = -1;
        public List<string> tags = new List<string>();

        public Enemy() {
        }

        public Enemy(BinaryReader br) {
            binary_read(br);
        }

        public void binary_read(BinaryReader br) {
            id = br.ReadInt32();
            name = br.ReadString();
            // loc_name sits between name and battler_name in the stream, not where it is declared,
            // so the reader and the writer must both keep this order.
            loc_name = br.ReadString();
            battler_name = br.ReadString();
            battler_hue = br.ReadInt32();
            maxhp = br.ReadInt32();
            maxmp = br.ReadInt32();
            atk = br.ReadInt32();
            def = br.ReadInt32();
            spi = br.ReadInt32();
            agi = br.ReadInt32();
            hit = br.ReadInt32();
            eva = br.ReadInt32();
            exp = br.ReadInt32();
            gold = br.ReadInt32();
            cri = br.ReadInt32();
            retribution_factor = br.ReadInt32();
            syphon_factor = br.ReadInt32();
            // Each drop item is five ints read in place, so the two entries take 40 bytes right
            // after the syphon factor.
            drop_item1 = new DropItem(br);
            drop_item2 = new DropItem(br);
            nomana = br.ReadBoolean();
            levitate = br.ReadBoolean();
            has_critical = br.ReadBoolean();
            // The rank tables follow the three flags and come before the action count; Table reads
            // its own layout.
            element_ranks = new Table(br);
            state_ranks = new Table(br);
            // Actions are stored as a count followed by that many seven-int records. The local
            // length is reused for the tag count further down.
            int length = br.ReadInt32();
            actions = new Action[length];
            for (int i = 0; i < length; i++) {
                actions[i] = new Action(br);
            }
            note = br.ReadString();
            weapon = br.ReadInt32();
            hiddenHp = br.ReadBoolean();
            priority = br.ReadInt32();
            // Tags come last: a count and that many strings, gathered into an array and then
            // wrapped in a new list that replaces any tags held before.
            length = br.ReadInt32();
            string[] tag_names = new string[length];
            for (int i = 0; i < length; i++) {
                tag_names[i] = br.ReadString();
            }
            tags = new List<string>(tag_names);
        }

        public void binary_write(BinaryWriter bw) {
            bw.Write(id);
            bw.Write(name);
            bw.Write(loc_name);
            bw.Write(battler_name);
            bw.Write(battler_hue);
            bw.Write(maxhp);
            bw.Write(maxmp);
            bw.Write(atk);
            bw.Write(def);
            bw.Write(spi);
            bw.Write(agi);
            bw.Write(hit);
            bw.Write(eva);
            bw.Write(exp);
            bw.Write(gold);
            bw.Write(cri);
            bw.Write(retribution_factor);
            bw.Write(syphon_factor);
            drop_item1.binary_write(bw);
            drop_item2.binary_write(bw);
            bw.Write(nomana);
            bw.Write(levitate);
            bw.Write(has_critical);
            element_ranks.binary_write(bw);
            state_ranks.binary_write(bw);
            // The action count is written before the records, which is what the reader needs to
            // size its array.
            int length = actions.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++) {
                actions[i].binary_write(bw);
            }
            bw.Write(note);
            bw.Write(weapon);
            bw.Write(hiddenHp);
            bw.Write(priority);
            // The tag count comes from the list and goes before its strings, matching the reader,
            // which uses it to know how many strings follow.
            length = tags.Count;
            bw.Write(length);
            for (int i = 0; i < length; i++) {
                bw.Write(tags[i]);
            }
        }

        /// <summary>
        /// Reads a count and then that many enemy records in sequence; each record must be read in
        /// full before the next one starts.
        /// </summary>
        public static Enemy[] LoadArray(BinaryReader br) {
            int length = br.ReadInt32();
            Enemy[] objects = new Enemy[length];
            for (int i = 0; i < length; i++) {
                objects[i] = new Enemy(br);
            }
            return objects;
        }

        /// <summary>
        /// One entry of an enemy's action list. It is read and written as seven ints in declaration
        /// order, 28 bytes per action.
        /// </summary>
        public class Action {
            public int kind;
            public int basic;
            public int skill_id = 1;
            public int condition_type;
            public int condition_param1;
            public int condition_param2;
            public int rating = 5;

            public Action() {
            }

            public Action(BinaryReader br) {
                kind = br.ReadInt32();
                basic = br.ReadInt32();
                skill_id = br.ReadInt32();
                condition_type = br.ReadInt32();
                condition_param1 = br.ReadInt32();
                condition_param2 = br.ReadInt32();
                rating = br.ReadInt32();
            }

            /// <summary>
            /// An action counts as a skill only when kind is 1; any other kind value returns false.
            /// </summary>
            public bool skill() {
                return kind == 1;
            }

            internal void binary_write(BinaryWriter bw) {
                bw.Write(kind);
                bw.Write(basic);
                bw.Write(skill_id);
                bw.Write(condition_type);
                bw.Write(condition_param1);
                bw.Write(condition_param2);
                bw.Write(rating);
            }
        }

        /// <summary>
        /// Holds item, weapon and armor ids side by side with a kind and a denominator. All five
        /// are written as ints in declaration order, whatever the kind is.
        /// </summary>
        public class DropItem {
            public int kind;
            public int item_id = 1;
            public int weapon_id = 1;
            public int armor_id = 1;
            public int denominator = 1;

            public DropItem() {
            }

            public DropItem(BinaryReader br) {
                kind = br.ReadInt32();
                item_id = br.ReadInt32();
                weapon_id = br.ReadInt32();
                armor_id = br.ReadInt32();
                denominator = br.ReadInt32();
            }

            internal void binary_write(BinaryWriter bw) {
                bw.Write(kind);
                bw.Write(item_id);
                bw.Write(weapon_id);
                bw.Write(armor_id);
                bw.Write(denominator);
            }
        }
    }
}
