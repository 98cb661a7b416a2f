/*
 * Keeps the achievement table keyed by id and saves or loads it as binary. The constructor fills
 * ids 1 to 44, each with a score, a step target and a name. binary_write writes the key count,
 * then every key, then each record in value order. binary_read pairs the i-th key read with the
 * i-th record read, so keys and values must enumerate in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using ProjectOne;
using System.IO;

namespace ProjectOne
{
    public class Game_Achievements : IBinarizable
    {

        SDictionary<int, AchievementData> data;

        public AchievementData this[int id]
        {
            get
            {
                AchievementData a= null;
                // An id that is not in the table yields null rather than an exception; for
                // example, this[45] with the default table returns null.
                data.TryGetValue(id, out a);
                return a;
            }
        }
        public int Count
        {
            get
            {
                return data.Count;
            }
        }
        public IEnumerable<int> Keys
        {
            get
            {
                // ToArray takes a copy, so the caller may change the table while looping over the
                // result.
                return data.Keys.ToArray();
            }
        }
        public IEnumerable<AchievementData> Values
        {
            get
            {
                return data.Values.ToArray();
            }
        }

        public void binary_write(BinaryWriter bw)
        {
            // Layout for keys 1 and 2: int 2, int 1, int 2, then record 1 and record 2.
            var keys = data.Keys.ToArray();
            bw.Write(keys.Length);
            for (int i = 0; i < keys.Length; i++)
            {
                bw.Write(keys[i]);
            }
            foreach (var value in data.Values.ToArray())
                value.binary_write(bw);

        }
        public void binary_read(BinaryReader br)
        {
            // Loaded keys overwrite the matching entries. Entries whose keys are not in the stream
            // keep their values from the constructor.
            var length = br.ReadInt32();
            var keys = new int[length];
            for (int i = 0; i < length; i++)
            {
                keys[i] = br.ReadInt32();
            }
            for (int i = 0; i < length; i++)
            {
                // Each AchievementData reads exactly one record's fields, which leaves the stream
                // positioned at the next record.
                data[keys[i]] = new AchievementData(br);
            }
        }






        public Game_Achievements()
        {
            SDictionary<int, AchievementData> achievements = new SDictionary<int, AchievementData>();

            achievements.Add(1, new AchievementData(1, 5, 1, "You've found NOTHING!"));
            achievements.Add(2, new AchievementData(2, 5, 1, "SylaVik thanks"));
            achievements.Add(3, new AchievementData(3, 5, 1, "Heroes in Pants"));
            achievements.Add(4, new AchievementData(4, 5, 1, "A link to another Game"));
            achievements.Add(5, new AchievementData(5, 5, 1, "Judas Iscariot Super Star"));
            achievements.Add(6, new AchievementData(6, 5, 1, "Super Doom & Bros"));
            achievements.Add(7, new AchievementData(7, 5, 1, "JRPG"));
            achievements.Add(8, new AchievementData(8, 5, 1, "Mandatory Castle"));
            achievements.Add(9, new AchievementData(9, 5, 1, "Destiny & Doom"));

            // A step target above 1 makes a progress achievement. set_steps caps progress at
            // steps_max and queues the achievement once steps reach that target.
            achievements.Add(10, new AchievementData(10, 5, 10, "It's a Secret to Everybody"));
            achievements.Add(11, new AchievementData(11, 5, 20, "I know they were there!"));
            achievements.Add(12, new AchievementData(12, 5, 39, "I know EVERYTHING!"));

            // check_achi gives ids 13–15 the count of completed level-1 sidequests, 16–18 the
            // level-2 count and 19–21 the level-3 count. Each group therefore unlocks at 4, 8 and
            // 13 completions.
            achievements.Add(13, new AchievementData(13, 5, 4, "Free rewards!"));
            achievements.Add(14, new AchievementData(14, 5, 8, "Sidequests are easy!"));
            achievements.Add(15, new AchievementData(15, 5, 13, "Jimmy Sidequest!"));

            achievements.Add(16, new AchievementData(16, 5, 4, "I'm on my way!"));
            achievements.Add(17, new AchievementData(17, 5, 8, "I like Sidequests!"));
            achievements.Add(18, new AchievementData(18, 5, 13, "Who's next!?!"));

            achievements.Add(19, new AchievementData(19, 5, 4, "The Grinder!"));
            achievements.Add(20, new AchievementData(20, 5, 8, "The Destroctor!"));
            achievements.Add(21, new AchievementData(21, 5, 13, "I destroy EVERYTHING!"));

            achievements.Add(22, new AchievementData(22, 5, 1, "Warp zone!"));

            achievements.Add(23, new AchievementData(23, 5, 1, "Beat the Dragon!"));
            achievements.Add(24, new AchievementData(24, 5, 1, "Dragon's Balls"));

            achievements.Add(25, new AchievementData(25, 5, 3, "Dwarfs in Distress"));
            achievements.Add(26, new AchievementData(26, 5, 7, "Mellon!"));

            achievements.Add(27, new AchievementData(27, 5, 1, "Row Row your Boat"));
            achievements.Add(28, new AchievementData(28, 5, 1, "Big Blue"));

            achievements.Add(29, new AchievementData(29, 5, 1, "I believe I can fly"));
            achievements.Add(30, new AchievementData(30, 5, 1, "Dr. Insano, I presume"));

            achievements.Add(31, new AchievementData(31, 5, 1, "Where is Judas?"));
            achievements.Add(32, new AchievementData(32, 5, 1, "Judas' Revenge"));
            achievements.Add(33, new AchievementData(33, 5, 1, "Save the Princes, again!"));
            achievements.Add(34, new AchievementData(34, 5, 1, "Guardian of Power"));

            achievements.Add(35, new AchievementData(35, 5, 1, "Defeat'em All"));

            achievements.Add(36, new AchievementData(36, 5, 1, "Blue Ice"));
            achievements.Add(37, new AchievementData(37, 5, 1, "Yellow Spaghetti"));
            achievements.Add(38, new AchievementData(38, 5, 1, "Red Zodiac"));
            achievements.Add(39, new AchievementData(39, 5, 1, "Green Ninja"));
            achievements.Add(40, new AchievementData(40, 5, 1, "Pastafarian"));

            // Ids 41–44 all receive the same learnt-skill count, so they unlock at 10, 45, 90 and
            // 180 skills.
            achievements.Add(41, new AchievementData(41, 5, 10, "Teach me Master!"));
            achievements.Add(42, new AchievementData(42, 5, 45, "Rangers of Powers"));

            // These last two are worth 30 and 45 points; every other entry is worth 5.
            achievements.Add(43, new AchievementData(43, 30, 90, "I love the power, it's so bad!"));

            achievements.Add(44, new AchievementData(44, 45, 180, "I'm POWER"));




            // The table is assigned only after it is fully built.
            this.data = achievements;
        }
    }
}
