/*
 * Tracks progress and elapsed time for one task: a caller sets the task text, value range and
 * timeout, calls StartTime, then polls CheckTimeOut and UpdateStatus with a current value, and may
 * call StopTime to freeze the elapsed time. All fields are public and shared directly with
 * callers, and Init resets every one to zero or null.
 */
using System;

namespace BelriTia
{
    public class ProgState
    {
        public const int PROG_STARTING = 0;
        public const int PROG_RUNNING = 1;
        public const int PROG_ABORTED = 2;
        public const int PROG_COMPLETED = 3;
        public const int PROGSTATUS_INIT = PROG_STARTING, PROGSTATUS_ABORTED = PROG_ABORTED, PROGSTATUS_COMPLETED = PROG_COMPLETED;
        public const int PS_DONE_SUCCESS = PROGSTATUS_COMPLETED, PS_DONE_ERROR = PROGSTATUS_ABORTED;

        public int task;
        public String taskString;
        public bool abort;
        public double timeout; //in msec
        public long startTime;
        public long stopTime;
        public int startVal;
        public int endVal;
        public String statusString;
        public int statusCode;

        public int result1;
        public int result2;

        public ProgState()
        {
            Init();
        }

        public void Init()
        {
            task = 0;
            taskString = null;
            abort = false;
            timeout = 0.0;
            startTime = 0;
            stopTime = 0;
            startVal = 0;
            endVal = 0;
            statusString = null;
            statusCode = 0;
            result1 = 0;
            result2 = 0;
        }

        //start the elapsed time timer
        public void StartTime()
        {
            startTime = Environment.TickCount;
            stopTime = 0;
        }

        public void StopTime()
        {
            stopTime = Environment.TickCount;
        }

        public double ElapsedTime()
        {
            // A zero stopTime means the timer is not stopped, and StartTime clears it back to
            // zero.
            if (stopTime != 0) //if the stop timer has been started, use that for the current time
            {
                // Example: startTime 1000 and stopTime 3500 give 2500 ms.
                return (int)(stopTime - startTime);
            }
            else
            {
                return (int)(Environment.TickCount - startTime);
            }
        }

        //check to see if the timeout has expired, based in the start time and the timeout in msec
        public bool CheckTimeOut()
        {
            // With timeout left at its Init value of 0, any nonnegative elapsed time counts as
            // expired.
            return ElapsedTime()>=timeout;
        }

        public double PctComplete(int curVal)
        {
            // Example: startVal 10, endVal 60 and curVal 35 give 50. Values below startVal give a
            // negative percent, which is not clamped.
            double pct = 100.0 * ((double)(curVal - startVal) / (double)(endVal - startVal));
            if(pct>100.0)
            {
                pct = 100.0;
            }
            return pct;
        }
        public void UpdateStatus(int curVal)
        {
            // F0 rounds to a whole percent, so task text "Copy" at 49.6 gives "Copy 50% complete".
            statusString = String.Format("{0} {1}% complete", taskString, PctComplete(curVal).ToString("F0"));
        }


    }//end of class ProgState
}//end of namespace
