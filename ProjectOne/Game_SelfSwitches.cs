/*
 * Per-event self switches, keyed by map id, event id and a switch character and held in an
 * SDictionary. A key that is absent reads as false. The dictionary is compacted before being
 * written, and reading replaces it entirely.
 */
using System.Collections.Generic;
using System.Linq;
using RPG;
namespace ProjectOne
{
    public struct SelfSwitchKey : IBinarizable
    {
        public int mapId;
        public int eventId;
        public char character;

        /// <summary>
        /// Reads the three fields in the same order binary_write writes them, and binary_read does
        /// the same.
        /// </summary>
        public SelfSwitchKey(System.IO.BinaryReader br)
        {
            mapId = br.ReadInt32();
            eventId = br.ReadInt32();
            character = br.ReadChar();
        }

        public void binary_read(System.IO.BinaryReader br)
        {
            mapId = br.ReadInt32();
            eventId = br.ReadInt32();
            character = br.ReadChar();
        }

        public void binary_write(System.IO.BinaryWriter bw)
        {
            bw.Write(mapId);
            bw.Write(eventId);
            bw.Write(character);
        }
    }

    public class Game_SelfSwitches : IBinarizable
    {
        public SDictionary<SelfSwitchKey, bool> _data = new SDictionary<SelfSwitchKey, bool>();

        public Game_SelfSwitches()
        {
            this._data = new SDictionary<SelfSwitchKey, bool>();
        }

        /// <summary>
        /// Returns the stored value. A key that was never set gives false.
        /// </summary>
        public bool getData(SelfSwitchKey key)
        {
            if (this._data.ContainsKey(key))
            {
                if (this._data[key] == false)
                {
                    return false;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        public void setData(SelfSwitchKey key, bool value)
        {
            // Adds the key or overwrites its value. Setting false stores an entry rather than
            // removing it.
            this._data[key] = value;
        }

        internal List<SelfSwitchKey> getAllKeys()
        {
            return _data.Keys.ToList();
        }
        internal List<bool> getAllData()
        {
            return _data.Values.ToList();
        }

        public void binary_write(System.IO.BinaryWriter bw)
        {
            // Compaction runs on the live dictionary before writing, so writing also modifies it.
            this._data.Compact();
            this._data.binary_write(bw);
        }
        internal void Compact()
        {
            _data.Compact();
        }

        public void binary_read(System.IO.BinaryReader br)
        {
            // Replaces the whole dictionary with one read from the stream, discarding any entries
            // set before.
            _data = br.ReadDictionarySWKBool();
        }
    }
}
