/*
 * Builds a GIF file from a list of image files. A single file is re-encoded through the GDI+ GIF
 * encoder, while several files become frames of GifComponents' AnimatedGifEncoder. Both paths
 * report success by whether the target file exists afterwards.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Collections.Generic;
using GifComponents;
using System.Linq;
using System;

namespace MelvaLia.GifMaker {
    internal class GifToolbox {
        internal static bool ConvertToGif(string bmpFile, string gifFile) {
            using (var img = new System.Drawing.Bitmap(bmpFile)) {
                // Returns false when no installed encoder has the GIF format id.
                var gifEnc = ImageCodecInfo.GetImageEncoders().FirstOrDefault(x => x.FormatID == ImageFormat.Gif.Guid);
                if (gifEnc == null) return false; 

                using (var encParams = new EncoderParameters(2)) {
                    encParams.Param[0] = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionLZW);
                    encParams.Param[1] = new EncoderParameter(Encoder.Quality, (long)0);
                    img.Save(gifFile, gifEnc, encParams);

                    return File.Exists(gifFile);
                }
            }
        }
        internal static bool MakeGifImage(List<ImageFile> files, string gifFile, int repeat, int delayMilSec = -1) {
            if (files == null || files.Count == 0) throw new ArgumentNullException("files");
            if (string.IsNullOrEmpty(gifFile)) throw new ArgumentNullException("gifFile");

            if (files.Count == 1) return ConvertToGif(files.First().Filename, gifFile);//只有一个文件的时候直接转化为GIF
            AnimatedGifEncoder encoder = new AnimatedGifEncoder();

            foreach (ImageFile imgFile in files) {
                GifFrame frame = new GifFrame(imgFile.GetBitmapFile());
                // A delay below 10 ms, including the default -1, falls back to each file's own
                // delay; for example, 250 ms becomes 25.
                if (delayMilSec >= 10) frame.Delay = MiliSecTo10MilSec(delayMilSec);
                else frame.Delay = MiliSecTo10MilSec(imgFile.Delay);
                encoder.AddFrame(frame);
            }
           
            // Maps the requested count onto the encoder's RepeatCount: 3 becomes 2, 1 becomes -1,
            // and 0 or a negative value becomes 0.
            if (repeat > 1) encoder.RepeatCount = repeat - 1;
            else if (repeat == 1) encoder.RepeatCount = -1; 
            else encoder.RepeatCount = 0;  
            encoder.WriteToFile(gifFile);
            return File.Exists(gifFile);
        }

        private static int MiliSecTo10MilSec(int miliSec) {
            // Integer division truncates, so 15 ms becomes 1.
            return miliSec / 10;
        }

    }
}
