/*
 * Checks that a map and an array of actors survive a round trip through an in-memory stream: each
 * test writes with binary_write, reads back with Map's reading constructor or Actor.LoadArray, and
 * compares the fields. The map test also checks that reading consumes every byte that was written.
 */
using System.IO;
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    /// <summary>
    /// The database and the maps are read from what the RPG classes' own binary_write writes.
    /// </summary>
    public class DatabaseFormatTests
    {
        /// <summary>
        /// Runs the writer into a memory stream, flushes it and rewinds to position 0, so the
        /// returned reader starts at the first written byte.
        /// </summary>
        private static BinaryReader WrittenBy(System.Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);
            write(bw);
            bw.Flush();
            stream.Position = 0;
            return new BinaryReader(stream);
        }

        [Fact]
        public void MapWithEventsPagesAndCommandsReadsBackWhatItWrote()
        {
            Map map = new Map(3, 2);
            map.map_id = 7;
            map.encounter_list = new[] { 4, 5 };
            map.Table.data[4] = 1536;
            Event npc = new Event() { id = 1, name = "Elder", x = 2, y = 1 };
            EventCommand say = new EventCommand() { code = 401, indent = 0, parameters = new object[] { "Welcome, traveller." } };
            EventCommand gold = new EventCommand() { code = 125, indent = 0, parameters = new object[] { 0, 0, 50 } };
            npc.pages[0].trigger = 0;
            npc.pages[0].list = new[] { say, gold, new EventCommand() };
            // The event's data is prepared with ReverseDigest before writing, and DigestParameters
            // is run after reading, before the checks.
            npc.ReverseDigest();
            map.events[npc.id] = npc;

            BinaryReader br = WrittenBy(bw => map.binary_write(bw));
            Map read = new Map(br);
            read.DigestParameters();

            // Position equal to Length means reading used every written byte and left nothing
            // unread.
            Assert.Equal(br.BaseStream.Length, br.BaseStream.Position);
            Assert.Equal(7, read.map_id);
            Assert.Equal(new[] { 4, 5 }, read.encounter_list);
            Assert.Equal(1536, read.Table.data[4]);
            Event readNpc = read.events[1];
            Assert.Equal("Elder", readNpc.name);
            Assert.Equal(2, readNpc.x);
            Assert.Equal(3, readNpc.pages[0].list.Length);
            Assert.Equal(401, readNpc.pages[0].list[0].code);
            Assert.Equal("Welcome, traveller.", readNpc.pages[0].list[0].parameters[0]);
            Assert.Equal(new object[] { 0, 0, 50 }, readNpc.pages[0].list[1].parameters);
        }

        [Fact]
        public void ActorArrayKeepsItsParameterTable()
        {
            Actor hero = new Actor() { id = 1, name = "Johnny", class_id = 2, initial_level = 3 };
            // The index works out as 0 + 6 * 3 = 18, the entry read back below.
            hero.parameters.data[0 + 6 * 3] = 999;
            Actor[] actors = { new Actor(), hero };

            BinaryReader br = WrittenBy(bw =>
            {
                // The element count goes ahead of the actors; LoadArray reads back 2 entries from
                // it.
                bw.Write(actors.Length);
                foreach (Actor actor in actors)
                    actor.binary_write(bw);
            });
            Actor[] read = Actor.LoadArray(br);

            Assert.Equal(2, read.Length);
            Assert.Equal("Johnny", read[1].name);
            Assert.Equal(2, read[1].class_id);
            Assert.Equal(999, read[1].parameters.data[18]);
            // The whole parameter table matches, not just the one entry changed.
            Assert.Equal(hero.parameters.data, read[1].parameters.data);
        }
    }
}
