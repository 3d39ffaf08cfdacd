/*
 * One paintable element: Style selects whether BoardPainter fills SolidColor or loads the image
 * named by ImageFilename.
 */
namespace ZalveRo.Core.Board
{
    using System.Windows.Media;
    class ColorElement
    {
        public ColorStyle Style { get; set; }
        public Color SolidColor { get; set; }
        public string ImageFilename { get; set; }
        public long ImageID { get; set; }
        public byte[] ImageContent { get; set; }
    }
}
