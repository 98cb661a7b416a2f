/*
 * Runs a menu where the player picks a mode and actor on a top command row, then a skill, and
 * either uses the skill on party members or moves it between an actor and that actor's inventory.
 * The first command entry selects cast mode, and each later entry is an actor in party order. The
 * command index also sets the actor filter of the skill list. Update hands input to one stage per
 * frame: the command row, the target picker, or the skill list and equip popup. The fields skill
 * and actor carry the chosen skill and its user from the list into targeting, preview and use, so
 * they must be set before those methods run.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;
namespace ProjectOne
{
    class Scene_Skill : Scene_Base
    {
        public override Screen_Type screen_type
        {
            get
            {
                return Screen_Type.MenuScreen;
            }
        }
        public override Scene_Type scene_type
        {
            get
            {
                return Scene_Type.Menu;
            }
        }
        private Game_Party party;
        private List<Game_Actor> actors;
        /// <summary>
        /// Battlers whose gauges the current preview changes; show_effect_target clears it and
        /// fills it again on every call.
        /// </summary>
        private List<Game_Battler> targets = new List<Game_Battler>();
        private Window_Base pp_window;
        private Rectangle viewport;
        private Window_Help help_window;
        private Window_MenuStatusSmall target_window;
        private Window_MultiEquipSkill multiequip_window;
        private Window_MultiSkill skill_window;
        private Window_Command filter_window;
        /// <summary>
        /// Chosen skill and its user, written when a skill is accepted. determine_skill,
        /// update_target_selection, determine_target, show_effect_target and use_skill_nontarget
        /// all read them.
        /// </summary>
        private Skill skill;
        private Game_Actor actor;
        /// <summary>
        /// Set from the skill cursor's parity whenever a popup opens; post_draw uses it to stop
        /// drawing the pp window while a popup sits on the right.
        /// </summary>
        private bool right;

        #region Initializers

        public Scene_Skill() { initialize(); }

        public void initialize() { initialize(0); }
        /// <summary>
        /// Copies the party's actors in order so that command entry i + 1 matches actors[i], then
        /// builds the windows through start.
        /// </summary>
        public void initialize(int equip_index)
        {
            party = Globals.game_party;
            actors = new List<Game_Actor>();
            for (int i = 0; i < party.actors.Count; i++)
            {
                actors.Add(party.actor(i));
            }
            start();
        }
        #endregion

        private bool isCasting
        {
            get { return filter_window.index == 0; }
        }
        #region Menu Overrides

        /// <summary>
        /// Windows are created in layout order because later positions are read from earlier
        /// rectangles. The command row sits below the help window, and the pp window takes the rest
        /// of the 544-pixel width beside it. The command list has party size + 1 entries, with
        /// Vocab.cast first.
        /// </summary>
        public override void start()
        {
            can_pause = true;
            viewport = new Rectangle(0, 0, 544, 416);
            help_window = new Window_Help();
            help_window.viewport = viewport;
            string[] cmds = new string[Globals.game_party.actors.Count + 1];
            cmds[0] = Vocab.cast;
            for (int i = 0; i < cmds.Length - 1; i++)
            {
                cmds[i + 1] = actors[i].loc_name;
            }
            filter_window = new Window_Command(416, cmds, actors.Count + 1, 1);
            filter_window.setXY(0, help_window.rectangle.Bottom);
            filter_window.viewport = viewport;
            filter_window.active = true;
            pp_window = new Window_Base(new Rectangle(0, 0, 544 - filter_window.rectangle.Width, filter_window.rectangle.Height));
            pp_window.setXY(filter_window.rectangle.Right, filter_window.rectangle.Top);
            pp_window.viewport = viewport;
            skill_window = new Window_MultiSkill(0, 112, 544, 304);
            skill_window.viewport = viewport;
            skill_window.help_window = help_window;
            // The skill list starts with no cursor and inactive, and only gains focus once a
            // command entry is accepted.
            skill_window.index = -1;
            skill_window.active = false;

            // Both popups are built hidden at z 110 so they draw over the other windows when
            // shown.
            multiequip_window = new Window_MultiEquipSkill(0, 0);
            multiequip_window.z = 110;
            multiequip_window.opacity = 255;
            multiequip_window.back_opacity = 230;
            multiequip_window.Update();
            multiequip_window.visible = false;

            target_window = new Window_MenuStatusSmall(0, 0);
            target_window.opacity = 255;
            target_window.back_opacity = 230;
            target_window.visible = false;
            target_window.z = 110;

            help_window.transitionBehav = TransitionBehaviour.top;
            pp_window.transitionBehav = TransitionBehaviour.right;
            filter_window.transitionBehav = TransitionBehaviour.left;
            skill_window.transitionBehav = TransitionBehaviour.bottom;
            base.start();
            skill_window.Update();
        }
        /// <summary>
        /// Puts the popup at the right edge (x = 544 - width) when right is true, otherwise at 0,
        /// offset by the help window's x. It then hands the popup a preview actor for each party
        /// member.
        /// </summary>
        public void show_multiequip_window(bool right)
        {
            this.right = right; // set pos
            int target_x = 544 - multiequip_window.rectangle.Width;
            multiequip_window.setXY((right ? target_x : 0) + help_window.rectangle.X, multiequip_window.rectangle.Y);
            multiequip_window.skill = skill_window.skill;

            #region configure parameters
            Game_Actor[] parameters = new Game_Actor[Globals.game_party.actors.Count];
            for (int i = 0; i < parameters.Length; i++)
            {
                // Each preview is a clone, so the real actors stay unchanged while the popup is
                // open. If skill_learn(id) is true the clone unequips the skill, if it can learn
                // the skill it learns it, and otherwise its slot is null. For example, three
                // members where the second can neither gives [clone, null, clone].
                parameters[i] = (Globals.game_party.members()[i] as Game_Actor).clone();
                if (parameters[i].skill_learn(skill_window.skill.id))
                {
                    parameters[i].unequip_skill(skill_window.skill.id);
                }
                else if (parameters[i].skill_can_learn(skill_window.skill))
                {
                    parameters[i].learn_skill(skill_window.skill.id);
                }
                else
                {
                    parameters[i] = null;
                }
            }
            #endregion
            multiequip_window.set_new_parameters(parameters, skill_window.skill);
            multiequip_window.visible = true;
            multiequip_window.active = true;
            multiequip_window.Update();


        }

        /// <summary>
        /// Gives focus back to the skill list after the popup closes.
        /// </summary>
        public void hide_multiequip_window()
        {
            multiequip_window.visible = false;
            multiequip_window.active = false;
            viewport = new Rectangle(0, 0, 544, 416);
            skill_window.active = true;
        }
        /// <summary>
        /// Disposes all six windows created in start before the base teardown.
        /// </summary>
        public override void terminate()
        {
            help_window.Dispose();
            filter_window.Dispose();
            skill_window.Dispose();
            target_window.Dispose();
            multiequip_window.Dispose();
            pp_window.Dispose();
            base.terminate();
        }
        /// <summary>
        /// With returnToMap set, it plays the cancel sound and fades the back colour's alpha from
        /// its current value to 0. In every case this scene is popped once the transition out
        /// finishes.
        /// </summary>
        protected override void returnScene()
        {
            if (returnToMap)
            {
                Globals.Sound.play_cancel();
                startA = backColor.A;
                targetA = 0;
            }
            onTransitionOutFinished = Globals.scene_stack_pop_last;
            StartTransitionOut();
        }

        public override void Update()
        {
            // Menu time is added before the transition and pause check, so it counts every frame
            // the scene runs.
            Globals.game_party.stats.time_spent_in_menus += (long)Globals.ElapsedGameTime.TotalMilliseconds;
            base.Update();
            pp_window.Update();
            if (!transitioning && !paused_this_frame)
            {
                help_window.Update();
                // The skill list is updated whenever it is active, before the routing below
                // decides which handler reads input.
                if (skill_window.active)
                {
                    skill_window.Update();
                }
                // Only one branch runs per frame, and the command row takes priority. Since the
                // target picker can only open after the skill list takes focus from the command
                // row, the order keeps those stages apart.
                if (filter_window.active)
                {
                    update_filter_window();
                }
                else if (target_window.active)
                {
                    target_window.Update();
                    update_target_selection();
                }
                else if(skill_window.active || multiequip_window.active)
                {
                    update_skill_selection();
                }
            }
        }
        #endregion

        /// <summary>
        /// Sets the help text from the mode (entry 0 is cast, any other entry is equip) and syncs
        /// the help window's time with the command row. Accept moves focus to the skill list with
        /// its cursor on the first skill. A changed selection reloads the list for the new filter
        /// and clears its cursor.
        /// </summary>
        private void update_filter_window()
        {
            int index = filter_window.index;
            if (index == 0) 
            {
                help_window.set_text(String.Format(Vocab.help_to_use_a_healing, Vocab.press_a_lc));
            }
            else
            {
                help_window.set_text(String.Format(Vocab.help_to_equip_a_power, Vocab.press_a_lc));
            }
            help_window.time = filter_window.selected_time;
            update_return_scene();
            filter_window.Update();
            if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            {
                Globals.Sound.play_decision();
                skill_window.active = true;
                filter_window.active = false;
                skill_window.index = 0;
                skill_window.changed = true;
            }
            if (filter_window.changed)
            {
                setupSkillWindow(filter_window.index);
                filter_window.changed = false;
                skill_window.index = -1;
            }
            
        }

        /// <summary>
        /// Maps the command index to the list's actor filter. Entry 0 gives -1, and entry k gives k
        /// - 1, the actor's position in the party; entry 2, for example, filters to the second
        /// actor. The list then scrolls back to its top row after the refresh.
        /// </summary>
        private void setupSkillWindow(int filter_index)
        {
            skill_window.actorFilter = filter_index - 1;
            skill_window.refresh();
            skill_window.top_row = 0;
        }

        /// <summary>
        /// Handles the skill list while it has focus, otherwise the equip popup while it is
        /// visible. In the list, back returns to the command row, and accept is ignored when the
        /// cursor has no skill.
        /// </summary>
        public void update_skill_selection()
        {
            if(skill_window.active)
            {
                if(Globals.Input.generic_back())
                {
                    backToFilter();
                    return;
                }
                if (skill_window.skill != null)
                {
                    if (filter_window.index == 0) //skill use
                    {
                        if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
                        {
                            skill = skill_window.skill;
                            actor = skill_window.user;
                            if (skill != null)
                            {
                                // The last used skill is remembered before the usability check, so
                                // a refused skill is still recorded.
                                actor.last_skill_id = skill.id;
                            }
                            if (skill_window.user.skill_can_use_menu(skill))
                            {
                                Globals.Sound.play_decision();
                                determine_skill(actor);
                            }
                            else
                            {
                                Globals.Sound.play_buzzer();
                            }
                        }
                    }
                    else // skill equip
                    {
                        if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
                        {
                            // An even cursor index opens the popup on the right and an odd one on
                            // the left; index 4, for example, gives right.
                            show_multiequip_window(skill_window.index % 2 == 0);
                            skill_window.active = false;
                        }
                    }
                }
            }
            else if(multiequip_window.visible) // updatepa parameters
            {
                multiequip_window.Update();
                if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
                {
                    skill = skill_window.skill;
                    Game_Actor user = skill_window.user;
                    // With no current equipper and user.cp of at least skill.pp (say 5 against 3),
                    // the id leaves skillInventory_id and the user learns the skill. If the user
                    // is the equipper, the skill is unequipped and its id goes back to the
                    // inventory. Any other case only buzzes, and every case refreshes the list and
                    // closes the popup.
                    if (skill_window.equipper == null && user.cp >= skill.pp)
                    {
                        user.skillInventory_id.Remove(skill.id);
                        user.learn_skill(skill.id);
                        Globals.Sound.play_equip();
                    }
                    else if (skill_window.equipper == user)
                    {
                        user.unequip_skill(skill.id);
                        user.skillInventory_id.Add(skill.id);
                        Globals.Sound.play_equip();
                    }
                    else
                    {
                        Globals.Sound.play_buzzer();
                    }
                    skill_window.refresh();
                    hide_multiequip_window();
                }
                // Back closes the popup without changing any actor.
                if (Globals.Input.generic_back())
                {
                    Globals.Sound.play_cancel();
                    hide_multiequip_window();
                    skill_window.active = true;
                }
            }
        }

        /// <summary>
        /// Updates the list once with its cursor cleared while it is still active, then hands focus
        /// back to the command row.
        /// </summary>
        private void backToFilter()
        {
            Globals.Sound.play_cancel();
            skill_window.index = -1;
            skill_window.Update();
            skill_window.active = false;
            filter_window.active = true;
        }


        #region determine

        /// <summary>
        /// For friendly skills, it opens the picker on the side chosen by cursor parity and sets
        /// its starting index. That index is 99 for all-party skills and 100 + the user's party
        /// index for user-only skills (a user at index 2 gives 102). Otherwise it reuses the last
        /// target if it is below item_max, or 0. Other skills are used at once with no target and
        /// counted in skills_used_map.
        /// </summary>
        public void determine_skill(Game_Actor actor)
        {
            if (skill.for_friend)
            {
                show_target_window(skill_window.index % 2 == 0);
                if (skill.for_all)
                {
                    target_window.index = 99;
                }
                else if (skill.for_user)
                {
                    target_window.index = actor.index + 100;
                }
                else if (Globals.game_party.last_target_index < target_window.item_max)
                {
                    target_window.index = Globals.game_party.last_target_index;
                }
                else
                {
                    target_window.index = 0;
                }
            }
            else
            {
                use_skill_nontarget();
                Globals.game_party.stats.skills_used_map++;
            }
        }
        /// <summary>
        /// Back closes the picker and restores every member's gauges to undo the preview. Accept
        /// checks usability again before applying the skill. With no input, the preview is rebuilt
        /// every frame so it follows the cursor.
        /// </summary>
        public void update_target_selection()
        {
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                hide_target_window();
                restore_gauges(Globals.game_party.members());
            }
            else if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            {
                if (!actor.skill_can_use_menu(skill))
                {
                    Globals.Sound.play_buzzer();
                }
                else
                {
                    determine_target();
                }
            }
            else
            {
                show_effect_target();
            }
        }

        /// <summary>
        /// Applies both effect parts to each target in the chosen mode. User-only skills turn index
        /// - 100 back into a party position, and single-target skills store the index as
        /// last_target_index. The cost is charged only if at least one target was not skipped;
        /// otherwise only the buzzer plays.
        /// </summary>
        public void determine_target()
        {
            bool action_enabled = false;
            if (skill.for_all)
            {
                foreach (Game_Actor actorA in Globals.game_party.members())
                {
                    actorA.skill_effect_part1(actor, skill);
                    actorA.skill_effect_part2(actor, skill);
                    if (!actorA.skipped)
                    {
                        action_enabled = true;
                    }
                }
            }
            else if (skill.for_user)
            {
                var user = Globals.game_party.members()[target_window.index - 100] as Game_Actor;
                user.skill_effect_part1(actor, skill);
                user.skill_effect_part2(actor, skill);
                if (!user.skipped)
                {
                    action_enabled = true;
                }
            }
            else
            {
                Globals.game_party.last_target_index = target_window.index;
                var target = Globals.game_party.members()[target_window.index] as Game_Actor;
                target.skill_effect_part1(actor, skill);
                target.skill_effect_part2(actor, skill);
                if (!target.skipped)
                {
                    action_enabled = true;
                }
            }
            if (action_enabled)
            {
                use_skill_nontarget();
                Globals.game_party.stats.skills_used_map++;
            }
            else
            {
                Globals.Sound.play_buzzer();
            }
        }

        /// <summary>
        /// Restores gauges first, so repeated calls each frame show one preview instead of stacking
        /// changes.
        /// </summary>
        public void show_effect_target()
        {
            var party_member = Globals.game_party.members();
            restore_gauges(party_member);
            targets.Clear();
            // The scaled sum is divided by 100, given base_damage's sign, truncated toward zero
            // and added to base_damage. Math.Abs keeps the result at zero or above. For example,
            // base_damage -20, mdmg 50 and spi_f 100 give 50, then -50, then -70, so 70 is
            // previewed.
            int damage = Math.Abs(skill.base_damage + (int)(Math.Sign(skill.base_damage)
                * (actor.mdmg * skill.spi_f
                    + actor.dmg * skill.atk_f
                    + actor.def * skill.def_f
                    + actor.agi * skill.agi_f) / 100f));

            if (skill.for_all)
            {
                targets = party_member;
            }
            else if (skill.for_user)
            {
                targets.Add(actor);
            }
            else
            {
                targets.Add(party_member[target_window.index]);
            }
            foreach (Game_Battler target in targets)
            {
                if (skill.damage_to_mp)
                {
                    target.mp_change += damage;
                }
                else
                {
                    target.hp_change += damage;
                }
                target.fix_changes();
            }
            // The user's preview also shows skill.mp_cost taken off, even when the user is one of
            // the targets.
            actor.mp_change -= skill.mp_cost;
            actor.fix_changes();
        }

        /// <summary>
        /// Uses the same side placement as the equip popup, and turns the skill list off so Update
        /// sends input to the picker.
        /// </summary>
        public void show_target_window(bool right)
        {
            this.right = right; // set pos
            skill_window.active = false;
            int target_x = 544 - target_window.rectangle.Width;
            target_window.setXY((right ? target_x : 0) + help_window.rectangle.X, target_window.rectangle.Y);
            target_window.visible = true;
            target_window.active = true;
        }

        public void hide_target_window()
        {
            skill_window.active = true;
            target_window.visible = false;
            target_window.active = false;
            viewport = new Rectangle(0, 0, 544, 416);
            viewport.X = 0;
        }

        /// <summary>
        /// Charges calc_mp_cost to the user's mp and mp_spent, then refreshes both lists. If the
        /// whole party is dead, the scene stack is cleared and the game over scene pushed.
        /// Otherwise a positive common_event_id is stored and scenes are popped until a Scene_Map
        /// is current, so that loop needs a map scene somewhere on the stack.
        /// </summary>
        public void use_skill_nontarget()
        {
            Globals.Sound.play_use_skill();
            int mp_cost = actor.calc_mp_cost(skill);
            actor.stats.mp_spent += mp_cost;
            actor.mp -= mp_cost;
            skill_window.refresh();
            target_window.refresh();
            if (Globals.game_party.all_dead)
            {
                Globals.clear_stack();
                Globals.scene_stack_push(new Scene_Gameover());
            }
            else if (skill.common_event_id > 0)
            {
                Globals.game_temp.common_event_id = skill.common_event_id;
                while (!(Globals.scene is Scene_Map))
                {
                    Globals.scene_stack_pop_last();
                }
            }
        }
        #endregion
        /// <summary>
        /// Skips the pp window while a popup is open on the right. An actor command entry draws
        /// that actor's cp, and cast mode with the cursor on a skill draws the skill user's mp.
        /// </summary>
        public override void post_draw()
        {
            base.post_draw();
            if (!right || (!multiequip_window.visible && !target_window.visible))
            {
                Globals.SpriteBatchBegin(DrawContext.Menu, SpriteSortMode.Deferred);
                if(filter_window.index > 0)
                {
                    pp_window.draw_actor_cp(Globals.game_party.actor(filter_window.index - 1),
                        12, 12, 96
                        );
                }
                else if (skill_window.index >= 0 && skill_window.skill != null)
                {
                    pp_window.draw_actor_mp(skill_window.user,
                        12, 12, 96
                        );
                }
                Globals.SpriteBatch.End();

            }
        }
        public override void perform_transition()
        {
            base.perform_transition();
        }
    }
}
