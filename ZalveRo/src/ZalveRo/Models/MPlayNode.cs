/*
 * A move in a game tree. Each node keeps its children in Subsequents, and NextTrunkNode follows
 * the child marked as trunk, the main line. AddSubsequent clears the trunk mark on all children
 * and then marks only the added move. If a child already sits at the same point, that child is
 * reused instead of adding a duplicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalveRo.Common;

namespace ZalveRo.Models
{
	class MPlayNode
	{
		public MPlayNode(int playOrder, bool isBlack, int x, int y, bool isHandicap = false)
		{
			this.PlayOrder = playOrder;
			this.IsBlack = isBlack;
			this.X = x;
			this.Y = y;
			// Either coordinate equal to the pass constant marks a pass. A resign is detected the
			// same way with its own constant.
			this.IsPass = (x == Constants.POINT_VALUE_PASS || y == Constants.POINT_VALUE_PASS);
			this.IsResign = (x == Constants.POINT_VALUE_RESIGN || y == Constants.POINT_VALUE_RESIGN);

			this.PlayUtcTime = DateTime.UtcNow;
			// A new node starts as trunk. AddSubsequent sets or keeps this mark relative to its
			// siblings.
			this.IsTrunk = true;

			this.Subsequents = new List<MPlayNode>();
		}

		internal void AddSubsequent(MPlayNode node)
		{
			// Locks the node itself so that concurrent adds to the same parent do not interleave.
			lock (this)
			{
				foreach (MPlayNode n in this.Subsequents)
					n.IsTrunk = false;

				// Matches on X and Y only, not on colour. Example: adding (3,4) when a child at
				// (3,4) exists keeps the old child, and the new node is not stored.
				MPlayNode same = this.Subsequents.FirstOrDefault(n => (n.X == node.X && n.Y == node.Y));
				if (same == null)
				{
					node.IsTrunk = true;
					// PlayOrder is overwritten to parent + 1, whatever value was passed to the
					// constructor.
					node.PlayOrder = this.PlayOrder + 1;
					this.Subsequents.Add(node);
				}
				else
				{
					same.IsTrunk = true;
				}
			}
		}

		internal MPlayNode NextTrunkNode
		{
			get 
			{
				// Returns the first trunk child, or null when there are no children or none is
				// marked.
				foreach (MPlayNode n in this.Subsequents)
				{
					if (n.IsTrunk)
						return n;
				}
				return null;
			}
		}

		public int PlayOrder { get; private set; }
		public bool IsBlack { get; set; }
		public int X { get; set; }
		public int Y { get; set; }
		public bool IsPass { get; private set; }
		public bool IsResign { get; private set; }
		public DateTime PlayUtcTime { get; private set;}

		public bool IsTrunk { get; set; }

		public List<MPlayNode> Subsequents { get; private set; } 
	}
}
