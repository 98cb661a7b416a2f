// Scene_Menu: the main menu opened from the map (RPG Maker VX's Scene_Menu): the command window, the gold window
// and the party's status window; items and gear, powers, status, stats, tactics, save and quit open their scenes,
// the quest log and the onepedia show their windows here, beside a list of their entries.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The main menu: items and gear, powers, status, stats, tactics, quest log, onepedia, save, end.
    /// </summary>
    class Scene_Menu : Scene_Base
    {
        #region Variables

        /// <summary>
        /// Positions of the nine commands in the command window: create_command_window fills its
        /// names array at these indices and both switches read command_window.index against them,
        /// so the order here is the order on screen.
        /// </summary>
        private const int ITEM = 0, SKILL = 1, STATUS = 2, STATS = 3, TACTICS = 4, QUESTLOG = 5, ONEPEDIA = 6, SAVE = 7, GAME_END = 8;

        /// <summary>
        /// Cursor position given by the caller; create_command_window puts the command window's
        /// cursor there, so a scene can reopen the menu on the command it came from.
        /// </summary>
        private int menu_index;
        private Window_Command command_window;
        private Window_Gold gold_window;
        private Window_MenuStatus status_window;
        /// <summary>
        /// Built in the command window's place (x 0, width 160) and shown only by show_list, which
        /// hides the command window; it lists quest log entries or onepedia sections and entries.
        /// </summary>
        private Window_Command list_window;
        /// <summary>
        /// Both this and the onepedia window cover the status window's place from x 160, start
        /// hidden and inactive, and become visible only through start_questlog or start_onepedia.
        /// </summary>
        private Window_QuestLog questlog_window;
        private Window_Onepedia onepedia_window;
        /// <summary>What each line of the list window shows: quest log (mode, item_index), onepedia (section, id).</summary>
        private List<int[]> entries = new List<int[]>();
        /// <summary>The onepedia section whose entries the list shows; -1 while the list shows the sections.</summary>
        private int onepedia_section = -1;

        public override Screen_Type screen_type { get { return Screen_Type.MenuScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Menu; } }

        #endregion

        #region Constructors Methods
        public Scene_Menu(int menu_index)
        {
            this.menu_index = menu_index;
            // The scene sets up its windows as soon as it is built; there is no separate start
            // call from outside.
            start();
        }
        #endregion

        #region Parent Methods
        /// <summary>
        /// When the scene is pushed into the stack and is to be activated.
        /// </summary>
        public override void start()
        {
            can_pause = true;
            create_command_window();
            gold_window = new Window_Gold(0, 360);
            status_window = new Window_MenuStatus(160, 0);
            // Starts with an empty list; show_list loads the names each time the quest log, the
            // onepedia or one of its sections is opened.
            list_window = new Window_Command(new Rectangle(0, 0, 160, 360), new string[0], 1, 0, 32);
            list_window.visible = false;
            list_window.active = false;
            questlog_window = new Window_QuestLog(new Rectangle(160, 0, 384, 416));
            questlog_window.visible = false;
            questlog_window.active = false;
            onepedia_window = new Window_Onepedia(new Rectangle(160, 0, 384, 416));
            onepedia_window.visible = false;
            onepedia_window.active = false;

            // Only these three windows get a transition side; the list, quest log and onepedia
            // windows are hidden when the scene opens and closes.
            command_window.transitionBehav = TransitionBehaviour.left;
            gold_window.transitionBehav = TransitionBehaviour.bottom;
            status_window.transitionBehav = TransitionBehaviour.right;
            // Called after every window exists, since the base start is given the finished scene.
            base.start();
        }
        /// <summary>
        /// When the scene is poped off the scene stack and is to be terminated.
        /// </summary>
        public override void terminate()
        {
            command_window.Dispose();
            gold_window.Dispose();
            status_window.Dispose();
            list_window.Dispose();
            questlog_window.Dispose();
            onepedia_window.Dispose();
            base.terminate();
        }
        /// <summary>
        /// Back to the map.
        /// </summary>
        protected override void returnScene()
        {
            // Fades the backdrop from its current alpha down to 0, and only when that fade-out
            // ends does the scene hand control back to the scene behind it.
            startA = backColor.A;
            targetA = 0;
            onTransitionOutFinished = delegate { returnToBackGroundScene(true); };
            StartTransitionOut();
        }
        /// <summary>
        /// The scene's main process method. Called each DirectX frame.
        /// </summary>
        public override void Update()
        {
            // Counted before the transition and pause checks, so time spent fading or paused in
            // the menu still adds to the party's statistic.
            Globals.game_party.stats.time_spent_in_menus += (long)Globals.ElapsedGameTime.TotalMilliseconds;
            base.Update();
            // No input is read while fading or on the frame the game was paused, so a press that
            // closes a pause cannot also pick a command.
            if (!transitioning && !paused_this_frame)
            {
                gold_window.Update();
                status_window.Update();
                // Exactly one mode takes input each frame, tested in this order: commands, actor
                // choice, quest log, onepedia. The gold and status windows are updated every frame
                // regardless.
                if (command_window.active)
                {
                    command_window.Update();
                    update_command_selection();
                }
                else if (status_window.active)
                {
                    update_actor_selection();
                }
                else if (questlog_window.visible)
                {
                    // The list is updated first so that its changed flag, set by a cursor move, is
                    // seen by update_questlog in the same frame.
                    list_window.Update();
                    questlog_window.Update();
                    update_questlog();
                }
                else if (onepedia_window.visible)
                {
                    list_window.Update();
                    onepedia_window.Update();
                    update_onepedia();
                }
            }
        }
        #endregion

        #region Command Window

        public void create_command_window()
        {
            // Nine slots, one per constant above; each is assigned by name so the array follows
            // the constants.
            String[] commands = new String[9];
            commands[ITEM] = Vocab.item;
            commands[SKILL] = Vocab.skill;
            commands[STATUS] = Vocab.status;
            commands[STATS] = Vocab.stats;
            commands[TACTICS] = Vocab.tactics;
            commands[QUESTLOG] = Vocab.questlog;
            commands[ONEPEDIA] = Vocab.onepedia;
            commands[SAVE] = Vocab.save;
            commands[GAME_END] = Vocab.game_end;
            command_window = new Window_Command(160, commands);
            command_window.index = menu_index;
            // With an empty party the five actor commands are disabled; quest log, onepedia, save
            // and end stay usable.
            if (Globals.game_party.members().Count == 0)
            {
                // No actors in the party
                command_window.enabledChoices[ITEM] = false;
                command_window.enabledChoices[SKILL] = false;
                command_window.enabledChoices[STATUS] = false;
                command_window.enabledChoices[STATS] = false;
                command_window.enabledChoices[TACTICS] = false;
            }
            if (Globals.game_system.save_disabled)
            {
                // If save is forbidden
                command_window.enabledChoices[SAVE] = false;
            }
        }

        public void update_command_selection()
        {
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                returnScene();
            }
            else if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            {
                // A disabled command buzzes and opens nothing, though the cursor can rest on it.
                if (!command_window.enabledChoices[command_window.index])
                {
                    Globals.Sound.play_buzzer();
                    return;
                }
                Globals.Sound.play_decision();
                switch (command_window.index)
                {
                    case ITEM: call_scene(new Scene_Item()); break;
                    case SKILL: call_scene(new Scene_Skill()); break;
                    // Both commands first ask for an actor; update_actor_selection then reads
                    // command_window.index, still STATUS or STATS, to pick the scene.
                    case STATUS:
                    case STATS: start_actor_selection(); break;
                    case TACTICS: call_scene(new Scene_Tactics()); break;
                    case QUESTLOG: start_questlog(); break;
                    case ONEPEDIA: start_onepedia(); break;
                    case SAVE: call_scene(new Scene_File(true, FromScene.Menu)); break;
                    case GAME_END: call_scene(new Scene_End()); break;
                }
            }
        }
        #endregion

        #region Actor Selection

        public void start_actor_selection()
        {
            command_window.active = false;
            status_window.active = true;
            // Resumes on the actor chosen last time if the party still has that many members, else
            // on the first; for example, a last index of 3 with three members falls back to 0.
            if (Globals.game_party.last_actor_index < status_window.item_max)
            {
                status_window.index = Globals.game_party.last_actor_index;
            }
            else
            {
                status_window.index = 0;
            }
        }

        public void end_actor_selection()
        {
            command_window.active = true;
            status_window.active = false;
            // An index of -1 leaves the status window with no actor selected while the command
            // window has focus.
            status_window.index = -1;
        }

        public void update_actor_selection()
        {
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                end_actor_selection();
            }
            else if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
            {
                // Saved so start_actor_selection can put the cursor back on this actor next time.
                Globals.game_party.last_actor_index = status_window.index;
                Globals.Sound.play_decision();
                // Copied before end_actor_selection, which sets the status window's index to -1.
                int actor_index = status_window.index;
                end_actor_selection();
                switch (command_window.index)
                {
                    case STATUS: call_scene(new Scene_Status(actor_index)); break;
                    case STATS: call_scene(new Scene_Stats(actor_index)); break;
                }
            }
        }
        #endregion

        #region Quest Log

        /// <summary>
        /// The list holds the overall completion, the quests of the story and the sidequests started;
        /// the completed ones are dimmed. The quest log window shows the one under the cursor. The story's quests take
        /// their title and step texts from the quest dictionary of the current language.
        /// </summary>
        public void start_questlog()
        {
            // names, enabled and entries grow in step: line n of the list shows names[n], is
            // dimmed by enabled[n] and is described by entries[n].
            List<string> names = new List<string>();
            List<bool> enabled = new List<bool>();
            entries.Clear();
            names.Add(Vocab.quest_overall);
            enabled.Add(true);
            // Mode 2 is the overall completion line, always first and always enabled; its second
            // value is unused here and set to 0.
            entries.Add(new int[] { 2, 0 });
            LocalDictionary quests = Cache.LoadDictionary(Paths.quests);
            for (int i = 0; i < Globals.game_party.quest_logs.Count; i++)
            {
                // a log's title is its key in the quest dictionary: its first line is the title, the others its steps
                string[] texts;
                // Each step takes the dictionary line at its priority, so with texts {title, first
                // step, second step} a step of priority 2 gets the second step's text.
                if (quests.TryGetValue(Globals.game_party.quest_logs[i].title, out texts))
                    foreach (Quest_Step step in Globals.game_party.quest_logs[i].steps)
                        step.setDescription(texts[step.priority]);
                // Without a dictionary entry the log's title key itself is listed.
                names.Add(texts != null ? texts[0] : Globals.game_party.quest_logs[i].title);
                enabled.Add(!Globals.game_party.quest_logs[i].isCompleted);
                // Mode 0 with the log's index in quest_logs, which show_questlog_entry uses to
                // refresh the window.
                entries.Add(new int[] { 0, i });
            }
            for (int i = 0; i < Globals.game_sidequests.Count; i++)
            {
                Game_Sidequest sidequest = Globals.game_sidequests[i];
                // Sidequests appear once enabled or completed; the stored index is the position in
                // game_sidequests, not in the list, so skipped ones leave gaps.
                if (sidequest.completed || sidequest.isEnabled)
                {
                    names.Add(sidequest.description_loc);
                    enabled.Add(!sidequest.completed);
                    entries.Add(new int[] { 1, i });
                }
            }
            show_list(names.ToArray());
            // Copied after show_list has loaded the new names, so the dimmed lines line up with
            // them.
            enabled.CopyTo(list_window.enabledChoices);
            status_window.visible = false;
            questlog_window.visible = true;
            questlog_window.active = true;
            // Fills the quest log window at once for the line under the cursor, before any cursor
            // move.
            show_questlog_entry();
        }

        private void show_questlog_entry()
        {
            int[] entry = entries[list_window.index];
            questlog_window.mode = entry[0];
            questlog_window.item_index = entry[1];
            // Every entry opens scrolled to its top.
            questlog_window.y_scroll = 0;
            // Only quest logs (mode 0) are passed to refresh here; for the overall line and
            // sidequests the window gets just mode and item_index.
            if (entry[0] == 0)
            {
                questlog_window.refresh(Globals.game_party.quest_logs[entry[1]]);
            }
        }

        public void update_questlog()
        {
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                questlog_window.visible = false;
                questlog_window.active = false;
                // hide_list gives focus back to the command window and shows the status window
                // again.
                hide_list();
            }
            else if (list_window.changed)
            {
                // Cleared so one cursor move refreshes the entry once and not on every later
                // frame.
                list_window.changed = false;
                show_questlog_entry();
            }
        }
        #endregion

        #region Onepedia

        /// <summary>
        /// Seven names whose positions 0 to 6 are the section numbers that show_onepedia_section
        /// switches on; a new array is built on each read.
        /// </summary>
        private string[] onepedia_sections
        {
            get
            {
                return new string[] { Vocab.op_help, Vocab.op_skills, Vocab.op_enemies, Vocab.op_items,
                                      Vocab.op_weapons, Vocab.op_armors, Vocab.op_states };
            }
        }

        public void start_onepedia()
        {
            // Back at the section level: onepedia_section -1 means the list holds sections, and id
            // -1 is the window's state with no entry chosen.
            show_list(onepedia_sections);
            onepedia_section = -1;
            status_window.visible = false;
            onepedia_window.visible = true;
            onepedia_window.active = true;
            onepedia_window.id = -1;
        }

        /// <summary>
        /// The entries of a section: the help pages, and what the party has met and found (Party_Unlocks).
        /// </summary>
        private void show_onepedia_section(int section)
        {
            List<string> names = new List<string>();
            // Each line gets {section, id}; the id indexes the matching data array, or the help
            // page names for section 0.
            entries.Clear();
            Party_Unlocks unlocks = Globals.game_party.unlocks;
            switch (section)
            {
                case 0:
                    if (Vocab.HelpPagesNames != null)
                    {
                        for (int i = 0; i < Vocab.HelpPagesNames.Length; i++)
                        {
                            names.Add(Vocab.HelpPagesNames[i]);
                            entries.Add(new int[] { 0, i });
                        }
                    }
                    break;
                case 1:
                    // Only ids whose unlock count is above 0 are listed, so with unlocks.skills
                    // {0, 2, 1} the list holds skills 1 and 2.
                    for (int i = 0; i < unlocks.skills.Length; i++)
                        if (unlocks.skills[i] > 0) { names.Add(Globals.data_skills[i].loc_name); entries.Add(new int[] { 1, i }); }
                    break;
                case 2:
                    for (int i = 0; i < unlocks.enemies.Length; i++)
                        if (unlocks.enemies[i] > 0) { names.Add(Globals.data_enemies[i].loc_name); entries.Add(new int[] { 2, i }); }
                    break;
                case 3:
                    for (int i = 0; i < unlocks.items.Length; i++)
                        if (unlocks.items[i] > 0) { names.Add(Globals.data_items[i].loc_name); entries.Add(new int[] { 3, i }); }
                    break;
                case 4:
                    for (int i = 0; i < unlocks.weapons.Length; i++)
                        if (unlocks.weapons[i] > 0) { names.Add(Globals.data_weapons[i].loc_name); entries.Add(new int[] { 4, i }); }
                    break;
                case 5:
                    for (int i = 0; i < unlocks.armors.Length; i++)
                        if (unlocks.armors[i] > 0) { names.Add(Globals.data_armors[i].loc_name); entries.Add(new int[] { 5, i }); }
                    break;
                case 6:
                    for (int i = 0; i < unlocks.states.Length; i++)
                        if (unlocks.states[i] > 0) { names.Add(Globals.data_states[i].name); entries.Add(new int[] { 6, i }); }
                    break;
            }
            // An empty section buzzes and the section list stays as it was, with onepedia_section
            // still -1.
            if (names.Count == 0)
            {
                Globals.Sound.play_buzzer();
                return;
            }
            Globals.Sound.play_decision();
            // Set before the list is replaced so update_onepedia treats later input as moves
            // within this section.
            onepedia_section = section;
            show_list(names.ToArray());
            show_onepedia_entry();
        }

        private void show_onepedia_entry()
        {
            int[] entry = entries[list_window.index];
            onepedia_window.section_index = entry[0];
            onepedia_window.id = entry[1];
            onepedia_window.y_scroll = 0;
            // The window is refreshed from section_index and id, starting scrolled to the top.
            onepedia_window.refresh();
        }

        public void update_onepedia()
        {
            if (Globals.Input.generic_back())
            {
                Globals.Sound.play_cancel();
                // Back from a section returns to the section list with the cursor on that section;
                // back from the section list closes the onepedia.
                if (onepedia_section >= 0)
                {
                    // back to the sections
                    int section = onepedia_section;
                    // start_onepedia resets onepedia_section to -1, which is why the section was
                    // copied first.
                    start_onepedia();
                    list_window.index = section;
                }
                else
                {
                    onepedia_window.visible = false;
                    onepedia_window.active = false;
                    hide_list();
                }
            }
            else if (onepedia_section < 0)
            {
                if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept)
                {
                    show_onepedia_section(list_window.index);
                }
            }
            else if (list_window.changed)
            {
                list_window.changed = false;
                show_onepedia_entry();
            }
        }
        #endregion

        #region List Window

        /// <summary>
        /// The list window takes the command window's place.
        /// </summary>
        private void show_list(string[] names)
        {
            list_window.setup(names);
            // Scrolls to the top and clears a stale changed flag so the new list does not trigger
            // an entry refresh by itself.
            list_window.top_row = 0;
            list_window.changed = false;
            list_window.visible = true;
            list_window.active = true;
            command_window.visible = false;
            command_window.active = false;
        }

        private void hide_list()
        {
            list_window.visible = false;
            list_window.active = false;
            command_window.visible = true;
            command_window.active = true;
            // The status window was hidden by start_questlog or start_onepedia; hide_list is the
            // only place here that shows it again.
            status_window.visible = true;
        }
        #endregion
    }
}
