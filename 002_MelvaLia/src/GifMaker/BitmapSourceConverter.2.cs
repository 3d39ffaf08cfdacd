using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.IO;  
using System.Windows.Threading;

namespace MelvaLia.GifMaker {
    /// <summary>
    /// Turns GDI bitmaps into frozen WPF bitmaps, building them on the application's UI thread.
    /// </summary>
    public class BitmapSourceConverter
    {
        /// <summary>
        /// Creates a BitmapSource from a GDI Bitmap - working around the
        /// multi-threading issue by using the WPF Dispatcher object to
        /// create the BitmapSource on the same thread as the UI.
        /// </summary>
        /// <param name="bitmap">GDI Bitmap.</param>
        /// <returns>WPF BitmapSource</returns>
        public static BitmapSource CreateBitmapSourceFromBitmap(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                throw new ArgumentNullException("bitmap");
            }
            // With no application dispatcher there is no UI thread to build on, so the caller gets
            // null.
            if (Application.Current.Dispatcher == null) return null;
            try
            {
                // need to convert the Bitmap to Bitmapsource via memory stream
                using (var stream = new MemoryStream())
                {
                    // Round-trip through PNG so WPF can decode the pixels; the stream is rewound
                    // so the decoder reads from the start.
                    bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    stream.Seek(0L, SeekOrigin.Begin);
                    // Invoke is synchronous, so the stream is still open inside the using block
                    // while the UI thread decodes it.
                    if (InvokeRequired)
                        return (BitmapSource)Application.Current.Dispatcher.Invoke(
                            new Func<Stream, BitmapSource>(CreateBitmapSourceFromBitmap),
                            DispatcherPriority.Normal, stream);
                    else
                        return CreateBitmapSourceFromBitmap(stream);
                }
            }
            catch (Exception)
            {
                // Any failure while saving or decoding gives null; only a null bitmap throws.
                return null;
            }
        }
        private static bool InvokeRequired
        {
            get
            {
                return (Dispatcher.CurrentDispatcher != Application.Current.Dispatcher);
            }
        }
        private static BitmapSource CreateBitmapSourceFromBitmap(Stream stream)
        {
            // OnLoad reads all pixels now, so the stream may be disposed once this returns.
            BitmapDecoder bitmapDecoder = BitmapDecoder.Create(
                stream,
                BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.OnLoad);
            WriteableBitmap writableBitmap = null;
            writableBitmap = new WriteableBitmap(bitmapDecoder.Frames.Single());
            // Freezing makes the bitmap read-only so threads other than the UI thread can use it.
            writableBitmap.Freeze(); 
            return writableBitmap;
        }
    }
}
