/*
 * Holds system-wide save state: a countdown timer with working and paused flags, menu, save and
 * encounter locks, a save counter, a version id and the battle music. update ticks the timer once
 * per call. binary_write and binary_read persist every field in one fixed order, ending with the
 * battle BGM record and then the battle-end ME record. battle_end_me is not stored on this object
 * but forwards to Globals.data_system, so loading a save replaces that shared value.
 */
using System.IO;

using RPG;

namespace ProjectOne
{
    public class Game_System
    {
        public int timer;
        public bool timer_working;
        public bool timer_paused;
        public bool save_disabled;
        public bool menu_disabled;
        public bool encounter_disabled;
        public int save_count;

        public int version_id;
        private BGM _battle_bgm = new BGM();

        public Game_System()
        {
            timer = 0;
            timer_working = false;
            save_disabled = false;
            menu_disabled = false;
            encounter_disabled = false;
            save_count = 0;
            version_id = 0;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so every field has its default before
        /// binary_read overwrites it from the stream.
        /// </summary>
        public Game_System(BinaryReader br)
            : this()
        {
            this.binary_read(br);

        }

        public BGM battle_bgm
        {
            get { return this._battle_bgm; }
            set { this._battle_bgm = value; }
        }
        public ME battle_end_me
        {
            get { return Globals.data_system.battle_end_me; }
            set { Globals.data_system.battle_end_me = value; }
        }

        /// <summary>
        /// The zero check sits inside the timer &gt; 0 block, so the switch to the map scene
        /// happens only on the call that takes the timer from 1 to 0. Later calls see 0 and skip
        /// the block. A paused timer never decrements, so it cannot reach zero here.
        /// </summary>
        public void update()
        {
            if (timer_working && timer > 0)
            {
                if (!timer_paused)
                    timer--;
                if (timer == 0 && Globals.game_temp.in_battle)
                    Globals.game_temp.next_scene = "map";
            }
        }

        internal void binary_write(BinaryWriter bw)
        {
            bw.Write(this.timer);
            bw.Write(this.timer_working);
            bw.Write(this.timer_paused);
            bw.Write(this.save_disabled);
            bw.Write(this.menu_disabled);
            bw.Write(this.encounter_disabled);
            bw.Write(this.save_count);
            bw.Write(this.version_id);

            
            // A null BGM still writes an empty record in its slot, because binary_read always
            // builds a BGM and then an ME from the stream.
            if (this.battle_bgm != null)
                this.battle_bgm.binary_write(bw);
            else
                BGM.WriteEmpty(bw);

            if (this.battle_end_me != null)
            {
                this.battle_end_me.binary_write(bw);
            }
            else
                ME.WriteEmpty(bw);  
        }

        internal void binary_read(BinaryReader br)
        {
            this.timer = br.ReadInt32();
            this.timer_working = br.ReadBoolean();
            this.timer_paused = br.ReadBoolean();
            this.save_disabled = br.ReadBoolean();
            this.menu_disabled = br.ReadBoolean();
            this.encounter_disabled = br.ReadBoolean();
            this.save_count = br.ReadInt32();
            this.version_id = br.ReadInt32();
            this.battle_bgm = new BGM(br);
            this.battle_end_me = new ME(br);

        }
    }


}
