// Maps: Map001 (the start map, a walled village with NPC events), Map002 (a field with encounters) and Map428 (the battle ground),
// with their events as RPG Maker VX event commands whose parameters are what Game_Interpreter's command_XXX read.
using System;
using System.Collections.Generic;
using System.Linq;
using RPG;

namespace ContentBuilder
{
    static class Maps
    {
        public const int Width = 20;
        public const int Height = 15;
        /// <summary>A5 tiles (layer 0): the floor and the wall (see Database.Passages and Art.A5).</summary>
        public const short Floor = 1536;
        public const short Wall = 1544;

        public static IEnumerable<Map> All()
        {
            yield return Map001();
            yield return Map002();
            yield return Map428();
        }

        #region commands

        /// <summary>An event command with its parameters packed into the lists binary_write writes.</summary>
        public static EventCommand Cmd(int code, int indent, params object[] parameters)
        {
            EventCommand c = new EventCommand { code = code, indent = indent, parameters = parameters };
            if (parameters.All(o => o is int || o is long || o is string || o is string[]))
                c.ReverseDigest();
            else
                Pack(c);
            return c;
        }

        /// <summary>ReverseDigest for parameters that it does not take (bool): the same lists and type codes.</summary>
        static void Pack(EventCommand c)
        {
            c.types = new int[c.parameters.Length];
            c.ints = new List<int>(); c.int64s = new List<long>(); c.strings = new List<string>(); c.bools = new List<bool>();
            c.sEs = new List<SE>(); c.bGMs = new List<BGM>(); c.bGSs = new List<BGS>(); c.mEs = new List<ME>();
            c.moveCommands = new List<MoveCommand>(); c.moveRoutes = new List<MoveRoute>(); c.arrays = new List<string[]>();
            c.colors = new List<MyColor>(); c.tones = new List<MyTone>();
            for (int i = 0; i < c.parameters.Length; i++)
            {
                object o = c.parameters[i];
                if (o is int) { c.ints.Add((int)o); c.types[i] = 0; }
                else if (o is string) { c.strings.Add((string)o); c.types[i] = 2; }
                else if (o is bool) { c.bools.Add((bool)o); c.types[i] = 3; }
                else if (o is string[]) { c.arrays.Add((string[])o); c.types[i] = 8; }
                else throw new NotSupportedException(o.GetType().Name);
            }
        }

        public static EventCommand End(int indent) { return Cmd(0, indent); }

        /// <summary>Show Text (101: face, face index, background, position 2 = bottom) and its lines (401).</summary>
        static IEnumerable<EventCommand> Text(int indent, params string[] lines)
        {
            yield return Cmd(101, indent, "", 0, 0, 2);
            foreach (string line in lines)
                yield return Cmd(401, indent, line);
        }

        #endregion

        #region events

        static Event.Page Page(string character, int index, int trigger, IEnumerable<EventCommand> list)
        {
            Event.Page p = new Event.Page
            {
                trigger = trigger,                 // 0 action button, 1 player touch, 2 event touch, 3 auto, 4 parallel
                priority_type = character == "" ? 0 : 1,   // 0 below the characters, 1 same as the characters
                graphic = new Event.Page.Graphic { character_name = character, character_index = index, direction = 2 },
                list = list.Concat(new[] { End(0) }).ToArray(),
            };
            foreach (MoveCommand m in p.move_route.list)
                m.ReverseDigest();
            return p;
        }

        static Event Event(int id, string name, int x, int y, params Event.Page[] pages)
        {
            return new Event { id = id, name = name, x = x, y = y, pages = pages };
        }

        static Map NewMap(int id)
        {
            Map map = new Map
            {
                map_id = id, width = Width, height = Height, bgm = new BGM(), bgs = new BGS(),
                encounter_list = new int[0], encounter_step = 30, parallax_name = "",
            };
            map.Table = new ShortTable(Width, Height, 3);
            for (int x = 0; x < Width; x++)
                for (int y = 0; y < Height; y++)
                    map.Table[x, y, 0] = (x == 0 || y == 0 || x == Width - 1 || y == Height - 1) ? Wall : Floor;
            return map;
        }

        static Map Map001()
        {
            Map map = NewMap(1);
            map.autoplay_bgm = true;
            map.bgm.initialize("Town", 100, 100);

            // 1: a message and a choice.
            map.events[1] = Event(1, "Greeter", 5, 4, Page("People1", 0, 0,
                Text(0, "Welcome to the village!")
                .Concat(Text(0, "Do you like it here?"))
                .Concat(new[]
                {
                    Cmd(102, 0, new[] { "Yes", "No" }, 2),
                    Cmd(402, 0, 0, "Yes"),
                })
                .Concat(Text(1, "Glad to hear it!"))
                .Concat(new[] { End(1), Cmd(402, 0, 1, "No") })
                .Concat(Text(1, "Too bad."))
                .Concat(new[] { End(1), Cmd(404, 0) })));

            // 2: gives an item and gold once (self switch A), then has a second page.
            Event.Page give = Page("People1", 1, 0, Text(0, "Take this potion and some gold.").Concat(new[]
            {
                Cmd(126, 0, 1, 0, 0, 2),     // item 1 (Potion) +2
                Cmd(125, 0, 0, 0, 100),      // gold +100
                Cmd(123, 0, "A", 0),         // self switch A on
            }));
            Event.Page given = Page("People1", 1, 0, Text(0, "I have nothing more for you."));
            given.condition.self_switch_valid = true;
            given.condition.self_switch_ch = 'A';
            map.events[2] = Event(2, "Giver", 8, 4, give, given);

            // 3: a lever that sets switch 1 and variable 1; its second page shows once switch 1 is on.
            Event.Page lever = Page("People1", 2, 0, Text(0, "You pull the lever.").Concat(new[]
            {
                Cmd(121, 0, 1, 1, 0),        // switch 1 on
                Cmd(122, 0, 1, 1, 1, 0, 1),  // variable 1 += 1
            }));
            Event.Page pulled = Page("People1", 2, 0, Text(0, "The lever is down."));
            pulled.condition.switch1_valid = true;
            pulled.condition.switch1_id = 1;
            map.events[3] = Event(3, "Lever", 11, 4, lever, pulled);

            // 4: a gate whose page changes with switch 1.
            Event.Page closed = Page("Door", 0, 0, Text(0, "The gate is closed."));
            Event.Page open = Page("Door", 1, 0, Text(0, "The gate is open."));
            open.condition.switch1_valid = true;
            open.condition.switch1_id = 1;
            map.events[4] = Event(4, "Gate", 14, 4, closed, open);

            // 5: a shop (302 + 605: kind 0 item / 1 weapon / 2 armor, id; purchase only false).
            map.events[5] = Event(5, "Shopkeeper", 5, 8, Page("People1", 3, 0, Text(0, "Welcome to my shop!").Concat(new[]
            {
                Cmd(302, 0, 0, 1, false),
                Cmd(605, 0, 0, 2),
                Cmd(605, 0, 1, 1),
                Cmd(605, 0, 1, 2),
                Cmd(605, 0, 2, 1),
                Cmd(605, 0, 2, 3),
            })));

            // 6: a battle with troop 2 (escape and defeat allowed), with win / escape / lose branches.
            Event.Page fight = Page("Monster1", 0, 0, Text(0, "Grr! Fight me!")
                .Concat(new[] { Cmd(301, 0, 0, 2, true, true), Cmd(601, 0) })
                .Concat(Text(1, "You won!"))
                .Concat(new[] { Cmd(123, 1, "A", 0), End(1), Cmd(602, 0) })
                .Concat(Text(1, "You ran away."))
                .Concat(new[] { End(1), Cmd(603, 0) })
                .Concat(Text(1, "You lost..."))
                .Concat(new[] { End(1), Cmd(604, 0) }));
            Event.Page beaten = Page("", 0, 0, new EventCommand[0]);
            beaten.condition.self_switch_valid = true;
            beaten.condition.self_switch_ch = 'A';
            map.events[6] = Event(6, "Monster", 8, 8, fight, beaten);

            // 7: a sidequest: started on the first talk (switch 2 on), completed on the second, then done (self switch A).
            Event.Page ask = Page("People1", 4, 0, Text(0, "Please find my lost ring!").Concat(new[]
            {
                Cmd(355, 0, "#XNA log_start_quest(Q_LostRing,1,1)"),
                Cmd(121, 0, 2, 2, 0),
            }));
            Event.Page thank = Page("People1", 4, 0, Text(0, "You found it! Thank you!").Concat(new[]
            {
                Cmd(355, 0, "#XNA log_add_quest(Q_LostRing,2,1)"),
                Cmd(355, 0, "#XNA log_end_quest(Q_LostRing)"),
                Cmd(355, 0, "#XNA achievement_unlock 31"),   // achievement 31: a sidequest completed
                Cmd(125, 0, 0, 0, 50),
                Cmd(123, 0, "A", 0),
            }));
            thank.condition.switch1_valid = true;
            thank.condition.switch1_id = 2;
            Event.Page done = Page("People1", 4, 0, Text(0, "Thanks again."));
            done.condition.self_switch_valid = true;
            done.condition.self_switch_ch = 'A';
            map.events[7] = Event(7, "Quest giver", 11, 8, ask, thank, done);

            // 8: transfer to map 2 (player touch).
            // 9: a skill teacher (355 + 655: the powers it teaches, by name).
            map.events[9] = Event(9, "Teacher", 14, 8, Page("People1", 6, 0, Text(0, "I can teach you powers.").Concat(new[]
            {
                Cmd(355, 0, "#XNA SkillShop Processing"),
                Cmd(655, 0, "[Fire] [Heal] [Guard Up] [Poison Sting] [Sleep]"),
            })));

            map.events[8] = Event(8, "To the field", 10, 13, Page("", 0, 1, new[] { Cmd(355, 0, "#XNA achievement_unlock 1"), Cmd(201, 0, 0, 2, 10, 11, 8) }));   // achievement 1: a place reached

            // 10: words by the difficulty (111: variable 66, Game_Variables.difficulty, equal to 1: Hard; else Easy or Normal).
            map.events[10] = Event(10, "Veteran", 5, 11, Page("People1", 5, 0, new[] { Cmd(111, 0, 1, 66, 0, 1, 0) }
                .Concat(Text(1, "The monsters will show you no mercy. Take care!"))
                .Concat(new[] { End(1), Cmd(411, 0) })
                .Concat(Text(1, "The monsters here are no match for you."))
                .Concat(new[] { End(1), Cmd(412, 0) })));

            // 11: by the transfer, words by the trial (111: switch 400, Game_Switches.is_trial, on): in the trial it offers the full game.
            map.events[11] = Event(11, "Road guard", 9, 12, Page("People1", 0, 0, new[] { Cmd(111, 0, 0, 400, 0) }
                .Concat(Text(1, "The way on is for the full game."))
                .Concat(new[] { Cmd(355, 1, "#XNA BuyGame"), End(1), Cmd(411, 0) })
                .Concat(Text(1, "The road is open. Safe travels!"))
                .Concat(new[] { End(1), Cmd(412, 0) })));
            return map;
        }

        static Map Map002()
        {
            Map map = NewMap(2);
            map.encounter_list = new[] { 1 };
            map.encounter_step = 30;
            map.events[1] = Event(1, "To the village", 10, 13, Page("", 0, 1, new[] { Cmd(201, 0, 0, 1, 10, 11, 8) }));
            map.events[2] = Event(2, "Wanderer", 6, 6, Page("People1", 5, 0, Text(0, "Monsters roam this field.")));
            // 3: a message and a number input (103: variable 2, 2 digits).
            map.events[3] = Event(3, "Counter", 12, 6, Page("People1", 7, 0, Text(0, "How many slimes did you see?")
                .Concat(new[] { Cmd(103, 0, 2, 2) })
                .Concat(Text(0, "\\V[2] slimes? I'll remember that."))));
            return map;
        }

        /// <summary>Map428: the ground the battles are fought on (Spriteset_Battle's battle map where no tile names another).</summary>
        static Map Map428()
        {
            return NewMap(428);
        }

        #endregion
    }
}
