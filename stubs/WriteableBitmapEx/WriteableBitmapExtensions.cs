// Stand-in for WriteableBitmapEx: BitmapFactory.New, BitmapFactory.ConvertToPbgra32Format and the
// FillRectangle, FillEllipse, DrawLine and Blit extensions, drawing on Pbgra32 pixels.
using System;

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Creates Pbgra32 bitmaps, the pixel format the drawing extensions work in.
    /// </summary>
    public static class BitmapFactory
    {
        public static WriteableBitmap New(int pixelWidth, int pixelHeight)
        {
            return new WriteableBitmap(Math.Max(1, pixelWidth), Math.Max(1, pixelHeight), 96, 96, PixelFormats.Pbgra32, null);
        }

        public static WriteableBitmap ConvertToPbgra32Format(BitmapSource source)
        {
            if (source.Format == PixelFormats.Pbgra32)
                return new WriteableBitmap(source);
            return new WriteableBitmap(new FormatConvertedBitmap(source, PixelFormats.Pbgra32, null, 0));
        }
    }

    /// <summary>
    /// Drawing on a Pbgra32 WriteableBitmap. Coordinates outside the bitmap are clipped.
    /// </summary>
    public static class WriteableBitmapExtensions
    {
        /// <summary>Fills the rectangle from (x1, y1) up to, not including, (x2, y2).</summary>
        public static void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            Draw(bmp, (px, w, h) =>
            {
                int c = ToPbgra(color);
                for (int y = Math.Max(0, y1); y < Math.Min(h, y2); y++)
                    for (int x = Math.Max(0, x1); x < Math.Min(w, x2); x++)
                        px[y * w + x] = c;
            });
        }

        /// <summary>Fills the ellipse inside the bounding rectangle (x1, y1) - (x2, y2).</summary>
        public static void FillEllipse(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            double rx = (x2 - x1) / 2.0, ry = (y2 - y1) / 2.0, cx = x1 + rx, cy = y1 + ry;
            if (rx <= 0 || ry <= 0)
                return;
            Draw(bmp, (px, w, h) =>
            {
                int c = ToPbgra(color);
                for (int y = Math.Max(0, y1); y <= Math.Min(h - 1, y2); y++)
                    for (int x = Math.Max(0, x1); x <= Math.Min(w - 1, x2); x++)
                    {
                        double dx = (x - cx) / rx, dy = (y - cy) / ry;
                        if (dx * dx + dy * dy <= 1.0)
                            px[y * w + x] = c;
                    }
            });
        }

        /// <summary>Draws a one-pixel line from (x1, y1) to (x2, y2), both ends included.</summary>
        public static void DrawLine(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            Draw(bmp, (px, w, h) =>
            {
                int c = ToPbgra(color);
                int dx = Math.Abs(x2 - x1), dy = -Math.Abs(y2 - y1), sx = x1 < x2 ? 1 : -1, sy = y1 < y2 ? 1 : -1, err = dx + dy;
                for (int x = x1, y = y1; ; )
                {
                    if (x >= 0 && x < w && y >= 0 && y < h)
                        px[y * w + x] = c;
                    if (x == x2 && y == y2)
                        break;
                    int e2 = 2 * err;
                    if (e2 >= dy) { err += dy; x += sx; }
                    if (e2 <= dx) { err += dx; y += sy; }
                }
            });
        }

        /// <summary>Scales sourceRect of source into destRect, blending by the source's alpha.</summary>
        public static void Blit(this WriteableBitmap bmp, Rect destRect, WriteableBitmap source, Rect sourceRect)
        {
            int sw = source.PixelWidth, sh = source.PixelHeight;
            int[] src = new int[sw * sh];
            source.CopyPixels(src, sw * 4, 0);
            Draw(bmp, (px, w, h) =>
            {
                for (int y = Math.Max(0, (int)destRect.Top); y < Math.Min(h, (int)destRect.Bottom); y++)
                    for (int x = Math.Max(0, (int)destRect.Left); x < Math.Min(w, (int)destRect.Right); x++)
                    {
                        int sx = (int)(sourceRect.Left + (x - destRect.Left) * sourceRect.Width / destRect.Width);
                        int sy = (int)(sourceRect.Top + (y - destRect.Top) * sourceRect.Height / destRect.Height);
                        if (sx < 0 || sy < 0 || sx >= sw || sy >= sh)
                            continue;
                        px[y * w + x] = Over(src[sy * sw + sx], px[y * w + x]);
                    }
            });
        }

        // Premultiplied source-over: d = s + d * (255 - sa) / 255 per channel.
        private static int Over(int s, int d)
        {
            int ia = 255 - ((s >> 24) & 0xff), r = 0;
            for (int shift = 0; shift < 32; shift += 8)
                r |= Math.Min(255, ((s >> shift) & 0xff) + ((d >> shift) & 0xff) * ia / 255) << shift;
            return r;
        }

        private static int ToPbgra(Color c)
        {
            int a = c.A;
            return (a << 24) | ((c.R * a / 255) << 16) | ((c.G * a / 255) << 8) | (c.B * a / 255);
        }

        // Reads the pixels, lets the action change them and writes them back.
        private static void Draw(WriteableBitmap bmp, Action<int[], int, int> action)
        {
            int w = bmp.PixelWidth, h = bmp.PixelHeight;
            int[] px = new int[w * h];
            bmp.CopyPixels(px, w * 4, 0);
            action(px, w, h);
            bmp.WritePixels(new Int32Rect(0, 0, w, h), px, w * 4, 0);
        }
    }
}
