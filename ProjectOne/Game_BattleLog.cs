using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectOne
{
    class Game_BattleLog
    {
        /// <summary>
        /// Single string log for po script calls
        /// </summary>
        private List<String> log = new List<string>();
        /// <summary>
        /// max number of items in log
        /// </summary>
        private int maxLines = 20;
        /// <summary>
        /// Starts new line
        /// </summary>
        public bool newline;
        /// <summary>
        /// Add Line
        /// </summary>
        /// <param name="line">String to add to log</param>
        public void AddLine(String line)
        {
            // Null lines are dropped without setting newline.
            if (line == null) { return; }
            // Once full, the new line is added and the oldest removed, so the log never holds more
            // than maxLines entries.
            if (log.Count < maxLines) { log.Add(line); }
            else { log.Add(line); log.RemoveAt(0); }
            // Set on every stored line and never cleared here; whoever reads it must reset it.
            newline = true;
        }

        /// <summary>
        /// Gets number of lines in log
        /// </summary>
        public int lines { get { return log.Count; } }
        /// <summary>
        /// Gets log.
        /// </summary>
        /// <param name="currentLine">Starting element</param>
        /// <param name="numberOfLines">Number of elements</param>
        /// <returns></returns>
        internal List<String> GetLines(int currentLine, int numberOfLines)
        {
            List<String> temp = new List<string>(numberOfLines);
            // Stops at the end of the log, so the result can be shorter than numberOfLines or
            // empty. A negative currentLine throws.
            for (int i = currentLine; i < currentLine + numberOfLines && i < log.Count; i++)
            {
                temp.Add(log[i]);
            }
            return temp;
        }
        /// <summary>
        /// Gets first line in log, returns null if there is nothing in any of them
        /// </summary>
        /// <returns></returns>
        internal String GetFirstLine()
        {
            if (log.Count > 0)
            {
                return log[0];
            }
            return null;
        }

        internal void removeFirst()
        {
            if (log.Count > 0) { log.RemoveAt(0); }
        }
        internal void Clear()
        {
            log.Clear();
        }
    }
}
