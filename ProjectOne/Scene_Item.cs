/*
 * Runs the inventory menu: a category row picks which kind of entry the item list shows, and the
 * list then hands off either to a party target picker for usable items or to an equip comparison
 * window for weapons and armor. Update sends input to at most one of these per frame by checking
 * active flags in a fixed order: filter, then target picker, then list or equip window. The field
 * item holds the usable item accepted in the list, and target preview, effect application and
 * consumption all read it later. Using an item can end the scene early, either by pushing a
 * game-over scene or by popping scenes until the map is on top so a common event can run.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    class Scene_Item : Scene_Base
    {
        /// <summary>
        /// Party picker drawn over the list when a usable item needs a friendly target.
        /// </summary>
        private Window_MenuStatusSmall target_window;
        private Window_Help help_window;        
        private Window_MultiItem item_window;
        /// <summary>
        /// Shows, for each party member, the result of equipping or removing the highlighted weapon
        /// or armor.
        /// </summary>
        private Window_MultiEquip multiequip_window;
        private Window_Command filter_window;
        /// <summary>
        /// Fixed 544x416 screen region shared by the help, filter and item windows; the hide
        /// methods reset it to the same size.
        /// </summary>
        private Rectangle viewport;

        /// <summary>
        /// Last usable item accepted in the list. It stays set while the target picker is open so
        /// previews and effects use the same item.
        /// </summary>
        private RPG.Item item;

        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        /// <summary>
        /// Battlers shown in the current effect preview; show_effect_target clears and refills it
        /// on every call.
        /// </summary>
        private List<Game_Battler> targets = new List<Game_Battler>();

        public Scene_Item()
        {
            // The constructor calls start at once, so every window exists as soon as the scene is
            // constructed.
            this.start();
        }

        public override void start()
        {
            can_pause = true;
            viewport = new Rectangle(0, 0, 544, 416);
            help_window = new Window_Help();
            help_window.viewport = viewport;
            // The category row starts with focus, so the first accept or move in the menu goes to
            // it.
            filter_window = new Window_Command(544, Vocab.inventory_categories, 4, 1, 0, 1);
            // The filter row sits directly under the help window.
            filter_window.rectangle.Y = help_window.rectangle.Bottom;
            filter_window.viewport = viewport;            
            filter_window.active = true;

            // The list starts at y 112 and is 304 tall, filling the screen down to 112 + 304 =
            // 416.
            item_window = new Window_MultiItem(0, 112, 544, 304);
            item_window.viewport = viewport;
            item_window.help_window = help_window;
            // Index -1 leaves no entry highlighted while the category row has focus.
            item_window.index = -1;
            item_window.active = false;

            multiequip_window = new Window_MultiEquip(0, 0);
            // Both overlays use z 110 so they draw above the list they cover.
            multiequip_window.z = 110;
            multiequip_window.opacity = 255;
            multiequip_window.back_opacity = 230;
            // The equip window gets one Update before it is hidden.
            multiequip_window.Update();
            multiequip_window.visible = false;

            target_window = new Window_MenuStatusSmall(0, 0);
            target_window.z = 110;
            target_window.opacity = 255;
            target_window.back_opacity = 230;
            target_window.visible = false;

            // Each window slides in and out from a different edge during scene transitions.
            help_window.transitionBehav = TransitionBehaviour.right;
            filter_window.transitionBehav = TransitionBehaviour.left;
            item_window.transitionBehav = TransitionBehaviour.bottom;

            base.start();

            //Force refresh here once
            this.item_window.Update();
        }

        public override void terminate()
        {
            viewport = new Rectangle();

            // start always creates the help, item and target windows, so those three are disposed
            // without null checks.
            if (multiequip_window != null) { multiequip_window.Dispose(); }
            if (filter_window != null) { filter_window.Dispose(); }
            help_window.Dispose();
            item_window.Dispose();
            target_window.Dispose();
            base.terminate();
        }

        protected override void returnScene()
        {
            // When going back to the map, the cancel sound plays and the background alpha fades
            // from its current value to 0.
            if (this.returnToMap)
            {
                Globals.Sound.play_cancel();
                startA = backColor.A;
                targetA = 0;
            }
            // The scene is popped only after the outgoing transition finishes, not at once.
            onTransitionOutFinished = Globals.scene_stack_pop_last;
            StartTransitionOut();
        }
        
        public override void Update()
        {
            // Menu time is added every frame before the transition and pause checks, so it keeps
            // counting during transitions and pauses.
            Globals.game_party.stats.time_spent_in_menus += (long)Globals.ElapsedGameTime.TotalMilliseconds;
            base.Update();

            if (!transitioning && !paused_this_frame)
            {
                // Help and list update every frame whatever has focus, so a refreshed list and new
                // help text show even while an overlay is active.
                help_window.Update();
                item_window.Update();

                // The if/else chain gives input to one area only: filter first, then the target
                // picker, then the list or equip window.
                if (filter_window.active == true)
                {
                    update_filter_window();
                }
                else if (target_window.active == true)
                {
                    target_window.Update();
                    update_target_selection();
                }
                else if (this.item_window.active == true || this.multiequip_window.active == true)
                {
                    update_item_selection();
                }
            }
        }

        private void update_filter_window()
        {
            // Help text follows the highlighted category. Index 3 (key items) has no accept hint,
            // and indexes outside 0 to 7 leave the text unchanged.
            switch (filter_window.index)
            {
                case 0:
                    help_window.set_text(string.Format(Vocab.help_to_use_an_item, Vocab.press_a_lc));
                    break;
                case 1:
                    help_window.set_text(string.Format(Vocab.help_to_equip_a_weapon, Vocab.press_a_lc));
                    break;
                case 2:
                    help_window.set_text(string.Format(Vocab.help_to_equip_gear, Vocab.press_a_lc));
                    break;
                case 3:
                    help_window.set_text(Vocab.help_key_items);
                    break;
                case 4:
                    help_window.set_text(string.Format(Vocab.help_to_equip_utility, Vocab.press_a_lc));
                    break;
                case 5:
                    help_window.set_text(string.Format(Vocab.help_to_equip_ring, Vocab.press_a_lc));
                    break;
                case 6:
                    help_window.set_text(string.Format(Vocab.help_to_equip_armor, Vocab.press_a_lc));
                    break;
                case 7:
                    help_window.set_text(string.Format(Vocab.help_to_equip_accessory, Vocab.press_a_lc));
                    break;
            }
            this.help_window.time = filter_window.selected_time;

            // Leaving the scene by back is handled only here, while the category row has focus. In
            // the list, back returns to this row through backToFilter instead.
            update_return_scene();

            this.filter_window.Update();

            // Accept moves focus to the list and highlights its first entry.
            if (Globals.Input.click(Command.ACCEPT) ||
                Globals.Input.delayedAccept)
            {
                Globals.Sound.play_decision();
                this.item_window.active = true;
                this.filter_window.active = false;
                this.item_window.index = 0;
                this.item_window.changed = true;
            }

            // A category change rebuilds the list for the new type and clears its highlight.
            if (this.filter_window.changed)
            {
                setupItemWindow(filter_window.index);
                this.filter_window.changed = false;
                this.item_window.index = -1;
            }
        }

        private void setupItemWindow(int item_type)
        {
            // The filter index is used directly as the list's item type, so category order and
            // item type numbering must match.
            item_window.itemType = item_type;
            item_window.refresh();
        }

        public void update_item_selection()
        {
            if (this.item_window.active)
            {
                // Back from the list returns to the category row instead of closing the scene.
                if (Globals.Input.generic_back())
                {
                    backToFilter();
                    return;
                }

                // Empty entries ignore accept. Usable items go through the use path, and weapons
                // or armor open the equip comparison.
                if (item_window.item != null)
                    if (item_window.item is RPG.Item)
                    {
                        if (Globals.Input.click(Command.ACCEPT) ||
                            Globals.Input.delayedAccept)
                        {
                            item = (RPG.Item)item_window.item;
                            // The last item id is recorded even when the item turns out to be
                            // unusable.
                            if (item != null)
                                Globals.game_party.last_item_id = item.id;
                            if (Globals.game_party.item_can_use(item))
                            {
                                Globals.Sound.play_decision();
                                determine_item();
                            }
                            else
                            {
                                Globals.Sound.play_buzzer();
                            }
                        }
                    }
                    else if (item_window.item is RPG.Weapon || item_window.item is RPG.Armor)
                    {
                        if (Globals.Input.click(Command.ACCEPT) ||
                            Globals.Input.delayedAccept)
                        {
                            // Even list indexes open the overlay on the right side and odd ones on
                            // the left. If no actor qualifies, the method returns false and the
                            // list keeps focus.
                            bool result = show_multiequip_window(item_window.index % 2 == 0);
                            if (result) { item_window.active = false; }                            
                        }
                    }
            }
            else if (this.multiequip_window.visible)
            {
                multiequip_window.Update();
                // The window is put in unequipping mode when its cursor is on the actor who holds
                // the item now.
                if (multiequip_window.selected_actor.index == item_window.equippingActor) { multiequip_window.unequipping = true; }
                else { multiequip_window.unequipping = false; }

                if (Globals.Input.click(Command.ACCEPT) ||
                    Globals.Input.delayedAccept)
                {
                    Game_Actor actor1 = multiequip_window.selected_actor;
                    Globals.Sound.play_equip();
                    // equippingActor is -1 when no party member holds the item; otherwise it is
                    // the holder's party index.
                    int i = item_window.equippingActor;
                    Game_Actor actor2 = null;
                    if (i > -1) actor2 = Globals.game_party.actor(i);
                    if (i == -1)
                    {
                        // Weapons go to slot 0 and armor to slot kind + 1. For example, armor of
                        // kind 2 goes to slot 3.
                        if (item_window.item is RPG.Armor)
                            actor1.change_equip(item_window.item.kind + 1, item_window.item);
                        else
                            actor1.change_equip(0, item_window.item);
                    }
                    else if (actor1 == actor2)
                    {
                        if (item_window.item is RPG.Armor)
                            actor1.change_equip(item_window.item.kind + 1, null);
                        else
                            actor1.change_equip(0, null);
                    }
                    else
                    {
                        // Choosing another actor moves the item: the holder drops it from that
                        // slot first, then the selected actor takes it.
                        if (item_window.item is RPG.Armor)
                        {
                            actor2.change_equip(item_window.item.kind + 1, null);
                            actor1.change_equip(item_window.item.kind + 1, item_window.item);
                        }
                        else
                        {
                            actor2.change_equip(0, null);
                            actor1.change_equip(0, item_window.item);
                        }
                    }

                    // The list is refreshed so it shows the new owner before focus goes back to
                    // it.
                    item_window.refresh();
                    hide_multiequip_window();
                }
                // Back closes the comparison without changes and gives focus back to the list.
                if (Globals.Input.generic_back())
                {
                    Globals.Sound.play_cancel();
                    hide_multiequip_window();
                    item_window.active = true;
                }
            }
        }

        void backToFilter()
        {            
            Globals.Sound.play_cancel();
            // Clearing the index and focus here is the reverse of the accept step in
            // update_filter_window.
            item_window.index = -1;
            item_window.active = false;
            filter_window.active = true;
        }

        public void determine_item()
        {
            // Items for friends open the target picker on the side chosen by index parity. Other
            // items are used at once without a target.
            if (item.for_friend)
            {
                this.show_target_window(item_window.index % 2 == 0);

                // Move Cursor
                if (this.item.for_all)
                {
                    this.target_window.index = 99;
                }
                else
                {
                    // The last used target is restored if it is still inside the picker. For
                    // example, a stored index of 3 with item_max 3 falls back to 0.
                    if (Globals.game_party.last_target_index < this.target_window.item_max)
                    {
                        this.target_window.index = Globals.game_party.last_target_index;
                    }
                    else
                    {
                        this.target_window.index = 0;
                    }
                }
            }
            else
            {
                use_item_nontarget();
                Globals.game_party.stats.skills_used_map += 1;
            }
        }

        public void update_target_selection()
        {
            // The picker also closes when the party has run out of the item, for example after
            // using the last one. The list is then refreshed so the empty entry goes away.
            if (Globals.Input.generic_back() ||
                Globals.game_party.item_number(this.item) == 0)
            {
                Globals.Sound.play_cancel();

                if (Globals.game_party.item_number(this.item) == 0)
                {   // If the number of items in the party is 0
                    this.item_window.refresh();
                }

                // Gauges are restored before closing so no preview from the picker stays on
                // screen.
                Scene_Base.restore_gauges(Globals.game_party.members());
                this.hide_target_window();
            }
            else if (Globals.Input.click(Command.ACCEPT) ||
                     Globals.Input.delayedAccept)
            {
                if (Globals.game_party.item_can_use(this.item))
                {
                    this.determine_target();
                }
                else
                {
                    Globals.Sound.play_buzzer();
                }
            }
            else
            {
                // With no decision made this frame, the picker keeps showing a live preview of the
                // item's effect.
                this.show_effect_target();
            }
        }

        /// <summary>
        /// Builds a gauge preview. Base damage goes to MP or HP, and recovery adds a flat amount
        /// plus a percentage of the maximum. For example, hp_recovery 50, hp_recovery_rate 10 and
        /// maxhp 300 give 50 + (int)(0.10 * 300) = 80.
        /// </summary>
        public void show_effect_target()
        {
            List<Game_Battler> members = Globals.game_party.members();
            // Gauges are restored before the new changes are added, so moving the cursor does not
            // pile previews on top of each other.
            Scene_Base.restore_gauges(members);
            this.targets.Clear();

            if (item.for_all)
            {
                this.targets = members;
            }
            else
            {
                // A single target is taken from the picker index, so that index must be a valid
                // party member index here.
                this.targets.Add(members[this.target_window.index]);
            }

            foreach (Game_Battler target in this.targets)
            {
                if (item.damage_to_mp)
                {
                    target.mp_change += this.item.base_damage;
                }
                else
                {
                    target.hp_change += this.item.base_damage;
                }

                target.mp_change += item.mp_recovery + (int)(item.mp_recovery_rate / 100f * target.maxmp);
                target.hp_change += item.hp_recovery + (int)(item.hp_recovery_rate / 100f * target.maxhp);
                target.fix_changes();
            }
        }

        public void determine_target()
        {
            // The item is used up only if at least one target was not skipped. For whole-party
            // items, one effective target is enough.
            bool itemUsed = false;
            if (item.for_all)
            {
                foreach (Game_Actor target in Globals.game_party.members())
                {
                    target.item_effect(target, item);
                    if (!target.skipped) { itemUsed = true; }
                }
            }
            else
            {
                // Only single-target uses remember the cursor for the next time the picker opens.
                Globals.game_party.last_target_index = target_window.index;
                Game_Actor target =
                    (Game_Actor)Globals.game_party.members()[target_window.index];
                target.item_effect(target, item);
                if (!target.skipped) { itemUsed = true; }
            }

            if (itemUsed)
            {
                use_item_nontarget();
                Globals.game_party.stats.items_used_map += 1;
            }
            else
            {
                Globals.Sound.play_buzzer();
            }
        }

        public void show_target_window(bool right)
        {
            item_window.active = false;
            // The overlay is flush with the right edge of the 544-wide area or with the left edge,
            // offset by the help window's X. For example, a 200-wide window goes to X 344 on the
            // right.
            int width = 544 - this.target_window.rectangle.Width;
            target_window.rectangle.X = (right ? width : 0) + help_window.rectangle.X;
            target_window.visible = true;
            target_window.active = true;
        }

        public void hide_target_window()
        {
            item_window.active = true;
            target_window.visible = false;
            target_window.active = false;
            viewport = new Rectangle(0, 0, 544, 416);
        }

        /// <summary>
        /// Builds a preview for each party slot from actor clones. The current holder is shown with
        /// the item removed, actors who can equip it are shown wearing it, and all others get null.
        /// Returns false with a buzzer when no slot qualifies.
        /// </summary>
        public bool show_multiequip_window(bool right)
        {
            int width = 544 - this.multiequip_window.rectangle.Width;
            multiequip_window.rectangle.X = (right ? width : 0) + help_window.rectangle.X;
            multiequip_window.item = item_window.item;

            Game_Actor[] fakeEquip = new Game_Actor[Globals.game_party.actors.Count];
            bool atLeastOnePositive = false;
            for (int i = 0; i < Globals.game_party.actors.Count; i++)
            {
                fakeEquip[i] = ((Game_Actor)Globals.game_party.members()[i]).clone();
                if (item_window.equippingActor == i && item_window.item is RPG.Weapon)
                {
                    // Passing true as the last argument applies the change to the clone for the
                    // preview.
                    fakeEquip[i].change_equip(0, null, true);
                    atLeastOnePositive = true;
                }
                else if (item_window.equippingActor == i && item_window.item is RPG.Armor)
                {
                    fakeEquip[i].change_equip(item_window.item.kind + 1, null, true);
                    atLeastOnePositive = true;
                }
                else if (fakeEquip[i].equippable(item_window.item))
                {
                    fakeEquip[i].change_equip(item_window.item, true);
                    atLeastOnePositive = true;
                }
                else
                {
                    fakeEquip[i] = null;
                }
            }

            if (!atLeastOnePositive)
            {
                Globals.Sound.play_buzzer();
                return false;
            }

            multiequip_window.set_new_parameters(fakeEquip);
            multiequip_window.visible = true;
            multiequip_window.active = true;
            multiequip_window.Update();
            return true;
        }

        public void hide_multiequip_window()
        {
            // Hiding the equip window gives focus back to the list.
            multiequip_window.visible = false;
            multiequip_window.active = false;
            viewport = new Rectangle(0, 0, 544, 416);
            item_window.active = true;
        }

        //ITEMS ITEMS ITEMS ITEMS ITEMS

        public void use_item_nontarget()
        {
            // The item is consumed and the picker redrawn before the outcome checks, so the new
            // counts and stats are in place even if the scene then changes.
            Globals.Sound.play_use_item();
            Globals.game_party.consume_item(item);
            target_window.refresh();

            if (Globals.game_party.all_dead)
            {
                // If the whole party is dead, the scene stack is emptied and only the game-over
                // scene is pushed.
                Globals.clear_stack();
                Globals.scene_stack_push(new Scene_Gameover());                
            }
            else if (item.common_event_id > 0)
            {
                // For a common event, its id is stored and scenes are popped until a map scene is
                // on top, leaving this menu.
                Globals.game_temp.common_event_id = item.common_event_id;                
                while (!(Globals.scene is Scene_Map)) { Globals.scene_stack_pop_last(); }
                Globals.bloom.Visible = true;
            }
        }

        public override void perform_transition()
        {
            base.perform_transition();
        }

        public override void post_start() { }
        public override void pre_terminate() { }
    }
}
