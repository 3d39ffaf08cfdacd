/*
 * Collects an engine's move and score for a grid task and posts them to TheLorvotraNode. Posting
 * happens only once everything the task's TaskType flags require has arrived. Each engine callback
 * stores its part and then tries to report.
 */
using System;
using ZalveRo.Core;
using ZalveRo.Core.Board;
using ZalveRo.Engines;

namespace ZalveRo.Node
{
	class NodeEnginePlayer : EnginePlayer
	{
		/// <summary>
		/// These values persist between callbacks, so a later callback can complete a result
		/// started by an earlier one.
		/// </summary>
		private EngineTask engineTask = null;
		private Position thinkoutPosition = null;
		private float? engineCalcautedScore = null;


		internal NodeEnginePlayer(PointStatus color, long engineID, Playout ownerPlayout)
			: base(color, engineID, ownerPlayout, PlayerType.NodePlayer)
		{

		}
		internal override void EngineThinkout(EngineTask task, Position position)
		{
			this.engineTask = task;
			this.thinkoutPosition = position;
			this.TryReportNodeResult();
		}

		internal override void EngineScore(EngineTask task, float score, bool isEstimated)
		{
			this.engineTask = task;
			this.engineCalcautedScore = score;
			this.TryReportNodeResult();
		}

		private void TryReportNodeResult()
		{
            // Logs and swallows all failures so a posting error never propagates back into the
            // engine callback.
            try
            {
                if (this.engineTask == null || LorvotraNode.TheLorvotraNode == null)
                    return;

                TaskType tType = this.engineTask.TaskType;
                // A move flag requires a position and a score flag requires a score. Example:
                // PlayBlack|EstimateScore posts only after both callbacks, whichever arrives
                // second.
                if (tType.HasFlag(TaskType.PlayBlack) || tType.HasFlag(TaskType.PlayWhite))
                {
                    if (this.thinkoutPosition == null)
                        return;
                }

                if (tType.HasFlag(TaskType.EstimateScore) || tType.HasFlag(TaskType.FinalScore))
                {
                    if (this.engineCalcautedScore.HasValue == false)
                        return;
                }

                // The colour is sent as black when PlayColor has the Black flag. The task ID comes
                // from the owning playout's GlobalTaskID.
                if (LorvotraNode.TheLorvotraNode != null)
                    LorvotraNode.TheLorvotraNode.PostNodeResult(ownerPlayout.GlobalTaskID, this.PlayColor.HasFlag(PointStatus.Black),
                    this.thinkoutPosition, this.engineCalcautedScore);
            }
            catch (Exception ex) { ZalveRo.Common.LocalLogger.Log(ex); }
		}
	}
}
