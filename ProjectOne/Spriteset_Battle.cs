/*
 * Builds and runs the visual side of a battle. It picks a background from the map tiles under the
 * player, places the enemy and party sprites, and on each update animates them along with a
 * targeting pointer, fading collapse copies and floating damage and speech messages. The
 * constructor runs initialize, which builds everything in a fixed order and then runs one update
 * with no battlers selected. The display_* methods take action results, write lines to the battle
 * log, queue GameplayMessage popups and call the battle scene's wait. The battler_do_animation
 * overloads look up a named definition in Animations.DefAanimation and start it on the acting
 * sprite, passing the target sprites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// Holds every sprite list for one battle and the per-frame clock `t` that drives walking
    /// frames, the pointer and the highlight pulse.
    /// </summary>
    class Spriteset_Battle
    {
        /// <summary>
        /// Shader applied just before each collapsing sprite is drawn. It stays null when loading
        /// fails, and draw_collapsing then only lowers opacity.
        /// </summary>
        Effect deathEffect;

        // 画面
        Rectangle viewport1;              // 表示領域
        /// <summary>
        /// All three viewports cover the same 544x416 area from the origin. viewport1 holds
        /// battlers and the pointer; viewport2 is handed to the picture sprites.
        /// </summary>
        Rectangle viewport2;
        Rectangle viewport3;
        /// <summary>
        /// Maps a tile group number, computed in create_battleback, to the battleback ids that may
        /// be chosen for it. It is static, so it is filled on the first initialize and reused by
        /// every later battle. Key 0 is the fallback entry.
        /// </summary>
        static Dictionary<int, int[]> world_tile_to_battleg_id;

        // グローバル変数
        public Spriteset_Map mapset;
        /// <summary>
        /// Enemy sprites in troop order, rebuilt by create_enemies. battler_do_animation without
        /// targets searches this list by enemyName.
        /// </summary>
        public List<Sprite_BattleCharacter> enemy_sprites;  // 敵キャラスプライト
        public List<Sprite_BattleCharacter> actor_sprites;  // 味方キャラスプライト
        List<Sprite_Picture> picture_sprites;               // ピクチャスプライト
        public Sprite pointer;
        /// <summary>
        /// Starts far off screen at (-1000, -1000), so the pointer has nowhere visible to go until
        /// update_enemies or update_actors aims it at a selected battler.
        /// </summary>
        Vector2 pointer_target = -Vector2.One * 1000;
        /// <summary>
        /// Frame clock in [0, 4), advanced by 0.05 per update, so one full cycle takes 80 updates.
        /// It drives walk_pattern, the pointer frame and the opacity pulse of highlighted battlers.
        /// </summary>
        float t;
        /// <summary>
        /// Walking frame index derived from t in update. It cycles 0, 1, 2, 1 and is copied into
        /// the static Sprite_BattleCharacter.walk_pattern.
        /// </summary>
        public int walk_pattern = 0;

        /// <summary>
        /// Set by update_enemies and update_actors to the sprite whose battler matches the active
        /// battler. Neither method clears it, so it keeps its last match when nothing matches.
        /// </summary>
        public Sprite_BattleCharacter active_character;
        public Sprite_BattleCharacter target_character;
        public bool show_pointer = false;

        /// <summary>
        /// Collapse length in seconds. It is the starting value of each collapse timer and the
        /// divisor for the fade and shader progress.
        /// </summary>
        float collapseDuration = 1.3f;
        /// <summary>
        /// Parallel to collapsing_timers: index i in both lists describes the same collapse.
        /// Collapse and update_collapsing add and remove at matching indexes to keep them in step.
        /// </summary>
        List<Sprite> collapsing_sprites = new List<Sprite>();
        List<float> collapsing_timers = new List<float>();

        /// <summary>
        /// Floating numbers and speech balloons. update advances them, DrawMessages renders them,
        /// and update removes each one once it reports it is no longer alive.
        /// </summary>
        List<GameplayMessage> gpMessages = new List<GameplayMessage>();
        /// <summary>
        /// Integer part of the menu translation, captured in initialize. It is added to both enemy
        /// and actor positions. It is static so the static CreateEnemyPositions can read it.
        /// </summary>
        static Point delta;
        public Spriteset_Battle()
        {
            // All construction work happens in initialize.
            initialize();
        }
        //--------------------------------------------------------------------------
        // * 初期化
        //--------------------------------------------------------------------------
        public void initialize()
        {
            // The lookup table is built only once per process. Later battles find it already
            // filled and skip straight to the per-battle setup.
            if (world_tile_to_battleg_id == null)
            {
                world_tile_to_battleg_id = new Dictionary<int, int[]>();
                world_tile_to_battleg_id[0] = new int[] { 428 };
                world_tile_to_battleg_id[16] = new int[] { 323, 324 };
                world_tile_to_battleg_id[17] = new int[] { 325, 326 };
                world_tile_to_battleg_id[24] = new int[] { 327, 328 };
                world_tile_to_battleg_id[25] = new int[] { 327, 328 };
                world_tile_to_battleg_id[32] = new int[] { 329, 330 };
                world_tile_to_battleg_id[33] = new int[] { 455, 456 };
                world_tile_to_battleg_id[40] = new int[] { 331, 332 };
                world_tile_to_battleg_id[41] = new int[] { 333, 334 };
            }
            // Must be set before create_enemies and create_actors, because both add delta to their
            // sprite positions.
            delta = new Point((int)Globals.menuTranslateMatrix.Translation.X, (int)Globals.menuTranslateMatrix.Translation.Y);
            // Order matters. create_battleback sets up Globals.game_battle, whose screen.pictures
            // create_pictures reads. The pointer must exist before update, because update_pointer
            // uses it.
            create_viewports();        // ビューポートの作成
            create_battleback();      // 背景の作成
            create_enemies();  // 敵スプライトの作成
            create_actors();   // 味方スプライトの作成
            create_pictures(); // ピクチャスプライトの作成
            create_pointer();
            try
            {
                // Loaded through the shared content manager. A ContentLoadException leaves
                // deathEffect null.
                deathEffect = Globals.Content.Load<Effect>("FX\\Death");
            }
            catch (ContentLoadException)
            {
                // no effect where shaders cannot be built (Linux): the collapse only fades
            }
            // One update with no active or selected battler. It gives every sprite its first
            // update at full opacity and leaves the pointer hidden, because show_pointer starts
            // false.
            update(null, null);
        }
        //--------------------------------------------------------------------------
        // * ビューポートの作成
        //--------------------------------------------------------------------------
        public void create_viewports()
        {
            // Every viewport gets the same fixed 544x416 rectangle. Nothing here reads the current
            // window size.
            viewport1 = new Rectangle(0, 0, 544, 416);
            viewport2 = new Rectangle(0, 0, 544, 416);
            viewport3 = new Rectangle(0, 0, 544, 416);
        }
        //--------------------------------------------------------------------------
        // * 背景の作成
        //--------------------------------------------------------------------------
        public void create_battleback()
        {
            // The requested battleback id is read before set_normal_battle runs. set_normal_battle
            // runs on every battle, whether or not an explicit id was given.
            int battle_bg = Globals.game_variables.battleback_id;
            Globals.game_variables.set_normal_battle();
            if (battle_bg <= 0) // Battleback selection decides that value is not a valid battleback literal.
            {
                // use map tiles.

                int[] bgs = null;
                // Scans the map layers at the player's tile from layer 2 down to layer 0. It stops
                // at the first layer whose tile group has an entry in the table.
                for (int i = 2; bgs == null && i >= 0; i--)
                {
                    // Tile group is (tile id - 2048) / 48 with C# truncating division. For
                    // example, 2048 + 17*48 = 2864 gives group 17. Ids from 2001 through 2095 all
                    // give 0, because results between -1 and 1 truncate to zero.
                    int tile = (Globals.game_map.data[Globals.game_player.x, Globals.game_player.y, i] - 2048) / 48;
                    world_tile_to_battleg_id.TryGetValue(tile, out bgs);
                }
                // No layer matched a known group, so the key-0 candidates are used.
                if (bgs == null)
                {
                    bgs = world_tile_to_battleg_id[0];
                }
                // Reduces the candidate list to a single id through the array's random extension.
                battle_bg = bgs.random();
            }
            // After setup, the display position is set from the map size minus the view size in
            // 32-pixel tiles, halved and scaled by 256 per tile. Math.Max clamps it at zero, so a
            // map narrower or shorter than the view starts at 0. A larger map is scrolled so its
            // middle is in view.
            Globals.game_battle.setup(battle_bg);
            // Tweak position to center the map, in case it's too small for the view.
            Globals.game_battle.set_display_pos(Math.Max(0, (Globals.game_battle.width - Globals.getBattleSize().X / 32) / 2) * 256, Math.Max(0,
                256 * (Globals.game_battle.height - Globals.getBattleSize().Y / 32) / 2));
            // The map spriteset is created only after the battle map and its display position are
            // set.
            mapset = new Spriteset_Map();
        }

        // Since our characters are... not single pixels, we need to make room for them when placing them.
        private static void CreateEnemyPositions(int n, int[] xx, int[] yy, int[] zz, List<Game_Battler> troop)
        {
            // These coordinates serve to center the entire party.
            Vector2 p = new Vector2(396 + 48 + delta.X, 192 + 32 + delta.Y);

            // Calculate center.
            Vector2 center = Vector2.Zero;
            // Averages the screen positions of the first n troop members to find the troop's
            // center. With enemies at x 100 and 200, center.X is 150. With n = 0 both loops do
            // nothing.
            for (int i = 0; i < n; i++)
            {
                center.X += (float)troop[i].screen_x /n;
                center.Y += (float)troop[i].screen_y / n;
            }

            // Each enemy keeps its offset from the troop center, moved onto the anchor p = (444 +
            // delta.X, 224 + delta.Y). An enemy at x 100 with center 150 lands at 100 - 150 + 444
            // = 394, plus delta.X. The int cast truncates the fraction.
            for (int i = 0; i < n; i++)
            {
				// Our grid gets to do most of the alignment.
                yy[i] = (int)(troop[i].screen_y - center.Y + p.Y);// final coordinates.
                xx[i] = (int)(troop[i].screen_x - center.X + p.X);// final coordinates.
                // Same z as the actor sprites, so enemies and actors share one layer.
                zz[i] = 103;                       // prioridad
            }
        }
        //--------------------------------------------------------------------------
        // * 敵スプライト作成
        //--------------------------------------------------------------------------
        public void create_enemies()
        {
            // A fresh list on every call. Earlier enemy sprites are not disposed here.
            enemy_sprites = new List<Sprite_BattleCharacter>();
            List<Game_Battler> troop = Globals.game_troop.members();
            int cnt = troop.Count;
            int[] battler_x = new int[cnt];
            int[] battler_y = new int[cnt];
            int[] battler_z = new int[cnt];
            // Positions are computed for the whole troop before any sprite exists, because the
            // center depends on every member.
            CreateEnemyPositions(cnt, battler_x, battler_y, battler_z, troop);

            for (int k = 0; k < cnt; k++)
            {
                Game_BattleCharacter character = null;
                Sprite_BattleCharacter ss;

                // First tries the troop name exactly, then the name without its last two
                // characters. This assumes names of at least two characters; String.Remove throws
                // ArgumentOutOfRangeException for a negative start index.
                if (Globals.EnemyToCharName.ContainsKey(troop[k].name) ||
                    Globals.EnemyToCharName.ContainsKey(troop[k].name.Remove(troop[k].name.Length - 2)))
                {
                    Game_EnemyCharacter ch;

                    // troop members have generic names like toyPighead_01, toyPighead_02. EnemyToCharname registers the name
                    // and allows for duplicate enemies. It doesn't give us the index; we have to look that one up manually.

                    // If the name is not precisely found, remove the last two characters for the remainder of the search. There is
                    // only that much change you can do to a character anyway, letter-wise.

                    if (Globals.EnemyToCharName.ContainsKey(troop[k].name))
                    {
                        ch = new Game_EnemyCharacter(Globals.EnemyToCharName[troop[k].name]);
                    }
                    else
                    {
                        // Falls back to the shortened key. For a troop name "slime_02", the key is
                        // "slime_", and the two removed characters "02" are appended to enemyName
                        // so duplicates keep distinct names.
                        ch = new Game_EnemyCharacter(Globals.EnemyToCharName[troop[k].name.Remove(troop[k].name.Length - 2)]);
                        ch.enemyName = ch.enemyName + troop[k].name.Substring(troop[k].name.Length - 2);
                    }
                    character = new Game_BattleCharacter(ch);
                    // Only enemies found in EnemyToCharName get a pointer_hook copied.
                    // update_enemies checks hook.X against 0 to choose between hook placement and
                    // the default placement.
                    ss = new Sprite_BattleCharacter(viewport1, character, troop[k]);
                    // Because enemies use a grid, I can set a hook without worry.
                    ss.pointer_hook = ch.pointer_hook;
                }
                else
                {
                    // Enemies without a character mapping build their character from the battler's
                    // own graphic name, index and name.
                    character = new Game_BattleCharacter(new Game_EnemyCharacter(troop[k].battler_name, troop[k].index, troop[k].name));
                    ss = new Sprite_BattleCharacter(viewport1, character, troop[k]);
                }
                // battler_do_animation's target-less overload finds enemy sprites by this name, so
                // it must equal the troop member's name.
                ss.enemyName = troop[k].name;
                ss.y = battler_y[k];
                ss.x = battler_x[k];
                ss.z = battler_z[k];
                // Runs after the position is set, so the source rectangle matches the placed
                // sprite.
                ss.update_src();
                ss.opacity = 255;
                // Enemies are drawn unmirrored and actors mirrored, so the two sides face each
                // other.
                ss.mirror = false;
                enemy_sprites.Add(ss);
            }
        }
        /// <summary>
        /// Builds a new list on every read: actor sprites first, then enemy sprites. Changes to the
        /// returned list do not affect the stored lists.
        /// </summary>
        public List<Sprite_BattleCharacter> battlers_sprites { get {
            List<Sprite_BattleCharacter> l = new List<Sprite_BattleCharacter>(actor_sprites); l.AddRange(enemy_sprites); return l; } }
        //--------------------------------------------------------------------------
        // * 味方スプライト作成
        //--------------------------------------------------------------------------
        public void create_actors()
        {
            actor_sprites = new List<Sprite_BattleCharacter>();
            // Base point for the first party member. Each following member is placed relative to
            // it.
            int x = 64;// The x and y represent the center... but we know our
            int y = 320 - 144;//character positions relative to this point and can align appropriately.

            foreach (Game_Actor actor in Globals.game_party.members())
            {
                Game_BattleCharacter character =
                    new Game_BattleCharacter(actor.character_name, actor.character_index);
                Sprite_BattleCharacter ss =
                    new Sprite_BattleCharacter(viewport1, character, actor);
                // position adds 24 px per step on x. For example, position 1 moves the sprite 24
                // px right of its slot.
                ss.x = x + delta.X + actor.position * 24;
                ss.y = y + delta.Y;
                ss.z = 103;
                ss.update_src();
                ss.mirror = true;
                actor_sprites.Add(ss);

                // Each following member moves 6 px left and 30 px down. With positions of 0,
                // members sit at (64, 176), (58, 206) and (52, 236), before delta is added.
                x -= 6 + 0;
                y += 24 + 6;
            }
        }
        //--------------------------------------------------------------------------
        // * ピクチャスプライト作成
        //--------------------------------------------------------------------------
        public void create_pictures()
        {
            picture_sprites = new List<Sprite_Picture>();
            // One picture sprite per entry 0 to 19 of screen.pictures. This requires at least 20
            // entries.
            for (int i = 0; i < 20; i++)
            {
                picture_sprites.Add(new Sprite_Picture(viewport2,
                    Globals.game_battle.screen.pictures[i]));
            }
        }
        void create_pointer()
        {
            // The pointer starts at x = -1000, which update_pointer reads as "not placed yet". It
            // then snaps to its target instead of sliding.
            pointer = new Sprite(viewport1);
            pointer.x = -1000;
            pointer.bitmap = RPG.Cache.System(Globals.game_options.cursor_name);
            // First 32x32 frame. update_pointer changes only the Y of this rectangle to animate
            // it.
            pointer.src_rect = new Rectangle(0, 0, 32, 32);
            // z 162 puts the pointer above the battlers, which use z 103.
            pointer.z = 162;
        }
        //--------------------------------------------------------------------------
        // * 解放
        //--------------------------------------------------------------------------
        public void dispose()
        {
            // Tears down in a fixed order: background and map first, then enemies, actors and
            // pictures. Several of these steps have empty bodies.
            dispose_battleback_bitmap();  // 戦闘背景ビットマップ
            dispose_battleback();         // 戦闘背景
            dispose_battlefloor();        // 戦闘地面
            dispose_enemies();            // 敵キャラスプライト
            dispose_actors();             // 味方キャラスプライト
            dispose_pictures();           // ピクチャスプライト
            dispose_timer();              // タイマー
            dispose_viewports();          // ビューポート
        }
        //--------------------------------------------------------------------------
        // * 戦闘背景ビットマップの解放
        //--------------------------------------------------------------------------
        public void dispose_battleback_bitmap()
        {
        }
        //--------------------------------------------------------------------------
        // * 戦闘背景の解放
        //--------------------------------------------------------------------------
        public void dispose_battleback()
        {
            // Releases the map spriteset built in create_battleback.
            mapset.Dispose();
        }
        //--------------------------------------------------------------------------
        // * 戦闘地面の解放
        //--------------------------------------------------------------------------
        public void dispose_battlefloor()
        {
        }
        //--------------------------------------------------------------------------
        // * 敵キャラスプライトの解放
        //--------------------------------------------------------------------------
        public void dispose_enemies()
        {
            // Disposes the sprites but leaves them in the list.
            foreach (Sprite_BattleCharacter ss in enemy_sprites)
            {
                ss.dispose();
            }
        }
        //--------------------------------------------------------------------------
        // * 味方キャラスプライトの解放
        //--------------------------------------------------------------------------
        public void dispose_actors()
        {
            foreach (Sprite_BattleCharacter ss in actor_sprites)
            {
                ss.dispose();
            }
        }
        //--------------------------------------------------------------------------
        // * ピクチャスプライトの解放
        //--------------------------------------------------------------------------
        public void dispose_pictures()
        {
            foreach (Sprite_Picture ss in picture_sprites)
            {
                ss.dispose();
            }
        }
        //--------------------------------------------------------------------------
        // * タイマーの解放
        //--------------------------------------------------------------------------
        public void dispose_timer()
        {
        }
        //--------------------------------------------------------------------------
        // * ビューポートの解放
        //--------------------------------------------------------------------------
        public void dispose_viewports()
        {
        }
        //--------------------------------------------------------------------------
        // * フレーム更新
        //--------------------------------------------------------------------------
        public void update(Game_Battler active_battler, Game_Battler selected_battler)
        {
            // Adds 0.05 and wraps at 4, so t moves through [0, 4) over 80 updates.
            t = (t + 0.05f) % 4;
            // (int)t - 2*((int)t/3) turns the integer part 0, 1, 2, 3 into frames 0, 1, 2, 1. For
            // example, t = 3.4 gives 3 - 2*1 = 1.
            walk_pattern = (int)t - 2 * ((int)t / 3);
            // Static on the sprite class, so every battle character sprite reads the same frame.
            Sprite_BattleCharacter.walk_pattern = walk_pattern;
            // Enemies and actors update before the pointer, so pointer_target already reflects
            // this frame's selection when update_pointer moves toward it.
            update_battleback();   // 戦闘背景
            update_enemies(active_battler, selected_battler);  // 敵キャラスプライト
            update_actors(active_battler, selected_battler);   // 味方キャラスプライト
            update_collapsing();
            update_pointer(active_battler, selected_battler);

            // Advances messages with a fixed 1/60 s step. When a message dies it is removed, and i
            // is decremented so the next message, which shifted into slot i, is not skipped.
            for (int i = 0; i < gpMessages.Count; i++)
            {
                gpMessages[i].Update(1.0f / 60.0f);
                if (!gpMessages[i].isAlive)
                {
                    gpMessages.Remove(gpMessages[i]);
                    i--;
                }
            }
        }
        private void update_collapsing()
        {
            // Each timer loses 0.016 per update, so a 1.3 s collapse lasts about 82 updates. On
            // expiry the copied bitmap and the sprite are disposed, and both parallel lists drop
            // index i.
            for (int i = 0; i < collapsing_sprites.Count; i++)
            {
                collapsing_timers[i] -= 0.016f;
                if (collapsing_timers[i] < 0)
                {
                    MC.Dispose(collapsing_sprites[i].bitmap);
                    collapsing_sprites[i].dispose();
                    collapsing_timers.RemoveAt(i);
                    collapsing_sprites.RemoveAt(i);
                    i--;
                }
            }
        }
        public void pre_Draw()
        {
            // Forwards the pre-draw pass to the map spriteset. It is separate from Draw.
            mapset.pre_draw();
        }
        public void Draw()
        {
            // Draw order sets layering: background, enemies, actors, collapse copies, map
            // lighting, then the pointer, which lands above the lighting.
            draw_battleback();   // 戦闘背景
            draw_enemies();  // 敵キャラスプライト
            draw_actors();   // 味方キャラスプライト
            draw_collapsing();
            mapset.DrawLight(); //light
            draw_pointer();
        }
        private void draw_collapsing()
        {
            if (collapsing_sprites.Count > 0)
            {
                for (int i = 0; i < collapsing_sprites.Count; i++)
                {
                    // Shader progress is elapsed time times 4. Elapsed runs from 0 to 1.3, so the
                    // parameter runs from 0 to 5.2. The pass is applied before each sprite's Draw
                    // call.
                    if (deathEffect != null)
                    {
                        deathEffect.Parameters["t"].SetValue((collapseDuration -collapsing_timers[i]) * 4);
                        deathEffect.CurrentTechnique.Passes[0].Apply();
                    }
                    // Opacity is the remaining fraction of the timer scaled to 255 and clamped. A
                    // timer of 0.65 gives 0.5 * 255 = 127. A negative timer clamps to 0.
                    collapsing_sprites[i].opacity = (byte)Math.Min(Math.Max((int)(collapsing_timers[i] / collapseDuration * 255), 0), 255);
                    collapsing_sprites[i].Draw((int)Globals.game_battle.screen.shake);
                }
            }
        }
        private void update_pointer(Game_Battler active_battler, Game_Battler selected_battler)
        {
            // A cursor image taller than 96 px uses (int)t for frames 0 to 3. Otherwise it uses
            // walk_pattern for frames 0, 1, 2, 1.
            if (pointer.bitmap.Height > 32 * 3)//3 animated form resource 2+1(0)
            {
                pointer.src_rect.Y = (int)t * 32;
            }
            else
            {// 2 animated form resource
                pointer.src_rect.Y = walk_pattern * 32;
            }

            // While hidden, alpha falls by 25 per update. From 255 it reaches 0 in 11 updates. The
            // RGB channels are set to the alpha value. x is also parked at -1000, so the next show
            // snaps into place.
            if (!show_pointer)
            {
                pointer.bitmapColor = new Color(pointer.bitmapColor.A, pointer.bitmapColor.A, pointer.bitmapColor.A, (byte)Math.Max(pointer.bitmapColor.A - 25, 0));
                pointer.x = -1000;
            }
            else
            {
                // While shown, alpha rises by 25 per update up to 255. Position is not reset here.
                pointer.bitmapColor = new Color(pointer.bitmapColor.A, pointer.bitmapColor.A, pointer.bitmapColor.A, (byte)Math.Min(pointer.bitmapColor.A + 25, 255));
            }

            // A negative x means the pointer was hidden or never placed, so it jumps straight to
            // its target.
            if (pointer.x < 0)
            {
                pointer.x = (int)pointer_target.X;
                pointer.y = (int)pointer_target.Y;
            }
            else
            {
                // Otherwise the pointer moves toward the target by at most 20 px per update and
                // stops once within 2 px. From 50 px away it moves 20, then 20, then 10. Each
                // component is truncated by the int cast.
                Vector2 v = (pointer_target - new Vector2(pointer.x, pointer.y)) * 1f;
                if (v.Length() > 2)
                {
                    Vector2 v2 = Math.Min(v.Length(), 20f) * Vector2.Normalize(v);
                    pointer.x += (int)v2.X;
                    pointer.y += (int)v2.Y;
                }
            }
        }
        private void draw_pointer()
        {
            pointer.Draw(0);
        }
        //--------------------------------------------------------------------------
        // * 戦闘背景更新
        //--------------------------------------------------------------------------
        public void update_battleback()
        {
            mapset.update();
        }
        public void DrawParallax(bool batching)
        {
            mapset.DrawParallax(batching);
        }
        public void draw_battleback()
        {
            mapset.DrawNoLight();
        }
        //--------------------------------------------------------------------------
        // * 敵キャラスプライト更新
        //--------------------------------------------------------------------------
        public void update_enemies(Game_Battler active_battler, Game_Battler selected_battler)
        {
            // Only sprites for the active or selected battler are highlighted. When no battler is
            // selected, the pointer follows the active one. When one is selected, only the
            // selected sprite aims the pointer.
            foreach (Sprite_BattleCharacter ss in enemy_sprites)
            {
                if (ss.battler == active_battler || ss.battler == selected_battler)
                {
                    if (ss.battler == active_battler)
                    {
                        active_character = ss;
                    }
                    else
                    {
                        target_character = ss;
                    }

                    if (selected_battler == null || selected_battler == ss.battler)
                    {
                        pointer.mirror = true;
                        // A non-zero hook X means the character mapping supplies its own pointer
                        // spot. That offset is added to the sprite position in place of the
                        // default above-and-right placement.
                        if (ss.pointer_hook.X != 0)
                        {// This cancels out any further tweak attempts.
                            pointer_target.X = ss.x - pointer.width / 2 + ss.pointer_hook.X;
                            pointer_target.Y = ss.y - pointer.height / 2 + ss.pointer_hook.Y;
                        }
                        else
                        {
                            // Default enemy placement centers the pointer on a point 4 px right of
                            // the sprite's half width and 8 px above its height.
                            pointer_target.X = ss.x - pointer.width / 2 + ss.width / 2 + 4;
                            pointer_target.Y = ss.y - pointer.height / 2 - ss.height - 8;
                        }
                    }

                    // Pulses opacity between 145 and 255 over one cycle of t. At t = 0, 1.5 or 3
                    // the cosine is about 1, giving 255. At t = 0.75 it is about -1, giving 145.
                    ss.opacity = (byte)(200 + 55 * Math.Cos(((t - 1.5) / 1.5) * 3.14 * 2));
                }
                else
                {
                    ss.opacity = 255;
                }
                // Every enemy sprite is updated each frame, highlighted or not.
                ss.update();
            }
        }
        //--------------------------------------------------------------------------
        // * 敵キャラスプライト描画
        //--------------------------------------------------------------------------
        public void draw_enemies()
        {
            foreach (Sprite_BattleCharacter ss in enemy_sprites)
            {
                ss.Draw((int)Globals.game_battle.screen.shake);
            }
        }
        //--------------------------------------------------------------------------
        // * 味方キャラスプライト更新
        //--------------------------------------------------------------------------
        public void update_actors(Game_Battler active_battler, Game_Battler selected_battler)
        {
            // Works like update_enemies, but for the party side. It runs after update_enemies, so
            // an actor match overwrites active_character, target_character or pointer_target set
            // by an enemy in the same frame.
            foreach (Sprite_BattleCharacter ss in actor_sprites)
            {
                if (ss.battler == active_battler || ss.battler == selected_battler)
                {
                    if (ss.battler == active_battler)
                    {
                        active_character = ss;
                    }
                    else
                    {
                        target_character = ss;
                    }

                    if (selected_battler == null || selected_battler == ss.battler)
                    {
                        // Actors get an unmirrored pointer placed to their left: half the sprite
                        // width minus 4 px from x, and 8 px above the sprite's height.
                        pointer.mirror = false;
                        pointer_target = new Vector2(ss.x - pointer.width / 2 - ss.width / 2 - 4, ss.y - pointer.height / 2 - ss.height - 8);
                    }

                    ss.opacity = (byte)(200 + 55 * Math.Cos(((t - 1.5) / 1.5) * 3.14 * 2));
                }
                else
                {
                    ss.opacity = 255;
                }
                ss.update();
            }
        }

        //--------------------------------------------------------------------------
        // * 味方キャラスプライト描画
        //--------------------------------------------------------------------------
        public void draw_actors()
        {
            foreach (Sprite_BattleCharacter ss in actor_sprites)
            {
                ss.Draw((int)Globals.game_battle.screen.shake);
            }
        }
        //--------------------------------------------------------------------------
        // * 戦闘アニメーション中判定
        //--------------------------------------------------------------------------
        public bool animation
        {
            // True while any enemy or actor sprite reports an animation in progress. It checks
            // enemies first and returns on the first hit.
            get
            {
                foreach (Sprite_BattleCharacter ss in enemy_sprites)
                {
                    if (ss.isAnimation)
                    {
                        return true;
                    }
                }
                foreach (Sprite_BattleCharacter ss in actor_sprites)
                {
                    if (ss.isAnimation)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reads the position from the battler's own sprite reference, not from the sprite lists.
        /// </summary>
        internal Vector2 findPos(Game_Battler active_battler)
        {
            return new Vector2(active_battler.sprite.x, active_battler.sprite.y);
        }

        /// <summary>
        /// Without targets, the sprite is found by search. Enemies match on enemyName, and actors
        /// match on character name and index. The animation starts with no target sprites and
        /// animation id 0.
        /// </summary>
        internal void battler_do_animation(Game_Battler active_battler, string animation_name)
        {
            Sprite_BattleCharacter sprite = null;

            if (active_battler is Game_Enemy)
            {
                sprite = enemy_sprites.Find(s => s.enemyName == active_battler.name);
            }
            else
            {
                sprite = actor_sprites.Find(s => s.character.character_name == ((Game_Actor)active_battler).character_name &&
                s.character.character_index == ((Game_Actor)active_battler).character_index);
            }

            //load animation
            AnimatiOne animation = Animations.Parse(Animations.DefAanimation[animation_name]);
            //do animation
            sprite.start_animation(animation, null, 0);
        }
        //--------------------------------------------------------------------------
        // * アニメーション開始
        //     targets       : アニメーション対象
        //     animation_name: アニメーション名
        //--------------------------------------------------------------------------
        internal void battler_do_animation(Game_Battler active_battler, List<Game_Battler> targets, string animation_name)
        {
            // Each target battler contributes its own sprite, in list order. The acting sprite
            // comes from the battler's sprite reference.
            List<Sprite_BattleCharacter> spriteList = targets.ConvertAll(b => b.sprite);
            Sprite_BattleCharacter sprite = active_battler.sprite;

            ////load animation
            AnimatiOne animation = Animations.Parse(Animations.DefAanimation[animation_name]);
            ////do animation
            sprite.start_animation(animation, spriteList);
        }
        /// <summary>
        /// Passes -1 as the item icon index.
        /// </summary>
        internal void battler_do_animation(Game_Battler active_battler, List<Game_Battler> targets, string animation_name, int animation_id)
        {
            //load list
            battler_do_animation(active_battler, targets, animation_name, animation_id, -1);
        }
        /// <summary>
        /// The animation name has trailing spaces trimmed before the lookup. The icon index is
        /// stored on the acting sprite before the animation starts.
        /// </summary>
        internal void battler_do_animation(Game_Battler active_battler, List<Game_Battler> targets, string animation_name, int animation_id, int item_icon_index)
        {
            //load list
            List<Sprite_BattleCharacter> spriteList = targets.ConvertAll(b => b.sprite);
            Sprite_BattleCharacter sprite = active_battler.sprite;

            ////load animation
            AnimatiOne animation = Animations.Parse(Animations.DefAanimation[animation_name.TrimEnd(' ')]);
            // set item icon index.
            sprite.inuse_icon_index = item_icon_index;
            ////do animation
            sprite.start_animation(animation, spriteList, animation_id);
        }

        /// <summary>
        /// parames layout: [0] animation id, [1] icon index, [2] event_x, [3] event_y. The Summon
        /// case in display_animation fills slot 1 with the skill's summon_index.
        /// </summary>
        internal void battler_do_animation(Game_Battler active_battler, List<Game_Battler> targets, string animation_name, int[] parames)
        {
            //load list
            List<Sprite_BattleCharacter> spriteList = targets.ConvertAll(b => b.sprite);
            Sprite_BattleCharacter sprite = active_battler.sprite;

            ////load animation
            AnimatiOne animation = Animations.Parse(Animations.DefAanimation[animation_name]);
            sprite.inuse_icon_index = parames[1];
            sprite.event_x = parames[2];
            sprite.event_y = parames[3];
            ////do animation
            sprite.start_animation(animation, spriteList, parames[0]);
        }

        /// <summary>
        /// Fades a sprite until it has a 0 alpha value or is disposed.
        /// </summary>
        /// <param name="sprite_Character"></param>
        internal void Collapse(Sprite_BattleCharacter sprite_Character)
        {
            //>> start collapse animation.
            collapsing_sprites.Add(sprite_Character.collapse_sprite());
            // Each collapse starts with the full duration. update_collapsing counts it down, and
            // draw_collapsing fades the copy until the copy is disposed.
            collapsing_timers.Add(collapseDuration);
        }
        internal Texture2D get_bitmap(int p)
        {
            // A tilemap index above 0 becomes a numeric suffix on the cache name. For 0 or below
            // the suffix is empty.
            int map_id = Globals.game_variables.get_tilemap_index(p);
            string suf = map_id > 0 ? map_id.ToString() : "";
            // Slots below 8, or any slot with a suffix, load "Tile" + tilemap name + suffix from
            // the system cache. For example, slot 2 with index 0 loads "Tile" plus
            // tilemap_names[2]. Other slots use the map-dependent tileset from Spriteset_Map.
            if ((p < 8) || suf != "")
            {
                return RPG.Cache.System("Tile" + Spriteset_Map.tilemap_names[p] + suf);
            }
            else
            {
                return Spriteset_Map.TileEBasedOnMapId();
            }
        }

        public bool has_parallax
        {
            get
            {
                return mapset.has_parallax;
            }
        }

        /// <summary>
        /// Rebuilds the map's tilemap and characters, then runs one map update so they are current.
        /// The party sprites are then disposed and recreated. Enemy sprites are left unchanged.
        /// </summary>
        internal void refresh_tilemap()
        {
            mapset.dispose_tilemap();
            mapset.dispose_characters();
            mapset.create_tilemap();
            mapset.create_characters();
            mapset.update();

            dispose_actors();
            create_actors();
        }

        internal void refresh()
        {
            refresh_tilemap();
        }

        /// <summary>
        /// Reads the active battler from the current scene on each access. If the scene is not a
        /// Scene_Battle, the as-cast yields null.
        /// </summary>
        Game_Battler active_battler
        {
            get
            {
                return (Globals.scene as Scene_Battle).active_battler;
            }
        }

        public void addMessage(GameplayMessage gpm)
        {
            gpMessages.Add(gpm);
        }

        /// <summary>
        /// Forwards to the battle scene's wait. The display_* methods call it after each message to
        /// pace the log.
        /// </summary>
        public void wait(int time)
        {
            (Globals.scene as Scene_Battle).wait(time);
        }

        /// <summary>
        /// Uses -1 as the icon index.
        /// </summary>
        public void display_animation(List<Game_Battler> targets, int animation_id, AnimationType type)
        {
            display_animation(targets, animation_id, -1, type);
        }

        /// <summary>
        /// Chooses the animation by type. Item actions pass the given icon, and other actions under
        /// Item use the actor sprite's weapon icon. Summon packs the skill's summon fields into an
        /// array. Launch uses the skill's bullet icon. None and unknown types animate only skill
        /// actions, using the skill's name as the animation key.
        /// </summary>
        public void display_animation(List<Game_Battler> targets, int animation_id, int icon_index, AnimationType type)
        {
            switch (type)
            {
                case AnimationType.Standard:
                    display_normal_animation(targets, animation_id);
                    break;

                case AnimationType.Summon:
                    display_summon_animation(targets, new int[] { animation_id, active_battler.action.skill.summon_index, active_battler.action.skill.summon_x, active_battler.action.skill.summon_y });
                    break;

                case AnimationType.Contact:
                    display_contact_animation(targets, animation_id);
                    break;
                case AnimationType.Attack:
                    display_attack_animation(targets, animation_id);
                    break;
                case AnimationType.Item:

                    if (active_battler.action.isItem)
                    {
                        display_item_animation(targets, animation_id, icon_index);
                    }
                    else
                    {
                        display_item_animation(targets, animation_id, active_battler.sprite.weapon_icon_index);
                    }
                    break;

                case AnimationType.Ranged:
                    display_ranged_animation(targets, animation_id, icon_index);
                    break;

                case AnimationType.Launch:
                    display_launch_animation(targets, animation_id, active_battler.action.skill.ranged_bullet_icon);
                    break;
                case AnimationType.Guard://guard consumes the sprite's animation
                    display_guard_animation();
                    break;
                case AnimationType.None:
                default:
                    if (active_battler.action.isSkill)
                    {
                        battler_do_animation(active_battler, targets, active_battler.action.skill.name, active_battler.action.skill.animation_id);
                    }
                    break;
            }
        }

        public void display_attack_animation(List<Game_Battler> targets, int animationId)
        {
            // A negative id means "use the attacker's weapon animation". Enemies without a weapon,
            // and actors with an empty first weapon slot, fall back to animation 1. The attack
            // always uses the "RunSlash" definition.
            if (animationId < 0)
            {
                if (active_battler is Game_Enemy)
                {
                    Game_Enemy enemy = (Game_Enemy)active_battler;
                    if (enemy.weapon == null)
                    {
                        animationId = 1;//if it's a regular enemy that cannot wield weapons, then use the first animation...
                    }
                    else// Since their battle sprites have weapons.
                    {
                        animationId = enemy.weapon.animation_id;
                    }
                }
                else//for actors
                {
                    Game_Actor ally = (Game_Actor)active_battler;
                    if (ally.weapons[0] == null)
                    {
                        animationId = 1;
                    }
                    else
                    {
                        animationId = ally.weapons[0].animation_id;
                    }
                }
            }
            battler_do_animation(active_battler, targets, "RunSlash", animationId);//static
        }

        public void display_guard_animation()
        {
            // Clears the sprite's current animation before starting "Guard" through the
            // target-less overload.
            active_battler.sprite.setup_animation(null);
            battler_do_animation(active_battler, "Guard");
        }

        public void display_normal_animation(List<Game_Battler> targets, int animation_id)
        {
            display_normal_animation(targets, animation_id, false);
        }

        public void display_normal_animation(List<Game_Battler> targets, int animation_id, bool mirror)
        {
            battler_do_animation(active_battler, targets, "StandardCast", animation_id);//casting
        }

        public void display_contact_animation(List<Game_Battler> targets, int animation_id)
        {
            display_contact_animation(targets, animation_id, false);
        }

        public void display_contact_animation(List<Game_Battler> targets, int animation_id, bool mirror)
        {
            battler_do_animation(active_battler, targets, "StandardContact", animation_id);
        }

        void display_summon_animation(List<Game_Battler> targets, int[] parames)
        {
            battler_do_animation(active_battler, targets, "StandardSummon", parames);
        }

        void display_item_animation(List<Game_Battler> targets, int animation_id, int item_icon_index)
        {
            battler_do_animation(active_battler, targets, "StandardItem", animation_id, item_icon_index);
        }

        void display_ranged_animation(List<Game_Battler> targets, int animation_id, int item_icon_index)
        {
            battler_do_animation(active_battler, targets, "StandardRanged", animation_id, item_icon_index);
        }
        void display_launch_animation(List<Game_Battler> targets, int animation_id, int item_icon_index)
        {
            battler_do_animation(active_battler, targets, "StandardLaunch", animation_id, item_icon_index);
        }

        public void display_action_effects(Game_Battler target)
        {
            display_action_effects(target, null);
        }

        /// <summary>
        /// Skipped targets produce nothing. Otherwise it waits 5, then shows the critical line,
        /// damage and state changes in that order, each adding its own waits.
        /// </summary>
        public void display_action_effects(Game_Battler target, UsableItem obj)
        {
            if (!target.skipped)
            {
                wait(5);
                display_critical(target, obj);
                display_damage(target, obj);
                display_state_changes(target, obj);
            }
        }

        public void display_critical(Game_Battler target)
        {
            display_critical(target, null);
        }

        /// <summary>
        /// Logs a line only on a critical hit, but always waits 20.
        /// </summary>
        public void display_critical(Game_Battler target, UsableItem obj)
        {
            string text = null;

            if (target.critical)
            {
                if (target.isActor)
                {
                    text = Vocab.CriticalToActor;
                }
                else
                {
                    text = Vocab.CriticalToEnemy;
                }
                Globals.game_battlelog.AddLine(text);
            }
            wait(20);
        }

        /// <summary>
        /// missed is checked before evaded. When neither is set, HP and MP damage are both shown.
        /// </summary>
        public void display_damage(Game_Battler target, UsableItem obj)
        {
            if (target.missed)
            {
                display_miss(target, obj);
            }
            else if (target.evaded)
            {
                display_evasion(target, obj);
            }
            else
            {
                display_hp_damage(target, obj);
                display_mp_damage(target, obj);
            }
        }

        public void display_miss(Game_Battler target)
        {
            display_miss(target, null);
        }

        public void display_miss(Game_Battler target, UsableItem obj)
        {
            string text;
            // A null item counts as a plain physical attack. It gets the side-specific no-hit text
            // and the miss sound; other items get the failure text with no sound.
            if (obj == null || obj.physical_attack)
            {
                if (target.isActor)
                {
                    text = string.Format(Vocab.ActorNoHit, target.loc_name);
                }
                else
                {
                    text = string.Format(Vocab.EnemyNoHit, target.loc_name);
                }
                Globals.Sound.play_miss();
            }
            else
            {
                text = string.Format(Vocab.ActionFailure, target.loc_name);
            }
            Globals.game_battlelog.AddLine(text);
            wait(30);
        }

        public void display_evasion(Game_Battler target)
        {
            display_evasion(target, null);
        }

        /// <summary>
        /// Evasion always plays the evasion sound and logs side-specific text, then waits 30.
        /// </summary>
        public void display_evasion(Game_Battler target, UsableItem obj)
        {
            string text;
            if (target.isActor)
            {
                text = string.Format(Vocab.ActorEvasion, target.loc_name);
            }
            else
            {
                text = string.Format(Vocab.EnemyEvasion, target.loc_name);
            }
            Globals.Sound.play_evasion();
            Globals.game_battlelog.AddLine(text);
            wait(30);
        }

        public void display_hp_damage(Game_Battler target, UsableItem obj)
        {
            string text, text2;
            int time = 1;
            // Popups rise for enemy targets and stay and fade for actors. The recovery branch
            // forces stay and fade for both.
            MessageBehaviour behaviour = target is Game_Enemy ? MessageBehaviour.Up : MessageBehaviour.StayFade;
            Vector2 offset = Vector2.Zero;
            //should stay fade
            if (target.hp_damage == 0)
            {
                // Zero HP damage from an item that hits MP, or from an item with zero base damage,
                // shows nothing: no popup, log line or wait. Otherwise a "0" popup and a no-damage
                // line appear.
                if ((obj != null) && obj.damage_to_mp)//check for cases in which the interaction is meant to target magic_points
                    return;
                if ((obj != null) && obj.base_damage == 0)// the item did not have any damage.
                    return;
                text = 0.ToString();
                text2 = string.Format(Vocab.EnemyNoDamage, target.loc_name);
                time = 1;//message time.
            }
            else if (target.hp_damage > 0)//should go up
            {
                // A critical hit doubles the shake duration from 15 to 30. Actors shake with (3,
                // 7) and enemies with (-2, 5), and enemies also blink.
                int r = target.critical ? 2 : 1;
                if (target.isActor)
                {
                    text = target.hp_damage.ToString();
                    Globals.Sound.play_actor_damage();
                    Globals.game_battle.screen.start_shake(3, 7, 15 * r);
                }
                else
                {
                    text = target.hp_damage.ToString();

                    Globals.Sound.play_enemy_damage();
                    Globals.game_battle.screen.start_shake(-2, 5, 15 * r);
                    target.blink = true;
                }
                text2 = string.Format(Vocab.EnemyDamage, target.loc_name, Vocab.hp_a, text);
                time = 1;
            }
            else//do not go up, stay
            {
                // Negative damage is healing. The popup shows the absolute value, lasts time 0 and
                // is shifted 8 px left.
                text = (-target.hp_damage).ToString();

                Globals.Sound.play_recovery();
                time = 0;
                behaviour = MessageBehaviour.StayFade;
                offset.X -= 8;//just to align with how it's displayed relative to swing values
                text2 = string.Format(Vocab.EnemyRecovery, target.loc_name, Vocab.hp_a, text);
            }
            // A critical adds 5 to the message time. Normal damage goes from 1 to 6.
            if (target.critical)
            {
                time += 5;//message time.
            }
            // Enemy popups are placed 32 px right of the sprite position. Actor popups use the
            // sprite position plus the offset.
            if (target is Game_Enemy)//a bit of offsetting to compensate for having a weapon image and an outline
            {
                gpMessages.Add(new GameplayMessage(text, .75f, findPos(target) + Vector2.UnitX * 32 + offset, time, behaviour));
            }
            else
            {
                gpMessages.Add(new GameplayMessage(text, .75f, findPos(target) + offset, time, behaviour));
            }

            Globals.game_battlelog.AddLine(text2);
            wait(30);
        }

        public void display_mp_damage(Game_Battler target)
        {
            display_mp_damage(target, null);
        }

        public void display_mp_damage(Game_Battler target, UsableItem obj)
        {
            string text, text2;
            int time = 3;//message time.
            Vector2 offset = Vector2.Zero;
            MessageBehaviour behaviour = target is Game_Enemy ? MessageBehaviour.Up : MessageBehaviour.StayFade;
            // Dead targets and zero MP damage produce nothing. The popup and log line are skipped
            // without a wait.
            if (target.dead)
                return;
            //should stay fade
            if (target.mp_damage == 0)
            {
                return;
            }
            else if (target.mp_damage > 0)//should go up
            {
                text = target.mp_damage.ToString();
                time = 3;
                text2 = string.Format(Vocab.EnemyDamage, target.loc_name, Vocab.mp_a, text);
            }
            else//do not go up, stay
            {
                // MP recovery shows the absolute value with time 2, shifted 24 px right. The HP
                // recovery number is shifted 8 px left, so the two sit apart.
                text = (-target.mp_damage).ToString();
                Globals.Sound.play_recovery();
                time = 2;
                behaviour = MessageBehaviour.StayFade;
                offset.X += 24;
                text2 = string.Format(Vocab.EnemyRecovery, target.loc_name, Vocab.mp_a, text);
            }
            if (target.critical)
            {
                time += 5;//message time.
            }
            if (target is Game_Enemy)//a bit of offsetting to compensate for having a weapon image and an outline
            {
                gpMessages.Add(new GameplayMessage(text, .75f, findPos(target) + Vector2.UnitX * 32 + offset, time, behaviour));
            }
            else
            {
                gpMessages.Add(new GameplayMessage(text, .75f, findPos(target) + offset, time, behaviour));
            }
            Globals.game_battlelog.AddLine(text2);
            wait(30);
        }

        public void display_state_changes(Game_Battler target)
        {
            display_state_changes(target, null);
        }

        /// <summary>
        /// State messages are skipped for missed or evaded actions and for targets whose
        /// states_active is false. Otherwise added, removed and remaining states are logged in that
        /// order.
        /// </summary>
        public void display_state_changes(Game_Battler target, UsableItem obj)
        {
            if (target.missed)
                return;
            if (target.evaded)
                return;
            if (!target.states_active)
                return;

            display_added_states(target, obj);
            display_removed_states(target, obj);
            display_remained_states(target, obj);
        }

        public void display_added_states(Game_Battler target)
        {
            display_added_states(target, null);
        }

        public void display_added_states(Game_Battler target, UsableItem obj)
        {
            string text;
            // Each added state logs one line and waits 20. The death state instead starts the
            // collapse and logs the knockout text.
            foreach (State state in target.added_states)
            {
                if (target.isActor)
                {
                    text = string.Format(Vocab.StatusChange, target.loc_name, state.name);
                }
                else
                {
                    text = string.Format(Vocab.StatusChange, target.loc_name, state.name);
                }
                if (state.id == 1)  // ID = 1 is the default Death state.
                {
                    // The target is knocked out, so use the collapse.
                    target.perform_collapse();
                    text = string.Format(Vocab.Ko, target.loc_name);
                }
                Globals.game_battlelog.AddLine(text);
                wait(20);
            }
        }

        public void display_removed_states(Game_Battler target)
        {
            display_removed_states(target, null);
        }

        public void display_removed_states(Game_Battler target, UsableItem obj)
        {
            string text;
            // Only removed states with a non-empty message4 get a line. The line uses the
            // state_no_more format with the state name, not message4's text.
            foreach (State state in target.removed_states)
            {
                if (!state.message4.empty())
                {
                    text = string.Format(Vocab.state_no_more, target.loc_name, state.name);
                    Globals.game_battlelog.AddLine(text);
                    wait(20);
                }
            }
        }

        public void display_remained_states(Game_Battler target)
        {
            display_remained_states(target, null);
        }

        public void display_remained_states(Game_Battler target, UsableItem obj)
        {
            string text;
            // Only remaining states with a non-empty message3 are reported. The logged line is
            // built from the state_has_still format.
            foreach (State state in target.remained_states)
            {
                if (!state.message3.empty())
                {
                    text = target.loc_name + state.message3;
                    text = string.Format(Vocab.state_has_still, target.loc_name, state.name);
                    Globals.game_battlelog.AddLine(text);
                    wait(20);
                }
            }
        }

        public void display_failure(Game_Battler target)
        {
            display_failure(target, null);
        }

        /// <summary>
        /// Always logs the failure text and waits 20, whatever the item.
        /// </summary>
        public void display_failure(Game_Battler target, UsableItem obj)
        {
            string text = string.Format(Vocab.ActionFailure, target.loc_name);
            Globals.game_battlelog.AddLine(text);
            wait(20);
        }
        internal void DrawMessages()
        {
            // Every live message is drawn with the first loaded font.
            foreach (var x in gpMessages)
            {
                x.Draw(Globals.Device, Globals.Fonts[0]);
            }
        }
        public bool hasMessages
        {
            get
            {
                // True while any popup or balloon is still queued, including the fade-out of ones
                // already shown.
                return gpMessages.Count > 0;
            }
        }

        /// <summary>
        /// Uses the scene's active battler as the speaker.
        /// </summary>
        internal void display_targeting_message(RPG.Skill skill)
        {
            display_targeting_message(active_battler, skill);
        }

        internal void display_targeting_message(Game_Battler battler, Skill skill)
        {
            string text;
            // A null skill means a plain attack, and only a log line is written. A skill is shown
            // only if no live balloon is already attached to the battler's sprite.
            if (skill == null)
            {
                text = string.Format(Vocab.DoAttack, battler.loc_name);
                Globals.game_battlelog.AddLine(text);
            }
            else if (!gpMessages.Any(gpm => gpm.isBalloon && gpm.isAlive && gpm.parent == battler.sprite))// just a secondary way of avoiding timer displaying
            {
                text = skill.message1;
                if (text.Length > 0)
                {
                    // message1 may hold two lines separated by '|'. With one part the whole text
                    // is used. With more, enemies speak part [1] and actors part [0]. For "A|B",
                    // an actor says "A" and an enemy says "B".
                    string[] splitted = text.Split('|');
                    if (splitted.Length <= 1)
                    {
                        addMessage(new GameplayMessage(text, 0, 2.0f, Window_Base.rpgBrown, active_battler.sprite));
                    }
                    else
                    {
                        if (active_battler is Game_Enemy)
                        {
                            addMessage(new GameplayMessage(splitted[1], 0, 2.0f, Window_Base.rpgBrown, active_battler.sprite));
                        }
                        else
                        {
                            addMessage(new GameplayMessage(splitted[0], 0, 2.0f, Window_Base.rpgBrown, active_battler.sprite));
                        }
                    }
                }
                // A non-empty message2 is appended directly to the battler's name. Otherwise the
                // log line reads "<name> uses <skill>!".
                if (skill.message2.Length != 0)
                {
                    Globals.game_battlelog.AddLine(battler.loc_name + skill.message2);
                }
                else
                {
                    Globals.game_battlelog.AddLine(battler.loc_name + " uses " + skill.loc_name + "!");
                }
            }
        }
    }


}
