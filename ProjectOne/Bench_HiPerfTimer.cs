/*
 * Measures elapsed time with the Windows high-resolution performance counter. Start and Stop store
 * counter readings, and Duration turns their difference into seconds using the frequency read in
 * the constructor. FPSUpdate and TimeUpdate are meant to be called once per frame, and they
 * refresh timerValue only every few calls.
 */
using System;
using Microsoft.Xna.Framework;

namespace ProjectOne
{
    public class Bench_HiPerfTimer
    {
        long startTime, stopTime;
        long freq;

        public int timerValue;
        private int timerUpdate;
        private Double lastticks;

        // Importing the API
        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(
            out long lpPerformanceCount);

        [System.Runtime.InteropServices.DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(
            out long lpFrequency);

        public Bench_HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;
            freq = 0;

            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported
                throw new System.ComponentModel.Win32Exception();
            }
        }

        public long Start()
        {
            QueryPerformanceCounter(out startTime);
            return startTime;
        }

        public long Stop()
        {
            QueryPerformanceCounter(out stopTime);
            return stopTime;
        }

        public double Duration
        {
            get
            {
                // Example: 3,000,000 ticks at a frequency of 10,000,000 per second gives 0.3
                // seconds.
                return (double)(stopTime - startTime) / (double)freq;
            }
        }

        public long Frequency
        {
            get
            {
                QueryPerformanceFrequency(out freq);
                return freq;
            }
        }

        internal void FPSUpdate()
        {
            Stop();
            // Stop and then Start makes each Duration cover one call interval. Example: 0.016 s
            // gives (int)(1 / 0.016) = 62 frames per second. timerUpdate refreshes the value on
            // the seventh call and then on every sixth call.
            if (timerUpdate > 5) { timerValue = (int)(1 / Duration); timerUpdate = 0; }
            timerUpdate++;
            Start();
        }


        internal void TimeUpdate()
        {
            Stop();
            // Seconds times 1,000,000 gives microseconds since the last Start. This method never
            // calls Start itself.
            if (timerUpdate > 5) { timerValue = (int)(Duration*1000000); 
		  if (timerValue == 0) { timerUpdate = 0; }
                          timerUpdate = 0; }
            timerUpdate++;
        }
    }
}
