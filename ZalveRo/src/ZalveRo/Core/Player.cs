/*
 * Turn handling for a player tied to one Playout. PlayRequest sets IsActive, and Thinkout turns a
 * chosen Position into a Stone of PlayColor and submits it to the Playout. Only an accepted move
 * clears IsActive, so after a rejected move the player can try again, and moves made while
 * inactive are dropped. EnginePlayer hands the turn to EngineService and feeds the engine's move
 * and score back through the same path.
 */
namespace ZalveRo.Core
{
    using System.Collections.Generic;

    using ZalveRo.Core.Board;
    using ZalveRo.Engines;
    using ZalveRo.Models;

    /// <summary>
    /// 棋手抽象类；每个Player关联着一个Playout对象；
    /// Playout是一盘棋的对弈数据类；
    /// </summary>
    abstract class Player
    {
        protected Playout ownerPlayout;
        public Player(PlayerType pType, PointStatus playColor, Playout ownerPlayout)
        {
            PlayerType = pType;
            PlayColor = playColor;
            this.ownerPlayout = ownerPlayout;
            IsActive = false;
        }

        public virtual void PlayRequest()
        {
            IsActive = true;
        }

        protected void Thinkout(Position position)
        {
            // 只有收到下子请求（处于激活状态）时才能下子
            if (IsActive == false)
            {
                return;
            }

            // A player with no Playout ignores the move and stays active.
            if (ownerPlayout != null)
            {
                Stone stone = new Stone(PlayColor, position.X, position.Y);
                if (ownerPlayout.PutStone(this, stone))
                {
                    IsActive = false;
                }
            }
        }

        protected void PlayoutScore(float score, bool estimated)
        {
            ownerPlayout.EngineScore(score, estimated);
        }

        internal MPlayoutProperty GetPlayoutProperty()
        {
            return ownerPlayout.Property;
        }

        internal List<MPlayNode> GetPlayHistory()
        {
            return ownerPlayout.History.GetTrunkPlays();
        }
        public PlayerType PlayerType { get; private set; }

        public PointStatus PlayColor { get; private set; }

        public bool IsActive { get; private set; }
    }


    class EnginePlayer : Player
    {
        public EnginePlayer(PointStatus color, long engineID, Playout ownerPlayout, PlayerType pType = PlayerType.ComputerEngine)
            : base(pType, color, ownerPlayout)
        {
            EngineID = engineID;
        }

        internal long EngineID { get; private set; }

        internal virtual void EngineThinkout(EngineTask task, Position position)
        {
            Thinkout(position);
        }

        internal virtual void EngineScore(EngineTask task, float score, bool isEstimated)
        {
            PlayoutScore(score, isEstimated);
        }

        public override void PlayRequest()
        {
            // Activation comes before the engine request, so an answer arriving at any point
            // afterwards passes the IsActive check in Thinkout.
            base.PlayRequest();

            // The color task and score estimation are combined with bitwise OR into a single
            // request.
            TaskType tp = PlayColor == PointStatus.Black ? TaskType.PlayBlack : TaskType.PlayWhite;
            EngineService.TheEngineService.Solve(tp | TaskType.EstimateScore, this);
        }
    }
}
