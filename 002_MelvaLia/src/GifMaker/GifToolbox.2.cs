using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.IO;
using GifComponents;


namespace MelvaLia.GifMaker
{
    /// <summary>
    /// Writes image files out as GIFs with GDI+ or GifComponents.
    /// </summary>
    internal class GifToolbox
    {
        /// <summary>
        /// Bmp转换为Gif
        /// </summary>
        /// <param name="bmpFile"></param>
        /// <param name="gifFile"></param>
        /// <returns></returns>
        internal static bool ConvertToGif(string bmpFile, string gifFile)
        {
            using (Bitmap bitmap = new Bitmap(bmpFile))
            {
                // With no GDI+ GIF encoder installed, this returns false without writing.
                ImageCodecInfo gifCodec = ImageCodecInfo.GetImageEncoders().FirstOrDefault(x => x.FormatID == ImageFormat.Gif.Guid);
                if (gifCodec == null)
                {
                    return false;
                }
                using (EncoderParameters parameters = new EncoderParameters(2))
                {
                    parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)2);
                    parameters.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)0);
                    bitmap.Save(gifFile, gifCodec, parameters);
                    // Success is judged only by the file existing after the save.
                    return File.Exists(gifFile);
                }
            }
        }

        /// <summary>
        /// 将图片文件合成为Gif图像
        /// </summary>
        /// <param name="files"></param>
        /// <param name="gifFile"></param>
        /// <param name="repeat"></param>
        /// <returns></returns>
        internal static bool MakeGifImage(List<ImageFile> files, string gifFile, int repeat, int delayMilSec=-1)
        {
            // An empty list throws the same exception as a null one.
            if (files == null || files.Count == 0)
            {
                throw new ArgumentNullException("files");
            }

            if (string.IsNullOrEmpty(gifFile))
            { 
                throw new ArgumentNullException("gifFile");
            }

            // Gif仅有一帧的时候，直接进行转换
            if(files.Count==1)
                return ConvertToGif(files.First().Filename, gifFile);

            // From here there are at least two frames. The single-frame path above ignores repeat
            // and delay.
            AnimatedGifEncoder e = new AnimatedGifEncoder();
            foreach (ImageFile file in files)
            {
                GifFrame frame = new GifFrame(file.GetBitmapFile());
                
                // A delay under 10 ms, including the default -1, falls back to each file's own
                // delay; e.g. 200 ms becomes 20.
                if (delayMilSec >= 10)
                    frame.Delay = MiliSecTo10MilSec(delayMilSec);
                else
                    frame.Delay = MiliSecTo10MilSec(file.Delay); 
                e.AddFrame(frame);
            }

            // The caller's count is total plays, but the encoder counts extra plays: 3 becomes 2,
            // 1 becomes -1, and 0 or below loops forever.
            if (repeat > 1)
            {
                e.RepeatCount = repeat - 1;
            }
            else if (repeat == 1)
            {
                e.RepeatCount = -1; // 默认情况下重复播放一次(0为无限重播)
            }
            else
                e.RepeatCount = 0; // 重播0次,即无限重播

            // Write to GIF file
            e.WriteToFile(gifFile);

            return File.Exists(gifFile);
        }

        /// <summary>
        /// 将以毫秒为单位的数转换为以10毫秒为单位
        /// </summary>
        /// <param name="miliSec"></param>
        /// <returns></returns>
        private static int MiliSecTo10MilSec(int miliSec)
        {
            // Integer division truncates: 205 gives 20, and anything under 10 gives 0.
            return miliSec / 10;
        }
    }
}
