/*
 * Runs the walking map: each frame it advances the interpreter, map, player, system, sprites,
 * message window and pop-ups, then, only while no message is shown, handles transfers, encounters,
 * the menu key and scene changes. Other code asks for a scene by setting the string
 * Globals.game_temp.next_scene, which update_scene_change dispatches once the player stands still.
 * The spriteset is disposed whenever a scene is called over the map or the player transfers, and
 * rebuilt from Update or update_transfer_player; while it is null nothing is drawn. The popups
 * list holds the gold and HP balloons until they die.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The map: the player walks, events run, and the interpreter calls the other scenes.
    /// </summary>
    class Scene_Map : Scene_Base
    {
        internal Spriteset_Map spriteset;
        private Window_Message message_window;
        private Window_AchiMessage achi_window;
        private List<GameplayMessage> popups = new List<GameplayMessage>();

        public override Screen_Type screen_type { get { return Screen_Type.GamePlayScreen; } }
        public override Scene_Type scene_type { get { return Scene_Type.Map; } }

        protected override bool savegame_enabled
        {
            // Saving is allowed unless the game system has saving switched off.
            get { return !Globals.game_system.save_disabled; }
        }

        public Scene_Map()
        {
            start();
        }

        public override void start()
        {
            Globals.game_map.refresh();
            spriteset = new Spriteset_Map();
            message_window = new Window_Message();
            achi_window = new Window_AchiMessage();
            // The balloon texture is static, so it is loaded once and shared by every map scene.
            if (GameplayMessage.bigBalloon == null)
            {
                // the speech balloon of the gold and HP pop-ups: the first cell of the balloon sheet
                GameplayMessage.bigBalloon = Cache.System("Balloon");
            }
            // Set before base.start so the base scene sees the map as pausable from the start.
            can_pause = true;
            base.start();
        }

        public override void terminate()
        {
            dispose_spriteset();
            base.terminate();
        }

        protected override void returnScene()
        {
        }

        public override void Update()
        {
            // Added before the pause check, so paused and waiting frames also count as time on the
            // map.
            Globals.game_party.stats.time_spent_in_map += (long)Globals.ElapsedGameTime.TotalMilliseconds;
            base.Update();
            // While paused or while the graphics wait, nothing below runs, so pop-ups and events
            // freeze too.
            if (paused_this_frame || Globals.Graphics.waiting)
            {
                return;
            }
            if (spriteset == null)
            {
                // back from a scene called over the map: the map is drawn anew
                spriteset = new Spriteset_Map();
            }
            Globals.game_map.interpreter.update();
            Globals.game_map.update();
            Globals.game_player.update();
            Globals.game_system.update();
            spriteset.update();
            message_window.Update();
            Globals.AchiProvider.update_popup(achi_window);
            update_popups();
            // While a message is visible, transfers, encounters, the menu and scene changes wait
            // until it closes.
            if (!Globals.game_message.visible)
            {
                update_transfer_player();
                update_encounter();
                update_call_menu();
                update_scene_change();
            }
        }

        private void update_transfer_player()
        {
            if (!Globals.game_player.transfer)
            {
                return;
            }
            // The old map's sprites go before the transfer; the map is updated once so the new
            // spriteset is built from the new map's state.
            dispose_spriteset();
            Globals.game_player.perform_transfer();
            Globals.game_map.autoplay();
            Globals.game_map.update();
            spriteset = new Spriteset_Map();
        }

        private void update_encounter()
        {
            // Encounters fire only once the step counter has reached zero or below, no event is
            // running and encounters are enabled.
            if (Globals.game_player.encounter_count > 0)
            {
                return;
            }
            if (Globals.game_map.interpreter.running())
            {
                return;
            }
            if (Globals.game_system.encounter_disabled)
            {
                return;
            }
            int troop_id = Globals.game_player.make_encounter_troop_id();
            // Troop ids start at 1 while the table starts at 0: id 3 reads data_troops[2]; an id
            // of 0 or below means no battle.
            if (troop_id > 0 && Globals.data_troops[troop_id - 1] != null)
            {
                Globals.game_troop.setup(troop_id);
                Globals.game_troop.can_escape = true;
                Globals.game_temp.battle_proc = null;
                Globals.game_temp.next_scene = "battle";
            }
        }

        private void update_call_menu()
        {
            // Back asks for the menu, but not while an event runs or the menu is disabled; the
            // request is carried out by update_scene_change.
            if (Globals.Input.click(Command.BACK))
            {
                if (Globals.game_map.interpreter.running())
                {
                    return;
                }
                if (Globals.game_system.menu_disabled)
                {
                    return;
                }
                Globals.game_temp.menu_beep = true;
                Globals.game_temp.next_scene = "menu";
            }
        }

        private void update_scene_change()
        {
            // A requested scene stays in next_scene until the player stops moving.
            if (Globals.game_player.moving)
            {
                return;
            }
            switch (Globals.game_temp.next_scene)
            {
                case null:
                    return;
                case "battle":
                    call_battle();
                    break;
                case "shop":
                    call_map_scene(new Scene_Shop(false));
                    break;
                case "skillshop":
                    call_map_scene(new Scene_Shop(true));
                    break;
                case "menu":
                    call_map_scene(new Scene_Menu(0));
                    break;
                case "save":
                    call_map_scene(new Scene_File(true, FromScene.Event));
                    break;
                // Game over empties the scene stack, so the map is not returned to.
                case "gameover":
                    Globals.game_temp.next_scene = null;
                    Globals.clear_stack();
                    Globals.scene_stack_push(new Scene_Gameover());
                    break;
                case "title":
                    Globals.game_temp.next_scene = null;
                    command_to_title();
                    break;
                default:
                    // "map" (the battle's end, already here) and the scenes the map has none of
                    Globals.game_temp.next_scene = null;
                    break;
            }
        }

        private void call_battle()
        {
            // A fresh step count is drawn before the battle, and the map's music and background
            // sound are kept in game_temp before they are stopped.
            Globals.game_player.make_encounter_count();
            Globals.game_player.straighten();
            Globals.game_temp.map_bgm = Globals.Sound.LastBGM;
            Globals.game_temp.map_bgs = Globals.Sound.LastBGS;
            Globals.Sound.stop_BGM();
            Globals.Sound.stop_BGS();
            Globals.Sound.play_battle_start();
            Globals.game_system.battle_bgm.play();
            call_map_scene(new Scene_Battle());
        }

        /// <summary>Opens a scene over the map; the map's sprites are made anew when it comes back.</summary>
        private void call_map_scene(Scene_Base scene)
        {
            // The scene is called first; the null spriteset then makes draw skip and Update
            // rebuild it on return.
            call_scene(scene);
            dispose_spriteset();
        }

        private void dispose_spriteset()
        {
            if (spriteset != null)
            {
                spriteset.Dispose();
                spriteset = null;
            }
        }

        public void show_gold_change(int amount)
        {
            add_popup(string.Format("+{0} {1}", amount, Vocab.gold), Globals.game_player);
        }

        public void show_hp_change(int amount, int actor_index)
        {
            Game_Character character = Globals.game_player;
            // Index 0 is the player; 1 to followers.Count pick a follower, e.g. 2 gives
            // followers[1]; anything else falls back to the player.
            if (actor_index > 0 && actor_index <= Globals.game_party.followers.Count)
            {
                character = Globals.game_party.followers[actor_index - 1];
            }
            // Positive amounts get a "+"; negative ones keep their own minus, so -15 reads "-15"
            // followed by Vocab.hp_a, and 0 reads "0".
            add_popup(string.Format("{0}{1} {2}", amount > 0 ? "+" : "", amount, Vocab.hp_a), character);
        }

        /// <summary>A balloon over the character's head (GameplayMessage lifts it by the balloon's height).</summary>
        private void add_popup(string text, Game_Character character)
        {
            // Placed at the character's screen x and at screen_y - 32 + balloon height: with
            // screen_y 200 and a 48-pixel balloon, y is 216.
            popups.Add(new GameplayMessage(text, 0, 1.5f, Color.DarkBlue,
                new Vector2(character.screen_x, character.screen_y - 32 + GameplayMessage.bigBalloon.Height)));
        }

        private void update_popups()
        {
            // Walks backward so RemoveAt does not shift an unvisited pop-up; each one ages by a
            // fixed 1/60 second per updated frame.
            for (int i = popups.Count - 1; i >= 0; i--)
            {
                popups[i].Update(1f / 60f);
                if (!popups[i].isAlive)
                {
                    popups.RemoveAt(i);
                }
            }
        }

        public override void pre_draw()
        {
            if (spriteset != null)
            {
                spriteset.pre_draw();
            }
        }

        public override void draw()
        {
            if (spriteset == null)
            {
                return;
            }
            // The parallax is drawn on its own, before the map batch, so it lies underneath it.
            if (spriteset.has_parallax)
            {
                spriteset.DrawParallax(false);
            }
            // FrontToBack orders the map sprites by layer depth; the pop-ups follow in a separate
            // batch, so they land on top.
            Globals.SpriteBatchBegin(DrawContext.Map, SpriteSortMode.FrontToBack);
            spriteset.draw(null);
            Globals.SpriteBatch.End();
            if (popups.Count > 0)
            {
                Globals.SpriteBatchBegin(DrawContext.Map, SpriteSortMode.Deferred);
                foreach (GameplayMessage popup in popups)
                {
                    popup.Draw();
                }
                Globals.SpriteBatch.End();
            }
        }
    }
}
