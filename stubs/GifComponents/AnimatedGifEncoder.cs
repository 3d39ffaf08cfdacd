// Stand-in for GifComponents.AnimatedGifEncoder of the GifComponents library (not served on NuGet):
// joins frames into one GIF89a file. Each frame's pixels and colour table come from System.Drawing's
// own GIF encoding of that frame; this class writes the frame delays and the NETSCAPE2.0 loop block.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;

namespace GifComponents {
    /// <summary>
    /// Writes the added frames as an animated GIF.
    /// </summary>
    public class AnimatedGifEncoder {
        private readonly List<GifFrame> frames = new List<GifFrame>();

        /// <summary>
        /// -1 plays once and writes no loop block, 0 loops forever, n repeats n more times.
        /// </summary>
        public int RepeatCount { get; set; }

        public void AddFrame(GifFrame frame) {
            frames.Add(frame);
        }

        public void WriteToFile(string fileName) {
            if (frames.Count == 0) throw new InvalidOperationException("No frames to write");
            var encoded = frames.ConvertAll(f => EncodedFrame.From(f.TheImage));
            int width = 0, height = 0;
            foreach (var ef in encoded) {
                width = Math.Max(width, ef.Width);
                height = Math.Max(height, ef.Height);
            }

            using (var fs = new FileStream(fileName, FileMode.Create))
            using (var w = new BinaryWriter(fs)) {
                // Header and logical screen descriptor: no global colour table, each frame has its own.
                w.Write(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 });
                w.Write((ushort)width);
                w.Write((ushort)height);
                w.Write(new byte[] { 0x70, 0, 0 });

                if (RepeatCount >= 0) {
                    w.Write(new byte[] { 0x21, 0xff, 0x0b, 0x4e, 0x45, 0x54, 0x53, 0x43, 0x41, 0x50, 0x45, 0x32, 0x2e, 0x30, 0x03, 0x01 });
                    w.Write((ushort)RepeatCount);
                    w.Write((byte)0);
                }

                for (int i = 0; i < frames.Count; i++) {
                    var ef = encoded[i];
                    // Graphic control extension carrying the delay.
                    w.Write(new byte[] { 0x21, 0xf9, 0x04, 0x00 });
                    w.Write((ushort)frames[i].Delay);
                    w.Write(new byte[] { 0, 0 });
                    // Image descriptor with the frame's colour table as a local one.
                    w.Write((byte)0x2c);
                    w.Write((ushort)0);
                    w.Write((ushort)0);
                    w.Write((ushort)ef.Width);
                    w.Write((ushort)ef.Height);
                    w.Write((byte)(0x80 | ef.Interlace | ef.TableBits));
                    w.Write(ef.ColorTable);
                    w.Write(ef.ImageData);
                }
                w.Write((byte)0x3b);
            }
        }

        /// <summary>
        /// The first image of System.Drawing's GIF encoding of one frame.
        /// </summary>
        private class EncodedFrame {
            internal int Width, Height, Interlace, TableBits;
            internal byte[] ColorTable, ImageData;

            internal static EncodedFrame From(System.Drawing.Image image) {
                byte[] b;
                using (var ms = new MemoryStream()) {
                    image.Save(ms, ImageFormat.Gif);
                    b = ms.ToArray();
                }
                if (b.Length < 13 || b[0] != 0x47 || b[1] != 0x49 || b[2] != 0x46)
                    throw new InvalidDataException("Not a GIF encoding");

                byte[] globalTable = null;
                int globalBits = 0, p = 13;
                if ((b[10] & 0x80) != 0) {
                    globalBits = b[10] & 7;
                    globalTable = Slice(b, p, 3 << (globalBits + 1));
                    p += globalTable.Length;
                }

                while (p < b.Length && b[p] == 0x21) {
                    // Skip extensions: label, then sub-blocks up to the terminator.
                    p += 2;
                    p = SkipSubBlocks(b, p);
                }
                if (p >= b.Length || b[p] != 0x2c) throw new InvalidDataException("GIF encoding holds no image");

                var ef = new EncodedFrame();
                ef.Width = b[p + 5] | b[p + 6] << 8;
                ef.Height = b[p + 7] | b[p + 8] << 8;
                int packed = b[p + 9];
                ef.Interlace = packed & 0x40;
                p += 10;
                if ((packed & 0x80) != 0) {
                    ef.TableBits = packed & 7;
                    ef.ColorTable = Slice(b, p, 3 << (ef.TableBits + 1));
                    p += ef.ColorTable.Length;
                }
                else if (globalTable != null) {
                    ef.TableBits = globalBits;
                    ef.ColorTable = globalTable;
                }
                else throw new InvalidDataException("GIF encoding holds no colour table");

                // LZW minimum code size, then the data sub-blocks with their terminator.
                int start = p;
                p = SkipSubBlocks(b, p + 1);
                ef.ImageData = Slice(b, start, p - start);
                return ef;
            }

            private static int SkipSubBlocks(byte[] b, int p) {
                while (b[p] != 0) p += b[p] + 1;
                return p + 1;
            }

            private static byte[] Slice(byte[] b, int start, int length) {
                var r = new byte[length];
                Array.Copy(b, start, r, 0, length);
                return r;
            }
        }
    }
}
