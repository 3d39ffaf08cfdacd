/*
 * Renders a Go board state and style into a WriteableBitmap for display. The constructor fixes the
 * layout as a client rectangle, a centered square board rectangle and a grid rectangle inset by
 * borderWidthFact line spacings, then loads the style images. Draw repaints the cached bitmap in
 * layers, and GetImage copies it and adds the cursor, so Draw must run first and a cursor move
 * needs only UpdateCursor and GetImage. PositionToCanvasPoint maps grid point (0,0) to the grid's
 * bottom-left corner with Y growing upward, and BoardCoordinateToGrid inverts that mapping for
 * mouse hits.
 */
namespace ZalveRo.Core.Board
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media.Imaging;

    class BoardPainter
    {
        // 定义了需要绘制的棋盘部份。clientArea是整个棋盘界面大小，
        // 一般情况下是（0,0,宽度,高度）
        // boardArea是棋盘外框的坐标；它是由可绘制区域自动计算出来的以保证外框是一个正方形并居中于clientArea
        // gridArea是网格部份的坐标，也是自动计算出来的，用于保证最后的网格是正确的交叉点坐标。
        Rect clientArea;
        Rect boardArea;
        Rect gridArea;

        // 目标棋盘 
        BoardStatus status;
        // 棋盘样式
        BoardStyle style;

        // 最后输出到UI界面上的位图
        WriteableBitmap bitmap = null;

        // 背景图 
        WriteableBitmap backgroundImage = null;
        // 棋盘图 
        WriteableBitmap boardImage = null;
        // 黑子图
        WriteableBitmap blackStoneImage = null;
        // 白子图
        WriteableBitmap whiteStoneImage = null;

        // 棋盘外框的宽度等于多少个网格间距
        double borderWidthFact = 1.5;

        // 用于存储从资源、位图或内容中加载的色彩元素图片
        Dictionary<ColorElement, WriteableBitmap> imageCache = new Dictionary<ColorElement, WriteableBitmap>();

        internal BoardPainter(BoardStatus boardStatus, BoardStyle boardStyle, double clientWidth, double clientHeight)
        {
            
            if (boardStatus == null)
                throw new ArgumentNullException("boardStatus");

            status = boardStatus;

            if (boardStyle == null)
                throw new ArgumentNullException("boardStyle");

            style = boardStyle;

            clientArea = new Rect(0, 0, clientWidth, clientHeight);

            // 令棋盘外框是正方形，剩余的空间均匀地分配到左右或上下。
            double square = Math.Min(clientArea.Height, clientArea.Width);
            // Any extra width or height is split evenly; for example, a 400x300 client gives a
            // 300x300 board placed at (50,0).
            boardArea = new Rect((clientWidth - square) / 2, (clientHeight - square) / 2, square, square);

            // 等式：
            // totalWidth = lineSpace * (size-1) + 2 * bordersize_factor * lineSpace
            // 解得： lineSpace = totalWidth / (size - 1 + bordersize_factor*2)

            double lineSpace = boardArea.Width / (status.Size - 1 + borderWidthFact * 2);
            // Worked for that board with Size 19: lineSpace = 300 / (18 + 3) ≈ 14.29. The grid
            // then starts 21.43 in from the board's left and top edges and spans 18 × 14.29 ≈
            // 257.14, which leaves 21.43 on the far sides as well.
            double left = boardArea.Left + lineSpace * borderWidthFact;
            double top = boardArea.Top + lineSpace * borderWidthFact;
            double gridWidth = lineSpace * (status.Size - 1);

            gridArea = new Rect(new System.Windows.Point(left, top), new Size(gridWidth, gridWidth));

            ApplyStyles();
        }

        /// <summary>
        /// 应用棋盘风格设置，将其中的ColorElement图片元素加载成WriteableBitmap图片对象用于绘制。
        /// </summary>
        public void ApplyStyles()
        {
            backgroundImage = LoadStyleImage(style.Background);
            boardImage = LoadStyleImage(style.Board);
            blackStoneImage = LoadStyleImage(style.BlackStone);
            whiteStoneImage = LoadStyleImage(style.WhiteStone);
        }

        /// <summary>
        /// 加载一个色彩元素
        /// </summary>
        /// <param name="cElement"></param>
        /// <returns></returns>
        private WriteableBitmap LoadStyleImage(ColorElement cElement)
        {
            BitmapImage imgPic = null;
            
            // Only ImageFile elements become bitmaps; every other style returns null, and
            // DrawColorElement then draws nothing for it. The Uri constructor throws
            // UriFormatException for a relative path string, so ImageFilename has to be absolute.
            if (cElement.Style == ColorStyle.ImageFile)
            {
                imgPic = new BitmapImage(new Uri(cElement.ImageFilename));
            }

            if (imgPic != null)
            {
                return BitmapFactory.ConvertToPbgra32Format(new WriteableBitmap(imgPic));
            }

            return null;
        }

        /// <summary>
        /// 获取绘制好的棋盘图像
        /// </summary>
        /// <returns></returns>
        public WriteableBitmap GetImage()
        {
            // Copies the painted board so the cursor overlay never reaches the cached bitmap. The
            // bitmap field stays null until Draw runs, so Draw must come before the first call.
            WriteableBitmap tmpBmp = new WriteableBitmap(bitmap);
            DrawCursor(tmpBmp);

            return tmpBmp;
        }

        public bool UpdateCursor(Position position)
        {
            // Uses Position's == operator, which compares coordinates and treats two nulls as
            // equal. The method therefore returns true only on a real change, which lets the
            // caller skip a redraw. Passing null hides the cursor.
            if (CursorPosition != position)
            {
                CursorPosition = position;
                return true;
            }

            return false;
        }

        public Position CursorPosition { get; private set; }

        /// <summary>
        /// Double到Int转换有很多方法：
        /// (int),Convert.ToInt32,Math.Floor,Math.Round
        /// (int)强制转换直接取整截尾
        /// Convert.ToInt32取间距最近的整数，如果有两个整数同时满足，那么取偶数
        /// 例如： ToInt(1.5) = round(1.5) = 2, ToInt(2.5) = round(2.5) = 2, ToInt(3.5) = round(3.5) = 4
        /// Math.Floor向下取整
        /// Math.Round默认同样取最近的整数，两个整数同时满足时取偶数
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private static int ToInt(double d)
        {
            return (int)Math.Round(d);
        }

        /// <summary>
        /// 获取棋盘间距
        /// </summary>
        /// <returns></returns>
        private double GetGridSize()
        {
            // Equals the lineSpace computed in the constructor, for example 257.14 / 18 ≈ 14.29.
            // The divisor is never zero because BoardStatus only allows sizes from 5 to 19.
            return gridArea.Width / (status.Size - 1);
        }

        /// <summary>
        /// 获取某个网格坐标位置对应的Canvas点
        /// </summary>
        /// <param name="gridX"></param>
        /// <param name="gridY"></param>
        /// <returns></returns>
        private System.Windows.Point GetCanvasPoint(int gridX, int gridY)
        {
            return GetCanvasPoint(new Position(gridX, gridY));
        }

        /// <summary>
        /// 获取网格位置对应的Canvas点
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private System.Windows.Point GetCanvasPoint(Position position)
        {
            if (position.X >= 0 && position.X < status.Size && position.Y >= 0 && position.Y < status.Size) // 棋盘上
            {
                return PositionToCanvasPoint(position);
            }
            return new System.Windows.Point(-1, -1);
        }

        private System.Windows.Point GetCoordinatePoint(Position position)
        {
            // Accepts only the ring one step outside the grid on exactly one axis, such as (-1, 5)
            // or (5, Size), so corners such as (-1, -1) are excluded. The extrapolated point lands
            // one spacing outside the grid, which is still inside the 1.5-spacing border.
            if (((position.X == -1 || position.X == status.Size) && (position.Y >= 0 && position.Y < status.Size))
                || ((position.X >= 0 && position.X < status.Size) && (position.Y == -1 || position.Y == status.Size)))  // 坐标上
            {
                return PositionToCanvasPoint(position);
            }
            return new System.Windows.Point(-1, -1);
        }

        /// <summary>
        /// 计算网格位置对应的画布坐标
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        private System.Windows.Point PositionToCanvasPoint(Position pos)
        {
            // 画布的PX越大，X越大，但是Y越大，PY越小，所以Y要取Bottom
            return new System.Windows.Point(gridArea.Left + (gridArea.Width / (status.Size - 1) * pos.X), gridArea.Bottom - (gridArea.Height / (status.Size - 1) * pos.Y));
        }

        public Position BoardCoordinateToGrid(System.Windows.Point point)
        {
            return BoardCoordinateToGrid(point.X, point.Y);
        }

        /// <summary>
        /// 将画布坐标转换成棋盘网格坐标
        /// </summary>
        /// <param name="coorX">画布上的X坐标</param>
        /// <param name="coorY">画布上的Y坐标</param>
        /// <returns>如果画布上的坐标不在棋盘上则返回null，否则返回棋盘网格坐标的位置对象。</returns>
        public Position BoardCoordinateToGrid(double coorX, double coorY)
        {
            int x = -1, y = -1;

            // 网格大小
            double gridsize = GetGridSize();

            // 找列
            double allowDistant = gridsize / 2;
            for (int i = 0; i < status.Size; i++)
            {
                System.Windows.Point p1 = PositionToCanvasPoint(new Position(i, 0));
                if (Math.Abs(p1.X - coorX) <= allowDistant)
                {
                    x = i;
                    break;
                }
            }

            // 找行
            for (int i = 0; i < status.Size; i++)
            {
                // Rows are measured up from gridArea.Bottom, so i = 0 is the bottom line and a
                // larger coorY gives a smaller row.
                System.Windows.Point p1 = PositionToCanvasPoint(new Position(0, i));
                if (Math.Abs(p1.Y - coorY) <= allowDistant)
                {
                    y = i;
                    break;
                }
            }

            if (x >= 0 && y >= 0)
                return new Position(x, y);
            else
                return null;
        }

        /// <summary>
        /// 绘制棋盘
        /// </summary>
        public void Draw()
        {
            // Each call creates a fresh canvas of the rounded client size and paints the layers
            // back to front. Each later step paints over the earlier ones, so stones cover grid
            // lines and the last-stone mark has to come after the stones.
            bitmap = BitmapFactory.New(ToInt(clientArea.Width), ToInt(clientArea.Height));

            DrawBackgroud();
            DrawBoardBackground();
            DrawGridLines();
            DrawCoordinates();
            DrawStones();
            DrawMarks();
            DrawPlayOrders();
            DrawLastPlacedStoneMark();
        }

        private void DrawColorElement(ColorElement cElement, Rect rect, bool drawRectangle = true)
        {
            // The fill methods take corner coordinates (x1, y1, x2, y2) rather than a width and
            // height, hence Right and Bottom. With drawRectangle false, the fill is the ellipse
            // inside rect. A Transparent element matches neither branch and paints nothing.
            if (cElement.Style == ColorStyle.SolidColor)
            {
                if (drawRectangle)
                {
                    bitmap.FillRectangle(ToInt(rect.Left), ToInt(rect.Top), ToInt(rect.Right), ToInt(rect.Bottom), cElement.SolidColor);
                }
                else
                {
                    bitmap.FillEllipse(ToInt(rect.Left), ToInt(rect.Top), ToInt(rect.Right), ToInt(rect.Bottom), cElement.SolidColor);
                }
            }
            else if (cElement.Style == ColorStyle.ImageFile || cElement.Style == ColorStyle.ImageResource ||
                      cElement.Style == ColorStyle.ImageContent)
            {
                WriteableBitmap tmpBmp = null;

                try
                {
                    // ColorElement does not override Equals or GetHashCode, so the cache is keyed
                    // by object reference: the same element loads once, but an equal, separate
                    // element loads again. If loading throws, the catch leaves tmpBmp null and
                    // nothing is cached, so the load is retried on the next Draw.
                    if (imageCache.ContainsKey(cElement))
                    {
                        tmpBmp = imageCache[cElement];
                    }
                    else
                    {
                        tmpBmp = LoadStyleImage(cElement);
                        imageCache.Add(cElement, tmpBmp);
                    }
                }
                catch { }

                if (tmpBmp != null)
                {
                    // The whole source image is stretched into rect whatever its pixel size;
                    // drawRectangle has no effect on images.
                    bitmap.Blit(rect, tmpBmp, new Rect(0, 0, tmpBmp.PixelWidth, tmpBmp.PixelHeight));
                }
            }
        }

        /// <summary>
        /// 绘制整个窗口范围的背景
        /// </summary>
        private void DrawBackgroud()
        {
            DrawColorElement(style.Background, clientArea);
        }

        /// <summary>
        /// 绘制棋盘部份的背景
        /// </summary>
        private void DrawBoardBackground()
        {
            DrawColorElement(style.Board, boardArea);
        }

        /// <summary>
        /// 绘制棋盘网格线
        /// </summary>
        private void DrawGridLines()
        {
            // 纵线和横线
            for (int i = 0; i < status.Size; i++)
            {
                // Line i joins (i, 0) to (i, Size - 1) vertically and (0, i) to (Size - 1, i)
                // horizontally. Coordinates here are truncated with (int) rather than rounded
                // through ToInt.
                System.Windows.Point p1 = GetCanvasPoint(i, 0);
                System.Windows.Point p2 = GetCanvasPoint(i, status.Size - 1);
                bitmap.DrawLine((int)p1.X, (int)p1.Y, (int)p2.X, (int)p2.Y, style.GridLine);
                p1 = GetCanvasPoint(0, i);
                p2 = GetCanvasPoint(status.Size - 1, i);
                bitmap.DrawLine((int)p1.X, (int)p1.Y, (int)p2.X, (int)p2.Y, style.GridLine);
            }

            // 绘制网格点
            int padding = status.Size <= 11 ? 2 : 3;
            // Star points are the 3x3 combinations of padding, center and far padding: 3, 9 and 15
            // on a 19x19 board, and 2, 4 and 6 on a 9x9 board. On 5x5 all three values are 2, so
            // the single center point is painted nine times.
            List<int> points = new List<int>();
            points.Add(padding);
            points.Add(status.Size / 2);
            points.Add(status.Size - 1 - padding);
            // The dot radius is one seventh of a spacing with a minimum of 2 px; for example,
            // 14.29 / 7 ≈ 2.04 truncates to 2.
            int gridPointSize = (int)Math.Max(2, GetGridSize() / 7);

            foreach (int x in points)
            {
                foreach (int y in points)
                {
                    System.Windows.Point pt = GetCanvasPoint(x, y);
                    bitmap.FillEllipse((int)pt.X - gridPointSize, (int)pt.Y - gridPointSize, (int)pt.X + gridPointSize, (int)pt.Y + gridPointSize, style.GridLine);
                }
            }
        }

        private void DrawCoordinates()
        {
        }

        private void DrawStones()
        {
            // Indexes status as (x, y), matching BoardStatus's [x, y] array. The tests are
            // bitwise, so any status carrying the Black bit is drawn black before White is
            // checked.
            for (int i = 0; i < status.Size; i++)
            {
                for (int j = 0; j < status.Size; j++)
                {
                    PointStatus ps = status.GetStatus(i, j);
                    if ((ps & PointStatus.Black) != 0)
                    {
                        DrawStone(i, j, true);
                    }
                    else if ((ps & PointStatus.White) != 0)
                    {
                        DrawStone(i, j, false);
                    }
                }
            }
        }

        private void DrawStone(int x, int y, bool black)
        {
            System.Windows.Point pt = GetCanvasPoint(x, y);
            double stoneRadius = (GetGridSize() / 2 )* 0.97;    // 为了好看点，棋子略小于网格间距
            // The square is centered on the intersection; for example, a radius of 14.29 / 2 ×
            // 0.97 ≈ 6.93 gives a rect 13.86 wide, painted as an ellipse or as a stretched image.
            System.Windows.Rect rect = new Rect(pt.X - stoneRadius, pt.Y - stoneRadius, stoneRadius * 2, stoneRadius * 2);
            DrawColorElement(black ? style.BlackStone : style.WhiteStone, rect, false);
        }

        private void DrawMarks()
        {
        }

        private void DrawPlayOrders()
        {
        }

        /// <summary>
        /// 绘制最后一子标记；棋盘上最后所下的一子用标记色块显示出来。
        /// </summary>
        private void DrawLastPlacedStoneMark()
        {
            // Skipped for a pass or a resignation, because Stone.IsOnBoard needs both coordinates
            // to be non-negative. The value called diameter serves as a half-width, so the mark is
            // a filled square one third of a spacing wide, about 4.76 px for a spacing of 14.29.
            if (style.ShowLastStoneMark && status.LastStone != null && status.LastStone.IsOnBoard)
            {
                double diameter = GetGridSize() / 6;

                System.Windows.Point pt = GetCanvasPoint(status.LastStone.X, status.LastStone.Y);
                Rect rect = new Rect(pt.X - diameter, pt.Y - diameter, diameter * 2, diameter * 2);
                DrawColorElement(style.LastStoneMark, rect, true);
            }
        }

        private void DrawCursor(WriteableBitmap bmp)
        {
            // Draws a plus sign onto the copy passed in, never onto the cached bitmap. Each bar
            // reaches 0.8 of a half spacing to each side of the center and is 0.2 of a half
            // spacing thick on each side, both at least 1 px; with a spacing of 14.29 that is
            // ±5.71 by ±1.43.
            if (style.ShowCursor==false || CursorPosition==null)
            {
                return;
            }

            System.Windows.Point ptCenter = GetCanvasPoint(CursorPosition);
            double singleSize = GetGridSize()/2;
            double diffWidth = Math.Max(1, singleSize*0.2);
            double sideLength = Math.Max(1, singleSize *0.8);

            bmp.FillRectangle(ToInt(ptCenter.X - sideLength), ToInt(ptCenter.Y - diffWidth), ToInt(ptCenter.X + sideLength), ToInt(ptCenter.Y + diffWidth), style.Cursor);
            bmp.FillRectangle(ToInt(ptCenter.X - diffWidth), ToInt(ptCenter.Y - sideLength), ToInt(ptCenter.X + diffWidth), ToInt(ptCenter.Y + sideLength), style.Cursor);
        }
    }
}
