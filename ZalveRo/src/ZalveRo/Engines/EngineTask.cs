/*
 * Records one piece of engine work: a process-wide sequence number, the task type, the engine
 * player and the tick at submission.
 */
using System;
using ZalveRo.Core;

namespace ZalveRo.Engines
{
    internal class EngineTask
    {
        static int gTaskId = 0;

        public EngineTask(TaskType tType, EnginePlayer player)
        {
            // Interlocked.Increment keeps IDs unique across threads, and the first task gets 1.
            this.TaskID = System.Threading.Interlocked.Increment(ref gTaskId);
            this.TaskType = tType;
            this.Player = player;
            this.SubmitTime = Environment.TickCount;
        }

        public int TaskID { get; private set; }

        public TaskType TaskType { get; private set; }

        public EnginePlayer Player { get; private set; }

        public int SubmitTime { get; private set; }
    }
}
