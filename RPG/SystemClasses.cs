/*
 * Holds the game-wide settings record: title, party, name lists, vehicles, audio, vocabulary
 * terms, start position and passage tables. All of it travels in one fixed-order binary stream.
 * binary_read and binary_write walk the same sequence and hand vehicles, audio objects, Terms and
 * ShortTables to their own readers and writers, so each nested type's layout is part of this one.
 * Because the class is named System, that name inside namespace RPG refers to this class rather
 * than the .NET namespace.
 */
using System.IO;
using RPG;

namespace RPG
{
    [Preserve(AllMembers=true)]
    public class System : IBinarizable
    {
        public int version_id = 0;
        public string game_title = "";
        public int[] party_members = new int[] { 1 };
        /// <summary>
        /// Index 0 of each name list starts as null. binary_write writes null entries as empty
        /// strings, so after one save and load, slot 0 reads back as "".
        /// </summary>
        public string[] elements = new string[] { null, "" };
        public string[] switches = new string[] { null, "" };
        public string[] variables = new string[] { null, "" };
        /// <summary>
        /// passages has no default. A null value is written as count 0 and reads back as an empty
        /// array.
        /// </summary>
        public ShortTable[] passages;
        public int start_map_id = 1;
        public int start_x = 0;
        public int start_y = 0;

        public Vehicle boat = new Vehicle();
        public Vehicle ship = new Vehicle();
        public Vehicle airship = new Vehicle();

        public BGM title_bgm = new BGM();
        public BGM battle_bgm = new BGM();
        public ME battle_end_me = new ME();
        public ME gameover_me = new ME();
        /// <summary>
        /// Starts with twenty empty slots; binary_write stands in a new AudioFile for any null
        /// slot, so the count always matches the records written.
        /// </summary>
        public AudioFile[] sounds = new AudioFile[20];

        public string battler_name = "";
        public int battler_hue = 0;

        /// <summary>
        /// Streams character_name, character_index, bgm, start_map_id, start_x and start_y in that
        /// order. bgm must be non-null when writing, because its own writer is called directly.
        /// </summary>
        public class Vehicle
        {
            public string character_name = "";
            public int character_index = 0;
            public BGM bgm = new BGM();
            public int start_map_id = 0;
            public int start_x = 0;
            public int start_y = 0;

            public Vehicle(BinaryReader br)
            {
                character_name = br.ReadString();
                character_index = br.ReadInt32();
                bgm = new BGM(br);
                start_map_id = br.ReadInt32();
                start_x = br.ReadInt32();
                start_y = br.ReadInt32();
            }

            public Vehicle() { }
            internal void binary_write(BinaryWriter bw)
            {
                bw.Write(character_name);
                bw.Write(character_index);
                bgm.binary_write(bw);
                bw.Write(start_map_id);
                bw.Write(start_x);
                bw.Write(start_y);
            }
        }
        /// <summary>
        /// Japanese: テストプレイ
        /// </summary>
        public class TestBattler
        {
            private int actor_id = 1;
            private int level = 1;
            private int weapon_id = 0;
            private int armor1_id = 0;
            private int armor2_id = 0;
            private int armor3_id = 0;
            private int armor4_id = 0;
        }
        public int test_troop_id = 1;
        /// <summary>
        /// The binary methods neither read nor write test_battlers, so after loading it keeps its
        /// default of one null slot.
        /// </summary>
        public TestBattler[] test_battlers = new TestBattler[1];
        public Terms terms = new Terms();
        public int edit_map_id = 1;

        /// <summary>
        /// Thirty-three strings read and written in one fixed sequence. The reading constructor and
        /// binary_write must list them in the same order, and none may be null at write time.
        /// </summary>
        public class Terms
        {
            /// <summary>
            /// Japanese: レベル
            /// </summary>
            public string level = "";
            /// <summary>
            /// Japanese: Ｌ
            /// </summary>
            public string level_a = "";
            /// <summary>
            /// Japanese: ＨＰ
            /// </summary>
            public string hp = "";
            /// <summary>
            /// Japanese: Ｈ
            /// </summary>
            public string hp_a = "";
            /// <summary>
            /// Japanese: ＳＰ
            /// </summary>
            public string mp = "";
            /// <summary>
            /// Japanese: Ｓ
            /// </summary>
            public string mp_a = "";
            /// <summary>
            /// Japanese: 攻撃力
            /// </summary>
            public string atk = "";
            /// <summary>
            /// Japanese: 防御力
            /// </summary>
            public string def = "";
            /// <summary>
            /// Japanese: 知性
            /// </summary>
            public string spi = "";
            /// <summary>
            /// Japanese: 素早さ
            /// </summary>
            public string agi = "";
            /// <summary>
            /// Japanese: 武器 
            /// </summary>
            public string weapon = "";
            /// <summary>
            /// Japanese: 鎧 
            /// </summary>
            public string armor1 = "";
            /// <summary>
            /// Japanese: 盾 
            /// </summary>
            public string armor2 = "";
            /// <summary>
            /// Japanese: 兜 
            /// </summary>
            public string armor3 = "";
            /// <summary>
            /// Japanese: 装飾品 
            /// </summary>
            public string armor4 = "";
            /// <summary>
            /// Japanese: 武器１
            /// </summary>
            public string weapon1 = "";
            /// <summary>
            /// Japanese: 武器２
            /// </summary>
            public string weapon2 = "";
            /// <summary>
            /// Japanese: 攻撃
            /// </summary>
            public string attack = "";
            /// <summary>
            /// Japanese: 技
            /// </summary>
            public string skill = "";
            /// <summary>
            /// Japanese: 防御
            /// </summary>
            public string guard = "";
            /// <summary>
            /// Japanese: 道具
            /// </summary>
            public string item = "";
            /// <summary>
            /// Japanese: 装備
            /// </summary>
            public string equip = "";
            /// <summary>
            /// Japanese: ステータス
            /// </summary>
            public string status = "";
            /// <summary>
            /// Japanese: セーブ
            /// </summary>
            public string save = "";
            /// <summary>
            /// Japanese: ゲーム終了
            /// </summary>
            public string game_end = "";
            /// <summary>
            /// Japanese: 戦う
            /// </summary>
            public string fight = "";
            /// <summary>
            /// Japanese: 逃げる
            /// </summary>
            public string escape = "";
            /// <summary>
            /// Japanese: New Game
            /// </summary>
            public string new_game = "";
            /// <summary>
            /// The @ prefix lets the C# keyword continue serve as a field name.
            /// </summary>
            public string @continue = "";
            public string shutdown = "";
            public string to_title = "";
            public string cancel = "";
            public string gold = "";

            public Terms(BinaryReader br)
            {
                level = br.ReadString();
                level_a = br.ReadString();
                hp = br.ReadString();
                hp_a = br.ReadString();
                mp = br.ReadString();
                mp_a = br.ReadString();
                atk = br.ReadString();
                def = br.ReadString();
                spi = br.ReadString();
                agi = br.ReadString();
                weapon = br.ReadString();
                armor1 = br.ReadString();
                armor2 = br.ReadString();
                armor3 = br.ReadString();
                armor4 = br.ReadString();
                weapon1 = br.ReadString();
                weapon2 = br.ReadString();
                attack = br.ReadString();
                skill = br.ReadString();
                guard = br.ReadString();
                item = br.ReadString();
                equip = br.ReadString();
                status = br.ReadString();
                save = br.ReadString();
                game_end = br.ReadString();
                fight = br.ReadString();
                escape = br.ReadString();
                new_game = br.ReadString();
                @continue = br.ReadString();
                shutdown = br.ReadString();
                to_title = br.ReadString();
                cancel = br.ReadString();
                gold = br.ReadString();
            }

            public Terms() { }

            internal void binary_write(BinaryWriter bw)
            {
                bw.Write(level);
                bw.Write(level_a);
                bw.Write(hp);
                bw.Write(hp_a);
                bw.Write(mp);
                bw.Write(mp_a);
                bw.Write(atk);
                bw.Write(def);
                bw.Write(spi);
                bw.Write(agi);
                bw.Write(weapon);
                bw.Write(armor1);
                bw.Write(armor2);
                bw.Write(armor3);
                bw.Write(armor4);
                bw.Write(weapon1);
                bw.Write(weapon2);
                bw.Write(attack);
                bw.Write(skill);
                bw.Write(guard);
                bw.Write(item);
                bw.Write(equip);
                bw.Write(status);
                bw.Write(save);
                bw.Write(game_end);
                bw.Write(fight);
                bw.Write(escape);
                bw.Write(new_game);
                bw.Write(@continue);
                bw.Write(shutdown);
                bw.Write(to_title);
                bw.Write(cancel);
                bw.Write(gold);
            }
        }

        public System() { }

        public System(BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// The stream begins with game_title and then version_id, the same order binary_write uses.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            game_title = br.ReadString();
            version_id = br.ReadInt32();
            // Each list is a count followed by that many entries: ints for party_members, strings
            // for the three name lists.
            int length = br.ReadInt32();
            party_members = new int[length];
            for (int i = 0; i < length; i++)
            {
                party_members[i] = br.ReadInt32();
            }
            length = br.ReadInt32();
            elements = new string[length];
            for (int i = 0; i < length; i++)
            {
                elements[i] = br.ReadString();
            }
            length = br.ReadInt32();
            switches = new string[length];
            for (int i = 0; i < length; i++)
            {
                switches[i] = br.ReadString();
            }
            length = br.ReadInt32();
            variables = new string[length];
            for (int i = 0; i < length; i++)
            {
                variables[i] = br.ReadString();
            }
            // Nested records are read inline, each taking its own fields from the same reader:
            // three vehicles, two BGM tracks and two ME tracks.
            boat = new Vehicle(br);
            ship = new Vehicle(br);
            airship = new Vehicle(br);
            title_bgm = new BGM(br);
            battle_bgm = new BGM(br);
            battle_end_me = new ME(br);
            gameover_me = new ME(br);

            // The sound table size comes from the stream, so a loaded array can differ from the
            // 20-slot default.
            length = br.ReadInt32();
            sounds = new AudioFile[length];
            for (int i = 0; i < length; i++)
                sounds[i] = new AudioFile(br);

            // test_troop_id comes before the start position, and binary_write keeps the same
            // order.
            test_troop_id = br.ReadInt32();
            start_map_id = br.ReadInt32();
            start_x = br.ReadInt32();
            start_y = br.ReadInt32();
            terms = new Terms(br);
            battler_name = br.ReadString();
            battler_hue = br.ReadInt32();
            edit_map_id = br.ReadInt32();
            // passages is always assigned on read, as an empty array when the count is 0.
            passages = new ShortTable[br.ReadInt32()];
            for (int i = 0; i < passages.Length; i++)
                passages[i] = new ShortTable(br);
        }

        public void binary_write(BinaryWriter bw)
        {
            int length = 0;
            bw.Write(game_title);
            bw.Write(version_id);
            length = party_members.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
                bw.Write(party_members[i]);
            // Null names are replaced by empty strings because BinaryWriter.Write throws on a null
            // string; the reader then sees "" in their place.
            length = elements.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
                bw.Write(elements[i] ?? "");
            length = switches.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
                bw.Write(switches[i] ?? "");
            length = variables.Length;
            bw.Write(length);
            for (int i = 0; i < length; i++)
                bw.Write(variables[i] ?? "");
            // The Vehicle, BGM and ME writers are called directly, so these fields must not be
            // null.
            boat.binary_write(bw);
            ship.binary_write(bw);
            airship.binary_write(bw);
            title_bgm.binary_write(bw);
            battle_bgm.binary_write(bw);
            battle_end_me.binary_write(bw);
            gameover_me.binary_write(bw);

            length = sounds.Length;
            bw.Write(length);
            // A null slot is written as a default AudioFile, so the reader still finds one record
            // per counted entry.
            for (int i = 0; i < sounds.Length; i++)
                (sounds[i] ?? new AudioFile()).binary_write(bw);

            bw.Write(test_troop_id);
            bw.Write(start_map_id);
            bw.Write(start_x);
            bw.Write(start_y);
            terms.binary_write(bw);
            bw.Write(battler_name);
            bw.Write(battler_hue);
            bw.Write(edit_map_id);
            // A null passages array is written as count 0, and the loop condition also stops on
            // null.
            bw.Write(passages == null ? 0 : passages.Length);
            for (int i = 0; passages != null && i < passages.Length; i++)
                passages[i].binary_write(bw);
        }
    }
}
