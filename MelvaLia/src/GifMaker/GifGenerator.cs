using System;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;


using System.IO;
using System.Collections.Generic;

namespace MelvaLia.GifMaker {
    /// <summary>
    /// GIF生成类
    /// </summary>
    public class GifGenerator {

        public GifGenerator() {

        }

        public static void CreateGif() {

        }

        /// <summary>
        /// 生成GIF
        /// </summary>
        /// <param name="fout">输出文件</param>
        /// <param name="frames">GIF帧动画，用一组图片文件数组表示，比如new Bitmap[] {new Bitmap("1.png"), new Bitmap("2.png"), new Bitmap("3.png")}</param>
        /// <param name="delay">延迟，单位为1/100秒</param>
        /// <param name="loops">循环次数，为0时无限循环，小于0时不写入循环信息</param>
        public static void CrearGif(string fout, System.Drawing.Bitmap[] frames, int delay, int loops) {
            //create
            var encoder = new GifBitmapEncoder();

            for (int y = 0; y < frames.Length; y++) {
                MemoryStream memStream = new MemoryStream();
                frames[y].Save(memStream, ImageFormat.Gif);

                var frame = BitmapFrame.Create(memStream);
                encoder.Frames.Add(frame);
            }

            // The file must be closed before ModificarGif reopens and rewrites it.
            FileStream files = new FileStream(fout, FileMode.Create);
            encoder.Save(files);
            files.Close();
            files.Dispose();

            ModificarGif(fout, delay, loops);
        }
       
        /// <summary>
        /// 修改GIF的相关参数
        /// </summary>
        /// <param name="gif">生成之后的的GIF文件</param>
        /// <param name="delay">延迟，单位为1/100秒</param>
        /// <param name="loops">循环次数，为0时无限循环，小于0时不写入循环信息</param>
        public static void ModificarGif(String gif, int delay, int loops) {
            // The whole rewritten GIF is built in memory first. The original is deleted only after
            // the reader is closed.
            BinaryReader br = new BinaryReader(File.OpenRead(gif));

            MemoryStream sm = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(sm);
            // The first 13 bytes are copied unchanged.
            bw.Write(br.ReadBytes(13));

            // A negative loops value writes no loop block at all. 0 and above insert the bytes
            // below after the first 13 bytes.
            if (loops >= 0) {
                List<byte> extList = new List<byte>();
                byte[] loop = { 0x21, 0xff, 0x0b, 0x4e, 0x45, 0x54, 0x53, 0x43, 0x41, 0x50, 0x45, 0x32, 0x2e, 0x30, 0x03, 0x01 };
                extList.AddRange(loop);
                // Loops is written as 16 bits, low byte first. For example, 300 gives 0x2C, 0x01.
                // Values above 65535 keep only their low 16 bits.
                extList.Add(Convert.ToByte(loops & 0xff));
                extList.Add(Convert.ToByte(loops >> 8 & 0xff));
                extList.Add(0x00);
                bw.Write(extList.ToArray());
            }

            byte lastvalue = br.ReadByte();
            bw.Write(lastvalue);

            // Walks the blocks by their lengths, so image data is never taken for a block, up to
            // and including the trailer ';'.
            while (lastvalue != ';') {
                if (lastvalue == '!') {
                    byte nextbyte = br.ReadByte();
                    bw.Write(nextbyte);
                    // Copies the two bytes after the 0xF9 label, then writes the delay in their
                    // place. The delay is in hundredths of a second, low byte first, so 150 gives
                    // 0x96, 0x00.
                    if (nextbyte == 0xf9) {
                        bw.Write(br.ReadBytes(2));
                        bw.Write(Convert.ToByte(delay & 0xff));
                        bw.Write(Convert.ToByte(delay >> 8 & 0xff));
                        // Skips the two original delay bytes so the total length stays the same,
                        // then copies the transparent colour index.
                        br.ReadBytes(2);
                        bw.Write(br.ReadBytes(1));
                    }
                }
                else {
                    // An image: its descriptor, its local colour table and the LZW code size.
                    byte[] image = br.ReadBytes(9);
                    bw.Write(image);
                    bw.Write(br.ReadBytes(((image[8] & 0x80) != 0 ? 3 << ((image[8] & 7) + 1) : 0) + 1));
                }
                // The data sub-blocks, each after its length, up to the zero-length terminator.
                byte length;
                do {
                    length = br.ReadByte();
                    bw.Write(length);
                    bw.Write(br.ReadBytes(length));
                } while (length != 0);
                lastvalue = br.ReadByte();
                bw.Write(lastvalue);
            }
            br.Close();

            File.Delete(gif);
            FileStream fs = new FileStream(gif, FileMode.Create);
            fs.Write(sm.ToArray(), 0, (int) sm.Length);

            fs.Flush();
            fs.Close();
            fs.Dispose();
            sm.Close();
            sm.Dispose();
            bw.Close();
        }
    }
}
