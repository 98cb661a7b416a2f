/*
 * Shows one save slot in a grid of two rows. On creation it looks for the slot's base file as
 * .bin, falling back to .xml, and reads party names, sprite indices, timestamp and play time from
 * it. Draw shows these next to the slot number. Read failures are stored in file_error and drawn
 * as an error line instead of the party. Setting selected moves the cursor around the slot label,
 * so the label width is measured before the first assignment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using RPG;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectOne
{
    internal class Window_SaveFile : Window_Base
    {
        public string filename;
        public bool file_exist;
        public DateTime time_stamp;
        private bool _selected;
        public bool filemode_xml;
        private int file_index;

        private long total_sec;
        private List<string> characters_names = new List<string>();
        private List<int> characters_indxs = new List<int>();
        private IsolatedStorageFile istorage;
        public FileError file_error = FileError.None;
        private float name_width;
        private int time_played;

        public Window_SaveFile(int file_index, string filename, int win_index)
        {
            initialize(file_index, filename, win_index);
        }

        public void initialize(int file_index, string filename, int win_index)
        {
            // win_index picks column win_index/2 and row win_index%2. For example, index 3 gives
            // x=272 and y=146.
            initialize(new Rectangle(272 * (win_index / 2), 56 + (win_index % 2) * 90, 272, 90));
            this.file_index = file_index;
            this.filename = filename;
            load_gamedata();

            string txt = Vocab.File + string.Format(" {0}", file_index + 1);
            name_width = Globals.Fonts[0].MeasureString(txt).X;
            selected = false;
        }

        public void load_gamedata()
        {

            time_stamp = new DateTime(0L);
            filemode_xml = false;
            // The .bin file wins when both files exist. filemode_xml is set whenever the .bin is
            // absent, even if the .xml is absent too.
            file_exist = FileTools.FileExists(filename + "base.bin");
            if (!file_exist)
            {
                file_exist = FileTools.FileExists(filename + "base.xml");
                filemode_xml = true;
            }
            load_Base();
        }
        private void check_file(string dir, string file)
        {
            file_exist = istorage.FileExists(dir + file + ".bin");
            if (!file_exist)
            {
                file_exist = istorage.FileExists(dir + file + ".xml");
                filemode_xml = true;            
            }
        }

        /// <summary>
        /// Binary data is read through FileTools, and XML is deserialized with DTDs prohibited and
        /// no resolver. When no file exists, the fields keep their defaults.
        /// </summary>
        public void load_Base()
        {
            if (file_exist)
            {
                try
                {
                    if (!filemode_xml)
                    {
                        var save_base = FileTools.readFromFile<SaveDataBase>(filename + "base.bin");
                        characters_names = save_base.names;
                        characters_indxs = save_base.indxs;
                        time_stamp = new DateTime(save_base.ticks);
                        total_sec = save_base.timeplayed;
                        return;
                    }
                    else
                    {
                        using (Stream s = openReadWriteFile(filename + "base.xml"))
                        {
                            XmlSerializer reader = new XmlSerializer(typeof(SaveDataBase));
                            var save_base = (SaveDataBase)reader.Deserialize(XmlReader.Create(s, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));

                            s.Close();
                            characters_names = save_base.names;
                            characters_indxs = save_base.indxs;
                            time_stamp = new DateTime(save_base.ticks);
                            total_sec = save_base.timeplayed;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A truncated stream is recorded as FileError.Load and any other exception as
                    // Generic; Draw checks this value.
                    if (e is EndOfStreamException)
                    {
                        file_error = FileError.Load;
                    }
                    else
                    {
                        file_error = FileError.Generic;
                    }
                }
            }
        }
        /// <summary>
        /// Opens the path for the configured save method; any other method gives null.
        /// </summary>
        private Stream openReadWriteFile(string path)
        {
            if (FileTools.saveMethod == SaveMethod.IsolatedStorage)//isolated_storage
                return new IsolatedStorageFileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None, istorage);
            else if (FileTools.saveMethod == SaveMethod.MyDocuments)//mydocs / win-saves
                return File.Open(path, FileMode.Open, FileAccess.ReadWrite);
            return null;
        }
        public override void Draw()
        {
            base.Draw();
            fontColor = normal_color();
            string txt = Vocab.File + string.Format(" {0}", file_index + 1);
            draw_text_now(4 + WLH / 2, WLH / 2, 200, WLH, txt);
            name_width = Globals.Fonts[0].MeasureString(txt).X;
            // Party and play time appear only for a file that exists and was read without error. A
            // missing file shows just the label.
            if (file_exist && file_error == FileError.None)
            {
                draw_party_characters(56, 72);
                draw_playtime(WLH / 2, WLH / 2, contents.Width-4, 2);
            }
            else if (file_error != FileError.None)
            {
                fontColor = crisis_color();
                draw_text_now(4+WLH/2, (WLH / 2)*3, 200, WLH, string.Format("IO error, {0}", file_error.ToString()));
            }
        }


        public void draw_party_characters(int x, int y)
        {
            for (int i = 0; i < characters_names.Count; i++)
            {
                var chr = characters_names[i];
                // characters_indxs is read in step with characters_names, so the two lists must be
                // the same length.
                var chr_indx = characters_indxs[i];
                draw_character(chr, chr_indx, x + i * 48, y);
            }
        }

        public void draw_playtime(int x, int y, int width, int align)
        {
            var text = GetPlaytime();
            fontColor = normal_color();
            draw_text_now(x, y, width, WLH, text, 2);
        }

        /// <summary>
        /// Formats total_sec as h:mm:ss, mm:ss or ss, depending on the largest nonzero unit. For
        /// example, 3725 gives 1:02:05, 125 gives 02:05 and 7 gives 07.
        /// </summary>
        public string GetPlaytime()
        {
            int hours = (int)(total_sec / 60 / 60);
            int minutes = (int)((total_sec / 60) % 60);
            int seconds = (int)(total_sec % 60);
            string str = "";
            if (hours > 0)
            {
                str += hours.ToString() + ":" + (minutes < 10 ? "0" : "") + minutes.ToString() + ":" + (seconds < 10 ? "0" : "") + seconds.ToString();
            }
            else if (minutes > 0)
            {
                str += ((minutes < 10 ? "0" : "") + minutes.ToString()) + ":" + (seconds < 10 ? "0" : "") + seconds.ToString();
            }
            else
            {
                str += (seconds < 10 ? "0" : "") + seconds.ToString();
            }
            return str;
        }

        /// <summary>
        /// The setter recomputes the cursor every time, so assigning the same value still refreshes
        /// it.
        /// </summary>
        public bool selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                update_cursor();
            }
        }

        public void update_cursor()
        {
            if (selected)
            {
                // The cursor frames only the slot label, 8 px wider than its measured text. An
                // empty rectangle hides it.
                cursor_rect = new Rectangle(WLH / 2, WLH / 2, (int)name_width + 8, WLH);
            }
            else
            {
                cursor_rect = new Rectangle();
            }
        }
    }
}
