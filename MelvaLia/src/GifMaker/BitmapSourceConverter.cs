/*
 * Converts a System.Drawing bitmap into a frozen WPF BitmapSource. It saves the bitmap as PNG into
 * memory and decodes that stream with WPF codecs. When the caller is not on the application's
 * dispatcher thread, the decode runs there through Dispatcher.Invoke. Apart from a null bitmap,
 * every failure returns null instead of throwing.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Linq;
using System.IO;
using System.Windows.Threading;

namespace MelvaLia.GifMaker {
    public class BitmapSourceConverter {
        public static BitmapSource CreateBitmapSourceFromBitmap(System.Drawing.Bitmap bitmap) {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");

            if (Application.Current.Dispatcher == null) return null; 

            try {
                using (var memoryStream = new MemoryStream()) {
                    bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    // The stream is still open during the synchronous Invoke, because the using
                    // block ends only after the call returns.
                    if (InvokeRequired)
                        return (BitmapSource)Application.Current.Dispatcher.Invoke(new Func<System.IO.Stream, BitmapSource>(CreateBitmapSourceFromBitmap), DispatcherPriority.Normal, memoryStream);
                    return CreateBitmapSourceFromBitmap(memoryStream);
                }
            }
            catch (Exception) {
                return null;
            }
        }
        static bool InvokeRequired {
            get { return Dispatcher.CurrentDispatcher != Application.Current.Dispatcher; }
        }
        static BitmapSource CreateBitmapSourceFromBitmap(Stream stream) {
            var bmpDecoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            // Single throws when the decoder reports more than one frame, and the outer catch then
            // turns that into null.
            WriteableBitmap wrtBmp = new  WriteableBitmap(bmpDecoder.Frames.Single());
            // Freezing lets the bitmap be used from threads other than the one that created it.
            wrtBmp.Freeze();
            return wrtBmp;
        }
    }
}
