/*
 * Shows quest information in one of three modes picked by mode: 0 lists the steps of the party
 * quest log at item_index, 1 shows a sidequest's star rating and objectives, and 2 shows an
 * overall completion summary. Callers set mode, item_index and y_scroll before Draw. y_scroll
 * shifts the content upward, and the two detail views clamp it to how far their content overflows
 * the window. refresh(log) computes that overflow without drawing and jumps to the bottom.
 */
using System;
using System.Collections.Generic;
using RPG;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ProjectOne
{
    class Window_QuestLog : Window_Selectable
    {
        #region Fields

        /// <summary>
        /// Star sheet loaded from the system cache. Column 10 is drawn under every slot, column 9
        /// is used for filled slots and columns 0–8 for a partial slot. Rows follow the sidequest
        /// level.
        /// </summary>
        private Texture2D starTex;
        /// <summary>
        /// Vertical scroll offset in pixels. Draw(Quest_Log) and Draw(Game_Sidequest) clamp it to
        /// 0..overflow, and Draw(int) resets it to 0.
        /// </summary>
        public int y_scroll;
        /// <summary>
        /// Selects what Draw shows: 0 is a quest log, 1 a sidequest and 2 the summary. Any other
        /// value draws only the base window.
        /// </summary>
        public int mode;
        /// <summary>
        /// Index into the party quest logs or the sidequest list, depending on mode. An index past
        /// the end draws no content for that mode.
        /// </summary>
        public int item_index;
        #endregion

        #region Constructor

        public Window_QuestLog(Rectangle rect)
        {
            initialize(rect);
        }

        #endregion

        #region Methods

        #region Initializer

        public void initialize(Rectangle rect)
        {
            base.initialize(rect);            
            starTex = Cache.System("Stars");
        }

        #endregion

        public override void Draw()
        {
            switch (mode)
            {
                case 0:
                    if (item_index < Globals.game_party.quest_logs.Count)
                    {
                        Draw(Globals.game_party.quest_logs[item_index]);
                    }
                    break;
                case 1:
                    if (item_index < Globals.game_sidequests.Count)
                    {
                        Draw(Globals.game_sidequests[item_index]);
                    }
                    break;
                case 2:
                    Draw(1);
                    break;
            }
            base.Draw();
        }

        /// <summary>
        /// Draws the completion summary: a total percentage, story progress out of 7, and counts
        /// for side quests and secrets. On each row the label is left-aligned and the value
        /// right-aligned in the same band.
        /// </summary>
        internal void Draw(int chapter)
        {
            int width = 248;
            int wth = Globals.renderTargetViewport.Width - (rectangle.X + Globals.renderTargetViewport.X);
            int hgt2 = Globals.renderTargetViewport.Height - (rectangle.Y + Globals.renderTargetViewport.Y);
            // Content is drawn only while the window's top-left corner lies inside the render
            // viewport; the other two Draw overloads use the same check.
            if (wth > 0 && hgt2 > 0)
            {
                fontColor = Window.normalFontColor;
                contents_x = 0;
                contents_y = 0;
                int y = 4 * WLH;
                int x = 70;
                int totalSides = Globals.game_sidequests.Count;
                int completedSides = Globals.completed_sidequests;
                // The side-quest share is worth at most 15 points, truncated to one decimal. For
                // example, 3 of 8 done gives 3/8*150 = 56.25, which is cut to 56 and then becomes
                // 5.6.
                float sidequestPCT = (int)(((float)completedSides / (float)totalSides * 15 * 10)) / 10f;

                int totalSecrets = Globals.max_secrets;
                int foundSecrets = Globals.game_variables.total_secrets;
                float secretPCT = (int)(((float)foundSecrets / (float)totalSecrets * 15 * 10)) / 10f;

                draw_text_now(x, y, width - 48, 24, Vocab.completed);
                // The total is (episode-1)*10 for the story plus up to 15 each for side quests and
                // secrets, so 7 finished episodes with every extra reach 100. For example, episode
                // 4 with 5.6 and 7.5 shows 43.1 %.
                draw_text_now(x, y, width, 24, ((Globals.game_temp.episode - 1) * 10 + sidequestPCT + secretPCT)+" %", 2);
                y += 5 * WLH / 2;
                draw_text_now(x, y, width - 48, 24, Vocab.story);
                draw_text_now(x, y, width, 24, (Globals.game_temp.episode - 1).ToString() + " / 7", 2);
                
                y += 3 * WLH / 2;
                draw_text_now(x, y, width - 48, 24, Vocab.side_quests);
                draw_text_now(x, y, width, 24, (completedSides + " / " + totalSides), 2);
                y += 3 * WLH / 2;
                draw_text_now(x, y, width - 48, 24, Vocab.secrets);
                draw_text_now(x, y, width, 24, (foundSecrets + " / " + totalSecrets), 2);
                // The summary does not scroll, so the offset is cleared for whichever mode comes
                // next.
                y_scroll = 0;
            }
        }

        /// <summary>
        /// Lays out the log's steps from top to bottom. Every step except the last is drawn in the
        /// disabled colour with one icon. The last step uses the normal colour and a different icon
        /// until the log is completed. Expects at least one step, since the last one is read
        /// directly.
        /// </summary>
        internal void Draw(Quest_Log log)
        {
            int wth = Globals.renderTargetViewport.Width - (rectangle.X + Globals.renderTargetViewport.X);
            int hgt = Globals.renderTargetViewport.Height - (rectangle.Y + Globals.renderTargetViewport.Y);
            if (wth > 0 && hgt > 0)
            {
                contents_x = 0;
                // The content origin moves up by y_scroll. Rows outside [y_scroll,
                // height-32+y_scroll) are skipped so text doesn't spill past the window edges.
                contents_y = 12-y_scroll;
                List<Quest_Step> steps = log.steps;
                int h = 0;
                int h2 = 0;
                int y = 0;
                fontColor = Window.disabledFontColor;
                for (int i = 0; i < steps.Count - 1; i++)
                {
                    string[] lines = steps[i].description.Split('\n');
                    for (int j = 0; j < lines.Length;j++ )
                    {
                        // Lines of one description are spaced 20 px apart, starting from the
                        // step's top h.
                        y = (h + j * 20);
                        if ( y>=y_scroll && y<rectangle.Height-32+y_scroll)
                        draw_text_now(WLH / 2 * 3, y, rectangle.Width - 32, WLH, lines[j]);
                    }
                    // Step height comes from measuring the whole description with the first font.
                    // The icon is placed at half that height minus 12, and the next step starts
                    // half a line below.
                    h2 = (int)Globals.Fonts[0].MeasureString(steps[i].description).Y;
                    y = (h + h2 / 2)-12;
                    if (y >= y_scroll && y < rectangle.Height - 32 + y_scroll)
                        draw_icon(981, 10, y);
                    h += h2 + WLH / 2;
                }
                if (!log.isCompleted)
                    fontColor = Window.normalFontColor;

                string[] lastlines = steps[steps.Count-1].description.Split('\n');
                for (int j = 0; j < lastlines.Length; j++)
                {
                    y = (h + j * 20);
                    if (y >= y_scroll && y < rectangle.Height - 32 + y_scroll)
                        draw_text_now(WLH / 2 * 3, y, rectangle.Width - 32, WLH, lastlines[j]);
                }
                h2 = (int)Globals.Fonts[0].MeasureString(steps[steps.Count-1].description).Y;
                y = (h + h2 / 2) - 12;
                if (y >= y_scroll && y < rectangle.Height - 32+y_scroll)
                {
                    if (!log.isCompleted)
                        draw_icon(980, 10, y);
                    else
                        draw_icon(981, 10, y);
                }
                // end is how far the content overflows the window, and y_scroll is clamped to
                // 0..end. For example, content measuring h+h2 = 500 in a 300 px window with WLH 24
                // allows offsets up to 224.
                int end = h + h2 + WLH-rectangle.Height;
                y_scroll = Math.Max(Math.Min(end,y_scroll), 0);
            }
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Repeats the step-height sums of Draw(Quest_Log) without drawing and sets y_scroll to the
        /// full overflow, so the newest step is in view. The spacing must stay identical to Draw
        /// for the two to line up.
        /// </summary>
        internal void refresh(Quest_Log log)
        {
            List<Quest_Step> steps = log.steps;
            int h = 0;
            int h2 = 0;
            for (int i = 0; i < steps.Count - 1; i++)
            {
                h2 = (int)Globals.Fonts[0].MeasureString(steps[i].description).Y;
                h += h2 + WLH / 2;
            }

            h2 = (int)Globals.Fonts[0].MeasureString(steps[steps.Count - 1].description).Y;
            int end = h + h2 + WLH - rectangle.Height;
                y_scroll = Math.Max(end, 0);
        }

        public override void Dispose()
        {
            starTex = null;
            base.Dispose();
        }

        #endregion
        /// <summary>
        /// Draws a sidequest: its description, a five-star completion bar and a percentage, then
        /// for each objective its text, five icons and a completion string. Each block is 3.5 lines
        /// tall.
        /// </summary>
        internal void Draw(Game_Sidequest sidequest)
        {
            int wth = Globals.renderTargetViewport.Width - (rectangle.X + Globals.renderTargetViewport.X);
            int hgt = Globals.renderTargetViewport.Height - (rectangle.Y + Globals.renderTargetViewport.Y);

            if (wth > 0 && hgt > 0 && wth > 0 && hgt > 0)
            {
                contents_x = 0;
                // Content starts 24 px down, minus the scroll offset.
                contents_y = 24 - y_scroll;
                int h = 0;
                int x_off = rectangle.Width/2-65;
                int h2 = 0;
                float completion = sidequest.getCompletion();
                draw_text_now(WLH/2, h, rectangle.Width-WLH, WLH, sidequest.description_loc, 1);
                int star;
                // Completion from 0 to 1 is scaled into 50 tenths of a star. For example, 0.73
                // gives 36, which means 3 full stars plus a partial star from column 5 (36 % 10 -
                // 1).
                int total_completion = (int)(completion * 50);
                // Stars go straight to the sprite batch in screen coordinates, so the window's Y,
                // the 24 px origin and the scroll offset are added by hand.
                Rectangle destRect = new Rectangle(0,rectangle.Y+24+ h + WLH-y_scroll, 24, 24);
                Rectangle srcRect = new Rectangle(0, 0, 24, 24);
                srcRect.Y = 24 * (sidequest.level - 1);
                srcRect.X = 10 * 24;
                // The first pass lays column 10 under all five slots. The fills that follow use a
                // different layer depth.
                for (star = 0; star < 5; star++)
                {
                    destRect.X = (rectangle.X+star * (24+2)) + x_off;
                    Globals.SpriteBatch.Draw(starTex, destRect, srcRect, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0.9f);
                }
                srcRect.X = 9 * 24;
                int full_stars=total_completion/10;
                for (star = 0; star < full_stars; star++)
                {
                    destRect.X = (rectangle.X+star * (24+2)) + x_off;
                    Globals.SpriteBatch.Draw(starTex, destRect, srcRect, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0.95f);
                }
                int star_part = total_completion % 10;
                if (star_part > 0)
                {
                    // After the loop, star equals full_stars, so the partial star lands in the
                    // slot right after the full ones.
                    destRect.X = (rectangle.X+star * (24+2)) + x_off;
                    srcRect.X = (star_part-1) * 24;
                    Globals.SpriteBatch.Draw(starTex, destRect, srcRect, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 0.95f);
                }

                draw_text_now(WLH/2, h+2*WLH, rectangle.Width-WLH, WLH, (int)(completion * 100) + " %",1);
                h += 3*WLH+WLH/2;
                
                List<Sidequest_Objective> goals = sidequest.goals;
                fontColor = Window.normalFontColor;
                for (int i = 0; i < goals.Count; i++)
                {
                    completion = goals[i].RelativeCompletion();
                    int idx = 0;
                    // Kill goals, item/weapon/armor goals and explore goals each get their own
                    // icon; any other type keeps 0.
                    switch (goals[i].type)
                    {
                        case Sidequest_Objective.Objective_Type.kill_tag:
                        case Sidequest_Objective.Objective_Type.kill:
                            idx = 610;
                            break;
                        case Sidequest_Objective.Objective_Type.item:
                        case Sidequest_Objective.Objective_Type.weapon:
                        case Sidequest_Objective.Objective_Type.armor:
                            idx = 611;
                            break;
                        case Sidequest_Objective.Objective_Type.explore:
                            idx = 609;
                            break;
                    }
                    draw_text_now(WLH / 2, h, rectangle.Width - WLH, WLH, goals[i].ToString(), 1);
                    draw_text_now(WLH / 2, h + 2 * WLH, rectangle.Width - WLH, WLH, goals[i].CompletionString(), 1);
                    for (int icons = 0; icons < 5; icons++)
                    {
                        // Icon k (counting from 0) gets the flag set while k+1 <= completion*5, so
                        // a goal that is 60% done sets it on the first 3 icons.
                        draw_icon(idx, rectangle.Width/2-65 + icons * 26, h+WLH, (icons + 1 <= completion * 5));
                    }
                    h2 = (int)Globals.Fonts[0].MeasureString(goals[i].type.ToString()).Y;
                    h += 3 * WLH + WLH/2;
                }
                int end = h + h2 + WLH - rectangle.Height;
                y_scroll = Math.Max(Math.Min(end, y_scroll), 0);
            }
        }
    }
}
