/*
 * Holds a Go position as a Size x Size array indexed [x, y] and applies the move rules.
 * CanPutStone tests a move by placing the stone temporarily and flood-filling the adjacent
 * opponent groups through Group to find those left without liberties. It refuses suicide and an
 * immediate single-stone recapture, and its finally block restores the point. PutStone runs that
 * test, then commits the stone, clears the captured points and updates LastStone and
 * LastCapturedStones, which the next recapture check reads.
 */
namespace ZalveRo.Core.Board
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    class BoardStatus
    {
        PointStatus[,] tablePoints;

        public BoardStatus(int boardsize = 19)
        {
            // Only the odd sizes 5, 7, ..., 19 are accepted; any other value throws.
            if (boardsize < 5 || boardsize > 19 || boardsize % 2 == 0)
                throw new ArgumentOutOfRangeException("boardsize");

            Size = boardsize;
            Clear();
        }

        private void Clear()
        {
            tablePoints = new PointStatus[Size, Size];
            for (int i = 0; i < Size; i++)
            {
                for (int j = 0; j < Size; j++)
                {
                    tablePoints[i, j] = PointStatus.Empty;
                }
            }
        }

        private bool IsOnBoard(Position pos)
        {
            // Returns false for null and is bounded by Size, so pass and resign stones with
            // negative coordinates never count as on the board.
            return (pos != null && pos.X >= 0 && pos.X < Size && pos.Y >= 0 && pos.Y < Size);
        }

        /// <summary>
        /// 获取某个位置的状态
        /// </summary>
        /// <param name="pos">棋盘上的点</param>
        /// <returns>点的状态</returns>
        public PointStatus GetStatus(Position pos)
        {
            // Off-board or null positions report Invalid instead of causing an index error.
            if (IsOnBoard(pos))
            {
                return tablePoints[pos.X, pos.Y];
            }
            else
            {
                return PointStatus.Invalid;
            }
        }

        public PointStatus GetStatus(int x, int y)
        {
            return GetStatus(new Position(x, y));
        }

        public int Size { get; private set; }

        public Stone LastStone
        {
            get;
            set;
        }

        /// <summary>
        /// Null until the first PutStone. After that it is a copy of the stones the latest move
        /// captured, which is empty after a pass, a resignation or a move that captures nothing.
        /// </summary>
        public List<Stone> LastCapturedStones { get; private set; }
        
        /// <summary>
        /// 查看棋子能否落在某个位置上。
        /// </summary>
        /// <param name="stone">棋子</param>
        /// <returns></returns>
        public bool CanPutStone(Stone stone)
        {
            List<Stone> capturedStones;
            return CanPutStone(stone, out capturedStones);
        }

        /// <summary>
        /// 查看棋子能否落在某个位置上。
        /// </summary>
        /// <param name="stone">棋子</param>
        /// <returns></returns>
        public bool CanPutStone(Stone stone, out List<Stone> capturedStones)
        {
            if (stone == null)
            {
                throw new ArgumentNullException("stone");
            }

            // The out list is always assigned, so callers get an empty list when nothing is
            // captured or the move is refused.
            capturedStones = new List<Stone>();

            // 停着或认输
            if (stone.IsPass || stone.IsResign)
            {
                // The query records nothing; PutStone records a played pass or resign as
                // LastStone.
                return true;
            }

            // An off-board or occupied point is refused before the board is touched. Otherwise the
            // stone is placed so that liberties are counted as they would be after the move. The
            // finally block empties the point again on every exit, including the returns inside
            // try, so a query leaves the board as it found it.
            if (IsOnBoard(stone) && tablePoints[stone.X, stone.Y] == PointStatus.Empty)
            {
                tablePoints[stone.X, stone.Y] = stone.Color;

                try
                {
                    // 检查对方棋子有没有被提子
                    List<Position> neighbours = GetNeighbours(stone);

                    // 找到对方棋子。注意：此处的ValueType是带有FLG属性的枚举类型
                    PointStatus opponentColor = stone.Color.HasFlag(PointStatus.Black) ? PointStatus.White : PointStatus.Black;
                    
                    List<Group> checkedGroups = new List<Group>();
                    List<Group> capturedGroups = new List<Group>();
                    foreach (Position p in neighbours.Where(n => tablePoints[n.X, n.Y] == opponentColor))
                    {
                        // A stone can touch the same opponent group from two or more sides.
                        // checkedGroups stops that group from being filled, and its stones added
                        // to capturedStones, more than once.
                        if (!checkedGroups.Exists(cg => cg.InGroup(p)))
                        {
                            Group group = GetGroup(p, opponentColor);
                            checkedGroups.Add(group);               // 记下检查过的
                            if (group.LifeCount == 0)
                            {
                                capturedGroups.Add(group);          // 记下被提掉的
                                capturedStones.AddRange(group.Stones);
                            }
                        }
                    }

                    if (capturedGroups.Count > 0)       // 棋子有被提
                    {
                        // 上一手只提掉了一个棋子且正是落在此处，而这一手又只提掉上一手所下的那一个棋子，
                        // 则这个动作违反劫争规则
                        if (LastCapturedStones!=null && LastCapturedStones.Count == 1 && LastCapturedStones[0] == stone && capturedGroups.Count == 1)
                        {
                            // Worked case: Black at A captured the lone White stone at B, so
                            // LastCapturedStones is [White B] and LastStone is Black A. White now
                            // plays B, and Stone == compares coordinates and color, so White B
                            // matches. If the only group captured is the single Black stone at A,
                            // the retake is refused; capturing more than one stone passes this
                            // test.
                            Group g = capturedGroups[0];
                            if(g.Stones.Count==1 && g.Stones[0]==LastStone)
                            {
                                return false;
                            }
                        }
                    }
                    else // 没有提子
                    {
                        // When nothing is captured, the move is legal only if the mover's own
                        // group, new stone included, keeps at least one liberty. When something is
                        // captured, the move stands even if that group had no liberty before the
                        // removal.
                        return GetGroup(stone).LifeCount > 0;   // 看看自己这块棋是否还有气，没有气则不能落子。
                    }
                }
                finally
                {
                    tablePoints[stone.X, stone.Y] = PointStatus.Empty;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 在棋盘上下一子
        /// </summary>
        /// <param name="stone"></param>
        /// <returns></returns>
        public bool PutStone(Stone stone)
        {
            List<Stone> capturedStones;
            return PutStone(stone, out capturedStones);
        }

        public bool PutStone(Stone stone, out List<Stone> capturedStones)
        {
            // 能在此处放置棋子的，在CanPutStone()函数中都会返回true
            if (CanPutStone(stone, out capturedStones))
            {
                // 落子保存最后一子
                LastStone = stone;
                
                // 不是停着或认输时，把棋子放到棋盘上
                if (!stone.IsPass && !stone.IsResign)
                {
                    // Pass and resign coordinates are negative and would index outside the array,
                    // so only real moves are written to the board. Pass and resign moves still
                    // become LastStone above.
                    tablePoints[stone.X, stone.Y] = stone.Color;
                }
                
                // 记下这一手提掉了什么
                LastCapturedStones = new List<Stone>(capturedStones);

                // 从棋盘上移掉被提的棋子
                foreach (Stone capturedStone in capturedStones)
                {
                    // Captured stones are all of the opponent's color, so clearing them never
                    // removes the stone just placed. A pass or resignation records an empty list,
                    // which ends any recapture restriction.
                    tablePoints[capturedStone.X, capturedStone.Y] = PointStatus.Empty;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 获取某个网格坐标的四个邻居
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private List<Position> GetNeighbours(Position position)
        {
            // 可能的4个相邻位置
            List<Position> np = new List<Position>();
            // Corner points get two neighbours, edge points three and all others four; for
            // example, (0, 0) gives (1, 0) and (0, 1). The position must already be on the board.
            if (position.X > 0)
            {
                np.Add(new Position(position.X - 1, position.Y));
            }
            if (position.X < Size - 1)
            {
                np.Add(new Position(position.X + 1, position.Y));
            }
            if (position.Y > 0)
            {
                np.Add(new Position(position.X, position.Y - 1));
            }
            if (position.Y < Size - 1)
            {
                np.Add(new Position(position.X, position.Y + 1));
            }

            return np;
        }

        /// <summary>
        /// 查找朋友
        /// </summary>
        /// <param name="stone"></param>
        /// <returns></returns>
        private List<Stone> GetFriends(Stone stone)
        {
            List<Stone> myfriends = new List<Stone>();
            List<Position> neighbours = GetNeighbours(stone);
            foreach (Position p in neighbours)
            {
                if (tablePoints[p.X, p.Y] == stone.Color)
                {
                    myfriends.Add(new Stone(stone.Color, p.X, p.Y));
                }
            }

            return myfriends;
        }

        /// <summary>
        /// 查找敌人。注意返回的List中没有空棋位
        /// </summary>
        /// <param name="stone"></param>
        /// <returns></returns>
        private List<Stone> GetOpponents(Stone stone)
        {
            List<Stone> opponents = new List<Stone>();
            PointStatus color = stone.Color == PointStatus.Black ? PointStatus.White : PointStatus.Black;
            foreach (Position p in GetNeighbours(stone))
            {
                if (tablePoints[p.X, p.Y] == color)
                {
                    opponents.Add(new Stone(color, p.X, p.Y));
                }
            }
            return opponents;
        }

        /// <summary>
        /// 获取与stone是朋友的队伍
        /// </summary>
        /// <param name="stone"></param>
        /// <returns></returns>
        private Group GetGroup(Stone stone)
        {
            return GetGroup(stone, stone.Color);
        }

        private Group GetGroup(Position position, PointStatus color)
        {
            // Group's constructor throws for any color other than Black or White. The starting
            // point joins the group only if it holds that color, but the fill still starts from
            // it.
            Group group = new Group(color);
            if (tablePoints[position.X, position.Y] == color)
            {
                group.AddStone(new Stone(color, position.X, position.Y));
            }

            FindGroupMembers(group, position, color);

            return group;
        }

        private void FindGroupMembers(Group grp, Position pos, PointStatus color)
        {
            // Recursive depth-first fill. AddStone returns false for a point already in the group,
            // which stops revisiting and ends the recursion. AddLife adds empty neighbours as
            // liberties without duplicates, and points of any other status are ignored. The
            // recursion depth can reach the group's stone count, at most Size × Size.
            var nbs = GetNeighbours(pos);
            foreach (Position p in nbs)
            {
                PointStatus status = this.tablePoints[p.X, p.Y];
                if (status == color)
                {
                    if (grp.AddStone(new Stone(color, p.X, p.Y)))
                    {
                        FindGroupMembers(grp, p, color);
                    }
                }
                else if (status == PointStatus.Empty)
                {
                    grp.AddLife(p);
                }
            }
        }
    }
}
