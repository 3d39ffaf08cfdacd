/*
 * Runs a background loop that hands queued engine tasks to per-engine workers. Solve enqueues a
 * task and returns at once. The pump task started in the constructor dequeues the task, finds or
 * creates the GoEngine for the player's EngineID and passes the task on, so tasks for the same ID
 * share one GoEngine instance. Dispose stops the loop, disposes every engine instance and waits up
 * to five seconds for the pump to finish.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using ZalveRo.Common;
using ZalveRo.Core;
using ZalveRo.Models;

namespace ZalveRo.Engines
{
    class EngineService :IDisposable
    {
        private ConcurrentDictionary<long, GoEngine> goEngines = new ConcurrentDictionary<long, GoEngine>();

        private Task problemPump;

        private ConcurrentQueue<EngineTask> unresolvedTasks = new ConcurrentQueue<EngineTask>();

        #region Instance methods and fields

        internal EngineService()
        {
            // The outer loop restarts ProcessProblemQueue after any exception, pausing two
            // seconds, so one failing task does not end the pump; only Running turning false ends
            // it.
            problemPump = new Task(() => 
            {
                Running = true;
                while(Running)
                {
                    try
                    {
                        ProcessProblemQueue();
                    }
                    catch (System.Exception ex)
                    {
                        LocalLogger.Log(ex);
                        Thread.Sleep(2000);
                    }
                }
            });
            problemPump.Start();
        }

        private void ProcessProblemQueue()
        {
            while (this.Running)
            {
                EngineTask task;
                if (this.unresolvedTasks.TryDequeue(out task))
                {
                    GoEngine goe = GetEngine(task.Player.EngineID);
                    if (goe == null)
                    {
                        LocalLogger.Log(LogType.Error, "Unable to create Engine instance with EngineID=" + task.Player.EngineID);
                        // A task whose engine cannot be found is logged and dropped.
                        continue;
                    }

                    goe.AddTask(task);
                }
                else
                {// Sleep if no task
                    // An empty queue is polled once a second, so a newly queued task can wait
                    // about a second before dispatch.
                    Thread.Sleep(1000);
                }
            }
        }

        private GoEngine GetEngine(long engineID)
        {
            MGoEngine engine;
            // Engine instances are created on the first use of an ID; unknown IDs yield null and
            // nothing is cached for them.
            if (!goEngines.ContainsKey(engineID))
            {
                engine = EngineManager.TheEngineManager.GetEngine(engineID);
                if (engine == null)
                {
                    return null;
                }

                var ge = new GoEngine(engine);
                goEngines.AddOrUpdate(engineID, ge, (eid, engineInstance) => ge);
            }
            return  goEngines[engineID];
        }

        internal bool Solve(TaskType taskType, EnginePlayer player)
        {
            // The result is always true; moves and scores come back later through the player's
            // callbacks, not from this call.
            this.unresolvedTasks.Enqueue(new EngineTask(taskType, player));
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="EngineService"/> is active.
        /// </summary>
        /// <value>
        /// <c>true</c> if active; otherwise, <c>false</c>.
        /// </value>
        public bool Running { get; private set; }

        private static EngineService _theEngineService;
        public static EngineService TheEngineService 
        {
            get
            {
                // Created on first access, which also starts the pump task.
                if   (_theEngineService == null) _theEngineService = new EngineService();
                return _theEngineService;
            }
        }

        public void Dispose()
        {
            this.Running = false;
            foreach (var engineInstance in this.goEngines.Values)
            {
                try
                {
                    engineInstance.Dispose();
                }
                catch (Exception ex)
                {
                    LocalLogger.Log(ex);
                }
            }
            this.goEngines.Clear();
            // Waits at most 5000 ms; a sleeping pump sees that Running is false on its next loop
            // check.
            Task.WaitAll(new Task[] { this.problemPump }, 5 * 1000);
        }
        #endregion
    }
}
