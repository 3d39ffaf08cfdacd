/*
 * Builds the default BoardStyle: a transparent background and board, for which DrawColorElement
 * paints nothing; stone images Black.png and White.png from the application folder; black grid
 * lines; a red cursor; a red solid last-stone mark; and coordinates shown. Each call returns new
 * objects, so BoardPainter's reference-keyed image cache cannot reuse images between styles from
 * separate calls.
 */
namespace ZalveRo.Core.Board
{
    using System.IO;
    using System.Windows.Media;

    using ZalveRo.Common;

    /// <summary>
    /// 风格工厂：根据不同的情况创建相应的棋盘格式(样式、文件等)
    /// </summary>
    class StyleFactory
    {
        // 默认棋盘风格
        internal static BoardStyle CreateDefaultStyle()
        {
            // Absolute file paths are needed because LoadStyleImage passes ImageFilename straight
            // to the Uri constructor.
            string fileBaseName = FileFolderHelper.ApplicationFolder;
            BoardStyle style = new BoardStyle() {
                Background = new ColorElement()
                {
                    Style = ColorStyle.Transparent
                },
                Board = new ColorElement()
                {
                    Style = ColorStyle.Transparent
                },
                BlackStone = new ColorElement()
                {
                    Style = ColorStyle.ImageFile,
                    ImageFilename = Path.Combine(fileBaseName, @"Black.png")
                },
                WhiteStone = new ColorElement()
                {
                    Style = ColorStyle.ImageFile,
                    ImageFilename = Path.Combine(fileBaseName, @"White.png")
                },
                GridLine = Colors.Black,

                ShowCoordinate = true,
                CoordinateFontName = "Consolas",

                ShowCursor=true,
                Cursor = Colors.Red,

                ShowLastStoneMark = true,
                LastStoneMark = new ColorElement()
                {
                    Style = ColorStyle.SolidColor,
                    SolidColor = Colors.Red
                }
            };

            return style;
        }
    }
}
