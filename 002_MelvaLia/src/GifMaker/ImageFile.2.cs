using System.Drawing;
using System.IO;

namespace MelvaLia.GifMaker
{
    /// <summary>
    /// A file path with a per-frame delay in milliseconds, 200 by default. Neither can change after
    /// construction.
    /// </summary>
    public class ImageFile
    {
        public ImageFile(string filename, int delay=200)
        {
            this.Filename = filename;
            this.Delay = delay;
        }

        /// <summary>
        /// 获得图像文件
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Bitmap GetBitmapFile()
        {
            // Each call opens a new Bitmap that keeps the file open; the caller owns it and must
            // dispose it.
            if (File.Exists(Filename))
                return new System.Drawing.Bitmap(Filename);
            else
                throw new IOException(string.Format("文件{0}'不存在", Filename));
        }

        public override string ToString()
        {
            return Filename;
        }

        /// <summary>
        /// 图像文件名
        /// </summary>
        public string Filename { get; private set; }
        /// <summary>
        /// 图像播放延迟
        /// </summary>
        public int Delay { get; private set; }
    }
}
