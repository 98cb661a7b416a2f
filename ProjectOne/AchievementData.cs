/*
 * Holds one achievement's id, score, step target, name and current step count, and stores them as
 * a binary record. binary_write and binary_read handle the fields in the same order, so a record
 * written by one reads back through the other.
 */
using System;
using System.IO;

namespace ProjectOne
{
    public class AchievementData : IBinarizable
    {
        public int id;
        public int score;
        public int steps_max;
        public String name;
        /// <summary>
        /// Progress so far; the first constructor leaves it at 0.
        /// </summary>
        public int steps;

        public AchievementData(int id, int score, int steps_max, String name)
        {
            this.id = id;
            this.score = score;
            this.steps_max = steps_max;
            this.name = name;
        }

        public AchievementData(BinaryReader br)
        {
            binary_read(br);
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(id);
            bw.Write(score);
            bw.Write(steps_max);
            bw.Write(name);
            bw.Write(steps);
        }

        public void binary_read(BinaryReader br)
        {
            this.id = br.ReadInt32();
            this.score = br.ReadInt32();
            this.steps_max = br.ReadInt32();
            this.name = br.ReadString();
            this.steps = br.ReadInt32();
        }
    }
}
