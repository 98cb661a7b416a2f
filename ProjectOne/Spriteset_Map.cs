/*
 * Builds and drives the sprite layers that render a map or battle scene: a tile map, a wrapped
 * parallax background, character sprites, twenty picture sprites and a weather layer. The
 * constructor creates the layers in a fixed order, and the tilemap must come first because
 * create_characters writes into its fixed_chars list. On the overworld it then pins unlocked areas
 * on the minimap, and it runs one update before the map picture is built. Each frame, update()
 * reads shared Globals state, choosing battle or map data by game_temp.in_battle, and pushes
 * scroll offsets and state into every layer. The draw methods then render tiles, characters,
 * light, pictures and weather in that order, and Dispose releases the layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RPG;
using ProjectOne;

namespace ProjectOne
{
    class Spriteset_Map : IDisposable
    {
        /// <summary>
        /// Screen-sized rectangle handed to every sprite created here; it is set before the
        /// tilemap, which takes it in its constructor.
        /// </summary>
        public Rectangle viewport1;
        TileMap2D tilemap;
        Spriteset_Weather weather;
        /// <summary>
        /// Name of the last parallax seen. It starts null, so the first update always differs from
        /// the current name and records it, loading the image only when that name is non-empty.
        /// </summary>
        string parallax_name;
        /// <summary>
        /// Moving sprites refreshed and drawn every frame; fixed events go to the tilemap's
        /// fixed_chars instead. Outside battle the player's sprite is always added last, and
        /// update_shadow relies on that.
        /// </summary>
        List<Sprite_Character> character_sprites;
        Sprite_Wrapped parallax;
        List<Sprite_Picture> picture_sprites;

        /// <summary>
        /// Scroll offset set in update_tilemap by dividing the display position by 8, e.g.
        /// display_x 256 gives oX 32.
        /// </summary>
        public int oX;
        public int oY;

        public Spriteset_Map()
        {
            create_viewports();
            create_tilemap();
            create_parallax();
            create_characters();
            create_shadow();
            create_weather();
            create_pictures();
            create_timer();
            // On the overworld, events whose names start with MAP carry an area id after those
            // three letters. A pin is added only for areas the party has unlocked: an event named
            // MAP12 gives areaID 12 and is pinned if unlocks.areas[12] is true. A non-numeric
            // suffix makes int.Parse throw.
            if (Globals.game_map.isOverworldMap)
            {
                foreach (RPG.Event eve in Globals.data_map.events.Values)
                {
                    if (eve.name.StartsWith("MAP"))
                    {
                        int areaID = int.Parse(eve.name.Substring(3, eve.name.Length - 3));  
                        if (Globals.game_party.unlocks.areas[areaID])
                        {
                            tilemap.minimap.add_pin(eve.x, eve.y);
                        }
                    }
                }
            }
            // The first update sets scroll offsets, records the parallax and positions sprites
            // before CreateMapPicture is called.
            update();
            tilemap.CreateMapPicture();
        }

        public void create_viewports()
        {
            viewport1 = new Rectangle(0, 0, Globals.mapMaxWidth, Globals.mapMaxHeight);
        }

        public void create_tilemap()
        {
            tilemap = new TileMap2D(viewport1);
            // Tile sets count as customized if any of the nine tilemap indices (one per entry in
            // tilemap_names) is non-zero; in that case PrepareBitmapTiles loads suffixed variants.
            bool customized = false;
            for (int p = 0; p < 9; p++)
            {
                customized |= !(Globals.game_variables.get_tilemap_index(p) == 0);
            }
            PrepareBitmapTiles(customized);

            // Battle and map each own their data and passages, and in_battle picks which pair the
            // tilemap draws.
            tilemap.map_data = Globals.game_temp.in_battle ? Globals.game_battle.data : Globals.game_map.data;
            tilemap.passages = Globals.game_temp.in_battle ? Globals.game_battle.passages : Globals.game_map.passages;
            // Ceiling division of the map size by TileMap2D.sizeInTiles gives the number of blocks
            // that cover the map; with a block size of 16, a 33-wide map needs (33 + 15) / 16 = 3.
            tilemap.MaxiTileDrawW = (tilemap.map_data.sizex + TileMap2D.sizeInTiles - 1) / TileMap2D.sizeInTiles;
            tilemap.MaxiTileDrawH = (tilemap.map_data.sizey + TileMap2D.sizeInTiles - 1) / TileMap2D.sizeInTiles;

            if (Globals.game_map.isOverworldMap)
            {
                tilemap.CreateMiniMap();
            }
        }

        /// <summary>
        /// Assigns the nine tile set textures to TileMap2D slots 0 to 8. In customized mode each
        /// slot loads "Tile" + name + index, so slot 2 with index 3 loads TileA33, and a zero index
        /// loads the base name. Slot 8 with a zero index instead falls back to TileEBasedOnMapId.
        /// The default branch loads the base names directly.
        /// </summary>
        private static void PrepareBitmapTiles(bool customized)
        {
            if (customized)
            {
                for (int i = 0; i < 9; i++)
                {
                    int tilemap_index = Globals.game_variables.get_tilemap_index(i);
                    string suffix = tilemap_index > 0 ? tilemap_index.ToString() : "";
                    if (i < 8 || suffix != "")
                    {
                        TileMap2D.SetBitmap(i, Cache.System("Tile" + tilemap_names[i] + suffix));
                    }
                    else
                    {
                        TileMap2D.SetBitmap(8, TileEBasedOnMapId());
                    }
                }
            }
            else
            {
                TileMap2D.SetBitmap(0, Cache.System("TileA1"));
                TileMap2D.SetBitmap(1, Cache.System("TileA2"));
                TileMap2D.SetBitmap(2, Cache.System("TileA3"));
                TileMap2D.SetBitmap(3, Cache.System("TileA4"));
                TileMap2D.SetBitmap(4, Cache.System("TileA5"));
                TileMap2D.SetBitmap(5, Cache.System("TileB"));
                TileMap2D.SetBitmap(6, Cache.System("TileC"));
                TileMap2D.SetBitmap(7, Cache.System("TileD"));
                TileMap2D.SetBitmap(8, TileEBasedOnMapId());

            }
        }


        /// <summary>
        /// Picks the E tile set for the current scene. The overworld always uses TileE2; then a
        /// fixed list of map ids uses TileE1, ids 151 and up use TileE3, ids 85 to 150 and 76 use
        /// TileE2, and the rest use TileE1. The order of checks matters: 287 would match the &gt;=
        /// 151 test if that came first.
        /// </summary>
        internal static Texture2D TileEBasedOnMapId()
        {
            int map_id = Globals.game_temp.in_battle ? Globals.game_battle.map_id : Globals.game_map.map_id;
            if (Globals.game_map.isOverworldMap)
            {
                return Cache.System("TileE2");
            }
            else if (map_id == 287 || map_id == 288 || map_id == 314 || map_id == 321 || map_id == 322)
            {
                return Cache.System("TileE1");
            }
            else if (map_id >= 151)
            {
                return Cache.System("TileE3");
            }
            else if (map_id >= 85 || map_id ==  76)
            {
                return Cache.System("TileE2");
            }
            else
            {
                return Cache.System("TileE1");
            }
        }

        public void create_parallax()
        {
            // The parallax sits at z 1, and update_parallax loads its bitmap once a non-empty name
            // appears.
            parallax = new Sprite_Wrapped(viewport1);
            parallax.visible = true;
            parallax.z = 1;
        }


        /// <summary>
        /// Builds sprites for drawable events, then, outside battle, for vehicles, caterpillar
        /// followers and finally the player. Fixed events are updated once and handed to the
        /// tilemap rather than updated here each frame. On the overworld the player sprite gets
        /// zoom 72 and a vertical origin of 42.
        /// </summary>
        public void create_characters()
        {
            this.character_sprites = new List<Sprite_Character>();
            this.tilemap.fixed_chars = new List<Sprite_Character>();
            Sprite_Character sprite;
            foreach (int i in Globals.game_set.events.Keys)
            {
                if (Globals.game_set.events[i].eve.toDraw)
                {
                    sprite = new Sprite_Character(viewport1, Globals.game_set.events[i]);
                    if (!Globals.game_set.events[i].eve.isFixed)
                    {
                        character_sprites.Add(sprite);
                    }
                    else
                    {
                        sprite.update();
                        tilemap.fixed_chars.Add(sprite);
                    }
                }
            }
            if (!Globals.game_temp.in_battle)
            {
                foreach (Game_Vehicle i in Globals.game_map.vehicles)
                {
                    sprite = new Sprite_Character(viewport1, i);
                    character_sprites.Add(sprite);
                }
                // Followers get sprites only off the overworld and while the show_caterpillar
                // switch is off; each follower's deltaZ is reset to 0.
                bool caterpillar = !Globals.game_map.isOverworldMap && !Globals.game_switches.show_caterpillar;
                int priority = 1;
                if (caterpillar)
                {

                    foreach (Game_Follower catmember in Globals.game_party.followers)
                    {
                        this.character_sprites.Add(new Sprite_Character(viewport1, catmember));
                        this.character_sprites[character_sprites.Count - 1].character.deltaZ = 0;
                        priority += 1;
                    }
                }
                this.character_sprites.Add(new Sprite_Character(viewport1, Globals.game_player));
                if (Globals.game_map.isOverworldMap)
                {
                    int overworldZoom = 72;
                    this.character_sprites[character_sprites.Count - 1].zoom_x = overworldZoom;
                    this.character_sprites[character_sprites.Count - 1].zoom_y = overworldZoom;
                    this.character_sprites[character_sprites.Count - 1].oPos.Y = 42;

                }
            }
            // Light sub textures are built from the same list, so they cover every moving sprite
            // created above.
            if (Globals.AutolightSettings.enabled)
            {
                this.tilemap.CreateLightSubTextures(character_sprites);
            }
        }

        public void create_shadow()
        {
        }

        public void create_weather()
        {
            weather = new Spriteset_Weather();
        }

        public void create_pictures()
        {
            picture_sprites = new List<Sprite_Picture>();
            // Each of the 20 picture sprites is bound to the screen picture slot of the same
            // index, so screen.pictures must hold at least 20 entries.
            for (int i = 0; i < 20; i++)
            {
                picture_sprites.Add(new Sprite_Picture(viewport1, Globals.game_map.screen.pictures[i]));
            }
        }

        public void create_timer()
        {
        }

        /// <summary>
        /// Tears layers down in the same order they were created; the steps whose create
        /// counterparts are empty are empty too.
        /// </summary>
        public void Dispose()
        {
            dispose_tilemap();
            dispose_parallax();
            dispose_characters();
            dispose_shadow();
            dispose_weather();
            dispose_pictures();
            dispose_timer();
            dispose_viewports();
        }

        public void dispose_tilemap()
        {
            tilemap.Dispose();
        }

        public void dispose_parallax()
        {
        }

        public void dispose_characters()
        {
            foreach (Sprite_Character i in character_sprites)
            {
                i.dispose();
            }
        }

        public void dispose_shadow()
        {
        }

        public void dispose_weather()
        {
            weather.dispose();
        }

        public void dispose_pictures()
        {
            foreach (Sprite_Picture i in picture_sprites)
            {
                i.dispose();
            }
        }

        public void dispose_timer()
        {
        }

        public void dispose_viewports()
        {
        }

        /// <summary>
        /// Per-frame refresh. In battle the battle state advances first, so the layers below read
        /// its new display position and parallax.
        /// </summary>
        public void update()
        {
            if (Globals.game_temp.in_battle)
            {
                Globals.game_battle.update();
            }
            update_tilemap();
            update_parallax();
            update_characters();
            update_shadow();
            update_weather();
            update_pictures();
        }

        public void update_tilemap()
        {
            if (Globals.game_temp.in_battle)
            {
                this.oX = Globals.game_battle.display_x / 8;
                this.oY = Globals.game_battle.display_y / 8;
            }
            else
            {
                this.oX = Globals.game_map.display_x / 8;
                this.oY = Globals.game_map.display_y / 8;
            }
            tilemap.oPos.X = this.oX;
            tilemap.oPos.Y = this.oY;
            tilemap.Update();
        }

        public void update_parallax()
        {
            if (Globals.game_temp.in_battle)
            {
                // The image is reloaded only when the name changes. An empty name keeps the
                // previous bitmap but still records the new name, which makes has_parallax false.
                if (parallax_name != Globals.game_battle.parallax_name)
                {
                    this.parallax_name = Globals.game_battle.parallax_name;
                    if (this.parallax_name != "")
                    {
                        this.parallax.bitmap = Cache.Parallax(this.parallax_name);
                    }
                }
                // Offsets are recomputed every frame from the current bitmap, so the background
                // follows the display position.
                this.parallax.oPos.X = Globals.game_battle.calc_parallax_x(parallax.bitmap);
                this.parallax.oPos.Y = Globals.game_battle.calc_parallax_y(parallax.bitmap);
                this.parallax.update();
            }
            else
            {
                if (parallax_name != Globals.game_map.parallax_name)
                {
                    this.parallax_name = Globals.game_map.parallax_name;
                    if (this.parallax_name != "")
                    {
                        this.parallax.bitmap = Cache.Parallax(this.parallax_name);
                    }
                }
                this.parallax.oPos.X = Globals.game_map.calc_parallax_x(parallax.bitmap);
                this.parallax.oPos.Y = Globals.game_map.calc_parallax_y(parallax.bitmap);
                this.parallax.update();
            }
        }

        public void update_characters()
        {
            foreach (Sprite_Character i in character_sprites)
            {
                i.update();
            }
            // Light sub textures refresh after the sprites move, so they match this frame's
            // positions.
            tilemap.UpdateLightSubTextures();
        }

        /// <summary>
        /// Runs only with autolight enabled. Outside battle, with character lighting on, the last
        /// sprite (the player, added last by create_characters) feeds the light map; otherwise the
        /// light map is built with no character.
        /// </summary>
        public void update_shadow()
        {
            if (Globals.AutolightSettings.enabled)
            {
                if (Globals.AutolightSettings.character && !Globals.game_temp.in_battle)
                {
                    tilemap.UpdateCharacterLightMapSubTexture(character_sprites[character_sprites.Count - 1]);
                    tilemap.CreateLightMapTex(character_sprites[character_sprites.Count - 1]);
                }
                else
                {
                    tilemap.CreateLightMapTex(null);
                }
            }
        }

        public void update_weather()
        {
            // Weather follows the map screen's type and strength and scrolls with the map display
            // position divided by 8, the same offset the tilemap uses outside battle.
            this.weather.type = Globals.game_map.screen.weather_type;
            this.weather.max = (int)Globals.game_map.screen.weather_max;
            this.weather.ox = Globals.game_map.display_x / 8;
            this.weather.oy = Globals.game_map.display_y / 8;
            this.weather.update();

        }

        public void update_pictures()
        {
            foreach (Sprite_Picture i in picture_sprites)
            {
                i.update();
            }
        }

        /// <summary>
        /// Draws the parallax in its own sprite batch using the map screen's shake; when batching
        /// is true nothing is drawn.
        /// </summary>
        internal void DrawParallax(bool batching)
        {
            if (!batching)
            {
                Globals.SpriteBatchBegin(DrawContext.Map, SpriteSortMode.Deferred);
                this.parallax.Draw((int)Globals.game_map.screen.shake);
                Globals.SpriteBatch.End();
            }
        }

        internal void pre_draw()
        {
            tilemap.pre_draw();
        }

        /// <summary>
        /// Draws tiles without light, then visible characters, then the light layer, then pictures
        /// outside battle, then weather. A null shake is filled from the battle or map screen, and
        /// pictures without a bitmap are skipped.
        /// </summary>
        internal void draw(int? shake)
        {
            tilemap.DrawNoLight();
            if (shake == null)
            {
                if (Globals.game_temp.in_battle)
                {
                    shake = (int)Globals.game_battle.screen.shake;
                }
                else
                {
                    shake = (int)Globals.game_map.screen.shake;
                }
            }
            foreach (Sprite_Character sprite in this.character_sprites)
            {
                if (inView(sprite))
                {
                    sprite.Draw((int)shake);
                }
            }
            tilemap.DrawLight();
            if (!Globals.game_temp.in_battle)
            {
                foreach (Sprite_Picture sprite in this.picture_sprites)
                {
                    if (sprite.bitmap != null)
                    {
                        sprite.Draw((int)shake);
                    }
                }
            }
            weather.draw();
        }

        /// <summary>
        /// Keeps a sprite if part of it could be on screen, with a half-width margin horizontally
        /// and a full-height margin vertically. With width 32, a sprite at x = -15 is drawn and one
        /// at x = -16 is not.
        /// </summary>
        private bool inView(Sprite_Character sprite)
        {
            return sprite.y > -sprite.height && sprite.x > -sprite.width / 2
                && sprite.y < Globals.renderSize.Y + sprite.height && sprite.x < Globals.renderSize.X + sprite.width / 2;
        }

        internal void DrawLight()
        {
            tilemap.DrawLight();
        }

        /// <summary>
        /// Same as draw but without the light pass and with shake always taken from the current
        /// screen, for callers that draw light separately through DrawLight.
        /// </summary>
        internal void DrawNoLight()
        {
            tilemap.DrawNoLight();
            int shake = (int)(Globals.game_temp.in_battle ? Globals.game_battle.screen.shake : Globals.game_map.screen.shake);
            foreach (Sprite_Character sprite in this.character_sprites)
            {
                if (inView(sprite))
                {
                    sprite.Draw(shake);
                }
            }
            if (!Globals.game_temp.in_battle)
            {
                foreach (Sprite_Picture sprite in this.picture_sprites)
                {
                    if (sprite.bitmap != null)
                    {
                        sprite.Draw(shake);
                    }
                }
            }
            weather.draw();
        }

        /// <summary>
        /// Returns the texture for tile slot p using the same rules PrepareBitmapTiles applies in
        /// customized mode; p must be 0 to 8 to index tilemap_names.
        /// </summary>
        internal static Texture2D get_bitmap(int p)
        {
            int tilemap_index = Globals.game_variables.get_tilemap_index(p);
            string suffix = tilemap_index > 0 ? tilemap_index.ToString() : "";
            if (p < 8 || suffix != "")
            {
                return Cache.System("Tile" + tilemap_names[p] + suffix);
            }
            else
            {
                return TileEBasedOnMapId();
            }
        }

        /// <summary>
        /// Name part of each slot's texture, indexed by slot 0 to 8.
        /// </summary>
        static internal String[] tilemap_names = { "A1", "A2", "A3", "A4", "A5", "B", "C", "D", "E" };
        public bool has_parallax
        {
            get
            {
                return this.parallax_name != "";
            }
        }



        /// <summary>
        /// Needs the minimap, which create_tilemap only creates on the overworld.
        /// </summary>
        internal void add_map_pin(int x, int y)
        {
            tilemap.minimap.add_pin(x, y);
        }

        /// <summary>
        /// Finds the moving sprite bound to the event. First throws if none matches, which includes
        /// fixed events kept in the tilemap.
        /// </summary>
        internal Sprite get_sprite_for_event(Game_Event found_event)
        {
            return this.character_sprites.First(s => s.character == found_event);
        }
    }
}
