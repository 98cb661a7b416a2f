/*
 * Caches game resources loaded from the Content directory in static dictionaries, one per kind:
 * faces, characters, system images, pictures, animations, battlers, parallaxes, flash textures,
 * fonts and four audio groups. initialize must run first; it stores the content manager, graphics
 * device and sprite batch, creates the dictionaries and builds the purple placeholder texture.
 * Public getters go through one helper per resource type, which looks up its dictionary and on a
 * miss loads the asset, trying png before xnb for textures, wav before xnb for sounds and xnb
 * before mp3 for songs. Step, Clear, ClearBattle and MEMCLR age or drop cached entries. Maps are
 * loaded by number, or built in code for ids of 1000 and above.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
using RPG;

namespace RPG
{
    /// <summary>
    /// Cache game resources for easy access.
    /// Replaces Ruby script 03 Cache
    /// </summary>
    public static class Cache//Static Class
    {
        #region properties

        #region global fields

        /// <summary>
        /// The "main directory" relative to Content directory.
        /// </summary>
        public static string graphicPath = "Graphics/{0}/{1}";
        /// <summary>
        /// Age limit used by Step: an entry is dropped once its Counter, read after
        /// IncreaseCounter, goes above this value.
        /// </summary>
        private static int scenes_after_release = 1;
        /// <summary>
        /// Both separators are accepted, so "Audio/SE/hit" and "Audio\SE\hit" split into the same
        /// segments.
        /// </summary>
        private static char[] audiofileSeparators = new char[] { '/', '\\' };
        private static bool soundLock;

        #endregion
        #region image

        /// <summary>
        /// 2x2 purple texture built in initialize; TryLoadTexture returns it for images it cannot
        /// find, and Character compares against it to detect a miss.
        /// </summary>
        public static Texture2D TextureMissing;

        #region pictures

        /// <summary>
        /// Image dictionaries are looked up by filename, "_" and hue (see LoadTextureResource);
        /// flashTextures is keyed by the source texture's Name.
        /// </summary>
        public static SDictionary<string, Resource> Faces;
        public static SDictionary<string, Resource> Characters;
        public static SDictionary<string, Resource> Systems;
        public static SDictionary<string, Resource> Pictures;
        public static SDictionary<string, Resource> Animations;
        public static SDictionary<string, Resource> Battlers;
        public static SDictionary<string, Resource> Parallaxes;
        public static SDictionary<string, Resource> flashTextures;

        #endregion

        #region font

        public static SDictionary<string, Resource> Fonts;

        #endregion

        #region sound

        /// <summary>
        /// Audio dictionaries are keyed by the bare file name, without directory.
        /// </summary>
        public static SDictionary<string, Resource> SElist;
        public static SDictionary<string, Resource> MElist;
        public static SDictionary<string, Resource> BGMlist;
        public static SDictionary<string, Resource> BGSlist;

        #endregion

        #region animatiOne
        public static SDictionary<string, AnimatiOne> AnimatiOnes;
        #endregion
        #endregion
        /// <summary>
        /// Set by initialize; every loader below depends on it.
        /// </summary>
        public static MyContentManager Content;
        public static GraphicsDevice Device;
        public static SpriteBatch SpriteBatch;
        #endregion

        #region Platform independent things

        #region init/restore

        /// <summary>
        /// Must run before any other member, since the dictionaries, Content and Device are null
        /// until then.
        /// </summary>
        public static void initialize(GameServices game, SpriteBatch sb)
        {
            SpriteBatch = sb;
            Content = game.contentManager as MyContentManager;
            Device = game.GraphicsDevice;

            TextureMissing = TextureFactory.MakeTexture(Device, 2, 2, "Cache.initialize");
            TextureMissing.SetData(new Color[] { Color.Purple, Color.Purple, Color.Purple, Color.Purple });

            AnimatiOnes = new SDictionary<string, AnimatiOne>();


            Faces = new SDictionary<string, Resource>();
            Characters = new SDictionary<string, Resource>();
            Systems = new SDictionary<string, Resource>();
            Pictures = new SDictionary<string, Resource>();
            Animations = new SDictionary<string, Resource>();
            Battlers = new SDictionary<string, Resource>();
            Parallaxes = new SDictionary<string, Resource>();
            Fonts = new SDictionary<string, Resource>();
            flashTextures = new SDictionary<string, Resource>();
            SElist = new SDictionary<string, Resource>();
            BGMlist = new SDictionary<string, Resource>();
            BGSlist = new SDictionary<string, Resource>();
            MElist = new SDictionary<string, Resource>();

            // Seeds Characters with a texture under the empty key; its Name is set to empty, which
            // makes Flash build a new, uncached flash texture for it on each call.
            var characterMissing = Content.Load<Texture2D>("Graphics/eve");
            characterMissing.Name = "";
            Characters.Add("", new Resource("eve","System", characterMissing));
        }
        #endregion

        #region Graphical stuff
        #region Pictures
        /// <summary>
        /// Replaces $game_temp.face_name.
        /// Characters stored in Graphics/Faces
        /// </summary>
        public static Texture2D Face(string filename)
        {
            // LoadTextureResource returns null for a null or empty filename, and that case falls
            // back to the face named Missing; a filename that is not found goes through
            // TryLoadTexture's placeholder instead.
            Texture2D face = LoadTextureResource("Faces", Faces, filename, 0);
            if (face == null)
                face = LoadTextureResource("Faces", Faces, "Missing", 0);
            return face;
        }


        /// <summary>
        /// Player Characters and Followers.
        /// Replaces $game_player.character_name
        /// Characters stored in Graphics/Characters, then Graphics/Battlers
        /// </summary>
        public static Texture2D Character(string filename, out bool isFullSize)
        {
            // Looks in Characters first; on a miss it tries Battlers with hue 0, and isFullSize
            // becomes true only when that battler lookup finds a real texture. When both miss, the
            // battler result is returned as is.
            isFullSize = false;
            Texture2D character = LoadTextureResource("Characters", Characters, filename, 0);
            if (character == null || character == TextureMissing)
            {
                character = Battler(filename, 0);
                if (character != null && character != TextureMissing)
                    isFullSize = true;
            }
            return character;
        }

        #region Titles here - split screens are used for title generation

        /// <summary>
        /// Replaces $data_system.title_name
        /// Characters stored in Graphics/System
        /// </summary>
        public static Texture2D System(string filename)
        {
            return LoadTextureResource("System", Systems, filename, 0);
        }

        #endregion
        /// <summary>
        /// Replaces $game_picture.name
        /// Characters stored in Graphics/Pictures
        /// </summary>
        public static Texture2D Picture(string filename)
        {
            return LoadTextureResource("Pictures", Pictures, filename, 0);
        }

        #endregion
        #region Sprites
        /// <summary>
        /// General Sprites
        /// Replaces $data_item.animation_name, $data_weapon.animation_name, and $data_skill.animation_name
        /// Graphics are stored in Graphics/Animations
        /// </summary>
        public static Texture2D Animation(string filename, int hue)
        {
            return LoadTextureResource("Animations", Animations, filename, hue);
        }

        #endregion
        #region Char setTexture
        /// <summary>
        /// Used as secondary images for combat
        /// Replaces $game_troop.members.battler_name and $game_party.actors.battler_name
        /// Characters stored in Graphics/Battlers
        /// </summary>
        public static Texture2D Battler(string filename, int hue)
        {
            return LoadTextureResource("Battlers", Battlers, filename, hue);
        }
        #endregion
        #region misc class

        #region Tile
        /// <summary>
        /// background images "under" the map
        /// Replaces...$game_map.parallax_name
        /// Characters stored in Graphics/Parallaxes
        /// </summary>
        public static Texture2D Parallax(string filename)
        {
            return LoadTextureResource("Parallaxes", Parallaxes, filename, 0);
        }
        #endregion
        #region misc class
        #region Font
        #region system(?)
        /// <summary>
        /// Font bitmaps
        /// Characters stored in Font
        /// </summary>
        public static SpriteFont Font(string filename)
        {
            // Setting DefaultCharacter makes characters absent from the font draw as a space; the
            // empty catch also absorbs the NullReferenceException raised when no font was loaded,
            // so the result may be null.
            SpriteFont rv = LoadFontResource("Font", Fonts, filename);
            //trying to avoid possible exception
            try
            {
                rv.DefaultCharacter = ' ';
            }
            catch { }
            return rv;
        }

        #endregion
        #endregion
        #endregion
        #endregion
            #region maps
        internal static SoundEffect SE(string name)
        {
            // Expects at least three segments and uses only the third, e.g. "Audio/SE/hit" gives
            // "hit"; fewer segments throw IndexOutOfRangeException. The directory comes from the
            // fixed "SE" argument, not from the name.
            string[] dirs = name.Split(audiofileSeparators);
            return LoadAudioResource("SE", SElist, dirs[2]);
        }
        internal static Song ME(string name)
        {
            // Same three-segment rule as SE, resolved under the ME directory.
            string[] dirs = name.Split(audiofileSeparators);
            return LoadSongResource("ME", MElist, dirs[2]);
        }
        internal static Song BGM(string name)
        {
            string[] dirs = name.Split(audiofileSeparators);
            return LoadSongResource("BGM", BGMlist, dirs[2]);
        }
        internal static SoundEffect BGS(string name)
        {
            string[] dirs = name.Split(audiofileSeparators);
            return LoadAudioResource("BGS", BGSlist, dirs[2]);
        }

        #endregion
        #region helper
        private static Song LoadSongResource(string dirname, SDictionary<string, Resource> resourceDic, string filename)
        {

            // On a miss the Resource is stored even when TryLoadSong returned null, so a missing
            // song is not searched for again until its entry is dropped.
            if (filename == null || filename == "") return null;
            string name = filename;
            Resource resource = null;
            if (!resourceDic.TryGetValue(name, out resource))
            {
                Song audio = TryLoadSong("Audio/" + dirname + "/" + filename);
                resource = new Resource(filename, dirname, audio);
                resourceDic.Add(name, resource);
            }
            return resource.GetAsSong();
        }
        private static SoundEffect LoadAudioResource(string dirname, SDictionary<string, Resource> resourceDic, string filename)
        {

            // Unlike songs, a sound that cannot be found is not cached, so every call repeats the
            // file lookup.
            if (filename == null || filename == "" || filename.Length == 0) return null;
            string name = filename;
            Resource resource = null;
            if (!resourceDic.TryGetValue(name, out resource))
            {
                SoundEffect audio = TryLoadSound("Audio/" + dirname + "/" + filename);
                if (audio == null) return null;
                // assign key to sound effect --> XNA4
                audio.Name = name;
                resource = new Resource(filename, dirname, audio);
                resourceDic.Add(name, resource);
            }
            return resource.GetAsSoundEffect();
        }
        private static SpriteFont LoadFontResource(string dirname, SDictionary<string, Resource> resourceDic, string filename)
        {

            if (filename == null || filename == "") return null;
            string name = filename;
            Resource resource = null;
            if (!resourceDic.TryGetValue(name, out resource))
            {

                // Fonts resolve through graphicPath, e.g. "Graphics/Font/Main"; when no xnb exists
                // a Resource holding null is cached.
                SpriteFont texture = TryLoad<SpriteFont>(string.Format(graphicPath, dirname, filename));
                resource = new Resource(filename, dirname, texture);
                resourceDic.Add(name, resource);
            }
            return resource.GetAsFont();
        }
        private static Texture2D LoadTextureResource(string dirname, SDictionary<string, Resource> resourceDic, string filename, int hue)
        {
            
            if (filename == null || filename == "") return null;
            // Hue is part of the key, so one file at hue 0 and hue 30 is cached twice, as "hero_0"
            // and "hero_30".
            string name = filename + "_" + hue;
            Resource resource = null;
            // Also reloads when the cached texture has been disposed, for example after
            // Content.Unload in MEMCLR.
            if (!resourceDic.TryGetValue(name, out resource) || (resource.resource as Texture2D).IsDisposed)
            {

                bool found = false;
                Texture2D texture = TryLoadTexture(string.Format(graphicPath, dirname, filename), out found);
                // Hue shifting runs only for non-zero hue and its result is what gets cached, so
                // the shift is paid once per filename and hue.
                if (texture != null && hue != 0) texture = RPG.ImageTools.ModifyHue(hue, texture);
                if (texture != null)
                    texture.Name = name;
                resource = new Resource(filename, dirname, texture);
                resource.hue = hue;
                // Indexer assignment rather than Add, because a disposed entry may be replaced
                // under an existing key.
                resourceDic[name] = resource;
            }
            return resource.GetAsTexture();
        }
        #endregion
        #endregion
        #region MAPS
        public static Map Map(int _map_id)
        {
            // Ids below 1000 load "Data/Map" plus the id padded to three digits: 7 gives
            // "Data/Map007", 42 gives "Data/Map042", 123 stays "Data/Map123". A failed load
            // returns null.
            if (_map_id < 1000)
            {
                string map_id = _map_id.ToString();
                switch (map_id.Length)
                {
                    case 1:
                        map_id = "00" + map_id;
                        break;
                    case 2:
                        map_id = "0" + map_id;
                        break;
                }
                try
                {
                    return Content.Load<Map>("Data/Map" + map_id);
                }
                catch
                {
                    return null;
                }

            }
            else if (_map_id == 1000) return new Map(16, 512);
            else return new Map(_map_id - 1000);
        }
        #endregion

        #region misc

        /// <summary>
        /// Loads a glowing flash texture based on the given source texture.
        /// </summary>
        public static Texture2D Flash(Texture2D intex)
        {
            // Textures without a name get a fresh flash texture on every call and are not cached;
            // named ones are generated once and reused from flashTextures.
            if (intex.Name == null || intex.Name == "")
                return newFlashTexture(intex);
            if (!flashTextures.ContainsKey(intex.Name))
                flashTextures.Add(intex.Name, new Resource(intex.Name, "Flashes", newFlashTexture(intex)));
            return flashTextures[intex.Name].GetAsTexture();
        }
        private static Texture2D newFlashTexture(Texture2D intex) {
            Texture2D outtex = TextureFactory.MakeTexture(Device, intex.Width, intex.Height, intex.Tag + ".Cache.newFlashTexture");
            Color[] data = new Color[intex.Width * intex.Height];
            intex.GetData(data);
            for (int i = 0; i < data.Length; i++)
            {
                // Pixels with alpha above 100 turn white and keep their alpha, e.g.
                // (200,30,30,180) becomes (255,255,255,180); pixels at 100 or below are left
                // unchanged.
                if (data[i].A > 100) data[i] = new Color(255, 255, 255, (int)data[i].A);
            }
            outtex.SetData(data);
            return outtex;
        }
        #endregion
        #region release and step

        /// <summary>
        /// Mostly responsible ONLY for releasing resources.
        /// Not yet extended for Sound yet - INcomplete
        /// </summary>
        public static void Step()
        {

            // Systems and Fonts are not aged here, so they stay cached until ClearSystem,
            // ReleaseSystem or MEMCLR removes them.
            StepResourceDictionary(Faces);
            StepResourceDictionary(Characters);
            StepResourceDictionary(Pictures);
            StepResourceDictionary(Animations);
            StepResourceDictionary(Battlers);
            StepResourceDictionary(Parallaxes);
            StepResourceDictionary(flashTextures);
            StepResourceDictionary(SElist);
            StepResourceDictionary(BGMlist);
            StepResourceDictionary(BGSlist);
            StepResourceDictionary(MElist);
        }
        private static void StepResourceDictionary(Dictionary<string, Resource> d)
        {
            // Keys are copied first because removing from a Dictionary while enumerating its Keys
            // throws InvalidOperationException.
            string[] keys = d.Keys.ToArray();

            foreach (string k in keys)
            {
                Resource v = d[k];
                v.IncreaseCounter();
                if (v.Counter > scenes_after_release)
                {
                    // Removal only drops the cache entry; Dispose is not called here, unlike in
                    // ReleaseSystem.
                    d.Remove(k);
                }
            }
        }

        /// <summary>
        /// Clear the game graphic cache.
        /// </summary>
        public static void Clear()
        {
            // Ages the same dictionaries as Step except flashTextures, using the fixed limit of 1
            // in ClearResourceDictionary rather than scenes_after_release.
            ClearResourceDictionary(Faces);
            ClearResourceDictionary(Characters);
            ClearResourceDictionary(Pictures);
            ClearResourceDictionary(Animations);
            ClearResourceDictionary(Battlers);
            ClearResourceDictionary(Parallaxes);
            ClearResourceDictionary(SElist);
            ClearResourceDictionary(BGMlist);
            ClearResourceDictionary(BGSlist);
            ClearResourceDictionary(MElist);
        }
        public static void ClearSystem()
        {
            // The null check lets this run before initialize has created Systems.
            if (Systems != null)
                ClearResourceDictionary(Systems);
        }

        /// <summary>
        /// Same aging as StepResourceDictionary but with a fixed threshold: an entry goes once its
        /// Counter exceeds 1.
        /// </summary>
        private static void ClearResourceDictionary(Dictionary<string, Resource> d)
        {
            string[] keys = d.Keys.ToArray();

            foreach (string k in keys)
            {
                Resource v = d[k];
                v.IncreaseCounter();
                if (v.Counter > 1)
                {
                    d.Remove(k);
                }
            }
        }
        #endregion
        #endregion

        #region Try Load
        public static Texture2D TryLoadTexture(string path, out bool found)
        {
            // Tries a raw png first, read straight from disk with FromStream, then a compiled xnb
            // through the content manager; e.g. "Graphics/Faces/hero" checks
            // "Content/Graphics/Faces/hero.png", then "Content/Graphics/Faces/hero.xnb".
            if (File.Exists("Content/" + path + ".png"))
            {
                using (FileStream fileStream = File.OpenRead("Content/" + path + ".png"))
                {
                    found = true;
                    return Texture2D.FromStream(Device, fileStream);
                }
            }
            else
            {

                if (File.Exists("Content/" + path + ".xnb"))
                {
                    found = true;
                    return Content.Load<Texture2D>(path);
                }
            }
            // Not found: found is false and the shared placeholder comes back instead of null.
            found = false;
            return TextureMissing;
        }
        private static T TryLoad<T>(string path)
        {
            // Only compiled xnb assets are considered; otherwise default(T) is returned, which is
            // null for reference types such as SpriteFont.
            if (File.Exists("Content/" + path + ".xnb"))
            {
                return Content.Load<T>(path);
            }
            return default(T);
        }
        /// <summary>
        /// Loads a dictionary.
        /// </summary>
        public static LocalDictionary LoadDictionary(string name)
        {
            return Content.Load<LocalDictionary>(name);
        }
        private static SoundEffect TryLoadSound(string path)
        {
            string missingPath;
            // Order of attempts: a wav file, then an xnb asset, then an xnb named missing in the
            // same directory, and null when none exists.
            if (File.Exists("Content/" + path + ".wav"))
            {
                using (FileStream fileStream = File.OpenRead("Content/" + path + ".wav"))
                {
                    return SoundEffect.FromStream(fileStream);
                }
            }
            else if (File.Exists("Content/" + path + ".xnb"))
            {
                return Content.Load<SoundEffect>(path);
            }
            else
            {
                missingPath = Path.Combine(Path.GetDirectoryName(path), "missing");
                if (File.Exists("Content/" + missingPath + ".xnb"))
                    return Content.Load<SoundEffect>(missingPath);
                else
                    return null;
            }

        }
        private static Song TryLoadSong(string path)
        {
            // Songs prefer the xnb asset and fall back to an mp3 opened through Song.FromUri with
            // a relative path; null when neither exists.
            if (File.Exists("Content/" + path + ".xnb"))
            {
                return Content.Load<Song>(path);
            }
            else
            {
                if (File.Exists("Content/" + path + ".mp3"))
                {
                 return Song.FromUri("Test", new Uri("Content/" + path + ".mp3", UriKind.Relative));
                } 
            }
            return null;

        }
        #endregion

        #region helper
        /// <summary>
        /// Make sure we can play SEs
        /// Called by AudioManager ONLY
        /// </summary>
        internal static void SoundLock()
        {
            soundLock = true;
        }
        #endregion

        #region Battle

        public static void ClearBattle()
        {
            // Ages only the battle-related dictionaries, with the same threshold as Clear.
            ClearResourceDictionary(Animations);
            ClearResourceDictionary(Battlers);
        }

        public static void ReleaseSystem(string name)
        {
            // An unknown name does nothing; a known one is removed from Systems before its Dispose
            // runs.
            Resource res = null;
            if (Systems.TryGetValue(name, out res))
            {
                Systems.Remove(name);
                res.Dispose();
            }
        }
        #endregion


        #region game context lost stuff
        public static void OnGameResumed()
        {
        }
        private static void ReloadFDictionary(Dictionary<string, Resource> Dic, string path)
        {
            foreach (string name in Dic.Keys)
            {
                if (name == "") continue;
            }
        }
        private static void ReloadDictionary(Dictionary<string, Resource> Dic, string path)
        {
            foreach (string name in Dic.Keys)
            {
                if (name == "") continue;
            }
        }
        #endregion

        /// <summary>
        /// First ages every image and audio dictionary like Clear, plus Systems; then
        /// Content.Unload releases assets loaded through the content manager, and texture entries
        /// whose texture was disposed get reloaded on the next request by LoadTextureResource's
        /// IsDisposed check. Fonts and the four audio dictionaries are then emptied outright.
        /// </summary>
        public static void MEMCLR()
        {
            ClearResourceDictionary(Faces);
            ClearResourceDictionary(Characters);
            ClearResourceDictionary(Systems);
            ClearResourceDictionary(Pictures);
            ClearResourceDictionary(Animations);
            ClearResourceDictionary(Battlers);
            ClearResourceDictionary(Parallaxes);
            ClearResourceDictionary(SElist);
            ClearResourceDictionary(BGMlist);
            ClearResourceDictionary(BGSlist);
            ClearResourceDictionary(MElist);
            Content.Unload();
            Fonts.Clear();
            SElist.Clear();
            BGMlist.Clear();
            BGSlist.Clear();
            MElist.Clear();

        }
    }
  }
