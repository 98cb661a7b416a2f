/*
 * Runs the after-battle victory screen as four phases chosen by battle_state: 1 drains battle
 * experience into each member, 2 lets members spend level-up points on four stats, 3 pays out gold
 * and drop items and queues changed sidequests, and 4 animates the progress stars and rewards of
 * those sidequests. Update and Draw both switch on the same battle_state, so input and drawing
 * always refer to one phase. Setup must run before phases 1 to 3, because it supplies the exp, KO,
 * gold and item data, the member list and the experience bar layout. Each phase sets
 * readyForNextMode to true when it is done and holds blockingMessageWindowUpdate true while it is
 * counting, and phase 3 fills the lists that phase 4 reads.
 */
namespace ProjectOne
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using RPG;

    internal class Window_Victory : Window_Selectable
    {
        /// <summary>
        /// Starts true and is only ever set to true in this class; each phase sets it once its work
        /// has been confirmed.
        /// </summary>
        public bool readyForNextMode = true;
        /// <summary>
        /// Phase selector: 1 experience, 2 level-up, 3 gold and items, 4 sidequests; any other
        /// value makes Update and Draw do no more than the base window.
        /// </summary>
        public int battle_state;
        /// <summary>
        /// Stack of the stat rows (0 to 3) raised for the current level-up actor, so BACK undoes
        /// them in reverse order; it is replaced with an empty list each time a new actor is
        /// picked.
        /// </summary>
        private List<int> addedIndexes = new List<int>();
        /// <summary>
        /// Position in members of the actor being scanned for level-up points; it only moves
        /// forward.
        /// </summary>
        private int current_levelup_actor;
        /// <summary>
        /// Index of the sidequest being animated; it starts at -1 so the first advance makes it 0,
        /// and Draw_Sidequests draws entries 0 through this value.
        /// </summary>
        private int current_sdq = -1;

        /// <summary>
        /// True between sidequests; starting true makes the first sidequest update advance to entry
        /// 0 at once.
        /// </summary>
        private bool current_sdq_finished = true;
        /// <summary>
        /// While accept is held, turbo is on or a benchmark runs, each frame moves twice the normal
        /// amount of exp or gold.
        /// </summary>
        private bool doubleRate;
        private Microsoft.Xna.Framework.Color coverBarColor = new Microsoft.Xna.Framework.Color(0xff, 0xff, 0xff, 0xff);

        /// <summary>
        /// Per party index (0 to 3), the part of the full experience bar texture to draw, cropped
        /// to the share of the current level already earned.
        /// </summary>
        private Rectangle[] expBarSource = new Rectangle[4];

        private Texture2D expBarTex;
        private Texture2D expBarFullTex;
        private Vector2[] expBarPos = new Vector2[4];
        private Vector2[] expBarBackPos = new Vector2[4];
        private Texture2D levelBarTex;
        private Texture2D levelBarFullTex;
        /// <summary>
        /// Update count between star steps in phase 4; with current_frames counting from 4 down
        /// past 0, a step happens every fifth update.
        /// </summary>
        private int frames_to_advance = 4;
        private int current_frames = 4;
        /// <summary>
        /// Updates to pause before the next sidequest step; it also blocks the first entry for 20
        /// updates.
        /// </summary>
        private int sdq_wait = 20;
        /// <summary>
        /// Screen rectangle of one 22-pixel star; its X and Y are overwritten for each star drawn.
        /// </summary>
        private Rectangle starDest = new Rectangle(1, 1, 0x16, 0x16);
        /// <summary>
        /// Cell of the star sheet; cells sit 24 pixels apart, with rows chosen by sidequest level
        /// and columns by fill amount.
        /// </summary>
        private Rectangle starSource = new Rectangle(1, 1, 0x16, 0x16);
        private Texture2D starTex;
        private Rectangle[] backRects;
        private Rectangle[] frontRects;
        /// <summary>
        /// Seconds since the last exp transfer or phase start, assuming one Update per 1/60 s; it
        /// starts counting automatically after 3 s and ends the phase after 4 s.
        /// </summary>
        private float exp_timer;
        private float sdq_timer;
        /// <summary>
        /// Vertical scroll in pixels of the sidequest list, increased when the newest entry would
        /// pass the window bottom.
        /// </summary>
        private int yoff = 0;

        /// <summary>
        /// Sidequests whose state rose in this battle; the two int lists below are kept parallel to
        /// it, entry by entry.
        /// </summary>
        public List<Game_Sidequest> sidequests_to_show = new List<Game_Sidequest>();
        /// <summary>
        /// Displayed progress on a 0 to 50 scale (10 per star), raised step by step toward the real
        /// value.
        /// </summary>
        private List<int> sidequest_slow_state = new List<int>();
        /// <summary>
        /// Target progress on the same 0 to 50 scale, computed once as state times 50.
        /// </summary>
        private List<int> sidequest_real_state = new List<int>();
        /// <summary>
        /// Latches true once accept, turbo or benchmark is seen, speeding up scrolling, waits and
        /// star filling for the rest of the phase.
        /// </summary>
        private bool sdq_show_fast = false;
        /// <summary>
        /// Exp still to hand out, indexed by actor index and drained in place during phase 1.
        /// </summary>
        private int[] exp;
        private int[] startExp;
        /// <summary>
        /// Per actor index KO value; Draw_Exp shows 100 minus it whenever it is below 100.
        /// </summary>
        private int[] koPercent;
        private int gold;
        private int startGold;
        private List<RPG.BaseItem> items;
        private Window_VictoryMessage victorymessage_window;

        /// <summary>
        /// Seconds since the last gold transfer; after 2 s the gold count starts by itself.
        /// </summary>
        private float golz_timer;

        private bool gaining_exp;
        private bool gaining_gold;
        private List<Game_Actor> members;
        private List<Game_Actor> existing_members;

        /// <summary>
        /// Actor currently spending level-up points; null between actors, which makes
        /// Update_LevelUp look for the next one.
        /// </summary>
        private Game_Actor actor;
        /// <summary>
        /// True while exp or gold is counting and until a level-up actor is confirmed.
        /// </summary>
        public bool blockingMessageWindowUpdate;

        /// <summary>
        /// initialize has to run before the textures load, because it sets the window rectangle
        /// that Setup and the draw methods read.
        /// </summary>
        public Window_Victory(Window_VictoryMessage victorymessage_window)
        {
            this.victorymessage_window = victorymessage_window;
            this.initialize(0, 0);

            this.expBarTex = Cache.System("ExperienceBar");
            this.expBarFullTex = Cache.System("ExperienceBarFull");
            this.levelBarTex = Cache.System("LevelUpBar");
            this.levelBarFullTex = Cache.System("LevelUpFill");
            this.starTex = Cache.System("Stars");
            this.exp_timer = 0;
            this.golz_timer = 0;
        }

        /// <summary>
        /// Any shown sidequest means sidequest state changed, so achievements are checked once
        /// before the textures are released.
        /// </summary>
        public override void Dispose()
        {
            if (this.sidequests_to_show.Count > 0)
            {
                Globals.AchiProvider.check_achi(AchievementContext.SidequestStateChanged);
            }

            this.expBarTex = null;
            this.expBarFullTex = null;
            this.levelBarTex = null;
            this.levelBarFullTex = null;
            this.starTex = null;

            base.Dispose();
        }

        /// <summary>
        /// Fixed 544 by 240 window; it starts inactive with index -1, so no stat row is selected
        /// until the level-up phase sets 0.
        /// </summary>
        public void initialize(int x, int y)
        {
            base.initialize(new Rectangle(x, y, 544, 240));
            this.refresh();
            this.active = false;
            this.index = -1;
        }

        /// <summary>
        /// exp is kept by reference, so the caller's array is drained as well; startExp is a copy,
        /// because the per-frame transfer amount is based on the original totals.
        /// </summary>
        internal void Setup(int[] exp, int[] koPercent, int gold, List<RPG.BaseItem> drop_items)
        {
            this.exp = exp;
            this.startExp = new int[exp.Length];
            for (int i = 0; i < exp.Length; i++)
            {
                this.startExp[i] = exp[i];
            }

            this.koPercent = koPercent;
            this.startGold = gold;
            this.gold = gold;
            this.items = drop_items;

            // Each member's bar slot is addressed by member.index, so the arrays of four hold
            // indexes 0 to 3 only.
            this.members = new List<Game_Actor>();

            var existing = Globals.game_party.members();
            foreach (Game_Actor member in existing)
            {
                this.members.Add(member);
                int i = member.index;
                // Two members per row: indexes 0 and 1 use the first row, 2 and 3 the second, each
                // row 96 + WLH tall.
                int y = i / 2 * (96 + WLH) + WLH / 2;
                this.expBarSource[i] = new Rectangle(1, 0, 133, 8);
                // Fill width is the share of the current level earned: with exp_list[level] 100,
                // exp_list[level+1] 200, exp 150 and a 133-pixel texture, 50 * 133 / 100 gives 66
                // pixels.
                this.expBarSource[i].Width = (member.exp - member.exp_list[member.level]) * this.expBarFullTex.Width / (member.exp_list[member.level + 1] - member.exp_list[member.level]);
                // For even indexes (index + 1) % 2 is 1, which moves the bar one bar width plus 3
                // WLH left of the odd-index position just right of center; the bar's bottom sits
                // at y + 92.
                this.expBarPos[i] = new Vector2(this.rectangle.Width / 2 - (member.index + 1) % 2 * (this.expBarFullTex.Width + 3 * WLH) + 3 * WLH / 2 + 1, y + 92 - this.expBarTex.Height);
                // The background frame is drawn 2 pixels left and 1 up of the fill so it borders
                // it.
                this.expBarBackPos[i] = new Vector2(this.expBarPos[i].X - 2, this.expBarPos[i].Y - 1);
            }

            this.existing_members = new List<Game_Actor>();
            existing = Globals.game_party.members();
            foreach (Game_Actor member in existing)
            {
                this.existing_members.Add(member);
            }
        }

        public void refresh()
        {
            // Four selectable rows, one per raisable stat.
            this.item_max = 4;
        }

        /// <summary>
        /// Left empty because draw_parameters sets the cursor rectangle itself while drawing the
        /// stat rows.
        /// </summary>
        public override void update_cursor()
        {
        }

        public override void Update()
        {
            base.Update();
            switch (this.battle_state)
            {
                case 1:
                    // The cursor is shown only in the level-up phase, where a stat row is
                    // selected.
                    this.hideCursor = true;
                    this.Update_Exp();
                    break;

                case 2:
                    this.hideCursor = false;
                    this.Update_LevelUp();
                    break;

                case 3:
                    this.hideCursor = true;
                    this.Update_Items();
                    break;

                case 4:
                    this.hideCursor = true;
                    this.Update_Sidequests();
                    break;
            }
        }

        private void Update_Items()
        {
            // Counts seconds at 60 updates per second; it is reset on each transfer, so the
            // 2-second auto start and idle time are measured from the last payout.
            golz_timer += 1 / 60f;
            bool startedGaining = false;
            if (Globals.Input.click(Command.ACCEPT) ||
                Globals.Input.delayedAccept || Globals.Input.turbo || ApplicationUtilities.isBenchmarkRunning || this.golz_timer > 2f)
            {
                if (!this.gaining_gold)
                {
                    this.gaining_gold = true;
                    Globals.Sound.play_BGS("Audio/BGS/exp", 90, 0);
                    blockingMessageWindowUpdate = true;
                    startedGaining = true;
                }
            }

            // On the frame counting starts, doubleRate keeps its previous value, so the accept
            // press that started it does not double the first step.
            if (!startedGaining)
            {
                if (Globals.Input.hold(Command.ACCEPT) || Globals.Input.turbo || ApplicationUtilities.isBenchmarkRunning)
                {
                    this.doubleRate = true;
                }
                else
                {
                    this.doubleRate = false;
                }
            }

            if (this.gaining_gold)
            {
                if (this.gold > 0)
                {
                    // The step is one hundredth of the original gold plus one, doubled while fast:
                    // 250 gold gives 3 a frame (6 fast), so it takes 84 frames; Math.Min stops the
                    // last step from paying more than remains.
                    int g = Math.Min(this.gold, (this.startGold / 100 + 1) * (this.doubleRate ? 2 : 1));
                    Globals.game_party.gain_gold(g);
                    this.gold -= g;
                    this.golz_timer = 0;
                }
                else
                {
                    // Once gold reaches zero the counting sound stops, and the items, unlocks and
                    // sidequest checks wait for a confirm.
                    Globals.Sound.stop_BGS();
                    if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept || Globals.Input.turbo || ApplicationUtilities.isBenchmarkRunning)
                    {
                        // Each drop entry gives one copy and counts once in items_obtained, so
                        // duplicate drops appear as separate entries.
                        foreach (var item in items)
                        {
                            Globals.game_party.gain_item(item, 1);
                            Globals.game_party.stats.items_obtained++;
                        }

                        // update unlocks
                        foreach (var enemy in Globals.game_troop.troop.members)
                        {
                            // enemy_id is 1-based while the unlock and data arrays are 0-based,
                            // hence the - 1.
                            Globals.game_party.unlocks.enemies[enemy.enemy_id - 1]++;
                            Globals.game_party.unlocks.add_kills(Globals.data_enemies[enemy.enemy_id - 1].name);
                            foreach (var tag in Globals.data_enemies[enemy.enemy_id - 1].tags)
                            {
                                Globals.game_party.unlocks.add_kills(tag);
                            }
                        }

                        // The state is refreshed first so that it can be compared against
                        // old_sidequest_state below.
                        Globals.game_party.update_sidequest_state();

                        for (int i = 0; i < Globals.game_party.sidequest_state.Count; i++)
                        {
                            // A quest is queued when its state rose, or when it is at 1 without
                            // being marked completed.
                            if (Globals.game_party.sidequest_state[i] > Globals.game_party.old_sidequest_state[i] ||
                                (Globals.game_party.sidequest_state[i] == 1f && !Globals.game_sidequests[i].completed))
                            {
                                // completed sidequests with an status that is not 1 will show if we sweep a board first
                                // then complete the sidequest: the state becomes less than 1 but the quest wasn't previously
                                // completed thus we need the quest_to_show to not be empty to update
                                if (Globals.game_sidequests[i].isEnabled)
                                {
                                    this.sidequests_to_show.Add(Globals.game_sidequests[i]);
                                    // The 0 to 1 state is scaled to 0 to 50 for the star
                                    // animation: 0.6 becomes 30, which is three full stars.
                                    this.sidequest_real_state.Add((int)(Globals.game_party.sidequest_state[i] * 50f));
                                    this.sidequest_slow_state.Add(0);
                                }
                            }
                        }

                        // Items and unlocks are granted in this same confirming frame, so the next
                        // phase starts with everything already applied.
                        this.readyForNextMode = true;
                        this.gaining_gold = false;
                        blockingMessageWindowUpdate = false;
                    }
                }
            }
        }


        private void Update_LevelUp()
        {
            // With no actor chosen, skip every member with no points left; if none remains the
            // phase ends.
            if (this.actor == null)
            {
                // The bound is the party actor count while members is indexed, so both lists are
                // expected to have the same length.
                while (this.current_levelup_actor < Globals.game_party.actors.Count && this.members[this.current_levelup_actor].levelup_points <= 0)
                {
                    this.current_levelup_actor++;
                }

                if (this.current_levelup_actor < Globals.game_party.actors.Count && this.members[this.current_levelup_actor].levelup_points > 0)
                {
                    this.actor = this.members[this.current_levelup_actor];
                    // Bars are rebuilt for the new actor, and the undo stack is cleared so BACK
                    // cannot reach the previous actor's choices.
                    this.updateRects();
                    this.addedIndexes = new List<int>();
                }
                else
                {
                    this.readyForNextMode = true;
                    
                }
            }
            else
            {
                if (this.actor.levelup_points > 0)
                {
                    this.victorymessage_window.actor = this.actor;
                    // The message window shows this actor's own level-up line, looked up by its
                    // 1-based actor_id.
                    this.victorymessage_window.text = Vocab.VictoryLevel[this.actor.actor_id - 1];
                    this.active = true;
                    if (this.index < 0)
                    {
                        this.index = 0;
                    }

                    if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept || ApplicationUtilities.isBenchmarkRunning)
                    {
                        // Read the selected stat first so that the cap check uses its current
                        // value.
                        int stat_value=0;
                        switch (this.index)
                        {
                            case 0:
                                stat_value = actor.atk;
                                break;

                            case 1:
                                stat_value = actor.spi;
                                break;

                            case 2:
                                stat_value = actor.def;
                                break;

                            case 3:
                                stat_value = actor.agi;
                                break;
                        }
                        // Stats at 78 or above are refused with a buzzer unless the actor has
                        // all_78 set.
                        if (stat_value >= 78 && !actor.all_78)
                        {
                            Globals.Sound.play_buzzer();
                        }
                        else
                        {
                            switch (this.index)
                            {
                                case 0:
                                    this.actor.atk += 1;
                                    break;

                                case 1:
                                    this.actor.spi += 1;
                                    break;

                                case 2:
                                    this.actor.def += 1;
                                    break;

                                case 3:
                                    this.actor.agi += 1;
                                    break;
                            }
                            // Bar widths depend on the stats, so they are rebuilt before the index
                            // is pushed for undo.
                            this.updateRects();
                            this.addedIndexes.Add(this.index);

                            // HP and MP are raised to the cached maximums if below them, and
                            // higher values are left as they are: HP 90 with a cached max of 100
                            // becomes 100.
                            this.actor.hp = Math.Max(this.actor.hp, this.actor.cached_maxhp);
                            this.actor.mp = Math.Max(this.actor.mp, this.actor.cached_maxmp);
                            this.actor.levelup_points--;
                            Globals.Sound.play_decision();
                        }
                    }
                    else if (Globals.Input.click(Command.BACK))
                    {
                        // BACK pops the last raised row, lowers that stat and refunds the point;
                        // with nothing to undo it buzzes.
                        if (this.addedIndexes.Count > 0)
                        {
                            int rem = this.addedIndexes.pop();
                            switch (rem)
                            {
                                case 0:
                                    this.actor.atk -= 1;
                                    break;

                                case 1:
                                    this.actor.spi -= 1;
                                    break;

                                case 2:
                                    this.actor.def -= 1;
                                    break;

                                case 3:
                                    this.actor.agi -= 1;
                                    break;
                            }
                            this.updateRects();
                            this.actor.levelup_points++;
                            Globals.Sound.play_decision();
                        }
                        else
                        {
                            Globals.Sound.play_buzzer();
                        }
                    }
                }
                else
                {
                    // With every point spent the window goes inactive, which gives the cursor zero
                    // width in draw_parameters until confirm or undo.
                    this.active = false;
                    if (Globals.Input.click(Command.ACCEPT) || Globals.Input.delayedAccept || ApplicationUtilities.isBenchmarkRunning)
                    {
                        // Clearing actor sends the next Update back to the scan, which moves past
                        // this member because its points are now 0.
                        this.actor = null;
                        blockingMessageWindowUpdate = false;
                    }
                    else if (Globals.Input.click(Command.BACK))
                    {
                        if (this.addedIndexes.Count > 0)
                        {
                            int rem = this.addedIndexes.pop();
                            switch (rem)
                            {
                                case 0:
                                    this.actor.atk -= 1;
                                    break;

                                case 1:
                                    this.actor.spi -= 1;
                                    break;

                                case 2:
                                    this.actor.def -= 1;
                                    break;

                                case 3:
                                    this.actor.agi -= 1;
                                    break;
                            }
                            this.updateRects();
                            this.actor.levelup_points++;
                            Globals.Sound.play_decision();
                            // Undoing a point after all were spent makes the window active again,
                            // so the player can choose anew.
                            this.active = true;
                        }
                        else
                        {
                            Globals.Sound.play_buzzer();
                        }
                    }
                }
            }
        }

        private void updateRects()
        {
            // Order matches the cursor rows: 0 atk, 1 spi, 2 def, 3 agi.
            int[] stats = new int[4] { this.actor.atk, this.actor.spi, this.actor.def, this.actor.agi };
            // If any stat is above 54 all four bars switch to the second scale, stored in the
            // lower half of each texture.
            bool longs = stats.Max() > 54;
            this.backRects = new Rectangle[4];
            this.frontRects = new Rectangle[4];
            for (int i = 0; i < 4; i++)
            {
                // The back texture holds two strips: the top half for the normal scale and the
                // bottom half for the long one.
                var srcy = longs ? (this.levelBarTex.Height / 2) : 0;
                this.backRects[i] = new Rectangle(0, srcy, calcBarBackWidth(stats[i], longs), this.levelBarTex.Height / 2);
                srcy = longs ? (this.levelBarFullTex.Height / 8 * 4) : 0;
                // The fill texture holds eight strips: rows 0 to 3 are the four stats on the
                // normal scale and rows 4 to 7 the same on the long scale.
                this.frontRects[i] = new Rectangle(0, (i * this.levelBarFullTex.Height / 8) + srcy, calcBarWidth(stats[i], longs), levelBarFullTex.Height / 8);
            }
        }

        private void Update_Exp()
        {
            // Works like Update_Items: automatic start after 3 seconds, doubleRate left unchanged
            // on the starting frame.
            exp_timer += 1 / 60f;
            bool startedGaining = false;
            if (Globals.Input.click(Command.ACCEPT) ||
                Globals.Input.delayedAccept || Globals.Input.turbo || ApplicationUtilities.isBenchmarkRunning || exp_timer > 3f)
            {
                if (!this.gaining_exp)
                {
                    this.gaining_exp = true;
                    Globals.Sound.play_BGS("Audio/BGS/exp", 90, 0);
                    blockingMessageWindowUpdate = true;
                    startedGaining = true;
                }
            }

            if (!startedGaining)
            {
                if (Globals.Input.hold(Command.ACCEPT) || Globals.Input.turbo || ApplicationUtilities.isBenchmarkRunning)
                {
                    this.doubleRate = true;
                }
                else
                {
                    this.doubleRate = false;
                }
            }

            if (this.gaining_exp)
            {
                short stopCounter = 0;
                int g;
                foreach (Game_Actor a in members)
                {
                    if (exp[a.index] > 0)
                    {
                        // Each member drains its own pool by one hundredth of its starting exp
                        // plus one: 430 exp moves 5 a frame (10 fast); Math.Min keeps the last
                        // step from overshooting.
                        g = Math.Min(exp[a.index], (startExp[a.index] / 100 + 1) * (doubleRate ? 2 : 1));
                        exp[a.index] -= g;
                        a.gain_exp(g, false);
                        exp_timer = 0;
                    }
                    else
                    {
                        // stopCounter counts members with nothing left; the phase can only end
                        // when it equals the party actor count.
                        stopCounter++;
                    }
                }
                if (stopCounter == Globals.game_party.actors.Count)
                {
                    Globals.Sound.stop_BGS();
                    // exp_timer is reset only by transfers, so once all exp is paid the phase ends
                    // after 4 idle seconds even without input.
                    if (Globals.Input.click(Command.ACCEPT) ||
                        Globals.Input.delayedAccept || Globals.Input.turbo || ApplicationUtilities.isBenchmarkRunning || exp_timer > 4f)
                    {
                        this.readyForNextMode = true;
                        this.gaining_exp = false;
                        blockingMessageWindowUpdate = false;
                        Globals.game_message.Clear();
                    }
                }
            }
        }

        private void Update_Sidequests()
        {
            // Once any accept, turbo or benchmark is seen, fast mode stays on for every remaining
            // quest.
            this.sdq_show_fast = this.sdq_show_fast ? true :
                                        (Globals.Input.click(Command.ACCEPT) ||
                                        Globals.Input.turbo || ApplicationUtilities.isBenchmarkRunning);
            this.sdq_timer += 1 / 60f;

            // Each entry is 60 pixels tall; when the newest entry's bottom passes the window
            // height, scroll 6 pixels a frame (12 fast): with a height of 240 and entry 4 shown,
            // 300 - yoff must fall to 240, so yoff stops at 60 or more.
            if ((this.current_sdq + 1) * 60 - this.yoff > this.rectangle.Height)
            {
                this.yoff += this.sdq_show_fast ? 12 : 6;
            }

            // During a wait nothing else advances; scrolling above still runs, and fast mode
            // drains the wait four times quicker.
            if (this.sdq_wait > 0)
            {
                this.sdq_wait -= this.sdq_show_fast ? 4 : 1;
                return;
            }

            if (this.current_sdq_finished)
            {
                // With an empty list current_sdq is -1, which equals Count - 1, so the phase goes
                // straight to waiting for a confirm.
                if (this.current_sdq >= this.sidequests_to_show.Count - 1)
                {
                    Globals.Sound.stop_BGS();
                    if (Globals.Input.click(Command.ACCEPT) ||
                        Globals.Input.delayedAccept || Globals.Input.turbo || ApplicationUtilities.isBenchmarkRunning)
                    {
                        this.readyForNextMode = true;
                        blockingMessageWindowUpdate = false;
                        Globals.game_message.Clear();
                        // The state is refreshed after the display, once the confirm has been
                        // received.
                        Globals.game_party.update_sidequest_state();
                    }
                }
                else
                {
                    this.current_sdq++;
                    Globals.Sound.play_SE("Audio/SE/Earth6", 90, 0);
                    this.current_sdq_finished = false;
                    this.sdq_wait = 20;
                }
            }
            else
            {
                // current_frames starts at 4 and fires when it drops below 0, so a step happens
                // every fifth update, or every update in fast mode where it is reset to 0.
                this.current_frames--;
                if (this.current_frames < 0)
                {
                    if (this.sidequest_real_state[this.current_sdq] > this.sidequest_slow_state[this.current_sdq])
                    {
                        // The counting sound starts only on the first step from 0, so a refill
                        // does not restart it.
                        if (sidequest_slow_state[current_sdq] == 0)
                        {
                            Globals.Sound.play_BGS("Audio/BGS/exp", 90, 0);
                        }
                        // Displayed progress climbs 1 unit a step (4 fast), capped at the real
                        // value: a real value of 30 takes 30 steps of 5 updates, or 150 updates.
                        this.sidequest_slow_state[this.current_sdq] = Math.Min(this.sidequest_real_state[this.current_sdq], this.sidequest_slow_state[this.current_sdq] + (this.sdq_show_fast ? 4 : 1));
                    }
                    else
                    {
                        // Reaching 50, a full five stars, grants the rewards and records the quest
                        // level, then pauses 60 updates; partial progress pauses only 10.
                        if (this.sidequest_real_state[this.current_sdq] >= 50)
                        {
                            Globals.Sound.play_SE("Audio/SE/Reward", 90, 100);
                            Globals.game_party.gain_rewards(this.sidequests_to_show[this.current_sdq].rewards);
                            Globals.game_party.unlocks.complete_quest_level(this.sidequests_to_show[this.current_sdq]);
                            this.sdq_wait = 60;
                        }
                        else
                        {
                            this.sdq_wait = 10;
                        }

                        this.current_sdq_finished = true;
                        Globals.Sound.stop_BGS();
                    }
                    // The countdown restarts after every step, so the fast-mode choice is re-read
                    // each time.
                    this.current_frames = this.sdq_show_fast ? 0 : this.frames_to_advance;
                }
            }
        }

        public override void Draw()
        {
            // Drawing switches on the same battle_state values as Update.
            base.Draw();
            switch (this.battle_state)
            {
                case 1:
                    this.Draw_Exp();
                    break;

                case 2:
                    this.Draw_LevelUp();
                    break;

                case 3:
                    this.Draw_Items();
                    break;

                case 4:
                    this.Draw_Sidequests();
                    break;
            }
        }

        private void Draw_Exp()
        {
            Vector2 origin = new Vector2(this.rectangle.X, this.rectangle.Y);
            int x, y;
            foreach (Game_Actor member in this.members)
            {
                int i = member.index;
                // Left-column members (even index) start at WLH/2; right-column members sit 416 +
                // WLH further right.
                x = i % 2 * (416 + WLH / 2) + WLH / 2;
                y = i / 2 * (96 + WLH) + WLH / 2;
                this.draw_actor_face(member.actor, x, y, 92, i % 2 == 1);

                // Alignment argument 2 is passed for the right column and 0 for the left.
                int f = i % 2 > 0 ? 2 : 0;
                // Recomputed every frame because gain_exp changes exp and can change level, which
                // shifts both ends of the range.
                this.expBarSource[i].Width = (member.exp - member.exp_list[member.level]) * this.expBarFullTex.Width / (member.exp_list[member.level + 1] - member.exp_list[member.level]);
                Globals.SpriteBatch.Draw(this.expBarTex, this.expBarBackPos[i] + origin, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
                Globals.SpriteBatch.Draw(this.expBarFullTex, this.expBarPos[i] + origin, this.expBarSource[i], Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.85f);
                // Three lines are stacked above the bar: remaining exp 3 WLH up (only while some
                // is left), next level 2 WLH up, and the KO value 1 WLH up.
                this.draw_text_now((int)this.expBarBackPos[i].X, (int)this.expBarBackPos[i].Y - 2 * WLH, this.expBarTex.Width, 24, string.Format(Vocab.victory_next, member.level + 1), f);
                if (this.exp[i] > 0)
                {
                    this.draw_text_now((int)this.expBarBackPos[i].X, (int)this.expBarBackPos[i].Y - 3 * WLH, this.expBarTex.Width, 24, string.Format(Vocab.victory_exp, this.exp[i]), f);
                }
                if (this.koPercent[member.index] < 100)
                {
                    this.draw_text_now((int)this.expBarBackPos[i].X, (int)this.expBarBackPos[i].Y - WLH, this.expBarTex.Width, 24, string.Format(Vocab.victory_ko, 100 - this.koPercent[i]), f);
                }
            }
        }

        private void Draw_Items()
        {
            // Shows the gold still to be paid next to the party's current total, so the two
            // numbers move in opposite directions as it counts.
            this.draw_text_now(WLH, WLH, 496, 24, string.Format(Vocab.some_gold_found, this.gold, Vocab.gold), 1);
            this.draw_text_now(WLH, 2 * WLH, 496, 24, string.Format(Vocab.gold_owned, Globals.game_party.gold, Vocab.gold), 1);

            int y = 3 * WLH + 12;
            int x = 2 * WLH;
            // Items are laid out in columns of three: up to 3 items use one column starting at
            // 165, 4 to 6 use two starting at 83, and more start at 5.
            int cX = 5 + (this.items.Count > 3 ? (this.items.Count > 6 ? 0 : 78) : 160);
            if (this.items.Count == 0)
            {
                this.draw_text_now(WLH, y, 496, 24, Vocab.no_item_found, 1);
            }
            else
            {
                this.draw_text_now(WLH, y, 496, 24, Vocab.some_item_found, 1);
                y += WLH;
                int i = 0;
                foreach (RPG.BaseItem item in this.items)
                {
                    // Columns are 164 pixels apart and rows 36 starting at 120: item 4 sits in
                    // column 1, row 1, at x 247 and y 156 in the two-column case.
                    x = i / 3 * 164 + cX;
                    y = i % 3 * 36 + 120;
                    this.draw_item_name(item, x, y, true, 1);

                    i++;
                }
            }
        }

        private void Draw_LevelUp()
        {
            base.Draw();
            // Nothing is drawn until Update_LevelUp has picked an actor and built its bar
            // rectangles, which draw_parameters needs.
            if (this.actor != null)
            {
                this.fontColor = this.normal_color();
                this.draw_text_now(12 + WLH / 2, WLH / 2, 108, WLH, this.actor.loc_name, 0);
                this.draw_parameters(WLH, WLH / 2);
            }
        }

        private void Draw_Sidequests()
        {
            this.draw_text_now(WLH / 2, WLH / 2, this.rectangle.Width - WLH, 24, Vocab.op_side_quests, 1);
            // Only entries up to the one being animated are drawn, so quests appear one by one.
            for (int i = 0; i <= this.current_sdq; i++)
            {
                int x = WLH / 2;
                // Rows are 60 pixels apart from 48 and shifted up by yoff.
                int y = i * 60 - this.yoff + 48;
                this.draw_text_now(x, y, this.rectangle.Width - WLH, 24, this.sidequests_to_show[i].description_loc, 1);
                x = (this.rectangle.Width - 140) / 2;
                // SpriteBatch takes screen coordinates, so the window and contents offsets are
                // added here, unlike draw_text_now which takes window-relative positions.
                this.starDest.Y = this.rectangle.Y + this.contents_y + y + 24 + 1;
                this.starSource.X = 241;
                // The sheet row is chosen by quest level, starting at 1 for level 1.
                this.starSource.Y = 24 * (this.sidequests_to_show[i].level - 1) + 1;

                // A completed entry (50) shows its rewards in place of the stars.
                if (this.sidequest_slow_state[i] == 50)
                {
                    this.starSource.X = 217;
                    this.draw_rewards(this.sidequests_to_show[i].rewards, this.rectangle.X + this.contents_x, y + this.rectangle.Y + this.contents_y + 24, this.rectangle.Width);
                }
                else
                {
                    int j = 0;
                    // Five base-layer stars from the cell at x 241 are drawn first at depth 0.9,
                    // and filled stars are drawn over them at 0.95.
                    for (; j < 5; j++)
                    {
                        this.starDest.X = this.rectangle.X + this.contents_x + j * 28 + x + 1;
                        Globals.SpriteBatch.Draw(this.starTex, this.starDest, this.starSource, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.9f);
                    }

                    this.starSource.X = 217;
                    // Each 10 units is one full star from the cell at x 217: 27 gives two full
                    // stars.
                    int numberFull = this.sidequest_slow_state[i] / 10;
                    j = 0;
                    for (; j < numberFull; j++)
                    {
                        this.starDest.X = this.rectangle.X + this.contents_x + j * 28 + x + 1;
                        Globals.SpriteBatch.Draw(this.starTex, this.starDest, this.starSource, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.95f);
                    }

                    int remainder = this.sidequest_slow_state[i] % 10;
                    if (remainder > 0)
                    {
                        this.starDest.X = this.rectangle.X + this.contents_x + j * 28 + x + 1;
                        // A partial star uses one of nine cells 24 pixels apart chosen by the
                        // remainder: 27 leaves 7, which uses the cell at x 145 in the third slot.
                        this.starSource.X = (remainder - 1) * 24 + 1;
                        Globals.SpriteBatch.Draw(this.starTex, this.starDest, this.starSource, Color.White, 0, Vector2.Zero, SpriteEffects.None, 0.95f);
                    }
                }
            }
        }

        /// <summary>
        /// Measures the row first, then draws it centered in width; it takes screen coordinates and
        /// returns the measured width.
        /// </summary>
        private int draw_rewards(List<Sidequest_Reward> list, int x, int y, int width)
        {
            int totalWidth = 0;
            int i = 0;
            string s;
            foreach (var item in list)
            {
                // Positive counts get a plus sign, and each item after the first gets a leading
                // space.
                s = (i == 0 ? "" : " ") + (item.count > 0 ? " +" : " ") + item.count + " ";
                // 28 pixels per entry for the icon, matching the 2 + 26 the drawing pass advances.
                totalWidth += (int)Globals.Fonts[0].MeasureString(s).X + 28;
                i++;
            }

            x += (width - totalWidth) / 2;
            i = 0;
            foreach (var item in list)
            {
                s = (i == 0 ? "" : " ") + (item.count > 0 ? " +" : " ") + item.count + " ";
                // The screen position is turned back into window-relative coordinates for
                // draw_text_now and draw_icon.
                this.draw_text_now(x - this.rectangle.X, y - this.rectangle.Y, 64, WLH, s);
                x += (int)Globals.Fonts[0].MeasureString(s).X + 2;

                this.draw_icon(item.icon_id, x - this.rectangle.X, y - this.rectangle.Y);
                x += 26;
                i++;
            }
            return totalWidth;
        }

        /// <summary>
        /// HP, MP, CP and state are drawn in four rows, one WLH apart, below y.
        /// </summary>
        public void draw_basic_info(int x, int y)
        {
            this.draw_actor_hp(actor, x, y + WLH);
            this.draw_actor_mp(actor, x, y + WLH * 2);
            this.draw_actor_cp(actor, x, y + WLH * 3);
            this.draw_actor_state(actor, x, y + WLH * 4);
        }

        public void draw_parameters(int x, int y)
        {
            // h1d (12) lifts labels above each bar, delta (48) is the row pitch, and h2 positions
            // the two extra parameter columns.
            int h1 = 16, h2 = 312, h1d = 3 * h1 / 4, delta = 3 * h1;
            if (this.actor.levelup_points > 0)
            {
                this.draw_text_now(x + 128, y, 128, WLH, Vocab.levelup_points, 0);
                this.fontColor = this.actor.levelup_points > 0 ? this.power_up_color : this.normal_color();
                this.draw_text_now(x + 146, y, 128, WLH, this.actor.levelup_points.ToString(), 2);
            }
            // Parameter 12 is drawn near the right edge with a value computed from the selected
            // row index, so it follows the cursor.
            this.draw_actor_parameter(this.actor, this.rectangle.Width - 188, y, 12, (int)this.actor.CP_CALC_DELTA_PLUS1(this.index), Window.normalFontColor);
            // A zero width hides the cursor once all points are spent and the window is inactive.
            this.cursor_Width = this.active ? 96 + WLH : 0;
            this.cursor_Height = WLH;
            int selected = 0;
            // Rows start delta - 8 below y and then step by delta; each row puts the cursor on
            // itself only when it is the selected and active one.
            y += delta - 8;
            if (this.index == 0 && this.active)
            {
                this.cursor_X = x - 4;
                this.cursor_Y = y - h1d;
                selected = 1;
            }
            // Row r shows stat r plus parameters 4 + 2r and 5 + 2r, all in that stat's color; the
            // bars use backRects[r] and frontRects[r].
            this.draw_actor_parameter(this.actor, x, y - h1d, 0, selected, Window_Base.statColor[0]);
            this.draw_actor_parameter(this.actor, x + h2 - 128, y - h1d, 4, selected, Window_Base.statColor[0]);
            this.draw_actor_parameter(this.actor, x + h2 + 64, y - h1d, 5, selected, Window_Base.statColor[0]);
            // The back bar is drawn at depth 0.8 and the fill 1 pixel in at 0.85, so the fill
            // shows on top.
            Globals.SpriteBatch.Draw(this.levelBarTex, new Vector2(x + this.rectangle.X, y + this.rectangle.Y + 12), this.backRects[0], this.coverBarColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
            Globals.SpriteBatch.Draw(this.levelBarFullTex, new Vector2(x + this.rectangle.X + 1, y + this.rectangle.Y + 13), this.frontRects[0], Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.85f);
            y += delta;
            selected = 0;
            if (this.index == 1 && this.active)
            {
                this.cursor_X = x - 4;
                this.cursor_Y = y - h1d;
                selected = 1;
            }
            this.draw_actor_parameter(this.actor, x, y - h1d, 1, selected, Window_Base.statColor[1]);
            this.draw_actor_parameter(this.actor, x + h2 - 128, y - h1d, 6, selected, Window_Base.statColor[1]);
            this.draw_actor_parameter(this.actor, x + h2 + 64, y - h1d, 7, selected, Window_Base.statColor[1]);
            Globals.SpriteBatch.Draw(this.levelBarTex, new Vector2(x + this.rectangle.X, y + this.rectangle.Y + 12), this.backRects[1], this.coverBarColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
            Globals.SpriteBatch.Draw(this.levelBarFullTex, new Vector2(x + this.rectangle.X + 1, y + this.rectangle.Y + 13), this.frontRects[1], Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.85f);
            y += delta;
            selected = 0;
            if (this.index == 2 && this.active)
            {
                this.cursor_X = x - 4;
                this.cursor_Y = y - h1d;
                selected = 1;
            }
            this.draw_actor_parameter(this.actor, x, y - h1d, 2, selected, Window_Base.statColor[2]);
            this.draw_actor_parameter(this.actor, x + h2 - 128, y - h1d, 8, selected, Window_Base.statColor[2]);
            this.draw_actor_parameter(this.actor, x + h2 + 64, y - h1d, 9, selected, Window_Base.statColor[2]);
            Globals.SpriteBatch.Draw(this.levelBarTex, new Vector2(x + this.rectangle.X, y + this.rectangle.Y + 12), this.backRects[2], this.coverBarColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
            Globals.SpriteBatch.Draw(this.levelBarFullTex, new Vector2(x + this.rectangle.X + 1, y + this.rectangle.Y + 13), this.frontRects[2], Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.85f);
            y += delta;
            selected = 0;
            if (this.index == 3 && this.active)
            {
                this.cursor_X = x - 4;
                this.cursor_Y = y - h1d;
                selected = 1;
            }
            this.draw_actor_parameter(this.actor, x, y - h1d, 3, selected, Window_Base.statColor[3]);
            this.draw_actor_parameter(this.actor, x + h2 - 128, y - h1d, 10, selected, Window_Base.statColor[3]);
            this.draw_actor_parameter(this.actor, x + h2 + 64, y - h1d, 11, selected, Window_Base.statColor[3]);
            Globals.SpriteBatch.Draw(this.levelBarTex, new Vector2(x + this.rectangle.X, y + this.rectangle.Y + 12), this.backRects[3], this.coverBarColor, 0, Vector2.Zero, 1, SpriteEffects.None, 0.8f);
            Globals.SpriteBatch.Draw(this.levelBarFullTex, new Vector2(x + this.rectangle.X + 1, y + this.rectangle.Y + 13), this.frontRects[3], Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.85f);
        }

        /// <summary>
        /// Width marks where the next point threshold falls, using the next value that Game_Actor's
        /// conversion pair returns, on the same scale as calcBarWidth.
        /// </summary>
        private int calcBarBackWidth(int p, bool longs)
        {
            int nextPoints = Game_Actor.pp_to_char(Game_Actor.char_to_pp(p) + 1);
            int width = 0;
            if (longs)
            {
                // Long scale: the bar starts at value 10, with 6 pixels per point, 3 per converted
                // unit and a 17-pixel base.
                width = (nextPoints - 10) * 6 + Game_Actor.char_to_pp(nextPoints) * 3 + 17;
            }
            else
            {
                // Normal scale: 8 pixels per point plus 2 per converted unit.
                width = nextPoints * 8 + Game_Actor.char_to_pp(nextPoints) * 2;
            }
            // Capped at the texture width so the source rectangle never reads past the strip.
            return Math.Min(width, this.levelBarTex.Width);
        }

        private int calcBarWidth(int p, bool longs)
        {
            int width = 0;
            if (longs)
            {
                // Same formulas as calcBarBackWidth but for the current value, so the fill ends
                // short of the back bar's next threshold.
                width = (p - 10) * 6 + Game_Actor.char_to_pp(p) * 3 + 17;
            }
            else
            {
                width = p * 8 + Game_Actor.char_to_pp(p) * 2;
            }
            return Math.Min(width, this.levelBarFullTex.Width);
        }

        /// <summary>
        /// Labels are left-aligned in the system color, and values are right-aligned in the normal
        /// color over the same 180-pixel rows.
        /// </summary>
        public void draw_exp_info(int x, int y)
        {
            x += WLH / 2;
            y += WLH / 2;
            string exp_s = this.actor.exp_s;
            string exp_rest_s = this.actor.next_rest_exp_s;
            string actor_level = this.actor.level.ToString();
            string exp_next = string.Format(Vocab.ExpNext, Vocab.level);
            this.fontColor = this.system_color();
            this.draw_text_now(x, y, 180, WLH, Vocab.level, 0);
            this.draw_text_now(x, y + WLH, 180, WLH, Vocab.ExpTotal, 0);
            this.draw_text_now(x, y + WLH * 2, 180, WLH, exp_next, 0);
            this.fontColor = this.normal_color();
            this.draw_text_now(x, y, 180, WLH, actor_level, 2);
            this.draw_text_now(x, y + WLH, 180, WLH, exp_s, 2);
            this.draw_text_now(x, y + WLH * 2, 180, WLH, exp_rest_s, 2);
        }
    }
}
