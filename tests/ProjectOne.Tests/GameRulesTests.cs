/*
 * Checks the game's core rules (party gold and item limits, damage and states, the event
 * interpreter, weather and event pages) directly on the objects that Globals holds. The
 * constructor starts a new TestWorld game for each test, so no test sees another's changes. Event
 * lists are written as raw EventCommand entries built by Command, and each list ends with a code 0
 * entry. One update call runs each list through before the switches, variables or actors are
 * checked.
 */
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through the game objects as Globals holds them.
    /// </summary>
    public class GameRulesTests
    {
        public GameRulesTests()
        {
            TestWorld.NewGame();
        }

        /// <summary>
        /// The builder keeps each event command to one line and takes its parameters in the order
        /// the interpreter reads them.
        /// </summary>
        private static EventCommand Command(int code, int indent, params object[] parameters)
        {
            return new EventCommand() { code = code, indent = indent, parameters = parameters };
        }

        [Fact]
        public void PartyGoldAndItemsStayWithinTheirLimits()
        {
            Game_Party party = Globals.game_party;
            party.lose_gold(party.gold);
            party.gain_gold(100);
            // Losing 250 out of 100 leaves 0, so gold never goes below zero.
            party.lose_gold(250);
            Assert.Equal(0, party.gold);

            Item potion = Globals.data_items[0];
            party.gain_item(potion, 990);
            // Adding 990 and then 20 would make 1010, but the count stops at 999. Losing 1000 of
            // them then leaves 0, not a negative count.
            party.gain_item(potion, 20);
            Assert.Equal(999, party.item_number(potion));
            party.lose_item(potion, 1000);
            Assert.Equal(0, party.item_number(potion));
            Assert.False(party.has_item(potion));
        }

        [Fact]
        public void DamageLowersHpWithinItsBoundsStatesComeAndGoAndNoHpKnocksOut()
        {
            Game_Actor hero = Globals.game_party.actor(0);
            int maxhp = hero.maxhp;
            hero.hp_damage = 10;
            hero.execute_damage(null);
            Assert.Equal(maxhp - 10, hero.hp);
            // Negative damage heals, and here 50 hp of healing is capped at maxhp after the
            // earlier 10 damage.
            hero.hp_damage = -50;
            hero.execute_damage(null);
            Assert.Equal(maxhp, hero.hp);

            hero.add_state(2);
            Assert.True(hero.state(2));
            Assert.Equal(new[] { 2 }, hero._states);
            hero.remove_state(2);
            Assert.False(hero.state(2));
            Assert.False(hero.dead);

            // Twice maxhp in damage leaves hp at 0, not below it, and that knockout adds state 1,
            // which the test expects as the dead state.
            hero.hp_damage = maxhp * 2;
            hero.execute_damage(null);
            Assert.Equal(0, hero.hp);
            Assert.True(hero.dead);
            Assert.True(hero.state(1));
        }

        [Fact]
        public void InterpreterBranchesOnTheSwitchItSetAndChangesVariables()
        {
            EventCommand[] list =
            {
                Command(121, 0, 5, 5, 0),
                Command(122, 0, 3, 3, 0, 0, 10),
                Command(111, 0, 0, 5, 0),
                Command(122, 1, 3, 3, 1, 0, 7),
                Command(0, 1),
                Command(411, 0),
                Command(122, 1, 3, 3, 0, 0, 99),
                Command(0, 1),
                Command(412, 0),
                Command(0, 0),
            };
            Game_Interpreter interpreter = new Game_Interpreter();
            interpreter.setup(list);
            interpreter.update();

            Assert.True(Globals.game_switches[5]);
            // The expected 17 is the 10 from the second command plus the 7 from the indent-1
            // command in the branch taken on switch 5. The 99 in the other indent-1 block never
            // reaches the variable.
            Assert.Equal(17, Globals.game_variables[3]);
            // After a single update, the list has run to its final command and the interpreter has
            // stopped.
            Assert.False(interpreter.running());
        }

        [Fact]
        public void InterpreterRepeatsALoopUntilItsBranchBreaksItAndRaisesMaxHpByTheAmount()
        {
            Game_Actor hero = Globals.game_party.actor(0);
            int maxhp = hero.maxhp;
            EventCommand[] list =
            {
                Command(112, 0),
                Command(122, 1, 3, 3, 1, 0, 1),
                Command(111, 1, 1, 3, 0, 3, 1),
                Command(113, 2),
                Command(0, 2),
                Command(412, 1),
                Command(0, 1),
                Command(413, 0),
                Command(317, 0, 1, 0, 0, 0, 10),
                Command(0, 0),
            };
            Game_Interpreter interpreter = new Game_Interpreter();
            interpreter.setup(list);
            interpreter.update();

            // Each pass of the loop adds 1 to variable 3, until the branch that tests it breaks
            // out, so a final value of 3 means three passes.
            Assert.Equal(3, Globals.game_variables[3]);
            // The command after the loop raises the hero's max hp by the 10 it carries, so the
            // loop's end lets the rest of the list run.
            Assert.Equal(maxhp + 10, hero.maxhp);
        }

        [Fact]
        public void WeatherSetByAnEventComesInOverItsDuration()
        {
            Game_Interpreter interpreter = new Game_Interpreter();
            interpreter.setup(new[] { Command(236, 0, 1, 5, 10, false), Command(0, 0) });
            interpreter.update();
            Game_Screen screen = Globals.game_map.screen;
            // One screen update after the event is run, the weather has started but is still
            // coming in, so weather_max sits above 0 and below 24.
            screen.update();

            Assert.True(screen.weather_max > 0 && screen.weather_max < 24);
        }

        [Fact]
        public void EventTakesTheLastPageWhoseConditionsAreMet()
        {
            RPG.Event npc = new RPG.Event() { id = 4, x = 2, y = 3 };
            RPG.Event.Page first = new RPG.Event.Page() { list = new[] { Command(0, 0) } };
            RPG.Event.Page bySwitch = new RPG.Event.Page() { list = new[] { Command(0, 0) } };
            bySwitch.condition.switch1_valid = true;
            bySwitch.condition.switch1_id = 7;
            RPG.Event.Page bySelfSwitch = new RPG.Event.Page() { list = new[] { Command(0, 0) } };
            bySelfSwitch.condition.self_switch_valid = true;
            bySelfSwitch.condition.self_switch_ch = 'A';
            npc.pages = new[] { first, bySwitch, bySelfSwitch };

            Game_Event ev = new Game_Event(1, npc);
            // With switch 7 off and self switch A unset, only the first page, which has no
            // conditions, applies.
            Assert.Same(first.list, ev.list);

            Globals.game_switches[7] = true;
            ev.refresh();
            // Refreshing the event after switch 7 is turned on selects the later page that depends
            // on that switch.
            Assert.Same(bySwitch.list, ev.list);

            EventCommand[] setSelfSwitch = { Command(123, 0, "A", 0), Command(0, 0) };
            Game_Interpreter interpreter = new Game_Interpreter();
            // The interpreter is set up with the event's id, and the event is put into the map's
            // events table under that id before the update, so the self switch set by the list
            // belongs to this event.
            interpreter.setup(setSelfSwitch, ev.id);
            Globals.game_map.events[ev.id] = ev;
            interpreter.update();
            ev.refresh();
            // Once both conditions hold, the last page is chosen over the earlier switch page.
            Assert.Same(bySelfSwitch.list, ev.list);
        }
    }
}
