/*
 * LoadContent takes the device, sprite batch and content manager from the services, builds the
 * helpers and loads the database; LoadDictionaries rebuilds everything bound to Vocab.lang. Scenes
 * sit on a stack, and only its top receives Update and Draw each frame. Initialize fixes the frame
 * size from the back buffer's shape, and reset_resize decides where the frame lands. Draw renders
 * the top scene into BufferToTarget, then scales that onto the back buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RPG;

namespace ProjectOne
{
    /// <summary>
    /// The game's shared state: the devices and services Game1 hands over, the database,
    /// the game objects, the scene stack, and the frame's render target with its sizes.
    /// </summary>
    internal static class Globals
    {
        #region Services

        public static GraphicsDeviceManager DeviceManager;
        public static GraphicsDevice Device;
        public static SpriteBatch SpriteBatch;
        public static MyContentManager Content;
        public static GraphicsManagement Graphics;
        public static GraphicHelper GraphicHelper;
        public static InputHelper Input;
        public static SoundManager Sound;
        /// <summary>
        /// This is a single font slot, filled by LoadFont.
        /// </summary>
        public static SpriteFont[] Fonts = new SpriteFont[1];
        public static BloomComponent bloom;
        public static AchievementProvider AchiProvider;
        public static AdProvider AdProvider;
        public static Random rangen = new Random();
        public static TimeSpan ElapsedGameTime;
        public static TimeSpan TotalGameTime;
        public static float timeoffset;
        public static string current_version_string;
        public static CultureInfo original_culture;
        public static bool initialized;
        public static bool Fullscreen_Resolution_locked;
        public static bool UIEnabled = true;
        public static bool IsTrial = true;
        private static DisplayMode displayMode;

        #endregion

        #region Database

        public static RPG.System data_system;
        /// <summary>
        /// Database arrays are indexed from 0 while ids start at 1, so readers use id - 1, as with
        /// data_enemies[enemy_id - 1].
        /// </summary>
        public static Actor[] data_actors;
        public static Class[] data_classes;
        public static Skill[] data_skills;
        public static Item[] data_items;
        public static Weapon[] data_weapons;
        public static Armor[] data_armors;
        public static State[] data_states;
        public static Enemy[] data_enemies;
        public static Troop[] data_troops;
        public static Animation[] data_animations;
        public static CommonEvent[] data_common_events;
        public static MapInfos[] data_mapinfo;
        public static Area[] data_areas;
        public static Map data_world_encounters;
        public static Map data_map;
        public static Map data_battle;
        public static List<string> data_tags;
        public static LocalDictionary event_dictionary;
        public static LocalDictionary item_dictionary;
        public static LocalDictionary item_dictionary_en;
        /// <summary>Lower-case item names: { kind (0 item, 1 weapon, 2 armor), id, icon }.</summary>
        public static Dictionary<string, int[]> itemNames;
        /// <summary>
        /// This has the same layout as itemNames, but it is built once in LoadContent from the
        /// names as loaded, before any dictionary.
        /// </summary>
        public static Dictionary<string, int[]> itemNamesEng;
        public static Dictionary<string, Game_EnemyCharacter> EnemyToCharName = new Dictionary<string, Game_EnemyCharacter>();

        #endregion

        #region Game objects

        public static Game_Temp game_temp;
        public static Game_System game_system;
        public static Game_Message game_message;
        public static Game_Switches game_switches;
        public static Game_Variables game_variables;
        public static Game_SelfSwitches game_self_switches;
        public static Game_Actors game_actors;
        public static Game_Party game_party;
        public static Game_Troop game_troop;
        public static Game_Map game_map;
        public static Game_Battle game_battle;
        public static Game_Set game_set;
        public static Game_Player game_player;
        public static Game_BattleLog game_battlelog;
        public static Game_Options game_options;
        public static Game_Achievements game_achieves;
        public static Autolight_Settings AutolightSettings = new Autolight_Settings();
        public static List<Game_Sidequest> game_sidequests = new List<Game_Sidequest>();

        public static int completed_sidequests
        {
            // Each sidequest level is its own entry, so every completed level counts.
            get { return game_sidequests.Count(sq => sq.completed); }
        }

        /// <summary>The secrets a player can find: the areas of the world.</summary>
        public static int max_secrets
        {
            // This is 0 before the database is loaded.
            get { return data_areas == null ? 0 : data_areas.Length; }
        }

        #endregion

        #region Scene stack

        /// <summary>
        /// The last entry is the top scene.
        /// </summary>
        private static List<Scene_Base> scene_stack = new List<Scene_Base>();
        internal static Scene_Base new_scene;

        internal static Scene_Base scene
        {
            get { return scene_stack.Count > 0 ? scene_stack[scene_stack.Count - 1] : null; }
        }

        internal static void scene_stack_push(Scene_Base scene)
        {
            scene_stack.Add(scene);
        }

        internal static void scene_stack_pop_last()
        {
            // pre_terminate runs while the scene is still on the stack and terminate after its
            // removal, so terminate sees the scene below as top.
            Scene_Base last = scene;
            if (last == null)
                return;
            last.pre_terminate();
            scene_stack.Remove(last);
            last.terminate();
        }

        internal static void clear_stack()
        {
            // Scenes are popped from the top, so each one gets both terminate calls, in reverse
            // push order.
            while (scene_stack.Count > 0)
                scene_stack_pop_last();
        }

        #endregion

        #region Render target and sizes

        /// <summary>The size of the frame the game draws (the map view).</summary>
        public static Point renderSize = new Point(544, 416);
        public static int mapMaxWidth { get { return renderSize.X; } }
        public static int mapMaxHeight { get { return renderSize.Y; } }
        public static RenderTarget2D BufferToTarget;
        public static Texture2D screenTex;
        public static Viewport renderTargetViewport;
        /// <summary>Where the frame lands on the back buffer.</summary>
        public static Viewport bufferToRTViewport;
        /// <summary>Centres the 544x416 menus in the frame.</summary>
        public static Matrix menuTranslateMatrix = Matrix.Identity;
        public static Color tintColor = Color.White;
        /// <summary>The sprites of additive blending (blend_type 1) the frame's draw left for one additive batch.</summary>
        public static List<Sprite> AdditiveBlendingSpriteList = new List<Sprite>();
        /// <summary>
        /// SpriteBatchBegin remembers this so that SpriteBatchContinue can begin again with the
        /// same transform.
        /// </summary>
        private static DrawContext currentContext;

        /// <summary>
        /// Map and battle use the same size as the frame.
        /// </summary>
        public static Point getMapSize()
        {
            return renderSize;
        }

        public static Point getBattleSize()
        {
            return renderSize;
        }

        internal static void saveDisplayMode(DisplayMode mode)
        {
            displayMode = mode;
        }

        /// <summary>
        /// Sets the frame size from the back buffer (the reference height is 416, the width follows the
        /// window's shape) and makes the render target for it.
        /// </summary>
        public static void Initialize(bool force)
        {
            // Before the device exists nothing happens, and initialized stays as it was.
            if (Device == null)
                return;
            PresentationParameters pp = Device.PresentationParameters;
            int height = 416;
            // The width keeps the back buffer's shape at height 416, never below 544, or stays 544
            // with CutWidth. For example, 1920x1080 gives 416*1920/1080 = 739.6, rounded to 740,
            // and 800x600 gives 554.7, rounded to 555.
            int width = Preferences.instance.CutWidth ? 544 : Math.Max(544, (int)Math.Round(height * pp.BackBufferWidth / (float)pp.BackBufferHeight));
            Point size = new Point(width, height);
            // The target is remade only when forced, missing or of another size, and the cached
            // screenTex is then dropped.
            if (force || BufferToTarget == null || size != renderSize)
            {
                renderSize = size;
                if (BufferToTarget != null)
                    BufferToTarget.Dispose();
                // PreserveContents keeps the target's pixels when it is set again after another
                // target.
                BufferToTarget = new RenderTarget2D(Device, renderSize.X, renderSize.Y, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                if (screenTex != null)
                    screenTex.Dispose();
                screenTex = null;
            }
            renderTargetViewport = new Viewport(0, 0, renderSize.X, renderSize.Y);
            // A 740-wide frame, for example, shifts the menus right by (740 - 544) / 2 = 98.
            menuTranslateMatrix = Matrix.CreateTranslation((renderSize.X - 544) / 2, (renderSize.Y - 416) / 2, 0);
            // The frame's placement depends on renderSize, so it is recomputed here.
            reset_resize();
            initialized = true;
        }

        /// <summary>Fits the frame into the back buffer, keeping its shape.</summary>
        public static void reset_resize()
        {
            if (Device == null)
                return;
            PresentationParameters pp = Device.PresentationParameters;
            // This takes the largest scale at which both sides fit; without stretch it is floored
            // to a whole number of at least 1. A 740x416 frame in 1920x1080 gives min(2.59, 2.60)
            // = 2.59, floored to 2, a 1480x832 area at (220, 124).
            float scale = Math.Min(pp.BackBufferWidth / (float)renderSize.X, pp.BackBufferHeight / (float)renderSize.Y);
            if (!Preferences.instance.stretch)
                scale = Math.Max(1f, (float)Math.Floor(scale));
            int w = (int)(renderSize.X * scale);
            int h = (int)(renderSize.Y * scale);
            bufferToRTViewport = new Viewport((pp.BackBufferWidth - w) / 2, (pp.BackBufferHeight - h) / 2, w, h);
        }

        public static void SpriteBatchBegin(DrawContext context, SpriteSortMode mode)
        {
            SpriteBatchBegin(context, mode, BlendState.AlphaBlend);
        }

        public static void SpriteBatchBegin(DrawContext context, SpriteSortMode mode, BlendState blend)
        {
            currentContext = context;
            // Only the Menu context gets the centring translation; the others draw at the frame's
            // origin.
            Matrix transform = context == DrawContext.Menu ? menuTranslateMatrix : Matrix.Identity;
            // Every batch uses point sampling with clamping, no depth and no culling.
            SpriteBatch.Begin(mode, blend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone, null, transform);
        }

        /// <summary>Ends the batch and begins it again in the same context with another order and blend.</summary>
        public static void SpriteBatchContinue(SpriteSortMode mode, BlendState blend)
        {
            // This must be called inside a batch begun by SpriteBatchBegin, whose context it
            // reuses.
            SpriteBatch.End();
            SpriteBatchBegin(currentContext, mode, blend);
        }

        #endregion

        #region Content

        public static void LoadContent(GameServices services)
        {
            Device = services.GraphicsDevice;
            SpriteBatch = (SpriteBatch)services.spriteBatch;
            Content = (MyContentManager)services.contentManager;
            // Cache is set up before anything is loaded through it.
            Cache.initialize(services, SpriteBatch);
            Graphics = new GraphicsManagement();
            GraphicHelper = new GraphicHelper();
            Input = new InputHelper();
            Sound = new SoundManager();
            AudioFile.Sound = Sound;
            Scene_Base.pauseMenuOverlay = new Texture2D(Device, 1, 1);
            // The overlay is a single pixel of black, with 164 for alpha, passed through
            // preMultiplied.
            Scene_Base.pauseMenuOverlay.SetData(new[] { Color.Black.preMultiplied(164) });

            data_system = Content.Load<RPG.System>("Data/System");
            data_actors = Content.Load<Actor[]>("Data/Actors");
            data_classes = Content.Load<Class[]>("Data/Classes");
            data_skills = Content.Load<Skill[]>("Data/Skills");
            data_items = Content.Load<Item[]>("Data/Items");
            data_weapons = Content.Load<Weapon[]>("Data/Weapons");
            data_armors = Content.Load<Armor[]>("Data/Armors");
            data_states = Content.Load<State[]>("Data/States");
            data_enemies = Content.Load<Enemy[]>("Data/Enemies");
            data_troops = Content.Load<Troop[]>("Data/Troops");
            data_animations = Content.Load<Animation[]>("Data/Animations");
            data_common_events = Content.Load<CommonEvent[]>("Data/CommonEvents");
            // Common events and troops have their command parameters digested once, right after
            // loading.
            foreach (CommonEvent common_event in data_common_events)
                common_event.DigestParameters();
            foreach (Troop troop in data_troops)
                troop.DigestParameters();
            data_mapinfo = Content.Load<MapInfos[]>("Data/MapInfos");
            data_areas = Content.Load<Area[]>("Data/Areas");
            data_world_encounters = Cache.Map(444);
            // This collects every distinct tag of all enemies, skipping null slots.
            data_tags = data_enemies.Where(e => e != null).SelectMany(e => e.tags).Distinct().ToList();
            // These are built from the names as loaded; LoadDictionaries later builds itemNames
            // the same way.
            itemNamesEng = ItemNames(data_items, data_weapons, data_armors);
        }

        /// <summary>The dictionaries of the chosen language (Vocab.lang): words, event texts, item names.</summary>
        internal static void LoadDictionaries()
        {
            // Vocab.lang picks the file, and all dictionaries, names, sidequests and help pages
            // are reloaded here.
            Vocab.vocab_dictionary = Cache.LoadDictionary(string.Format("Data/Vocab_{0}", Vocab.lang));
            event_dictionary = Cache.LoadDictionary(Paths.data);
            item_dictionary = Cache.LoadDictionary(Paths.item);
            item_dictionary_en = Cache.LoadDictionary(Paths.item_en);
            itemNames = ItemNames(data_items, data_weapons, data_armors);
            // The sidequest list is replaced, not merged.
            game_sidequests = LoadSidequests();
            LoadHelpPages();
        }

        /// <summary>
        /// The help pages of the chosen language (Paths.HelpPages): blocks parted by a blank line,
        /// each its name, then its text.
        /// </summary>
        private static void LoadHelpPages()
        {
            string text;
            using (System.IO.StreamReader reader = new System.IO.StreamReader(TitleContainer.OpenStream(Paths.HelpPages)))
                text = reader.ReadToEnd().Replace("\r", "");
            // A blank line parts two pages, and empty pieces are dropped.
            string[] pages = text.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
            Vocab.HelpPagesNames = new string[pages.Length];
            Vocab.HelpPages = new string[pages.Length];
            Vocab.HelpPagesCompiled = new string[pages.Length];
            for (int i = 0; i < pages.Length; i++)
            {
                // The first line is the page's name; the rest is its text, with trailing white
                // space cut.
                int end = pages[i].IndexOf('\n');
                Vocab.HelpPagesNames[i] = pages[i].Substring(0, end);
                Vocab.HelpPages[i] = pages[i].Substring(end + 1).TrimEnd();
                // Each text is compiled once by Vocab.Compile and kept beside it.
                Vocab.HelpPagesCompiled[i] = Vocab.Compile(Vocab.HelpPages[i]);
            }
        }

        /// <summary>The sidequests of the chosen language: each entry of its dictionary is a chain of levels.</summary>
        private static List<Game_Sidequest> LoadSidequests()
        {
            List<Game_Sidequest> sidequests = new List<Game_Sidequest>();
            LocalDictionary dictionary = Cache.LoadDictionary(Paths.Sidequests);
            foreach (string name in dictionary.Keys)
            {
                Game_Sidequest[] levels = Sidequest_Factory.Create(name, dictionary[name]);
                // Every later level is chained onto the first, and all levels join the list.
                for (int i = 1; i < levels.Length; i++)
                    levels[0].Chain(levels[i]);
                sidequests.AddRange(levels);
            }
            return sidequests;
        }

        private static Dictionary<string, int[]> ItemNames(Item[] items, Weapon[] weapons, Armor[] armors)
        {
            Dictionary<string, int[]> names = new Dictionary<string, int[]>();
            BaseItem[][] kinds = { items, weapons, armors };
            for (int kind = 0; kind < kinds.Length; kind++)
                foreach (BaseItem item in kinds[kind])
                    if (item != null && !names.ContainsKey(item.name.ToLowerInvariant()))
                        names[item.name.ToLowerInvariant()] = new[] { kind, item.id, item.icon_index };
            return names;
        }

        /// <summary>Loads the font of the chosen language (Chinese has its own).</summary>
        public static void LoadFont(bool reload = false)
        {
            string name = Vocab.lang == "cn" ? "Font_cn" : "Font";
            // The font is reloaded when asked, when none is set, or when the cache's font for the
            // name differs.
            if (reload || Fonts[0] == null || Fonts[0] != Cache.Font(name))
                Fonts[0] = Cache.Font(name);
        }

        public static void LoadMap(int map_id, out Map map)
        {
            map = Cache.Map(map_id);
        }

        public static void UpdateTrial()
        {
            // Trial mode holds while the Steam user is not subscribed to the app.
            IsTrial = !Steamworks.SteamApps.BIsSubscribed();
            current_version_string = ApplicationUtilities.GetVersionString();
        }

        #endregion

        #region Frame

        public static void Update()
        {
            // Input, graphics and sound update before the top scene, so the scene sees this
            // frame's input.
            Input.Update();
            Graphics.Update();
            Sound.update((float)ElapsedGameTime.TotalSeconds);
            if (scene != null)
                scene.Update();
        }

        /// <summary>Draws the top scene into the frame, then the frame onto the back buffer, as bright as the fade leaves it.</summary>
        public static void Draw()
        {
            Scene_Base top = scene;
            // The additive list is emptied each frame, and the scene's draw fills it.
            AdditiveBlendingSpriteList.Clear();
            Graphics.SetRenderTarget(BufferToTarget);
            Device.Clear(Color.Black);
            if (top != null)
            {
                top.pre_draw();
                top.draw();
                // Additive sprites are drawn in one batch after the scene's draw and before
                // post_draw.
                if (AdditiveBlendingSpriteList.Count > 0)
                {
                    SpriteBatchBegin(DrawContext.Map, SpriteSortMode.FrontToBack, BlendState.Additive);
                    foreach (Sprite sprite in AdditiveBlendingSpriteList)
                        sprite.DrawAdditive(0);
                    SpriteBatch.End();
                }
                top.post_draw();
            }
            // Drawing switches back to the back buffer, cleared to black around
            // bufferToRTViewport.
            Graphics.SetRenderTarget(null);
            Device.Clear(Color.Black);
            SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);
            byte brightness = Graphics.fadeAmount;   // the screen's fade out and in
            // The frame is tinted by brightness, so 0 draws it black and 255 draws it unchanged;
            // opaque blending ignores alpha.
            SpriteBatch.Draw(BufferToTarget, bufferToRTViewport.Bounds, new Color(brightness, brightness, brightness));
            SpriteBatch.End();
        }

        #endregion
    }
}
