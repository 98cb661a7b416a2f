/*
 * Shows one save slot: its label, a preview picture, the party members with their levels, and when
 * the save was created. Construction checks for the slot's base file, preferring the .bin form and
 * falling back to .xml. It deserializes a SaveDataBase, copies out the party lists and the
 * timestamp, and loads the slot's own picture or else a cached episode picture. Any exception
 * while loading marks the slot as absent, and Draw then shows only the label. Dispose releases the
 * picture unless it came from the cache, along with the black texture and the storage handle.
 */
using System;
using Microsoft.Xna.Framework;
using System.IO;
using System.Collections.Generic;
using RPG;
using Microsoft.Xna.Framework.Graphics;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace ProjectOne
{
    class Window_FileInfo:Window_Base
    {
        public Texture2D pic;
        public Texture2D black;
        private Rectangle picRect;

        public string filename;
        public bool file_exist;

        private float name_width;

        public DateTime time_stamp;
        private bool filemode_xml;
        private int file_index;
        private IsolatedStorageFile istorage;

        private List<string> characters_names = new List<string>();
        private List<int> characters_indxs = new List<int>();
        private List<int> characters_lvls = new List<int>();
        
        public Window_FileInfo(int file_index, string filename)
        {
            initialize(file_index, filename);
        }

        public void initialize(int file_index, string filename)
        {
            // Fixed 544x180 panel placed 236 pixels down.
            initialize(new Rectangle(0, 236, 544, 180));
            this.file_index = file_index;
            this.filename = filename;
            black = TextureFactory.MakeTexture(Globals.Device, 1, 1, "FileInfo_Window.initialize");
            black.SetData<Color>( new Color[] { Color.Black});
            // Slot numbers are shown starting at one, so file_index 0 reads as "1".
            string s = Vocab.File + string.Format(" {0}", file_index + 1);
            name_width = Globals.Fonts[0].MeasureString(s).X;
            load_gamedata();
        }


        public override void Dispose()
        {
            dispose_pic();
            if (black != null)
                MC.Dispose(black);
            if (characters_names != null)
                characters_names.Clear();
            if (characters_indxs != null)
                characters_indxs.Clear();
            if (characters_lvls != null)
                characters_lvls.Clear();
            if (istorage != null)
                istorage.Dispose();
            base.Dispose();
        }


        public void load_gamedata()
        {

            // Zero ticks is the timestamp kept when no save loads.
            time_stamp = new DateTime(0);

            // check base file
            filemode_xml = false;
            // filemode_xml is set as soon as the .bin file is missing, even if the .xml file is
            // missing too; load_Base reads it only when file_exist is true.
            file_exist = FileTools.FileExists(filename + "base.bin");
            if (file_exist == false)
            {
                file_exist = FileTools.FileExists(filename + "base.xml");
                filemode_xml = true;
            }
            load_Base();
        }

        private void load_Base()
        {
            if (file_exist)
            {
                try
                {
                     SaveDataBase save_data;
                    if (filemode_xml == false)
                    {
                        save_data = FileTools.readFromFile<SaveDataBase>(filename + "base.bin");
                    }
                    else
                    {
                        using (Stream file = FileTools.OpenStreamRead(filename + "base.xml"))
                        {
                       
                             XmlSerializer xml = new XmlSerializer(typeof(SaveDataBase));
                             save_data = (SaveDataBase)xml.Deserialize(file);
                            file.Close();
                        }
                    }
                    // The three lists are taken over from the save as they are.
                    // draw_party_characters walks them by the count of names, so indices and
                    // levels need at least as many entries.
                    characters_names = save_data.names;
                    characters_indxs = save_data.indxs;
                    characters_lvls = save_data.lvls;


                    // Ticks from the save rebuild the creation time, and any previous picture is
                    // released before a new one loads.
                    time_stamp = new DateTime(save_data.ticks);
                    // Make graphic
                    dispose_pic();
                    MC.preRegister();
                    pic = FileTools.LoadPng(filename + "pic", Globals.Device);
            
                    // The fallback picture comes from the cache under a Cap_ name, and dispose_pic
                    // leaves such pictures alone.
                    if (pic == null)
                    { // if not available, load the picture of the associated episode
                        pic = RPG.Cache.Picture(string.Format("Cap_{0}", save_data.episode));
                    }
                    
                    MC.register(pic, "PNG.FileInfo_Window.load_base");
                    picRect = new Rectangle(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
                }
                catch (System.Exception)
                {
                    // A read or deserialization failure is treated the same as a missing save.
                    file_exist = false;
                }
            }
            // With no save, the picture reference is cleared so Draw skips the picture, party and
            // time.
            if (!file_exist)
            {
                dispose_pic();
                pic = null;
            }
        }

        private void dispose_pic()
        {
            // Pictures named with a Cap_ prefix are shared through the cache, so only other
            // pictures are disposed here.
            if (pic != null && !pic.IsDisposed)
            {
                // Do not Dispose from cached.
                if (pic.Name == null || (
                    !pic.Name.StartsWith("Graphics/Pictures/Cap_") &&
                    !pic.Name.StartsWith("Cap_")))
                    MC.Dispose(pic);
            }
        }
        /// <summary>
        /// Returns null when the save method is neither isolated storage nor a plain file.
        /// </summary>
        private Stream openReadFile(string path)
        {
            if (FileTools.saveMethod == SaveMethod.IsolatedStorage) // Isolated Storage
                return new IsolatedStorageFileStream(path, FileMode.Open, FileAccess.Read, FileShare.None, istorage);
            else if (FileTools.saveMethod == SaveMethod.File) // file in App Data
                return System.IO.File.Open(path, FileMode.Open, System.IO.FileAccess.Read);
            else
                return null;

        }

        public override void Draw()
        {
            base.Draw();
            fontColor = normal_color();
            string s = Vocab.File + string.Format(" {0}", file_index + 1);
            // name
            draw_text_now(4 + WLH / 2, WLH / 2, 200, WLH, s);
            name_width = Globals.Fonts[0].MeasureString(s).X;
            
            if(file_exist && pic != null)
            {
                // The picture box is the panel inset 144 pixels on each side and 16 top and
                // bottom: 256x148 for this panel.
                picRect = new Rectangle(rectangle.Left + 144, rectangle.Top + 16, rectangle.Width - 288, rectangle.Height - 32);
                float window_relation = (float)pic.Width / picRect.Width;
                float pic_relation = (float)pic.Height / picRect.Height;
                // Fits the picture inside the box and centres it on the other axis. A 640x480
                // picture gives ratios 2.5 and about 3.24, so its width becomes 197 and it shifts
                // 29 pixels right.
                if (window_relation > pic_relation)
                {
                    int new_height = (int)(pic.Height / window_relation);
                    picRect.Y += (picRect.Height - new_height) / 2;
                    picRect.Height = new_height;
                }
                else
                {
                    int new_width = (int)(pic.Width / pic_relation);
                    picRect.X += (picRect.Width - new_width) / 2;
                    picRect.Width = new_width;
                }
                Globals.SpriteBatch.Draw(pic, picRect, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1f);
                
                // Party members are drawn down the right side, 36 pixels apart.
                draw_party_characters(496, 52);

                // Creation date and time go on the left, below the slot label.
                draw_playtime(WLH, 34 + WLH / 2, 128, 1);
            } 
            
        }

        public void draw_party_characters(int x, int y)
        {
            for (int i = 0; i < characters_names.Count; i++)
            {
                string name = characters_names[i];
                int index = characters_indxs[i];
                draw_character(name, index, x, y + i * 36);
                // Each level label sits 82 pixels left of and 30 pixels above its character.
                draw_text_now(x - 82, y - 30 + i * 36, 64, WLH, "LvL:" + characters_lvls[i].ToString(), 2);
            }
        }
        public void draw_playtime(int x, int y, int width, int align)
        {
            fontColor = normal_color();
            // Three lines: a label, the short date, then the long time.
            draw_text_now(x, y, width, WLH, Vocab.created + " :",  align);
            y += WLH;
            draw_text_now(x, y, width, WLH, time_stamp.ToShortDateString(), align);
            y += WLH;
            draw_text_now(x, y, width, WLH, time_stamp.ToLongTimeString(), align);
        }

        public override void Update()
        {
            base.Update();
            // fit the pic
            if (pic != null)
            {
                // Sizes the box to a third of the picture, centred across a 544-pixel span.
                picRect = new Rectangle(rectangle.Left + (int)(544 - pic.Width * 0.33f) / 2, 
                    rectangle.Top + 12, (int)(pic.Width * 0.33f), (int)(pic.Height * 0.33f));
            }
        }
    }
}
