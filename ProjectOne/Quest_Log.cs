/*
 * Quest_Log holds a quest's title, a list of Quest_Step entries and started/completed flags;
 * Quest_Step holds a priority number and a description. Both implement IBinarizable, and their
 * BinaryReader constructors simply call binary_read. A log's step list can stay null until
 * Add_Step or a read creates it, so the query methods check for null first.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ProjectOne
{
    public class Quest_Log : IBinarizable
    {
        private bool completed, started;
        public string title = "";
        public List<Quest_Step> steps;

        /// <summary>
        /// Leaves steps null; Add_Step creates the list on first use and containsStep treats a null
        /// list as empty.
        /// </summary>
        public Quest_Log()
        {
            title = "Default Title";
        }

        public Quest_Log(string title, Quest_Step first_update)
        {
            this.title = title;
            steps = new List<Quest_Step>();
            steps.Add(first_update);
        }

        public Quest_Log(BinaryReader br)
        {
            binary_read(br);
        }
        #region IBinarizable Members

        /// <summary>
        /// Expects a string title, an Int32 count, then for each entry a Boolean flag followed by a
        /// Quest_Step when true; a false flag stores a null placeholder, so steps may contain
        /// nulls. Completed is read before started.
        /// </summary>
        public void binary_read(BinaryReader br)
        {
            title = br.ReadString();
            int size = br.ReadInt32();
            steps = new List<Quest_Step>(size);
            for (int i = 0 ; i < size ; i++)
            {
                if (br.ReadBoolean())
                {
                    steps.Add(new Quest_Step(br));
                }
                else
                {
                    steps.Add(null);
                }
            }
            completed = br.ReadBoolean();
            started = br.ReadBoolean();
        }

        /// <summary>
        /// The list is re-sorted with Comparers.QuestStepsComparer after every insertion.
        /// </summary>
        public void Add_Step(Quest_Step update) {
            if (steps == null) {
                steps = new List<Quest_Step>();
            }
            steps.Add(update);
            steps.Sort(Comparers.QuestStepsComparer);
        }

        /// <summary>
        /// Matches on priority alone, so a step with equal priority but different text counts as
        /// present; null entries are skipped.
        /// </summary>
        public bool containsStep(Quest_Step description) {
            if (steps != null) {
                foreach (Quest_Step step in steps) {
                    if (step != null && step.priority == description.priority) {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool isCompleted
        {
            get { return completed; }
            set { completed = value; }
        }

        public bool isStarted
        {
            get { return started; }
            set { started = value; }
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(title);
            steps.binary_write(bw);
            bw.Write(completed);
            bw.Write(started);
        }

        #endregion
    }


    public class Quest_Step : IBinarizable
    {
        public int priority;
        public string description;

        public Quest_Step() 
        {
            
        }

        public Quest_Step(int priority, string description)
        {
            this.priority = priority;
            this.description = description;
        }

        public Quest_Step(BinaryReader br)
        {
            binary_read(br);
        }
        #region IBinarizable Members

        public void binary_read(BinaryReader br)
        {
            priority = br.ReadInt32();
            description = br.ReadString();
        }

        internal void setDescription(string newDesc) {
            description = newDesc;
        }

        public void binary_write(BinaryWriter bw)
        {
            bw.Write(priority);
            bw.Write(description);
        }

        #endregion
    }
}
