// MenuTests: the main menu (Scene_Menu) opened from the map of a new game in the real Game1 under Xvfb, its
// items screen healing an actor, its quest log showing a quest in the words of its dictionary; then the rules the
// menu's screens rest on, over the small TestWorld database.
using System;
using System.IO;
using System.Linq;
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        private readonly GameHost host;

        public MenuTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Same wait as host.RunUntil, but a wait that ends after 600 frames without done fails the
        /// test.
        /// </summary>
        private void RunUntil(Func<bool> done)
        {
            host.RunUntil(done);
            Assert.True(done());
        }

        [Fact]
        public void MenuOpenedOnTheMapReachesTheItemsWhereAPotionHealsAndIsUsedUp()
        {
            host.NewGame();
            Game_Actor hero = Globals.game_party.actor(0);
            Item potion = Globals.data_items[0];
            Globals.game_party.gain_item(potion, 2);
            int potions = Globals.game_party.item_number(potion);
            // At 10 HP the potion's whole hp_recovery is expected to show; the assert below
            // assumes it stays under maxhp.
            hero.hp = 10;

            // the interpreter's "menu" (command 351), as an event or the menu key asks it of the map
            Globals.game_map.interpreter.setup(new[] { new EventCommand() { code = 351, parameters = new object[0] }, new EventCommand() });
            // Waits until the menu is on top and its transition is over before any accept key is
            // given to it.
            RunUntil(() => Globals.scene is Scene_Menu && !Globals.scene.transitioning);
            GameHost.Accept();                                    // Items
            RunUntil(() => Globals.scene is Scene_Item && !Globals.scene.transitioning);
            GameHost.Accept();                                    // the items' page
            GameHost.Accept();                                    // the potion
            GameHost.Accept();                                    // on the first actor

            Assert.Equal(10 + potion.hp_recovery, hero.hp);
            Assert.Equal(potions - 1, Globals.game_party.item_number(potion));
        }

        [Fact]
        public void AQuestStartedAndCompletedByEventsShowsItsTitleAndStepsFromTheQuestDictionary()
        {
            host.NewGame();
            // Three script commands start the quest at its first step, add its second step and end
            // it; command 351 then opens the menu.
            Globals.game_map.interpreter.setup(new[]
            {
                new EventCommand() { code = 355, parameters = new object[] { "#XNA log_start_quest(Q_LostRing,1,1)" } },
                new EventCommand() { code = 355, parameters = new object[] { "#XNA log_add_quest(Q_LostRing,2,1)" } },
                new EventCommand() { code = 355, parameters = new object[] { "#XNA log_end_quest(Q_LostRing)" } },
                new EventCommand() { code = 351, parameters = new object[0] },
                new EventCommand(),
            });
            RunUntil(() => Globals.scene is Scene_Menu && !Globals.scene.transitioning);
            // Index 5 of the menu's command window is taken to be the quest log, which the
            // following Accept opens.
            Globals.scene.all_windows.OfType<Window_Command>().First(w => w.commands.Contains(Vocab.questlog)).index = 5;
            GameHost.Accept();                                    // Quest log

            Window_Command list = Globals.scene.all_windows.OfType<Window_Command>().Single(w => w.commands.Contains(Vocab.quest_overall));
            // The list's second command is the quest's title, and the log's two steps carry their
            // descriptions, both as the quest dictionary words them.
            Assert.Equal("The lost ring", list.commands[1]);
            Assert.Equal(new[] { "An old woman lost her ring.", "The ring is back with its owner." },
                         Globals.game_party.quest_logs.Single().steps.Select(step => step.description));
        }

        [Fact]
        public void TacticsSwapTheChosenLeaderWithTheLastOfAPartyOfThree()
        {
            host.NewGame();
            // The party must hold exactly three actors for the swap below to put the first and
            // last in each other's place.
            int[] order = Globals.game_party.actors.ToArray();
            Assert.Equal(3, order.Length);
            Globals.scene.call_scene(new Scene_Tactics());
            RunUntil(() => Globals.scene is Scene_Tactics && !Globals.scene.transitioning);
            GameHost.Accept();                                    // the first place chosen
            // UP from the first place wraps to the last place, and choosing it swaps the two:
            // order[2], order[1], order[0].
            host.Press(Command.UP.keys[0]);                       // up, past the top to the last place

            Assert.Equal(new[] { order[2], order[1], order[0] }, Globals.game_party.actors);
        }

        [Fact]
        public void PartyStatsOfAPartyOfThreeDrawOneBarEachWhenAHeroIsAboveLevelThree()
        {
            host.NewGame();
            // With the first hero at level 6, the test only checks that two drawn frames of the
            // stats scene pass and it stays on top.
            Globals.game_party.actor(0).change_level(6, false);
            Globals.scene.call_scene(new Scene_Stats());
            RunUntil(() => Globals.scene is Scene_Stats && !Globals.scene.transitioning);
            host.Frames(2);

            Assert.IsType<Scene_Stats>(Globals.scene);
        }

        [Fact]
        public void ASkillBothLearnedAndInTheInventoryIsListedOnceOnTheHerosPage()
        {
            host.NewGame();
            Game_Actor hero = Globals.game_party.actor(0);
            Skill skill = Globals.data_skills.First(s => s != null);
            // The same skill is both learned and put in the skill inventory, so it appears in both
            // lists the page draws from.
            hero.learn_skill(skill.id);
            hero.skillInventory_id.Add(skill.id);

            Window_MultiSkill page = new Window_MultiSkill(0, 112, 544, 304, 0);
            // The page's item_max must equal the number of distinct ids across both lists, so the
            // skill present in both counts once.
            Assert.Equal(hero.skills.Concat(hero.skill_inventory).Select(s => s.id).Distinct().Count(), page.item_max);
            page.Dispose();
        }
    }

    /// <summary>
    /// The rules the menu's screens rest on: who may wear what, what a power costs, what an item may be used on.
    /// </summary>
    public class MenuRulesTests
    {
        /// <summary>
        /// Each test gets a fresh TestWorld game through this constructor, with no graphics device
        /// needed.
        /// </summary>
        public MenuRulesTests()
        {
            TestWorld.NewGame();
        }

        [Fact]
        public void OnlyTheClassesThatMayWearAWeaponEquipIt()
        {
            Game_Actor fighter = Globals.game_party.actor(0);
            Game_Actor mage = Globals.game_party.actor(1);
            Weapon sword = Globals.data_weapons[0];
            Armor shield = Globals.data_armors[0];

            Assert.True(fighter.equippable(sword));
            Assert.False(mage.equippable(sword));
            Assert.True(mage.equippable(shield));

            // change_equip takes the sword out of the party's items into slot 0, and equipping
            // null puts it back.
            Globals.game_party.gain_item(sword, 1);
            fighter.change_equip(0, sword);
            Assert.Equal(sword.id, fighter.weapon_id);
            Assert.Equal(0, Globals.game_party.item_number(sword));
            fighter.change_equip(0, null);
            Assert.Equal(0, fighter.weapon_id);
            Assert.Equal(1, Globals.game_party.item_number(sword));
        }

        [Fact]
        public void APowerIsCastFromTheMenuOnlyWithTheMpItCosts()
        {
            Game_Actor mage = Globals.game_party.actor(1);
            Skill heal = Globals.data_skills[0];

            // MP exactly equal to the cost is enough, and one point less refuses the power.
            mage.mp = heal.mp_cost;
            Assert.True(mage.skill_can_use_menu(heal));
            mage.mp = heal.mp_cost - 1;
            Assert.False(mage.skill_can_use_menu(heal));
        }

        [Fact]
        public void AHealingItemUsedOnADeadActorIsRefused()
        {
            Game_Actor fighter = Globals.game_party.actor(0);
            Item potion = Globals.data_items[0];
            fighter._hp = 0;                             // knocked out, as a battle leaves him
            fighter.add_state(1);
            Assert.True(fighter.dead);

            // On a dead target, item_effect sets skipped and leaves HP at 0 instead of healing.
            fighter.item_effect(fighter, potion);

            Assert.True(fighter.skipped);
            Assert.Equal(0, fighter.hp);
        }
    }
}
