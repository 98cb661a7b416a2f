/*
 * Runs a shop where the party buys goods and, unless the shop is purchase-only, sells them; in the
 * skill-shop variant a bought power is learned by an actor. Update gives input to the first active
 * window of command, buy, sell, number and confirm. The show and end methods switch those flags so
 * that one step takes input at a time. Items, weapons and armor go buy, number, then payment; a
 * Skill goes buy, confirm, then payment and learning; selling goes sell, number, then gold.
 * price_of, currency_of, wallet and pay settle each purchase in gold or in tokens.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The shop and the skill shop: buy and sell. The goods are in Globals.game_temp.shop_goods
    /// (kind, id; kind 3 are the powers a skill teacher sells), Globals.game_temp.shop_purchase_only
    /// takes away the sale.
    /// </summary>
    class Scene_Shop : Scene_Base
    {
        /// <summary>
        /// Chosen at construction. Only the matching status window is created, and the other field
        /// stays null.
        /// </summary>
        private bool skill_shop;
        private Window_Help help_window;
        internal Window_Command command_window;
        private Window_Gold gold_window;
        /// <summary>
        /// Fills the lower area while no list is shown; the show methods hide it and
        /// back_to_command shows it again.
        /// </summary>
        private Window_Base dummy_window;
        internal Window_ShopBuy buy_window;
        internal Window_ShopSell sell_window;
        internal Window_ShopNumber number_window;
        internal Window_ShopConfirm confirm_window;
        private Window_ShopStatus status_window;
        private Window_SkillShopStatus skill_status_window;

        // what the number window is counting: true buying, false selling
        private bool buying;
        /// <summary>
        /// The goods picked on accept, read later by the number and confirm steps.
        /// </summary>
        private BaseItem item;
        /// <summary>
        /// The goods the status window last described. update_status rebuilds only when the
        /// selection differs, and setting this to null forces a rebuild.
        /// </summary>
        private BaseItem status_item;

        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Shop; } }

        public Scene_Shop(bool skill_shop)
        {
            this.skill_shop = skill_shop;
            start();
        }

        public override void start()
        {
            can_pause = true;
            help_window = new Window_Help();
            create_command_window();
            gold_window = new Window_Gold(384, 56);
            dummy_window = new Window_Base(new Rectangle(0, 112, 544, 304));

            buy_window = new Window_ShopBuy(0, 112);
            buy_window.help_window = help_window;
            buy_window.active = false;
            buy_window.visible = false;

            sell_window = new Window_ShopSell(0, 112, 544, 304);
            sell_window.help_window = help_window;
            sell_window.active = false;
            sell_window.visible = false;

            number_window = new Window_ShopNumber(0, 112);
            number_window.active = false;
            number_window.visible = false;

            confirm_window = new Window_ShopConfirm(0, 112);
            confirm_window.active = false;
            confirm_window.visible = false;

            if (skill_shop)
            {
                skill_status_window = new Window_SkillShopStatus(304, 112);
                skill_status_window.visible = false;
                skill_status_window.transitionBehav = TransitionBehaviour.right;
            }
            else
            {
                status_window = new Window_ShopStatus(304, 112);
                status_window.visible = false;
                status_window.transitionBehav = TransitionBehaviour.right;
            }

            // Each window is given the screen side its transition uses.
            help_window.transitionBehav = TransitionBehaviour.top;
            command_window.transitionBehav = TransitionBehaviour.left;
            gold_window.transitionBehav = TransitionBehaviour.right;
            dummy_window.transitionBehav = TransitionBehaviour.bottom;
            buy_window.transitionBehav = TransitionBehaviour.bottom;
            sell_window.transitionBehav = TransitionBehaviour.bottom;
            number_window.transitionBehav = TransitionBehaviour.bottom;
            confirm_window.transitionBehav = TransitionBehaviour.bottom;

            // The base start runs once every window exists.
            base.start();
        }

        private void create_command_window()
        {
            string[] commands = new string[] { Vocab.ShopBuy, Vocab.ShopSell, Vocab.ShopCancel };
            command_window = new Window_Command(384, commands, 3, 1);
            command_window.setXY(0, 56);
            if (Globals.game_temp.shop_purchase_only)
            {
                // Sell is disabled for purchase-only shops, and choosing it buzzes in
                // update_command_selection.
                command_window.enabledChoices[1] = false;
            }
        }

        protected override void returnScene()
        {
            // Fades from the current background alpha to 0 and, once the fade finishes, returns to
            // the background scene.
            startA = backColor.A;
            targetA = 0;
            onTransitionOutFinished = delegate { returnToBackGroundScene(true); };
            StartTransitionOut();
        }

        public override void Update()
        {
            // Shop time is counted on every Update before the early return, so transitions and
            // paused frames count too.
            Globals.game_party.stats.time_spent_in_shops += (long)Globals.ElapsedGameTime.TotalMilliseconds;
            base.Update();
            // No window takes input during a transition or in a paused frame.
            if (transitioning || paused_this_frame)
            {
                return;
            }
            help_window.Update();
            gold_window.Update();
            if (command_window.active)
            {
                update_command_selection();
            }
            else if (buy_window.active)
            {
                update_buy_selection();
            }
            else if (sell_window.active)
            {
                update_sell_selection();
            }
            else if (number_window.active)
            {
                update_number_input();
            }
            else if (confirm_window.active)
            {
                update_confirm_input();
            }
        }

        private bool accepted
        {
            // Either a click on accept or a delayed accept counts.
            get { return Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept; }
        }

        private void update_command_selection()
        {
            command_window.Update();
            update_return_scene();
            if (accepted)
            {
                // A disabled choice buzzes and nothing opens.
                if (!command_window.enabledChoices[command_window.index])
                {
                    Globals.Sound.play_buzzer();
                    return;
                }
                Globals.Sound.play_decision();
                switch (command_window.index)
                {
                    case 0:
                        show_buy_window();
                        break;
                    case 1:
                        show_sell_window();
                        break;
                    case 2:
                        // The third command leaves the shop with the same fade as returning.
                        returnScene();
                        break;
                }
            }
        }

        private void show_buy_window()
        {
            command_window.active = false;
            dummy_window.visible = false;
            buy_window.refresh();
            buy_window.active = true;
            buy_window.visible = true;
            if (skill_shop)
                skill_status_window.visible = true;
            else
                status_window.visible = true;
            // Cleared so the status window is rebuilt for the first goods in the refreshed list.
            status_item = null;
            update_status(buy_window.item);
        }

        private void show_sell_window()
        {
            command_window.active = false;
            dummy_window.visible = false;
            sell_window.refresh();
            sell_window.active = true;
            sell_window.visible = true;
            // Selling is always paid in gold, so the gold window shows gold.
            gold_window.mode = 0;
        }

        private void back_to_command()
        {
            Globals.Sound.play_cancel();
            buy_window.active = false;
            buy_window.visible = false;
            sell_window.active = false;
            sell_window.visible = false;
            if (skill_shop)
                skill_status_window.visible = false;
            else
                status_window.visible = false;
            dummy_window.visible = true;
            command_window.active = true;
            gold_window.mode = 0;
            // Help text is emptied because no goods are selected.
            help_window.set_text("");
        }

        private void update_buy_selection()
        {
            buy_window.Update();
            // Called every frame; update_status does real work only when the selection has
            // changed.
            update_status(buy_window.item);
            if (Globals.Input.generic_back())
            {
                back_to_command();
                return;
            }
            if (accepted)
            {
                item = buy_window.item;
                // An empty selection, or goods that can_buy rejects, buzzes and stays in the list.
                if (item == null || !can_buy(item))
                {
                    Globals.Sound.play_buzzer();
                    return;
                }
                Globals.Sound.play_decision();
                buying = true;
                buy_window.active = false;
                buy_window.visible = false;
                // A power is bought one at a time through the confirm window; other goods go to
                // the number window.
                if (item is Skill)
                {
                    confirm_window.set(item, price_of(item), currency_of(item));
                    confirm_window.index = 0;
                    confirm_window.active = true;
                    confirm_window.visible = true;
                }
                else
                {
                    int price = price_of(item);
                    // The most that can be bought. With a wallet of 250 and a price of 60 that is
                    // 4, and if the party already holds 997 the cap of 999 lowers it to 2. Free
                    // goods start from 999.
                    int max = price == 0 ? 999 : wallet(currency_of(item)) / price;
                    max = Math.Min(max, 999 - Globals.game_party.item_number(item));
                    number_window.set(item, max, price, currency_of(item));
                    number_window.active = true;
                    number_window.visible = true;
                }
            }
        }

        private void update_sell_selection()
        {
            sell_window.Update();
            if (Globals.Input.generic_back())
            {
                back_to_command();
                return;
            }
            if (accepted)
            {
                item = sell_window.item;
                if (item == null || !sell_window.enable(item))
                {
                    Globals.Sound.play_buzzer();
                    return;
                }
                Globals.Sound.play_decision();
                buying = false;
                sell_window.active = false;
                sell_window.visible = false;
                // The number window is capped at the held count, priced at sell_price and shown in
                // gold (mode 0).
                number_window.set(item, Globals.game_party.item_number(item), sell_price(item), 0);
                number_window.active = true;
                number_window.visible = true;
                status_window.visible = true;
                update_status(item);
            }
        }

        private void update_number_input()
        {
            number_window.Update();
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                end_number_input();
                return;
            }
            if (accepted)
            {
                Globals.Sound.play_shop();
                if (buying)
                {
                    // Price times the chosen count is taken in the goods' currency: 2 at 60 gold
                    // cost 120 gold.
                    pay(price_of(item) * number_window.number, currency_of(item));
                    Globals.game_party.gain_item(item, number_window.number);
                }
                else
                {
                    // Selling pays half the price, rounded down, per piece: 3 of a 75-gold item
                    // bring 37 each, 111 gold in all.
                    Globals.game_party.gain_gold(number_window.number * sell_price(item));
                    Globals.game_party.lose_item(item, number_window.number);
                }
                end_number_input();
            }
        }

        private void end_number_input()
        {
            number_window.active = false;
            number_window.visible = false;
            // Returns to the list the number step came from, refreshed so held counts and enabled
            // entries are current.
            if (buying)
            {
                buy_window.refresh();
                buy_window.active = true;
                buy_window.visible = true;
                status_item = null;
                update_status(buy_window.item);
            }
            else
            {
                status_window.visible = false;
                sell_window.refresh();
                sell_window.active = true;
                sell_window.visible = true;
            }
        }

        private void update_confirm_input()
        {
            confirm_window.Update();
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                end_confirm_input();
                return;
            }
            if (accepted)
            {
                // Index 0 buys the power; any other choice cancels.
                if (confirm_window.index == 0)
                {
                    Skill skill = (Skill)item;
                    // The learner is the first party member that can acquire the power; can_buy
                    // required such a member when the power was accepted.
                    Game_Actor actor = learner(skill);
                    Globals.Sound.play_shop();
                    pay(price_of(skill), currency_of(skill));
                    actor.acquire_skill(skill.id);
                }
                else
                {
                    Globals.Sound.play_cancel();
                }
                end_confirm_input();
            }
        }

        private void end_confirm_input()
        {
            confirm_window.active = false;
            confirm_window.visible = false;
            buy_window.refresh();
            buy_window.active = true;
            buy_window.visible = true;
            status_item = null;
            update_status(buy_window.item);
        }

        /// <summary>
        /// The status window follows the chosen goods: the actors that can equip them (or learn the power)
        /// and their parameters once they did.
        /// </summary>
        private void update_status(BaseItem selected)
        {
            // The gold window follows the selection's currency on every call, even when the status
            // does not change.
            gold_window.mode = selected == null ? 0 : currency_of(selected);
            if (selected == status_item)
            {
                return;
            }
            status_item = selected;
            // One slot per party actor; actors that cannot equip or learn the goods keep a null
            // slot.
            Game_Actor[] temp_actors = new Game_Actor[Globals.game_party.actors.Count];
            if (skill_shop)
            {
                Skill skill = selected as Skill;
                if (skill != null)
                {
                    for (int i = 0; i < temp_actors.Length; i++)
                    {
                        Game_Actor actor = Globals.game_party.actor(i);
                        if (actor.skill_can_acquire(skill))
                        {
                            // The preview learns the power on actor.clone(), not on the party's
                            // actor.
                            temp_actors[i] = actor.clone();
                            temp_actors[i].learn_skill(skill.id);
                        }
                    }
                }
                // Called even when the selection is not a Skill, and then every slot is null.
                skill_status_window.set_new_parameters(temp_actors, skill);
            }
            else
            {
                status_window.item = selected;
                // Only weapons and armor get an equipment preview; other goods leave every slot
                // null.
                if (selected is Weapon || selected is Armor)
                {
                    for (int i = 0; i < temp_actors.Length; i++)
                    {
                        Game_Actor actor = Globals.game_party.actor(i);
                        if (actor.equippable(selected))
                        {
                            temp_actors[i] = actor.clone();
                            temp_actors[i].change_equip(selected, true);
                        }
                    }
                }
                status_window.set_new_parameters(temp_actors);
            }
        }

        /// <summary>What Window_ShopBuy draws enabled: affordable, not held at the maximum, and a power
        /// that someone in the party can learn.</summary>
        private bool can_buy(BaseItem item)
        {
            // Goods are refused when their price exceeds the wallet of their currency or when the
            // party holds 999 or more.
            int num = Globals.game_party.item_number(item);
            if (wallet(currency_of(item)) < price_of(item) || num >= 999)
            {
                return false;
            }
            if (item is Skill)
            {
                // A power also needs someone who can learn it.
                return learner((Skill)item) != null;
            }
            return true;
        }

        /// <summary>The first actor of the party that can learn the power.</summary>
        private Game_Actor learner(Skill skill)
        {
            // members() is walked in order and only Game_Actor entries are tested, so the first
            // eligible one wins.
            foreach (Game_Battler member in Globals.game_party.members())
            {
                Game_Actor actor = member as Game_Actor;
                if (actor != null && actor.skill_can_acquire(skill))
                {
                    return actor;
                }
            }
            return null;
        }

        /// <summary>The price the shop asks, in tokens when the goods have a token price.</summary>
        private static int price_of(BaseItem item)
        {
            // A token price wins over the gold price: goods with 5 tokens and a price of 200 cost
            // 5 tokens.
            if (item.tokens > 0)
                return item.tokens;
            if (item is Item)
                return ((Item)item).price;
            if (item is Weapon)
                return ((Weapon)item).price;
            if (item is Armor)
                return ((Armor)item).price;
            if (item is Skill)
                return ((Skill)item).price;
            return 0;
        }

        /// <summary>The shop buys back for half the price, in gold.</summary>
        private static int sell_price(BaseItem item)
        {
            // The sale ignores tokens and uses half the gold price with integer division; skills
            // and other goods sell for 0.
            if (item is Item)
                return ((Item)item).price / 2;
            if (item is Weapon)
                return ((Weapon)item).price / 2;
            if (item is Armor)
                return ((Armor)item).price / 2;
            return 0;
        }

        /// <summary>0 gold, 1 tokens (the modes of Window_Gold and draw_currency_value).</summary>
        private static int currency_of(BaseItem item)
        {
            // Any positive token count makes the goods token-priced.
            return item.tokens > 0 ? 1 : 0;
        }

        private static int wallet(int mode)
        {
            return mode == 1 ? Globals.game_party.tokens : Globals.game_party.gold;
        }

        private static void pay(int amount, int mode)
        {
            // Tokens are subtracted directly; gold goes through lose_gold.
            if (mode == 1)
                Globals.game_party.tokens -= amount;
            else
                Globals.game_party.lose_gold(amount);
        }
    }
}
