/*
 * Records a playout's moves as a chain of MPlayNode objects. The first node added becomes the
 * root; each later node is passed to the current head's AddSubsequent and then becomes the new
 * head. Each node is numbered one past the previous head's play order. GetTrunkPlays walks from
 * the root along NextTrunkNode links and stops before the first resign node.
 */
using System.Collections.Generic;
using ZalveRo.Core.Board;
using ZalveRo.Models;

namespace ZalveRo.Core
{
    class PlayHistory
    {
        Playout ownerPlayout = null;

        MPlayNode root = null;
        MPlayNode head = null;

        internal PlayHistory(Playout playout)
        {
            this.ownerPlayout = playout;
        }

        internal void Add(Stone stone)
        {
            Add(stone.Color, stone);
        }

        internal void Add(PointStatus color, Position point)
        {
            // Play order starts at 1, because CurrentPoint is 0 while the history is empty.
            var node = new MPlayNode(CurrentPoint + 1, color == PointStatus.Black, point.X, point.Y, false);
            if (root == null)
            {
                root = node;
            }
            if (head != null)
            {
                head.AddSubsequent(node);
                head = node;
            }
            else
            {
                head = node;
            }
        }

        internal List<MPlayNode> GetTrunkPlays()
        {
            var result = new List<MPlayNode>();
            for (var node = root; node != null; node = node.NextTrunkNode)
            {
                if (node.IsResign) break;
                result.Add(node);
            }

            return result;
        }

        internal int CurrentPoint
        {
            get
            {
                if (head != null)
                {
                    return head.PlayOrder;
                }
                return 0;
            }
        }
    }
}
