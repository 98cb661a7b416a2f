/*
 * Binary save records. SaveDataGame holds the game's variables, system, message and switch state,
 * and SaveDataBase holds the summary data: names, indices, levels, times, last sounds and episode.
 * Each class writes its fields in a fixed sequence and reads them back in that same sequence, so
 * its two methods must change together.
 */
using System.Collections.Generic;
using System.IO;

namespace ProjectOne
{
    /// <summary>
    /// Registers SDictionary&lt;int, bool&gt; with XmlSerializer as a type it may meet when
    /// serializing this class.
    /// </summary>
    [System.Xml.Serialization.XmlInclude(typeof(SDictionary<int, bool>))]
    public class SaveDataGame : IBinarizable
    {
        public Game_Variables game_variables;
        public Game_System game_system;
        public Game_Message game_message;
        public Game_Switches game_switches;
        public SaveDataGame() { }
        public void binary_write(BinaryWriter bw)
        {
            game_variables.binary_write(bw);
            game_system.binary_write(bw);
            game_message.binary_write(bw);
            game_switches.binary_write(bw);
        }
        public void binary_read(BinaryReader br)
        {
            game_variables = Game_Variables.binary_read(br);
            // Game_System is rebuilt through its reading constructor, while the other three use
            // static binary_read methods.
            game_system = new Game_System(br);
            game_message = Game_Message.binary_read(br);
            game_switches = Game_Switches.binary_read(br);
        }
    }
    public class SaveDataBase : IBinarizable
    {
        public List<string> names;
        public List<int> indxs;
        public List<int> lvls;
        public long ticks;
        public long timeplayed;
        public RPG.BGS last_BGS;
        public RPG.BGM last_BGM;
        public int episode;
        public SaveDataBase() { }
        public void binary_write(BinaryWriter bw)
        {
            names.binary_write(bw);
            indxs.binary_write(bw);
            lvls.binary_write(bw);
            bw.Write(ticks);
            bw.Write(timeplayed);
            // A bool precedes each optional sound so the reader knows whether one follows; when it
            // is absent, the field is left unset on read.
            if (last_BGS != null)
            {
                bw.Write(true);
                last_BGS.binary_write(bw);
            }
            else
                bw.Write(false);

            if (last_BGM != null)
            {
                bw.Write(true);
                last_BGM.binary_write(bw);
            }
            else
                bw.Write(false);
            bw.Write(episode);
        }
        public void binary_read(BinaryReader br)
        {
            names = BinaryExtensions.ReadListString(br);
            indxs = BinaryExtensions.ReadListInt32(br);
            lvls = BinaryExtensions.ReadListInt32(br);

            ticks = br.ReadInt64();
            timeplayed = br.ReadInt64();

            if (br.ReadBoolean() == true)
                last_BGS = new RPG.BGS(br);
            if (br.ReadBoolean() == true)
                last_BGM = new RPG.BGM(br);
            // Episode is the last field. A stream that ends before it, or any other failure while
            // reading it, loads as episode 1.
            try
            {
                episode = br.ReadInt32();
            }
            catch
            {
                episode = 1;
            }
        }
    }
}
