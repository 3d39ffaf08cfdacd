/*
 * Wraps one GTP engine process and feeds it queued tasks one at a time. A background loop started
 * in the constructor takes the next task only when the protocol is not busy. It rebuilds the
 * engine's board from the task's playout (size, komi, handicaps, move history) before asking for a
 * move, a score or both. Results arrive through the IGoEngine callbacks, which use the tag to find
 * the task and report back to its player. An internal engine error requeues the last task; Dispose
 * stops the loop, waits up to five seconds, then disposes the protocol.
 */
using ZalveRo.Common;
using ZalveRo.Core.Board;
using ZalveRo.Engines.GTP;
using ZalveRo.Models;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Threading;

namespace ZalveRo.Engines
{
    class GoEngine :IGoEngine, IDisposable
    {
        GtpProtocol gtp;

        private bool stopEngine;

        private EngineTask lastProcessTask;

        private Task solveTask;

        private ConcurrentQueue<EngineTask> taskQueue = new ConcurrentQueue<EngineTask>();

        #region constructors and methods
        internal GoEngine(MGoEngine engineInfo)
        {
            string arg = null;
            if (engineInfo.EngineType == EngineType.GNUGo)
            {
                // Only GNU Go gets extra command-line arguments; other engine types start with
                // none.
                arg = "--mode gtp --chinese-rules";
            }
            gtp = new GtpProtocol(this, engineInfo.EngineType, engineInfo.EngineFilename, arg);

            this.solveTask = new Task(() =>
            {
                while (!this.stopEngine)
                {
                    // While the protocol is busy the loop polls every 10 ms; when it is idle and
                    // the queue is empty it backs off to one second.
                    int sleepMS = 10;
                    try
                    {
                        if (!this.gtp.Busy)
                        {
                            // The dequeued task is kept in lastProcessTask so EngineInternalError
                            // can requeue it.
                            if(this.taskQueue.TryDequeue(out lastProcessTask))
                            {
                                this.Solve(lastProcessTask);
                            }
                            else
                            {
                                sleepMS = 1000;
                            }
                        }
                        if (sleepMS > 0) Thread.Sleep(sleepMS);
                    }
                    catch (Exception ex)
                    {
                        LocalLogger.Log(ex);
                        Thread.Sleep(1000);
                    }
                }
            });
            this.solveTask.Start();
        }

        private void Solve(EngineTask task)
        {
            MPlayoutProperty playoutInfo = task.Player.GetPlayoutProperty();
            // Every task resets the board and replays the full history, so no board state carries
            // over from an earlier task.
            this.gtp.Renew(playoutInfo.BoardSize, playoutInfo.Komi, playoutInfo.Handicaps);
            this.gtp.ReplayHistory(task.Player.GetPlayHistory());

            // Waits until the setup commands are answered before asking for a move or a score.
            while (this.gtp.Busy)
            {
                Thread.Sleep(1);
            }

            #region PlayWhat
            // Black takes precedence if both play flags are set. The score branch is independent,
            // so one task can ask for a move and a score.
            if (task.TaskType.HasFlag(TaskType.PlayBlack))
            {
                gtp.Think(true, task);
            }
            else if (task.TaskType.HasFlag(TaskType.PlayWhite))
            {
                gtp.Think(false, task);
            }
            #endregion

            #region GiveScore
            if (task.TaskType.HasFlag(TaskType.FinalScore))
            {
                gtp.Score(true, task);
            }
            else if (task.TaskType.HasFlag(TaskType.EstimateScore))
            {
                gtp.Score(false, task);
            }
            #endregion

            gtp.ShowBoard();
        }

        public void Thinkout(object sender, object tag, Position position)
        {
            // The tag is the EngineTask given to Think or Score; any other tag is ignored.
            var task = tag as EngineTask;
            if (task == null)
            {
                return;
            }

            task.Player.EngineThinkout(task, position);
        }

        public void Score(object sender, object tag, float score, bool isEstimated)
        {
            var task = tag as EngineTask;
            if (task == null) 
            {
                return;
            }

            task.Player.EngineScore(task, score, isEstimated);
        }

        public void EngineInternalError(object sender, object tag, System.Exception exception)
        {
            // After an engine error the last task, if any, is queued again, so the solve loop runs it
            // again from a fresh board.
            var task = this.lastProcessTask;
            if (task != null)
                this.AddTask(task);
            LocalLogger.Log("Engine Internal Error, restart of process last task.");
            LocalLogger.Log(exception);
        }

        public void Dispose()
        {
            this.stopEngine = true;
            Task.WaitAll(new Task[] { this.solveTask }, 5 * 1000);
            this.gtp.Dispose();
        }

        internal void AddTask(EngineTask task)
        {
            this.taskQueue.Enqueue(task);
        }
        #endregion
    }
}
