/*
 * Defines a map record and two small companions, the editor-tree entry and the rumble point, each
 * read from and written to a binary stream in a fixed field order. binary_read only stages a map's
 * events in the parallel eventKeys and eventValues arrays. DigestParameters must then run to move
 * them into the events table, after which the staging arrays are null. binary_write works the
 * other way: it rebuilds the arrays from events, writes them out and drops them again. Tile
 * graphics live in a ShortTable, which carries its own sizes apart from the width and height
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace RPG
{
    /// <summary>
    /// The stream carries no field names, so binary_read and binary_write must visit fields in
    /// exactly the same order. Dispose only clears events and sets references to null.
    /// </summary>
    [Serializable]
    [Preserve(AllMembers = true)]
    public class Map : IBinarizable, IDisposable
    {
        public int width;
        public int height;
        public int scroll_type;
        public bool autoplay_bgm;
        public BGM bgm;
        public bool autoplay_bgs;
        public BGS bgs;
        public bool disable_dashing;
        public bool parallax_loop_x;
        public bool parallax_loop_y;
        public int parallax_sx;
        public int parallax_sy;
        public bool parallax_show;

        /// <summary>
        /// This field contains the map's tiles and graphics
        /// </summary>
        public ShortTable Table;

        /// <summary>
        /// Key values for IDs of the events
        /// </summary>
        public int[] eventKeys;

        /// <summary>
        /// Map events; that are currently loaded at the deserialization
        /// </summary>
        public Event[] eventValues;
        public List<RumblePoint> rumble_points;

        /// <summary>
        /// Read-only alias of Table; both names refer to the same object, so getValue can take
        /// sizes from either.
        /// </summary>
        public ShortTable data { get { return Table; } }

        public void Dispose()
        {
            events.Clear();
            Table = null;
            eventKeys = null;
            eventValues = null;
            encounter_list = null;
            bgm = null;
            bgs = null;
        }

        /// <summary>
        /// Flattens (i,j,k) with x varying fastest, then y, then layer. For a 20×15 table, (3,2,1)
        /// maps to 3 + 2·20 + 1·300 = 343. No bounds test is made here, so callers must pass
        /// coordinates inside the table's sizes.
        /// </summary>
        public int getValue(int i, int j, int k)
        {
            return Table.data[i + j * data.sizex + k * (data.sizey * data.sizex)];
        }

        /// <summary>
        /// Moves the loaded event keys and values into the events table
        /// </summary>
        public void DigestParameters()
        {
            // Starting from an empty table means events holds only the staged pairs afterwards.
            events.Clear();

            // Keys and values are paired by position, so eventKeys needs at least as many entries
            // as eventValues. Each event digests its own parameters before being stored.
            for (int index = 0; index < eventValues.Length; index++)
            {
                eventValues[index].DigestParameters();
                events.Add(eventKeys[index], eventValues[index]);
            }
            // The staging arrays are dropped, leaving events as the only copy; binary_write
            // rebuilds them when saving.
            eventValues = null;
            eventKeys = null;
        }


        public void binary_write(BinaryWriter bw)
        {
            // map_id leads the record, matching the first read in binary_read.
            bw.Write(map_id);
            bw.Write(width);
            bw.Write(height);
            bw.Write(scroll_type);
            bw.Write(autoplay_bgm);
            // A null track is still written as an empty audio record, because the reader always
            // builds BGM and BGS from the stream and would otherwise fall out of step.
            if (bgm != null) bgm.binary_write(bw);
            else AudioFile.WriteEmpty(bw);
            bw.Write(autoplay_bgs);
            if (bgs != null) bgs.binary_write(bw);
            else AudioFile.WriteEmpty(bw);
            bw.Write(disable_dashing);

            // Encounter List
            bw.Write(encounter_list.Length);
            // Length prefix, then one int per entry; encounter_list must not be null here.
            for (int i = 0; i < encounter_list.Length; i++)
                bw.Write(encounter_list[i]);
            bw.Write(encounter_step);
            bw.Write(parallax_name);
            bw.Write(parallax_loop_x);
            bw.Write(parallax_loop_y);
            bw.Write(parallax_sx);
            bw.Write(parallax_sy);
            bw.Write(parallax_show);
            // The tile table writes its own three sizes and length, independent of width and
            // height above.
            Table.binary_write(bw);

            // Keys
            eventKeys = this.events.Keys.ToArray();
            // Keys go out as one count-prefixed block and values as a second. The reader pairs
            // them back by position in DigestParameters.
            bw.Write(eventKeys.Length);
            for (int i = 0; i < eventKeys.Length; i++)
            {
                bw.Write(eventKeys[i]);
            }

            // Event elements
            eventValues = this.events.Values.ToArray();
            bw.Write(eventValues.Length);
            for (int i = 0; i < eventValues.Length; i++)
            {
                eventValues[i].binary_write(bw);
            }
            // Done; clearing memory
            eventValues = null;
            eventKeys = null;

            // Rumble Points
            bw.Write(rumble_points == null ? 0 : rumble_points.Count);
            // A null list is written as count 0. On reading, count 0 leaves rumble_points
            // untouched, so a map read into a fresh instance then has a null list.
            if (rumble_points != null)
                for (int i = 0; i < rumble_points.Count; i++)
                    rumble_points[i].binary_write(bw);
        }

        /// <summary>
        /// These defaults hold only for maps built with the parameterless constructor; the other
        /// constructors and binary_read overwrite them.
        /// </summary>
        public int[] encounter_list = new int[0];
        public int encounter_step = 30;
        public string parallax_name = "";

        /// <summary>
        /// map internal id
        /// </summary>
        public int map_id;

        /// <summary>
        /// global:: is needed because inside namespace RPG the bare name System resolves to the
        /// RPG.System class. The events table is kept out of XML serialization.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnore]
        public SDictionary<int, Event> events = new SDictionary<int, Event>();

        public Map() { }

        /// <summary>
        /// Reads a map by binary reader
        /// </summary>
        /// <param name="br"></param>
        public Map(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_read(BinaryReader br)
        {
            map_id = br.ReadInt32();
            width = br.ReadInt32();
            height = br.ReadInt32();
            scroll_type = br.ReadInt32();
            autoplay_bgm = br.ReadBoolean();
            // BGM and BGS are always constructed from the stream, matching the empty records
            // binary_write emits for null tracks.
            bgm = new BGM(br);
            autoplay_bgs = br.ReadBoolean();
            bgs = new BGS(br);
            disable_dashing = br.ReadBoolean();
            // Encounter List
            int n = br.ReadInt32();
            // The count read just before sizes the array; a count of 0 gives an empty list, not
            // null.
            encounter_list = new int[n];
            for (int i = 0; i < encounter_list.Length; i++)
                encounter_list[i] = br.ReadInt32();
            encounter_step = br.ReadInt32();
            parallax_name = br.ReadString();
            parallax_loop_x = br.ReadBoolean();
            parallax_loop_y = br.ReadBoolean();
            parallax_sx = br.ReadInt32();
            parallax_sy = br.ReadInt32();
            parallax_show = br.ReadBoolean();
            Table = new ShortTable(br);

            // Keys
            n = br.ReadInt32();
            // Events are only staged here; the events table is not touched until DigestParameters
            // runs.
            eventKeys = new int[n];

            for (int i = 0; i < eventKeys.Length; i++)
            {
                eventKeys[i] = br.ReadInt32();
            }

            // Event elements
            n = br.ReadInt32();
            eventValues = new Event[n];

            for (int i = 0; i < eventValues.Length; i++)
            {
                eventValues[i] = new Event(br);
            }

            // Rumble points
            n = br.ReadInt32();
            // rumble_points is assigned only when at least one point is present.
            if (n > 0)
            {
                rumble_points = new List<RumblePoint>(n);
                for (int i = 0; i < n; i++)
                    rumble_points.Add(new RumblePoint(br));
            }
        }

        /// <summary>
        /// Generates a random map when a RandomSeed is given
        /// </summary>
        public Map(int randomSeed)
        {
            // One Random instance feeds both the sizes and the tiles, so the same seed always
            // reproduces the same map.
            var rangen = new Random(randomSeed);
            // Next's upper bound is exclusive, so width falls in 25..99 and height in 15..99.
            width = rangen.Next(25, 100);
            height = rangen.Next(15, 100);
            scroll_type = 0;
            autoplay_bgm = false;
            autoplay_bgs = false;
            disable_dashing = false;
            encounter_list = new int[0];
            // Generated maps use encounter_step 0, unlike the field default of 30.
            encounter_step = 0;
            parallax_name = "";
            parallax_loop_x = false;
            parallax_loop_y = false;
            parallax_sx = 0;
            parallax_sy = 0;
            parallax_show = false;
            // The generator passed on has already produced the two size draws, so the tiles
            // continue that same sequence.
            Table = ShortTable.GenerateRandom(rangen, width, height);
            // Empty staging arrays let DigestParameters run and leave events empty.
            eventKeys = new int[0];
            eventValues = new Event[0];
        }

        public Map(int w, int h)
        {
            width = w;
            height = h;
            scroll_type = 0;
            autoplay_bgm = false;
            autoplay_bgs = false;
            disable_dashing = false;
            encounter_list = new int[0];
            encounter_step = 0;
            parallax_name = "";
            parallax_loop_x = false;
            parallax_loop_y = false;
            parallax_sx = 0;
            parallax_sy = 0;
            parallax_show = false;
            // Layer 0 is numbered by cell position, as GenerateSerial shows.
            Table = ShortTable.GenerateSerial(width, height);
            eventKeys = new int[0];
            eventValues = new Event[0];
        }
    }
    /// <summary>
    /// Stores information from the map editor tree
    /// </summary>
    public class MapInfos : IBinarizable
    {
        public string name = "";
        public int parent_id;
        public int order;
        public bool expanded;
        public int scroll_x;
        public int scroll_y;

        /// <summary>
        /// Internal map ID
        /// </summary>
        public int map_id;

        BinaryReader br;

        public MapInfos() { }

        public MapInfos(BinaryReader br)
        {
            binary_read(br);
        }

        /// <summary>
        /// map_id is neither written nor read here, so it keeps whatever value the caller assigns.
        /// </summary>
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(name);
            bw.Write(parent_id);
            bw.Write(order);
            bw.Write(expanded);
            bw.Write(scroll_x);
            bw.Write(scroll_y);
        }

        public void binary_read(BinaryReader br)
        {
            name = br.ReadString();
            parent_id = br.ReadInt32();
            order = br.ReadInt32();
            expanded = br.ReadBoolean();
            scroll_x = br.ReadInt32();
            scroll_y = br.ReadInt32();
        }

        /// <summary>
        /// Layout is one int32 count followed by that many records back to back.
        /// </summary>
        public static MapInfos[] LoadArray(BinaryReader br)
        {
            int n = br.ReadInt32();
            var array = new MapInfos[n];
            for (int i = 0; i < n; i++)
            {
                array[i] = new MapInfos(br);
            }
            return array;
        }
    }

    /// <summary>
    /// Streams two ints, F first and then event_id.
    /// </summary>
    public class RumblePoint
    {
        public int F;
        public int event_id;

        public RumblePoint() { }

        public RumblePoint(BinaryReader br)
        {
            F = br.ReadInt32();
            event_id = br.ReadInt32();
        }

        /// <summary>
        /// The arguments come in the opposite order to the stream layout: event_id first, then F.
        /// </summary>
        public RumblePoint(int event_id, int f)
        {
            this.event_id = event_id;
            F = f;
        }

        internal void binary_write(BinaryWriter bw)
        {
            bw.Write(F);
            bw.Write(event_id);
        }
    }
}
