/*
 * Fills Globals with a small hand-built database and then creates a new game's objects over it, so
 * that rules tests can run without content or a graphics device. NewGame replaces every data table
 * each time it is called, while Preferences are loaded only on the first call. The order matters:
 * the tables come first, then create_game_objects and the starting members, which read them, and
 * last the empty map, its passage table and its events.
 */
using System.Collections.Generic;
using RPG;

namespace ProjectOne.Tests
{
    /// <summary>
    /// A small database held in Globals and a new game's objects over it, for the rules tests
    /// that need no graphics device.
    /// </summary>
    internal static class TestWorld
    {
        public static void NewGame()
        {
            if (Preferences.instance == null)
                Preferences.Load();
            // Party members 1 and 2 are the ids of the two actors defined below.
            Globals.data_system = new RPG.System() { party_members = new[] { 1, 2 } };
            Class fighter = new Class() { id = 1, name = "Fighter", weapon_set = new[] { 1 }, armor_set = new[] { 1 } };
            // An empty weapon set means the mage can equip no weapon, while both classes share the
            // shield.
            Class mage = new Class() { id = 2, name = "Mage", weapon_set = new int[0], armor_set = new[] { 1 } };
            Globals.data_classes = new[] { fighter, mage };
            Globals.data_actors = new[]
            {
                new Actor() { id = 1, name = "Johnny", class_id = 1, initial_level = 5 },
                new Actor() { id = 2, name = "Francis", class_id = 2, initial_level = 5 },
            };
            // Ids start at 1 while the arrays start at 0, so each table's first entry, such as
            // data_items[0], has id 1.
            Globals.data_skills = new[] { new Skill() { id = 1, name = "Heal", mp_cost = 5, scope = 7, occasion = 0, base_damage = -100 } };
            Globals.data_items = new[] { new Item() { id = 1, name = "Potion", price = 20, scope = 7, occasion = 0, hp_recovery = 100 } };
            Globals.data_weapons = new[] { new Weapon() { id = 1, name = "Sword", price = 100, atk = 10 } };
            Globals.data_armors = new[] { new Armor() { id = 1, name = "Shield", price = 80, def = 5 } };
            Globals.data_states = new[]
            {
                new State() { id = 1, name = "Dead", restriction = 4, state_set = new int[0], element_set = new int[0] },
                new State() { id = 2, name = "Poison", hold_turn = 3, auto_release_prob = 100, state_set = new int[0], element_set = new int[0] },
            };
            Globals.data_enemies = new[] { new Enemy() { id = 1, name = "Slime", maxhp = 30, exp = 10, gold = 5 } };
            Globals.data_troops = new[] { new Troop() { name = "Slime", members = new[] { new Member() { enemy_id = 1 } } } };
            Globals.data_animations = new Animation[0];
            Globals.data_common_events = new CommonEvent[0];
            // Entry 0 is left blank, so "Village" sits at index 1.
            Globals.data_mapinfo = new[] { new MapInfos(), new MapInfos() { name = "Village" } };
            Globals.data_areas = new Area[0];
            Scene_Title.create_game_objects();
            Globals.game_party.setup_starting_members();
            // A 20 by 15 map, with an empty event dictionary so no events run on it.
            Globals.data_map = new Map(20, 15);
            Globals.game_map.passages = new ShortTable(8192);
            Globals.game_map.events = new SDictionary<int, Game_Event>();
        }
    }
}
