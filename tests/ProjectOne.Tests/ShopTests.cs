// ShopTests: the shop and the skill shop (Scene_Shop) opened by the map's events in the real Game1
// under Xvfb over the built content, driven with the accept key the scenes read.
using System;
using System.Linq;
using RPG;
using Xunit;

namespace ProjectOne.Tests
{
    /// <summary>
    /// Tests in the "Game" collection run one after another and not in parallel, which matters
    /// because all of them drive the one Globals state; xUnit injects the GameHost through the
    /// constructor.
    /// </summary>
    [Collection("Game")]
    public class ShopTests
    {
        private readonly GameHost host;

        public ShopTests(GameHost host)
        {
            this.host = host;
        }

        /// <summary>
        /// Builds one raw event command, so a test can feed an event's list straight to the map's
        /// interpreter.
        /// </summary>
        private static EventCommand Command(int code, int indent, params object[] parameters)
        {
            return new EventCommand() { code = code, indent = indent, parameters = parameters };
        }

        private static void Accept()
        {
            GameHost.Accept();
        }

        private void RunUntil(Func<bool> done)
        {
            // The host runs the game until the condition holds; asserting it again afterwards
            // makes a run that stopped without reaching it fail here instead of in a later step.
            host.RunUntil(done);
            Assert.True(done());
        }

        /// <summary>A new game from the title, then the event's commands run on its map up to the shop they open.</summary>
        private Scene_Shop OpenShop(int gold, params EventCommand[] list)
        {
            host.NewGame();
            Globals.game_party.gold = gold;
            // A code-0 command at indent 0 is added after the given ones to end the list.
            Globals.game_map.interpreter.setup(list.Concat(new[] { Command(0, 0) }).ToArray());
            // Waiting for the transition to end as well means the shop is settled before the test
            // starts pressing keys.
            RunUntil(() => Globals.scene is Scene_Shop && !((Scene_Shop)Globals.scene).transitioning);
            return (Scene_Shop)Globals.scene;
        }

        [Fact]
        public void ThreePotionsBoughtAtTheShopKeeperCostThreeTimesThePrice()
        {
            Item potion = Globals.data_items[0];
            Scene_Shop shop = OpenShop(1000, Command(302, 0, 0, potion.id, false));
            int potions = Globals.game_party.item_number(potion);

            Accept();                        // Buy
            Accept();                        // the potion
            // The quantity is set on the number window directly instead of being stepped up with
            // keys.
            shop.number_window.number = 3;
            Accept();

            // With a price of 50, for example, three potions cost 150 and leave 850 of the 1000
            // gold.
            Assert.Equal(1000 - 3 * potion.price, Globals.game_party.gold);
            Assert.Equal(potions + 3, Globals.game_party.item_number(potion));
        }

        [Fact]
        public void WhatThePartyCannotAffordIsNotBought()
        {
            Item potion = Globals.data_items[0];
            // One gold short of a single potion, so the second Accept can't open the number window
            // and the buy list stays active.
            Scene_Shop shop = OpenShop(potion.price - 1, Command(302, 0, 0, potion.id, false));
            int potions = Globals.game_party.item_number(potion);

            Accept();
            Accept();

            Assert.False(shop.number_window.active);
            Assert.True(shop.buy_window.active);
            Assert.Equal(potion.price - 1, Globals.game_party.gold);
            Assert.Equal(potions, Globals.game_party.item_number(potion));
        }

        [Fact]
        public void SellingGivesHalfThePriceAndTakesTheItems()
        {
            Weapon bow = Globals.data_weapons[2];
            // The first command runs before the shop opens, so the party holds bows to sell; the
            // test then sells two of them.
            Scene_Shop shop = OpenShop(0, Command(127, 0, bow.id, 0, 0, 2, false), Command(302, 0, 0, 1, false));
            int bows = Globals.game_party.item_number(bow);

            shop.command_window.index = 1;   // Sell
            Accept();
            // Starts at the last entry of the sell list and steps back until the bow is the
            // selected item.
            shop.sell_window.index = shop.sell_window.item_max - 1;
            while (shop.sell_window.item != bow)
                shop.sell_window.index--;
            Accept();
            shop.number_window.number = 2;
            Accept();

            // The price is halved with integer division before it is doubled, so a price of 75
            // pays 37 per bow and 74 in all.
            Assert.Equal(2 * (bow.price / 2), Globals.game_party.gold);
            Assert.Equal(bows - 2, Globals.game_party.item_number(bow));
        }

        [Fact]
        public void APurchaseOnlyShopHasNoSaleAndCancelGoesBackToTheMap()
        {
            // The true last parameter makes this a purchase-only shop, so choosing Sell below
            // opens nothing and leaves the command window active.
            Scene_Shop shop = OpenShop(0, Command(302, 0, 0, 1, true));

            shop.command_window.index = 1;
            Accept();

            Assert.False(shop.sell_window.active);
            Assert.True(shop.command_window.active);

            shop.command_window.index = 2;   // Cancel
            Accept();
            RunUntil(() => Globals.scene is Scene_Map);
        }

        [Fact]
        public void TheSkillTeacherTeachesAPowerOnceForItsPrice()
        {
            Skill fire = Globals.data_skills.First(s => s != null && s.name == "Fire");
            // A script command with its continuation line naming "[Fire]" opens the skill shop,
            // and that is still a Scene_Shop.
            Scene_Shop shop = OpenShop(1000, Command(355, 0, "#XNA SkillShop Processing"), Command(655, 0, "[Fire]"));
            // Single requires exactly one party actor who can learn Fire; that actor's skills are
            // checked after the purchase.
            Game_Actor mage = Globals.game_party.members().OfType<Game_Actor>().Single(a => a.skill_can_acquire(fire));

            Accept();                        // Buy
            Accept();                        // Fire
            Accept();                        // Yes
            Assert.True(mage.skill_acquired(fire.id));
            Assert.Equal(1000 - fire.price, Globals.game_party.gold);

            // Once the skill is known the buy list has no selectable item, so accepting opens no
            // confirmation and takes no gold.
            Accept();                        // the power is known: nothing left to buy
            Assert.Null(shop.buy_window.item);
            Assert.False(shop.confirm_window.active);
            Assert.Equal(1000 - fire.price, Globals.game_party.gold);
        }
    }
}
