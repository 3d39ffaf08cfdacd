/*
 * Tests GifToolbox.MakeGifImage and GifGenerator.ModificarGif by writing real image files into a
 * temporary folder, producing GIFs and reading them back. Read walks the GIF block structure
 * itself to count images and collect delays and the NETSCAPE2.0 loop count. GDI+ decoding checks
 * that the frames hold the right pictures.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using GifComponents;
using MelvaLia.GifMaker;
using Xunit;

namespace Tests.MelvaLia {
    // GifToolbox.MakeGifImage as MainWindow.GenerateClick calls it (files in list order, gif name, repeat, delay).
    public class GifToolboxTests : IDisposable {
        /// <summary>
        /// xUnit builds a new instance per test, so each test writes into its own GUID-named
        /// folder, which Dispose removes.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "melvalia-" + Guid.NewGuid().ToString("N"));

        public GifToolboxTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { try { Directory.Delete(dir, true); } catch (IOException) { } }

        List<ImageFile> Images(params Color[] colors) {
            var list = new List<ImageFile>();
            for (int i = 0; i < colors.Length; i++) {
                // Files alternate BMP and JPEG, and each is one pixel wider than the last. Three
                // colors give 0.bmp 16x12, 1.jpg 17x12 and 2.bmp 18x12, in that list order.
                string f = Path.Combine(dir, i + (i % 2 == 0 ? ".bmp" : ".jpg"));
                using (var bmp = new Bitmap(16 + i, 12)) {
                    using (var g = Graphics.FromImage(bmp)) g.Clear(colors[i]);
                    bmp.Save(f, i % 2 == 0 ? ImageFormat.Bmp : ImageFormat.Jpeg);
                }
                list.Add(new ImageFile(f));
            }
            return list;
        }

        // Walks the GIF's blocks: the delay of each frame's control extension, the number of images and the NETSCAPE2.0 loop count (null when absent).
        static (List<int> delays, int images, int? loops) Read(string gif) {
            byte[] b = File.ReadAllBytes(gif);
            Assert.Equal("GIF", Encoding.ASCII.GetString(b, 0, 3));
            var delays = new List<int>(); int images = 0; int? loops = null;
            // Skips the 13-byte header and screen descriptor, plus the global colour table when
            // its flag is set. A size field of 7 gives 3 << 8 = 768 bytes.
            int p = 13 + ((b[10] & 0x80) != 0 ? 3 << ((b[10] & 7) + 1) : 0);
            while (b[p] != 0x3b) {
                if (b[p] == 0x21) {
                    // After 0x21 0xF9 0x04 and a flags byte, the delay follows in little-endian
                    // hundredths. In the NETSCAPE2.0 block the loop count sits after the 11-byte
                    // name and 0x03 0x01.
                    if (b[p + 1] == 0xf9) delays.Add(b[p + 4] | b[p + 5] << 8);
                    if (b[p + 1] == 0xff && Encoding.ASCII.GetString(b, p + 3, 11) == "NETSCAPE2.0") loops = b[p + 16] | b[p + 17] << 8;
                    p += 2;
                }
                else {
                    Assert.Equal(0x2c, b[p]);
                    images++;
                    // The 10 descriptor bytes, the optional local colour table and the one LZW
                    // code-size byte put p on the first data sub-block.
                    p += 11 + ((b[p + 9] & 0x80) != 0 ? 3 << ((b[p + 9] & 7) + 1) : 0);
                }
                while (b[p] != 0) p += b[p] + 1;
                p++;
            }
            return (delays, images, loops);
        }

        [Theory]
        [InlineData(3, 2, 350, 35)]     // 3 plays: 2 repeats; the delay given
        [InlineData(1, null, 5, 20)]    // played once: no loop block; below 10 ms each file's own 200 ms
        [InlineData(0, 0, 350, 35)]     // endless
        [InlineData(-2, 0, 350, 35)]    // negative counts loop endlessly too
        public void SeveralImagesGiveAnAnimatedGif(int repeat, int? loops, int delay, int hundredths) {
            string gif = Path.Combine(dir, "out.gif");
            Assert.True(GifToolbox.MakeGifImage(Images(Color.Red, Color.Lime, Color.Blue), gif, repeat, delay));

            var r = Read(gif);
            Assert.Equal(3, r.images);
            // The delay argument is in milliseconds and the GIF stores hundredths, so 350 becomes
            // 35 on every frame.
            Assert.Equal(new[] { hundredths, hundredths, hundredths }, r.delays);
            Assert.Equal(loops, r.loops);
            using (var img = Image.FromFile(gif)) {
                // GDI+ decodes all three frames, each with its own picture.
                var dim = new FrameDimension(img.FrameDimensionsList[0]);
                Assert.Equal(3, img.GetFrameCount(dim));
                // Index 2 is the blue frame, and the loose bounds allow for quantization into the
                // GIF palette.
                img.SelectActiveFrame(dim, 2);
                using (var bmp = new Bitmap(img)) Assert.True(bmp.GetPixel(1, 1).B > 200 && bmp.GetPixel(1, 1).R < 50);
            }
        }

        [Fact]
        public void OneImageGivesAPlainGif() {
            string gif = Path.Combine(dir, "one.gif");
            Assert.True(GifToolbox.MakeGifImage(Images(Color.Red), gif, 3, 200));
            var r = Read(gif);
            Assert.Equal(1, r.images);
            Assert.Null(r.loops);
        }

        // GifGenerator.ModificarGif as CrearGif calls it, on an encoded GIF with no loop block and a zero delay.
        [Fact]
        public void RewrittenGifKeepsItsPictureAndTrailer() {
            string gif = Path.Combine(dir, "rewritten.gif");
            // RepeatCount -1 writes no loop block and the frame's Delay stays 0, so ModificarGif
            // has to add both.
            var encoder = new AnimatedGifEncoder { RepeatCount = -1 };
            // A 216 x 216 gradient, whose compressed pixels happen to hold the bytes 0x21 0xF9.
            using (var bmp = new Bitmap(216, 216)) {
                for (int x = 0; x < 216; x++) for (int y = 0; y < 216; y++) bmp.SetPixel(x, y, Color.FromArgb(x * 255 / 216, y * 255 / 216, 0));
                encoder.AddFrame(new GifFrame(bmp));
                encoder.WriteToFile(gif);
            }
            Color[] Pixels() {
                var pixels = new List<Color>();
                using (var bmp = new Bitmap(gif)) for (int x = 0; x < 216; x++) for (int y = 0; y < 216; y++) pixels.Add(bmp.GetPixel(x, y));
                return pixels.ToArray();
            }
            Color[] before = Pixels();

            // Read must then find a 35-hundredths delay and 2 loops, while the decoded pixels stay
            // identical to before.
            GifGenerator.ModificarGif(gif, 35, 2);
            var r = Read(gif);
            Assert.Equal(1, r.images);
            Assert.Equal(new[] { 35 }, r.delays);
            Assert.Equal(2, r.loops);
            Assert.Equal(before, Pixels());
        }

        // GenerateClick shows ex.Message of these in a message box.
        [Fact]
        public void EmptyListAndMissingFileFail() {
            string gif = Path.Combine(dir, "bad.gif");
            Assert.Equal("files", Assert.Throws<ArgumentNullException>(() => GifToolbox.MakeGifImage(new List<ImageFile>(), gif, 0, 200)).ParamName);

            var files = Images(Color.Red);
            string missing = Path.Combine(dir, "gone.bmp");
            // The missing path comes after a valid image. The IOException must name it, and no
            // output GIF may remain.
            files.Add(new ImageFile(missing));
            var ex = Assert.Throws<IOException>(() => GifToolbox.MakeGifImage(files, gif, 0, 200));
            Assert.Contains(missing, ex.Message);
            Assert.False(File.Exists(gif));
        }
    }
}
