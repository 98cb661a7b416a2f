// Database: the game's database as plain C# (actors, classes, skills, items, weapons, armors, states, enemies,
// troops, animations, common events, system, map infos, areas), written as the .xnb files Globals.LoadContent
// loads. Arrays are 0-based with id = index + 1, as the game indexes them (data_items[id - 1]); MapInfos are
// indexed by map id (index 0 unused). Each payload is what the reader reads: Int32 count, then each element's
// own binary_write (States: a bool "present" before each element, as State.LoadArray reads).
using System;
using System.Collections.Generic;
using System.IO;
using RPG;

namespace ContentBuilder
{
    /// <summary>
    /// Each database array is built in code, with ids given in order from 1, so that id = index + 1
    /// holds for every array written.
    /// </summary>
    static class Database
    {
        // Elements (System.elements): 1 Physical, 2 Fire, 3 Ice, 4 Thunder.
        static readonly string[] Elements = { "", "Physical", "Fire", "Ice", "Thunder" };
        // States: 1 Dead, 2 Poison, 3 Sleep, 4 Confusion, 5 Guard Up.
        const int StateCount = 5;

        /// <summary>
        /// Output is the data folder. Each file is independent of the others, so the order of these
        /// writes does not matter.
        /// </summary>
        public static void Write(string data)
        {
            WriteArray(Path.Combine(data, "Actors.xnb"), "CustomActors", Actors(), a => a.binary_write);
            WriteArray(Path.Combine(data, "Classes.xnb"), "CustomClasses", Classes(), c => c.binary_write);
            WriteArray(Path.Combine(data, "Skills.xnb"), "CustomSkills", Skills(), s => s.binary_write);
            WriteArray(Path.Combine(data, "Items.xnb"), "CustomItems", Items(), i => i.binary_write);
            WriteArray(Path.Combine(data, "Weapons.xnb"), "CustomWeapons", Weapons(), w => w.binary_write);
            WriteArray(Path.Combine(data, "Armors.xnb"), "CustomArmors", Armors(), a => a.binary_write);
            // Wraps each state so a true flag is written before its own data.
            WriteArray(Path.Combine(data, "States.xnb"), "CustomStates", States(), s => bw => { bw.Write(true); s.binary_write(bw); });
            WriteArray(Path.Combine(data, "Enemies.xnb"), "CustomEnemys", Enemies(), e => e.binary_write);
            WriteArray(Path.Combine(data, "Troops.xnb"), "CustomTroops", Troops(), t => t.binary_write);
            WriteArray(Path.Combine(data, "Animations.xnb"), "CustomAnimations", Animations(), a => a.binary_write);
            WriteArray(Path.Combine(data, "CommonEvents.xnb"), "CustomCommonEvents", CommonEvents(), c => c.binary_write);
            WriteArray(Path.Combine(data, "MapInfos.xnb"), "CustomMapInfos", MapInfos(), m => m.binary_write);
            WriteArray(Path.Combine(data, "Areas.xnb"), "CustomAreas", Areas(), a => a.binary_write);
            // System is a single object, not an array, so it is written without a leading count.
            Xnb.Write(Path.Combine(data, "System.xnb"), Xnb.Reader("CustomSystem"), System().binary_write);
            foreach (Map map in Maps.All())
                Xnb.Write(Path.Combine(data, string.Format("Map{0:000}.xnb", map.map_id)), Xnb.Reader("CustomMap"), map.binary_write);
        }

        /// <summary>
        /// write picks each element's binary_write for its BinaryWriter. The count comes first, so
        /// an empty array writes only a 0.
        /// </summary>
        static void WriteArray<T>(string path, string reader, T[] items, Func<T, Action<BinaryWriter>> write)
        {
            Xnb.Write(path, Xnb.Reader(reader), bw =>
            {
                bw.Write(items.Length);
                foreach (T item in items)
                    write(item)(bw);
            });
        }

        /// <summary>
        /// One rank per id. Sizes passed in include the unused slot 0, so ids index the table
        /// directly.
        /// </summary>
        static Table Ranks(int size)
        {
            Table t = new Table(size);
            for (int i = 0; i < size; i++)
                t.data[i] = 3;   // rank C: 100%
            return t;
        }

        #region actors and classes

        /// <summary>
        /// Argument order is id, name, class, sheet/face index, weapon id, shield id, body armor
        /// id. Ralph and Ernest share class 1 and the same gear.
        /// </summary>
        static Actor[] Actors()
        {
            return new[]
            {
                Actor(1, "Ralph", 1, 0, 1, 1, 3),
                Actor(2, "Ulrika", 2, 1, 2, 0, 3),
                Actor(3, "Bernard", 3, 2, 3, 0, 3),
                Actor(4, "Ernest", 1, 3, 1, 1, 3),
            };
        }

        /// <summary>
        /// index is used both as the character index in the Actor1 sheet and as the face index in
        /// the Actor1 face sheet. The head and accessory armor ids are left at their defaults.
        /// </summary>
        static Actor Actor(int id, string name, int class_id, int index, int weapon, int shield, int body)
        {
            return new Actor
            {
                id = id, name = name, class_id = class_id, initial_level = 1,
                character_name = "Actor1", character_index = index, face_name = "Actor1", face_index = index,
                weapon_id = weapon, armor1_id = shield, armor3_id = body,
            };
        }

        static Class[] Classes()
        {
            return new[]
            {
                Class(1, "Warrior", new[] { 1 }, new[] { 1, 2, 3, 4 }, new[] { 1, 5, 3, 4 }),
                Class(2, "Mage", new[] { 2 }, new[] { 2, 3, 4 }, new[] { 1, 2, 1, 3, 2, 6 }),
                Class(3, "Ranger", new[] { 3 }, new[] { 2, 3, 4 }, new[] { 1, 4, 4, 5 }),
            };
        }

        /// <param name="learnings">pairs level, skill id</param>
        static Class Class(int id, string name, int[] weapons, int[] armors, int[] learnings)
        {
            // The array length is learnings.Length / 2, which rounds down, so a trailing odd value
            // is ignored.
            Learning[] l = new Learning[learnings.Length / 2];
            for (int i = 0; i < l.Length; i++)
                l[i] = new Learning { level = learnings[2 * i], skill_id = learnings[2 * i + 1] };
            return new Class
            {
                id = id, name = name, skill_name = name, skill_name_valid = true, weapon_set = weapons, armor_set = armors,
                element_ranks = Ranks(Elements.Length), state_ranks = Ranks(StateCount + 1), learnings = l,
            };
        }

        #endregion

        #region skills and items

        static Skill[] Skills()
        {
            return new[]
            {
                // scope: 1 one enemy, 2 all enemies, 7 one ally, 11 the user; occasion: 0 always, 1 battle, 2 menu
                Skill(1, "Strike", 1, 1, 0, 1, 20, 100, 0, new[] { 1 }, new int[0], new int[0], 1, 64),
                Skill(2, "Fire", 1, 1, 5, 3, 60, 0, 100, new[] { 2 }, new int[0], new int[0], 2, 96),
                Skill(3, "Heal", 7, 0, 5, 4, -100, 0, 100, new int[0], new int[0], new int[0], 3, 112),
                Skill(4, "Poison Sting", 1, 1, 3, 2, 10, 100, 0, new[] { 1 }, new[] { 2 }, new int[0], 4, 64),
                Skill(5, "Guard Up", 11, 1, 2, 4, 0, 0, 0, new int[0], new[] { 5 }, new int[0], 5, 16),
                Skill(6, "Sleep", 1, 1, 4, 2, 0, 0, 0, new int[0], new[] { 3 }, new int[0], 6, 48),
            };
        }

        /// <summary>
        /// physical_attack is derived from atk_f &gt; 0: Strike and Poison Sting (atk_f 100) get
        /// true, and the other four skills get false.
        /// </summary>
        static Skill Skill(int id, string name, int scope, int occasion, int mp, int animation, int base_damage,
            int atk_f, int spi_f, int[] elements, int[] plus, int[] minus, int icon, int price)
        {
            return new Skill
            {
                id = id, name = name, loc_name = name, icon_index = icon, description = name + ".",
                scope = scope, occasion = occasion, mp_cost = mp, animation_id = animation, base_damage = base_damage,
                atk_f = atk_f, spi_f = spi_f, physical_attack = atk_f > 0, element_set = elements,
                plus_state_set = plus, minus_state_set = minus, price = price,
                message1 = " uses " + name + "!", message2 = "",
            };
        }

        static Item[] Items()
        {
            return new[]
            {
                Item(1, "Potion", 7, 4, 50, 0, 100, 0, new int[0], 64),
                Item(2, "Ether", 7, 4, 100, 0, 0, 30, new int[0], 65),
                Item(3, "Antidote", 7, 4, 30, 0, 0, 0, new[] { 2 }, 66),
                Item(4, "Phoenix Feather", 9, 4, 200, 50, 0, 0, new[] { 1 }, 67),
            };
        }

        /// <summary>
        /// Every item is consumable, usable on occasion 0, and has empty element and added-state
        /// sets.
        /// </summary>
        static Item Item(int id, string name, int scope, int animation, int price, int hp_rate, int hp, int mp,
            int[] minus, int icon)
        {
            return new Item
            {
                id = id, name = name, loc_name = name, icon_index = icon, description = name + ".",
                scope = scope, occasion = 0, animation_id = animation, price = price, consumable = true,
                hp_recovery_rate = hp_rate, hp_recovery = hp, mp_recovery = mp,
                element_set = new int[0], plus_state_set = new int[0], minus_state_set = minus,
            };
        }

        static Weapon[] Weapons()
        {
            return new[]
            {
                Weapon(1, "Sword", 1, 100, 12, 0, 1, 2),
                Weapon(2, "Staff", 1, 80, 4, 8, 1, 3),
                Weapon(3, "Bow", 1, 120, 9, 0, 1, 4),
            };
        }

        /// <summary>
        /// The single element argument becomes a one-element element_set, and state_set is always
        /// empty.
        /// </summary>
        static Weapon Weapon(int id, string name, int animation, int price, int atk, int spi, int element, int icon)
        {
            return new Weapon
            {
                id = id, name = name, loc_name = name, icon_index = icon, description = name + ".",
                animation_id = animation, price = price, atk = atk, spi = spi,
                element_set = new[] { element }, state_set = new int[0],
            };
        }

        static Armor[] Armors()
        {
            return new[]
            {
                // kind: 0 shield, 1 head, 2 body, 3 accessory
                Armor(1, "Leather Shield", 0, 60, 4, 0, 8),
                Armor(2, "Cap", 1, 40, 2, 0, 9),
                Armor(3, "Leather Armor", 2, 100, 6, 0, 10),
                Armor(4, "Ring", 3, 150, 0, 4, 11),
            };
        }

        static Armor Armor(int id, string name, int kind, int price, int def, int spi, int icon)
        {
            return new Armor
            {
                id = id, name = name, loc_name = name, icon_index = icon, description = name + ".", kind = kind,
                price = price, def = def, spi = spi, element_set = new int[0], state_set = new int[0],
            };
        }

        #endregion

        #region states

        /// <summary>
        /// Fields the factory does not take are set after it runs. The return order matches ids 1
        /// to 5, which keeps id = index + 1.
        /// </summary>
        static State[] States()
        {
            // Arguments after the name are icon, restriction, priority, then the four messages.
            // Dead has an empty third message.
            State dead = State(1, "Dead", 17, 4, 10, " has fallen!", " is slain!", "", " revives!");
            dead.battle_only = false;
            State poison = State(2, "Poison", 18, 0, 5, " is poisoned!", " is poisoned!", " is hurt by poison!", " is no longer poisoned.");
            // Poison is the only state with slip damage, at a ratio of 10.
            poison.slip_damage = true;
            poison.slip_damage_ratio = 10;
            poison.battle_only = false;
            State sleep = State(3, "Sleep", 19, 4, 6, " falls asleep!", " falls asleep!", " is sleeping.", " wakes up.");
            // Sleep ends on damage, and from its hold turn (3) has a 50 auto-release chance.
            sleep.release_by_damage = true;
            sleep.hold_turn = 3;
            sleep.auto_release_prob = 50;
            State confusion = State(4, "Confusion", 20, 3, 6, " is confused!", " is confused!", " is confused.", " comes to.");
            confusion.hold_turn = 3;
            confusion.auto_release_prob = 50;
            State guard = State(5, "Guard Up", 21, 0, 3, " guards.", " guards.", "", " stops guarding.");
            // Guard Up raises def_rate to 150, and after 3 turns has an auto-release chance of
            // 100.
            guard.def_rate = 150;
            guard.hold_turn = 3;
            guard.auto_release_prob = 100;
            return new[] { dead, poison, sleep, confusion, guard };
        }

        static State State(int id, string name, int icon, int restriction, int priority, string m1, string m2, string m3, string m4)
        {
            return new State
            {
                id = id, name = name, icon_index = icon, restriction = restriction, priority = priority,
                message1 = m1, message2 = m2, message3 = m3, message4 = m4,
                element_set = new int[0], state_set = new int[0],
            };
        }

        #endregion

        #region enemies and troops

        static Enemy[] Enemies()
        {
            // Argument order is id, name, battler picture, HP, MP, atk, def, spi, agi, exp, gold,
            // drop item id, drop denominator. For example, the Slime drops item 1 with denominator
            // 2.
            Enemy slime = Enemy(1, "Slime", "Slime96x128", 60, 10, 12, 8, 6, 8, 10, 20, 1, 2);
            Enemy bat = Enemy(2, "Bat", "Bat96x128", 45, 10, 14, 6, 6, 16, 12, 25, 3, 4);
            Enemy orc = Enemy(3, "Orc", "Orc96x128", 250, 30, 24, 14, 10, 10, 60, 120, 2, 1);
            // Replaces the factory's single basic action. The Orc picks between a basic attack
            // (rating 5) and skill 4, Poison Sting (rating 4).
            orc.actions = new[]
            {
                new Enemy.Action { kind = 0, basic = 0, rating = 5 },
                new Enemy.Action { kind = 1, skill_id = 4, rating = 4 },
            };
            orc.tags = new List<string> { "orckin" };
            slime.tags = new List<string> { "slime" };
            return new[] { slime, bat, orc };
        }

        /// <summary>
        /// Every enemy starts with the first drop as kind 1 (an item id), the second drop as kind
        /// 0, full-size rank tables, one basic action at rating 5, and an empty tag list.
        /// </summary>
        static Enemy Enemy(int id, string name, string battler, int hp, int mp, int atk, int def, int spi, int agi,
            int exp, int gold, int drop_item, int denominator)
        {
            return new Enemy
            {
                id = id, name = name, loc_name = name, battler_name = battler, maxhp = hp, maxmp = mp,
                atk = atk, def = def, spi = spi, agi = agi, exp = exp, gold = gold,
                drop_item1 = new Enemy.DropItem { kind = 1, item_id = drop_item, denominator = denominator },
                drop_item2 = new Enemy.DropItem { kind = 0 },
                element_ranks = Ranks(Elements.Length), state_ranks = Ranks(StateCount + 1),
                actions = new[] { new Enemy.Action { kind = 0, basic = 0, rating = 5 } },
                tags = new List<string>(),
            };
        }

        static Troop[] Troops()
        {
            // Lists hold enemy ids in member order, so "Orc, Bat" is enemy 3 then enemy 2.
            return new[]
            {
                Troop(1, "Slime*2", new[] { 1, 1 }),
                Troop(2, "Orc, Bat", new[] { 3, 2 }),
            };
        }

        static Troop Troop(int id, string name, int[] enemies)
        {
            // Members are placed left to right 120 pixels apart, starting at x 200, all on y 240.
            // For example, two members stand at 200 and 320.
            Member[] members = new Member[enemies.Length];
            for (int i = 0; i < members.Length; i++)
                members[i] = new Member { enemy_id = enemies[i], x = 200 + 120 * i, y = 240 };
            // Each troop gets one page whose command list is only the end command from
            // Maps.End(0).
            Page page = new Page { list = new[] { Maps.End(0) } };
            return new Troop { id = id, name = name, members = members, pages = new[] { page } };
        }

        #endregion

        #region animations and common events

        static RPG.Animation[] Animations()
        {
            return new[]
            {
                Animation(1, "Hit", "Hit"),
                Animation(2, "Poison", "Poison"),
                Animation(3, "Fire", "Fire"),
                Animation(4, "Heal", "Heal"),
            };
        }

        /// <summary>
        /// The picture name is the file under Graphics/Animations. The second picture is empty.
        /// </summary>
        static RPG.Animation Animation(int id, string name, string picture)
        {
            RPG.Animation a = new RPG.Animation
            {
                id = id, name = name, animation1_name = picture, animation2_name = "", position = 1, frame_max = 4,
            };
            // frame_max is set first because it sizes the frames array.
            a.frames = new Frame[a.frame_max];
            for (int f = 0; f < a.frame_max; f++)
            {
                // cell_data[cell, k]: pattern, x, y, zoom, angle, mirror, opacity, blend
                Table cells = new Table(1, 8);
                // The pattern equals the frame number, so frames 0 to 3 show cells 0 to 3 of the
                // picture at 100 zoom and opacity 255, with no offset.
                int[] cell = { f, 0, 0, 100, 0, 0, 255, 1 };
                // The row of values is copied into the table's first cell, one Table index per
                // field.
                for (int k = 0; k < 8; k++)
                    cells[0, k, 0] = cell[k];
                a.frames[f] = new Frame { cell_max = 1, cell_data = cells };
            }
            // A single timing, at frame 0, gives a flash that lasts 3 and a default SE.
            a.timings = new[] { new Timing { frame = 0, SE = new SE(), flash_scope = 1, flash_color = new MyColor(255, 255, 255, 128), flash_duration = 3 } };
            return a;
        }

        static CommonEvent[] CommonEvents()
        {
            // The command list ends with Maps.End(0), as the troop pages do.
            CommonEvent rest = new CommonEvent
            {
                id = 1, name = "Rest", trigger = 0, switch_id = 1,
                list = new[]
                {
                    Maps.Cmd(101, 0, "", 0, 0, 2),
                    Maps.Cmd(401, 0, "You feel rested."),
                    Maps.Cmd(314, 0, 0),
                    Maps.End(0),
                },
            };
            return new[] { rest };
        }

        #endregion

        #region system, map infos, areas

        static RPG.System System()
        {
            // Party members are actors 1 to 3, so Ernest (actor 4) is not in the starting party.
            // The switch and variable name arrays leave index 0 empty, so ids index them directly.
            RPG.System s = new RPG.System
            {
                game_title = "Doom and Destiny",
                version_id = 1,
                party_members = new[] { 1, 2, 3 },
                elements = Elements,
                switches = new[] { "", "Lever pulled", "Quest accepted" },
                variables = new[] { "", "Lever pulls" },
                start_map_id = 1,
                start_x = 10,
                start_y = 10,
                test_troop_id = 1,
                edit_map_id = 1,
                battler_name = "",
            };
            // Vehicle sheet indexes: boat 0, ship 1, airship 3.
            s.boat = Vehicle(0);
            s.ship = Vehicle(1);
            s.airship = Vehicle(3);
            s.title_bgm = Bgm("Title");
            s.battle_bgm = Bgm("Battle");
            s.battle_end_me = new ME();
            s.battle_end_me.initialize("Victory", 100, 100);
            s.gameover_me = new ME();
            s.gameover_me.initialize("Gameover", 100, 100);
            // 20 default AudioFile entries, one per system sound slot.
            s.sounds = new AudioFile[20];
            for (int i = 0; i < s.sounds.Length; i++)
                s.sounds[i] = new AudioFile();
            s.terms = new RPG.System.Terms
            {
                level = "Level", level_a = "Lv", hp = "HP", hp_a = "HP", mp = "MP", mp_a = "MP",
                atk = "Attack", def = "Defense", spi = "Spirit", agi = "Agility",
                weapon = "Weapon", armor1 = "Shield", armor2 = "Helmet", armor3 = "Body", armor4 = "Accessory",
                weapon1 = "Weapon 1", weapon2 = "Weapon 2", attack = "Attack", skill = "Skill", guard = "Guard",
                item = "Item", equip = "Equip", status = "Status", save = "Save", game_end = "Game End",
                fight = "Fight", escape = "Escape", new_game = "New Game", @continue = "Continue",
                shutdown = "Shutdown", to_title = "To Title", cancel = "Cancel", gold = "G",
            };
            // Three separate tables with the same content. Passages() builds a new table on each
            // call.
            s.passages = new[] { Passages(), Passages(), Passages() };
            return s;
        }

        /// <summary>
        /// Passage flags by tile id (RPG Maker VX): 0x01 no walking, 0x02 no boat, 0x04 no ship, 0x08 no landing,
        /// 0x10 star (drawn above, not counted). Tile 0 (nothing) is a star; the floor A5 1536 is walkable
        /// (no boats); the wall A5 1544 and every other tile blocks.
        /// </summary>
        static ShortTable Passages()
        {
            // 8192 entries, one per tile id.
            ShortTable t = new ShortTable(8192);
            for (int i = 0; i < t.data.Length; i++)
                t.data[i] = 0x0F;
            t.data[0] = 0x10;
            // 0x06 is no boat (0x02) plus no ship (0x04), which leaves walking and landing allowed
            // on the floor.
            t.data[Maps.Floor] = 0x06;
            t.data[Maps.Wall] = 0x0F;
            return t;
        }

        static RPG.System.Vehicle Vehicle(int index)
        {
            // start_map_id is 0 for every vehicle.
            return new RPG.System.Vehicle { character_name = "Vehicle", character_index = index, bgm = new BGM(), start_map_id = 0 };
        }

        static BGM Bgm(string name)
        {
            BGM b = new BGM();
            b.initialize(name, 100, 100);
            return b;
        }

        static MapInfos[] MapInfos()
        {
            // Index 0 is an unused placeholder so map ids 1 and 2 index directly. The Field map's
            // parent is the Village (map 1).
            return new[]
            {
                new MapInfos { name = "" },
                new MapInfos { name = "Village", order = 1, expanded = true },
                new MapInfos { name = "Field", parent_id = 1, order = 2 },
            };
        }

        static Area[] Areas()
        {
            // Both areas cover the same 20x15 rectangle on their own maps. Only the Field lists an
            // encounter, troop 1.
            return new[]
            {
                new Area { id = 1, name = "Village", map_id = 1, rect = new Microsoft.Xna.Framework.Rectangle(0, 0, 20, 15), encounter_list = new int[0], order = 1, expected_level = 1 },
                new Area { id = 2, name = "Field", map_id = 2, rect = new Microsoft.Xna.Framework.Rectangle(0, 0, 20, 15), encounter_list = new[] { 1 }, order = 2, expected_level = 1 },
            };
        }

        #endregion
    }
}
