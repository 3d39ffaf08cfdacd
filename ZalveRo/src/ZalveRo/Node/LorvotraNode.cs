/*
 * Runs a background loop that asks a grid server for Go tasks, hands each task to a Solver, and
 * posts engine results back through the same server proxy. Launch builds the proxy and a Task
 * whose loop ticks once a second and lowers checkSeconds on each tick. CanGetTask allows a fetch
 * only when that countdown has run out, the node is not paused, and the proxy can call the server.
 * Results come back through PostNodeResult, which NodeEnginePlayer reaches through the static
 * TheLorvotraNode. Start and Stop simply call Launch and Terminate.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Dalrarel.Tools;
using ZalveRo.Common;
using ZalveRo.Core.Board;
using ZalveRo.Shared.Interface;
using ZalveRo.Shared.Mobi.FentalioService;

namespace ZalveRo.Node
{
	/// <summary>
	/// Exported through MEF. The constructor also publishes the instance as TheLorvotraNode, so the
	/// most recently constructed node wins.
	/// </summary>
	[Export(typeof(ILorvotraNode))]
	[Export(typeof(IGoService))]
	public class LorvotraNode : ILorvotraNode, IGoService
	{
		private Task serviceTask;
		private bool runAsWindowsService = false;
		/// <summary>
		/// Ticks left before the next fetch is allowed. It drops by one each loop pass and can go
		/// below zero while fetching is blocked.
		/// </summary>
		private int checkSeconds = 0;
		private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

		public LorvotraNode()
		{
			TheLorvotraNode = this;
			this.Pause = false;
			this.solver = new Solver();
		}

		private FentaLioApi.FentaLioServerProxy serverProxy = null;
		private Solver solver;


		private bool CanGetTask()
		{
			if (this.Pause || GT.IntDate > 20150101 ||
                this.checkSeconds > 0)
				return false;

			if (this.serverProxy == null || this.serverProxy.CanCallServer == false)
				return false;

			// A fresh wait of 600 to 1999 ticks is chosen before fetching. A failed or empty fetch
			// still backs off by this amount; a valid response then replaces it.
			Random random = new Random();
			this.checkSeconds = random.Next(600, 2000);
			return true;
		}

		private void ProvideService()
		{
			log.Debug("Try contact Lorvotra Grid Server to get tasks");
			if (this.serverProxy == null)
				return;

			try
			{
				MTaskResponse response = this.serverProxy.GetTasks(null);
				if (response == null)
					return;

                // The server sets the next wait. For example, RestSeconds 30 allows the next fetch
                // after about 30 one-second ticks.
                this.checkSeconds = response.RestSeconds;
                if (response.Tasks != null)
                {
                    foreach (MGoTask goTask in response.Tasks)
                    {
                        log.Debug("Got task {0}: BoardSize; {1}, Think: {2}", goTask.TaskID, goTask.BoardSize, goTask.PlayColor.ToString());
                        // Each task builds and starts its own Playout straight away. The engine's
                        // answer arrives later through PostNodeResult.
                        this.solver.AddTask(goTask);
                    }                   
                }
			}
			catch (Exception e)
			{
				// Errors are logged here, and the loop carries on with the next tick.
				this.log.ErrorException("Exceptoin on ProvideService", e);
			}
		}

		private static string Trim(string source)
		{
			// Keeps only letters and digits. For example, "a-b 1" becomes "ab1". Null or empty
			// input gives an empty string.
			if (String.IsNullOrEmpty(source))
				return String.Empty;

			String target = String.Empty;
			foreach (char c in source.ToCharArray())
			{
				if (Char.IsLetterOrDigit(c))
					target += c;
			}

			return target;
		}

		internal void PostNodeResult(long taskID, bool isPlayBlack, Position position, float? score)
		{		
			log.Debug("Go Engin solve task {0}, position: {1}, score: {2}", taskID, position, score);
			// Without a proxy, nothing is posted. PlayOrder and ProcessTime are always sent as -1.
			if (this.serverProxy != null)
			{
                MTaskResult result = new MTaskResult()
                {
                    TaskID = taskID,
                    // A score-only task has no move, so its result carries no point.
                    Point = position == null ? null : new MPlayPoint()
                    {
                        Color = isPlayBlack ? EPlayColor.Black : EPlayColor.White,
                        PlayOrder = -1,
                        X = position.X,
                        Y = position.Y
                    },
                    HasScore = score.HasValue,
                    ProcessTime = -1,
                    Tag = String.Empty
                };

				// Score is set only when a value was supplied, and HasScore reports whether it
				// was.
				if (result.HasScore)
                    result.Score = score.Value;

				this.serverProxy.PostResult(result);
			}
		}

		public void Launch(bool asService)
		{
			this.runAsWindowsService = asService;

            // Below the GT.IntDate bound a proxy is built. Otherwise serverProxy stays null, which
            // stops both fetching and posting.
            if (GT.IntDate < 20150101)
                this.serverProxy = new FentaLioApi.FentaLioServerProxy(GT.AssemblyVersion.ToString(), Environment.MachineName, string.Empty, asService);
            else
                this.serverProxy = null;

			Random r = new Random();
			// The first fetch comes after a short random delay: 20–99 ticks when running as a
			// service, 20–199 otherwise.
			this.checkSeconds = r.Next(20, this.runAsWindowsService ? 100 : 200);

            try
            {
                // Running is set before the task exists, so the loop sees true on its first check.
                this.Running = true;
                this.serviceTask = new Task(() =>
                    {
                        LocalLogger.Log(LogType.Message, "GoNodeService Started...");
                        while (this.Running)
                        {
                            try
                            {
                                if (this.CanGetTask())
                                    this.ProvideService();

                                // One pass per second, so checkSeconds counts roughly in seconds.
                                System.Threading.Thread.Sleep(1000);

                                this.checkSeconds--;
                            }
                            catch (Exception e)
                            {
                                // Catching inside the loop keeps one failing pass from ending the
                                // service loop.
                                log.ErrorException("Launch", e);
                            }
                        }
                        LocalLogger.Log(LogType.Message, "GoNodeService terminated");
                    });

                // Past the same bound the task is never started and stays in Created, which
                // Terminate checks.
                if (GT.IntDate < 20150101)
                    this.serviceTask.Start();
            }
            catch (Exception e)
            {
                LocalLogger.Log(e);
            }
		}

		public void Terminate()
		{
			this.Running = false;
            // Waiting on a task that was never started would block forever, hence the Created
            // check. Otherwise this waits for the current pass to finish, about a second plus any
            // fetch in progress.
            if (this.serviceTask != null && this.serviceTask.Status != TaskStatus.Created)
                Task.WaitAll(this.serviceTask);
		}

		public void Start(bool asService)
		{
			this.Launch(asService);
		}

		public void Stop()
		{
			this.Terminate();
		}

		public bool Running { get; private set; }
		public bool Pause { get; set; }

		public static LorvotraNode TheLorvotraNode { get; private set; }
	}
}
