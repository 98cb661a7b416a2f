using System;
using System.Collections.Generic;
using System.Linq;
using ProjectOne;
using System.Threading.Tasks;
using System.Threading;

namespace ProjectOne
{
    /// <summary>
    /// Keeps step counts in Globals.game_achieves and queues newly completed ids for the map popup.
    /// Subclasses forward progress to an external service through publish_steps.
    /// </summary>
    public abstract class AchievementProviderBase
    {
        /// <summary>
        /// 0 means no sync is running. Any other value is the id currently being republished.
        /// </summary>
        int _syncronizing_id;
        /// <summary>The achievements earned and not yet shown by the popup, oldest first.</summary>
        Queue<int> earned_to_show = new Queue<int>();

        public abstract bool Connected { get; }
        public abstract void Connect();

        public abstract void UserConnect();
        public abstract void UserDisconnect();
        public abstract bool CanDisconnect { get; }

        public abstract void publish_steps(int achi_id, int steps, int max_steps);

        public abstract bool can_show_achievements { get; }
        public abstract void show_achievements();
        public int current_sync_id
        {
            get { return _syncronizing_id; }
        }
        public bool syncronizing
        {
            get
            {
                return _syncronizing_id != 0;
            }
        }

        /// <summary>
        /// Connect is virtual and runs here, before any derived constructor body, so it cannot rely
        /// on fields that derived class sets.
        /// </summary>
        public AchievementProviderBase()
        {
            Connect();
        }
        public void loginLogout()
        {
            if (Connected && CanDisconnect)
            {
                UserDisconnect();
            }
            else
            {
                UserConnect();
            }
        }

        /// <summary>
        /// The id is set before the task starts, so syncronizing already reads true when this
        /// method returns.
        /// </summary>
        public void syncronize()
        {
            _syncronizing_id = 1;
            var achi = Globals.game_achieves[1];
            if (achi == null)
                return;

            Task.Factory.StartNew(() => { syncOne(achi); });

        }

        /// <summary>
        /// Walks ids upward from achi until the next entry is null, recursing once per id. It
        /// pauses 500 ms after each republished id and 50 ms after each skipped one, then clears
        /// the sync id.
        /// </summary>
        void syncOne(AchievementData achi)
        {
            _syncronizing_id = achi.id;
            if (achi.steps > 0)
            {
                // override_checks forces the publish even though the stored steps are unchanged.
                // Because the old steps already equal the new ones, a finished achievement is not
                // queued for the popup again.
                set_steps(achi.id, achi.steps, true);
                Thread.Sleep(500);
            }
            else
                Thread.Sleep(50);
            AchievementData nexta = Globals.game_achieves[achi.id + 1];
            if (nexta != null)
            {
                syncOne(nexta);
                return;
            }
            _syncronizing_id = 0;
        }

        public void check_achi(AchievementContext context)
        {

            switch (context)
            {
                case AchievementContext.SkillLearnt:
                    {
                        //41x Achieves "Teach me Master!"
                        //42x Achieves "Rangers of Powers"
                        //43x Achieves "I love the power, it's so bad!"
                        //44x Achieves "I'm POWER"

                        int total = 0;
                        int learnt = 0;
                        // Counts, across the class learnings of actors 1 to 4, the skills whose
                        // unlock count is above 0. A skill that two classes learn is counted
                        // twice.
                        for (int i = 0; i < 4; i++)
                        {
                            var a = Globals.game_actors[i + 1];
                            var c = Globals.data_classes[a._class_id - 1];
                            foreach (var learn in c.learnings)
                            {
                                total++;
                                if (Globals.game_party.unlocks.skills[learn.skill_id - 1] > 0)
                                {
                                    learnt++;
                                }
                            }
                        }

                        // The same count goes to all four tiers. set_steps clamps it to each
                        // tier's steps_max, so a tier completes once learnt reaches its own max.
                        set_progress(41, learnt);
                        set_progress(42, learnt);
                        set_progress(43, learnt);
                        set_progress(44, learnt);
                        break;
                    }
                case AchievementContext.SidequestStateChanged:
                    {
                        // Completed sidequests counted by level. sq.level must be 1..3, or the
                        // index goes out of range.
                        int[] counts = new int[3];
                        foreach (var sq in Globals.game_sidequests)
                        {
                            if (sq.completed)
                            {
                                counts[sq.level - 1]++;
                            }
                        }
                        //13x Achieves "Free rewards!"
                        //14x Achieves "Sidequests are easy!"
                        //15x Achieves "Jimmy Sidequest!"

                        //16x Achieves "I'm on my way!"
                        //17x Achieves "I like Sidequests!"
                        //18x Achieves "Who's next!?!"

                        //19x Achieves "The Grinder!"
                        //20x Achieves "The Destroctor!"
                        //21x Achieves "I destroy EVERYTHING!"

                        set_progress(13, counts[0]);
                        set_progress(14, counts[0]);
                        set_progress(15, counts[0]);

                        set_progress(16, counts[1]);
                        set_progress(17, counts[1]);
                        set_progress(18, counts[1]);

                        set_progress(19, counts[2]);
                        set_progress(20, counts[2]);
                        set_progress(21, counts[2]);

                        break;
                    }
            }
        }
        public void unlock(int achi_id)
        {
            unlock(achi_id, false);
        }
        /// <summary>
        /// Treats the achievement as a single step. With override_checks true, it republishes even
        /// when the achievement is already complete.
        /// </summary>
        public void unlock(int achi_id, bool override_checks)
        {
            //1x  Achieves "You've found NOTHING!"
            //2x  Achieves "SylaVik thanks"
            //3x  Achieves "Heroes in Pants"
            //4x  Achieves "A link to another Game"

            //5x  Achieves "Judas Iscariot Super Star"
            //6x  Achieves "Super Doom & Bros"
            //7x  Achieves "JRPG"
            //8x  Achieves "Mandatory Castle"
            //9x  Achieves "Destiny & Doom"

            //10x Achieves "It's a Secret to Everybody"
            //11x Achieves "I know they were there!"
            //12x Achieves "I know EVERYTHING!"

            //22x Achieves "Warp zone!"

            //23x Achieves "Beat the Dragon!"
            //24x Achieves "Dragon's Balls"
            //25x Achieves "Dwarfs in Distress"
            //26x Achieves "Mellon!"

            //27x Achieves "Row Row your Boat"
            //28x Achieves "Big Blue"
            //29x Achieves "I believe I can fly"
            //30x Achieves "Dr. Insano, I presume"
            //31x Achieves "Where is Judas?"
            //32x Achieves "Judas' Revenge"
            //33x Achieves "Save the Princes, again!"
            //34x Achieves "Guardian of Power"
            //35x Achieves "Defeat'em All"
            //36x Achieves "Blue Ice"
            //37x Achieves "Yellow Spaghetti"
            //38x Achieves "Red Zodiac"
            //39x Achieves "Green Ninja"
            //40x Achieves "Pastafarian"


            set_steps(achi_id, 1, override_checks);
        }
        public virtual void set_progress(int achi_id, int steps)
        {
            set_steps(achi_id, steps, false);
        }
        /// <summary>
        /// Id 0 is ignored. Example: steps_max 5, stored 3, new 7 → clamped to 5, stored, published
        /// and queued. A second call with 7 finds 5 not below 5 and does nothing.
        /// </summary>
        public void set_steps(int achi_id, int steps, bool override_checks)
        {
            if (achi_id == 0)
                return;
            var max_steps = Globals.game_achieves[achi_id].steps_max;
            steps = Math.Min(max_steps, steps);
            var old_steps = Globals.game_achieves[achi_id].steps;
            if (override_checks || old_steps < steps)
            {
                Globals.game_achieves[achi_id].steps = steps;

                publish_steps(achi_id, steps, max_steps);
                // Queues only the transition to complete, so reaching max again never shows the
                // popup twice.
                if (steps == max_steps && old_steps < max_steps)
                {
                    earned_to_show.Enqueue(achi_id);
                }
            }
        }

        /// <summary>
        /// Updates the map's popup: when it is free, it shows the next achievement earned.
        /// </summary>
        internal void update_popup(Window_AchiMessage window)
        {
            // At most one queued achievement starts per call, and only while the window shows
            // nothing.
            if (window.timeTemp == 0 && earned_to_show.Count > 0)
            {
                int achi_id = earned_to_show.Dequeue();
                // one line that the window draws whole (no longer than Window_Help draws without scrolling)
                window.set_text(string.Format("{0}: {1}", Vocab.achi_earned, Vocab.achi[achi_id - 1]));
            }
            window.Update();
        }

        /// <summary>
        /// Clears only the local steps. Nothing is published.
        /// </summary>
        public virtual void reset_achievements()
        {
            foreach (var achi in Globals.game_achieves.Values)
            {
                achi.steps = 0;
            }
        }
    }
}
