/*
 * Shows play statistics through a stats window, with a help line naming the selection and a chart
 * window fed from the stats window's arrays. Page keys step actor_index through party member count
 * + 1 values, and the help line shows Vocab.PartyName whenever the index is not below the actor
 * count. Each frame the help text is rebuilt. The chart's data, colours and labels are copied only
 * when the stats window raises its stats_hanged flag.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    class Scene_Stats : Scene_Base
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
        private Window_Stats stats_window;
        private Window_Isto isto_window;
        private Window_Help help_window;
        private int actor_index = 5;
        public Scene_Stats()
        {
            initialize(5);
        }
        public Scene_Stats(int actor_index)
        {
            initialize(actor_index);
        }
        public void initialize(int actor_index)
        {
            this.actor_index = actor_index;
            start();
        }

        /// <summary>
        /// Runs Update once after base.start so the help text and chart are filled before the first
        /// frame is drawn.
        /// </summary>
        public override void start()
        {
            can_pause = true;
            stats_window = new Window_Stats(0, 56, actor_index);
            help_window = new Window_Help();
            isto_window = new Window_Isto(0, stats_window.rectangle.Height + 56);
            help_window.transitionBehav = TransitionBehaviour.top;
            stats_window.transitionBehav = TransitionBehaviour.left;
            isto_window.transitionBehav = TransitionBehaviour.bottom;
            base.start();
            Update();
        }
        public override void terminate()
        {
            help_window.Dispose();
            stats_window.Dispose();
            isto_window.Dispose();
            // Resets the party's req_index to 0 when the scene closes.
            Globals.game_party.stats.req_index = 0;
            base.terminate();
        }
        /// <summary>
        /// Plays the cancel sound and pops this scene once the transition out ends.
        /// </summary>
        protected override void returnScene()
        {
            Globals.Sound.play_cancel();
            StartTransitionOut();
            onTransitionOutFinished = Globals.scene_stack_pop_last;
        }
        /// <summary>
        /// Wraps over member count + 1 values; with 4 members, index 4 steps to 5 % 5 = 0.
        /// </summary>
        public void next_actor()
        {
            actor_index = actor_index + 1;
            actor_index %= Globals.game_party.members().Count + 1;
            stats_window.actor_index = actor_index;
            stats_window.refresh();
        }
        public void prev_actor()
        {
            // Adding the count (the -1 and +1 cancel) before the modulo keeps the result from
            // going negative. With 4 members, 0 becomes 4 and 3 becomes 7 % 5 = 2.
            actor_index = actor_index + Globals.game_party.members().Count - 1 + 1;
            actor_index %= Globals.game_party.members().Count + 1;
            stats_window.actor_index = actor_index;
            stats_window.refresh();
        }

        public override void Update()
        {
            Globals.game_party.stats.time_spent_in_menus += (long)Globals.ElapsedGameTime.TotalMilliseconds;
            base.Update();
            if (!transitioning && !paused_this_frame)
            {
                update_actor_selection();
                update_status_window();
            }
        }
        public void update_status_window()
        {
            stats_window.Update();
            string actor_name = Vocab.PartyName;
            // next_actor and prev_actor set both fields together, so checking the window's index
            // guards the scene's actor_index too.
            if (stats_window.actor_index < Globals.game_party.actors.Count)
            {
                actor_name = Globals.game_party.actor(actor_index).loc_name;
            }
            string detail;
            // Stats index 0 is the total, 1 to 10 fill the episode text with that number, and 11
            // and up fill the level text with index - 10, so 13 gives 3.
            if (stats_window.stats_index == 0)
            {
                detail = Vocab.stats_total;
            }
            else if (stats_window.stats_index < 11)
            {
                detail = String.Format(Vocab.stats_episode, stats_window.stats_index);
            }
            else
            {
                detail = String.Format(Vocab.stats_level, stats_window.stats_index - 10);
            }
            help_window.set_text(actor_name + " :  " + detail);
            help_window.Update();
            // The flag is cleared as it is read, so labels and colours are rebuilt once per change
            // rather than every frame.
            if (stats_window.stats_hanged)
            {
                stats_window.stats_hanged = false;
                isto_window.data = stats_window.isto;
                isto_window.datal = stats_window.istol;
                isto_window.index = stats_window.stats_index;
                if (stats_window.isto != null)
                {
                    Game_Party party = Globals.game_party;
                    // Arrays longer than 4 become one series for the selected actor, with every
                    // entry in that actor's colour. Labels are the fixed text at 0, i for 1 to 10,
                    // and i - 10 above that, so entry 12 is labelled 2. Shorter arrays get one
                    // colour and name per party actor.
                    if (stats_window.isto.Length > 4)
                    {
                        isto_window.colors = new Color[stats_window.isto.Length];
                        isto_window.data_name = new string[stats_window.isto.Length];
                        for (int i = 0; i < isto_window.colors.Length; i++)
                        {
                            isto_window.colors[i] = Globals.game_party.player_color(stats_window.actor_index);
                            
                            if (i == 0)
                            {
                                isto_window.data_name[i] = "ToT";
                            }
                            else if(i <= 10)
                            {
                                isto_window.data_name[i] = i + "";
                            }
                            else
                            {
                                isto_window.data_name[i] = (i - 10) + "";
                            }
                        }
                    }
                    else
                    {
                        isto_window.colors = new Color[Globals.game_party.actors.Count];
                        isto_window.data_name = new string[Globals.game_party.actors.Count];
                        for (int i = 0; i < Globals.game_party.actors.Count; i++)
                        {
                            if (Globals.game_party.actors.Count > i)
                            {
                                isto_window.colors[i] = party.player_color(i);
                                isto_window.data_name[i] = Globals.game_party.player_name(i);
                            }
                        }
                    }
                }
                else if (stats_window.istol != null)
                {
                    Game_Party party = Globals.game_party;
                    if (stats_window.istol.Length > 4)
                    {
                        isto_window.colors = new Color[stats_window.istol.Length];
                        isto_window.data_name = new string[stats_window.istol.Length];
                        for (int i = 0; i < isto_window.colors.Length; i++)
                        {
                            isto_window.colors[i] = Globals.game_party.player_color(stats_window.actor_index);

                            if (i == 0)
                            {
                                isto_window.data_name[i] = "ToT ";
                            }
                            else if (i <= 10)
                            {
                                isto_window.data_name[i] = i + "";
                            }
                            else
                            {
                                isto_window.data_name[i] = (i - 10) + "";
                            }
                        }
                    }
                    else
                    {
                        // The short istol case always builds four colours, for party positions 0
                        // to 3, while the names follow istol's length.
                        isto_window.colors = new Color[] { 
                            party.player_color(0),party.player_color(1),
                            party.player_color(2),party.player_color(3)
                        };
                        isto_window.data_name = new string[stats_window.istol.Length];
                        for (int i = 0; i < isto_window.data_name.Length; i++)
                        {
                            isto_window.data_name[i] = Globals.game_party.player_name(i);
                        }
                    }
                }
            }
            isto_window.Update();
        }
        public void update_actor_selection()
        {
            update_return_scene();
            if (Globals.Input.click(Command.PAGERIGHT))
            {
                Globals.Sound.play_cursor();
                next_actor();
            }
            else if (Globals.Input.click(Command.PAGELEFT))
            {
                Globals.Sound.play_cursor();
                prev_actor();
            }
        }
    }
}
