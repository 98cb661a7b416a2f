/*
 * Defines the data behind an animation: a list of timed AnimationEvent entries plus an
 * AnimationSetting holding two integer distances. AnimatiOne and AnimatiOneS convert into each
 * other by copying references, so both end up sharing the same event list and setting object. Each
 * AnimationEvent describes one timed step with start and end positions, rotations, target index
 * and zoom. It serializes itself field by field through BinaryWriter and BinaryReader, and
 * LoadArray reads a count-prefixed array of events in which absent slots stay null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RPG;
using System.IO;
namespace RPG
{
    /// <summary>
    /// The parameterless constructor gives a fresh empty event list and a zeroed setting; the other
    /// two keep whatever list or setting they are handed, so edits made through this object show up
    /// in the source.
    /// </summary>
    public class AnimatiOne
    {
        public AnimationSetting setting = null;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public AnimatiOne()
        {
            setting = new AnimationSetting();
            events = new List<AnimationEvent>();
        }
        /// <summary>
        /// Copies references, not contents: ani and this object share one list and one setting
        /// afterwards.
        /// </summary>
        public AnimatiOne(AnimatiOneS ani)
        {
            events = ani.events;
            setting = ani.setting;
        }
        /// <summary>
        /// The list is stored as passed, so a null list stays null here.
        /// </summary>
        public AnimatiOne(List<AnimationEvent> events)
        {
            this.events = events;
            setting = new AnimationSetting();
        }
    }
    public class AnimationSetting
    {
        /// <summary>
        /// Both start at zero and nothing in this file changes them.
        /// </summary>
        public int currentDistanceX = 0, currentDistanceY = 0;
        public AnimationSetting()
        {
            
        }
    }
    /// <summary>
    /// Mirror of AnimatiOne, except that its parameterless constructor leaves setting null, so a
    /// setting must be assigned before anything reads it.
    /// </summary>
    public class AnimatiOneS
    {
        public AnimationSetting setting = null;
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public AnimatiOneS()
        {
            
        }
        public AnimatiOneS(AnimatiOne ani)
        {
            events = ani.events;
            setting = ani.setting;
        }
        
    }
    [Serializable]
    public class AnimationEvent : IBinarizable
    {
        public string name;
        /// <summary>
        /// espresso in secondi
        /// </summary>
        public float startTime;
        /// <summary>
        /// espresso in secondi
        /// </summary>
        public float endTime;
        public EventType type;
        public EventState state;

        public RelativeTo startPosRelativeTo;
        public RelativeTo endPosRelativeTo;

        private string[] p;
        public Vector3 startPos = Vector3.Zero;
        public Vector3 endPos = Vector3.Zero;
        public float startRot;
        public float endRot;
        public int animationIndex;
        public float damageMultiplier = 1;

        public int targetIndex = 1;

        /// <summary>
        /// Two entries are expected: binary_write writes exactly zoom[0] and zoom[1], so a shorter
        /// array throws IndexOutOfRangeException there.
        /// </summary>
        public int[] zoom = new int[] { 150, 150 };


        /// <summary>
        /// zoom is stored by reference, so the caller's array is shared with this event.
        /// </summary>
        public AnimationEvent(string name, float start, float end, EventType type,
            RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo, Vector3 startPos, Vector3 endPos, float startRot, float endRot,
            int animationIndex, float damageMultiplier, int targetIndex, int[] zoom
            )
        {
            this.name = name;
            this.startTime = start;
            this.endTime = end;
            this.type = type;

            this.startPosRelativeTo = startPosRelativeTo;
            this.endPosRelativeTo = endPosRelativeTo;

            this.startPos = startPos;
            this.endPos = endPos;

            this.startRot = startRot;
            this.endRot = endRot;

            this.animationIndex = animationIndex;

            this.damageMultiplier = damageMultiplier;

            this.targetIndex = targetIndex;
            this.zoom = zoom;
        }

        /// <summary>
        /// Shallow copy: the value fields and Vector3 structs are copied, but zoom is the same
        /// array as in eve, so changing one event's zoom values changes the other's; state is not
        /// copied and keeps its default.
        /// </summary>
        public AnimationEvent(AnimationEvent eve)
        {
            this.name = eve.name;
            this.startTime = eve.startTime;
            this.endTime = eve.endTime;
            this.type = eve.type;

            this.startPosRelativeTo = eve.startPosRelativeTo;
            this.endPosRelativeTo = eve.endPosRelativeTo;

            this.startPos = eve.startPos;
            this.endPos = eve.endPos;

            this.startRot = eve.startRot;
            this.endRot = eve.endRot;

            this.animationIndex = eve.animationIndex;

            this.damageMultiplier = eve.damageMultiplier;

            this.targetIndex = eve.targetIndex;
            this.zoom = eve.zoom;

            
        }
        public AnimationEvent()
        {

        }

        /// <summary>
        /// Returns the parsed value, or NaN when parsing fails: "abc" gives NaN, while "2.5" gives
        /// 2.5 under a culture that uses a dot as decimal separator.
        /// </summary>
        private float floatParseOrNaN(string v)
        {

            float r = 0.0f;

            if (!float.TryParse(v, out r))
                r = float.NaN;

            return r;
        }

        #region IBinarizable Membri di

        /// <summary>
        /// The write order here is the binary format; binary_read reads the same fields in the same
        /// order, so a change must be made in both. name must not be null, since
        /// BinaryWriter.Write(string) throws on null.
        /// </summary>
        public void binary_write(global::System.IO.BinaryWriter bw)
        {
            bw.Write(name);
            // Enums are stored as their int value, so reordering EventType or RelativeTo members
            // changes the meaning of saved data.
            bw.Write((int)type);
            bw.Write(startTime);
            bw.Write(endTime);
            bw.Write((int)startPosRelativeTo);
            bw.Write((int)endPosRelativeTo);
            bw.Write(startPos.X);
            bw.Write(startPos.Y);
            bw.Write(startPos.Z);
            bw.Write(endPos.X);
            bw.Write(endPos.Y);
            bw.Write(endPos.Z);
            bw.Write(startRot);
            bw.Write(endRot);
            bw.Write(animationIndex);
            bw.Write(damageMultiplier);
            bw.Write(targetIndex);
            bw.Write(zoom[0]);
            bw.Write(zoom[1]);

        }
        /// <summary>
        /// Overwrites every serialized field; zoom gets a new two-element array rather than reusing
        /// the old one.
        /// </summary>
        public void binary_read(global::System.IO.BinaryReader br)
        {
            name = br.ReadString();
            type = (EventType)br.ReadInt32();
            startTime = br.ReadSingle();
            endTime = br.ReadSingle();
            startPosRelativeTo = (RelativeTo)br.ReadInt32();
            endPosRelativeTo = (RelativeTo)br.ReadInt32();
            startPos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            endPos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            startRot = br.ReadSingle();
            endRot = br.ReadSingle();
            animationIndex = br.ReadInt32();
            damageMultiplier = br.ReadSingle();
            targetIndex = br.ReadInt32();
            zoom = new int[2];
            zoom[0] = br.ReadInt32();
            zoom[1] = br.ReadInt32();

        }
        /// <summary>
        /// Reads an Int32 count, then for each slot a Boolean flag followed by an event only when
        /// the flag is true. Example: count 3 with flags true, false, true yields [event, null,
        /// event].
        /// </summary>
        public static AnimationEvent[] LoadArray(BinaryReader br)
        {
            int size = br.ReadInt32();
            AnimationEvent[] array = new AnimationEvent[size];
            for (int i = 0; i < size; ++i)
            {
                if (br.ReadBoolean())
                {
                    array[i] = new AnimationEvent();
                    array[i].binary_read(br);
                }
            }
            return array;
        }

        #endregion

    }
}
