/*
 * Measures elapsed time with a Stopwatch between start and stop, keeps the last duration and a
 * running average in ticks, and converts them to micro- or milliseconds on request. Named timers
 * register with the profile manager when built; the parameterless one does not. log and check end
 * the measurement themselves, so they take the place of a stop call.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Planetbase
{
    public class PerformanceTimer
    {
        /// <summary>Warning thresholds for check(), in milliseconds, by kind of operation.</summary>
        public enum OperationType { Ai = 2 }

        Stopwatch mStopwatch = new Stopwatch();
        long mLast = 0L;
        /// <summary>
        /// -1 marks no runs yet; the first stop replaces it, since mRuns is 0 then.
        /// </summary>
        long mAverage = -1L;
        long mRuns = 0L;
        string mName;
        int mPage;

        public PerformanceTimer(string name, int page = 0)
        {
            mName = name;
            mPage = page;
            ProfileManager.getInstance().addTimer(this);
        }

        public PerformanceTimer()
        {
            mName = "Temp";
            mPage = -1;
        }

        public void start()
        {
            mStopwatch.Reset();
            mStopwatch.Start();
        }

        public void stop()
        {
            mStopwatch.Stop();
            mLast = mStopwatch.ElapsedTicks;
            // Running mean in ticks: after runs of 100 and 200 ticks the average is 150. With
            // mRuns capped at 1000, each later run gets a weight of 1/1001, so the average keeps
            // following new values.
            mAverage = (mRuns * mAverage + mLast) / (mRuns + 1);

            // Limit runs to the last 1000 runs
            if (mRuns < 1000)
            {
                ++mRuns;
            }
        }

        public void log(string context)
        {
            stop();
            long executionMicros = getLastMicros();
            Debug.Log(context + ": " + formatTime(executionMicros));
        }

        public void check(string context, int thresholdMillis)
        {
            stop();
            long executionMillis = getLastMillis();
            // Compares whole milliseconds after truncation, so a threshold of 2 warns from 3 ms
            // upward.
            if (executionMillis > thresholdMillis)
            {
                Debug.LogWarning(context + " is taking " + formatTime(getLastMicros()));
            }
        }

        string formatTime(long micros)
        {
            // Above a million microseconds it prints seconds, above a thousand milliseconds, each
            // with two decimals.
            if (micros > 1E+06)
            {
                return (micros * 0.000001f).ToString("n2") + "s";
            }
            if (micros > 1E+03)
            {
                return (micros * 0.001f).ToString("n2") + "ms";
            }

            return getLastMicros() + "us";
        }

        public long getLastMicros()
        {
            // Multiplying before dividing keeps precision in integer tick arithmetic.
            return 1000000L * mLast / Stopwatch.Frequency;
        }

        public long getLastMillis()
        {
            return 1000L * mLast / Stopwatch.Frequency;
        }

        public long getAverageMicros()
        {
            return 1000000L * mAverage / Stopwatch.Frequency;
        }

        public string getName()
        {
            return mName;
        }

        public int getPage()
        {
            return mPage;
        }

        public void clear()
        {
            mAverage = -1L;
            mLast = 0L;
            mRuns = 0L;
        }
    }
}
