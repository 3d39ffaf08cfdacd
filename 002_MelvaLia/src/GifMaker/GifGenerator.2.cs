using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;


namespace MelvaLia.GifMaker
{
    /// <summary>
    /// Builds a GIF with the WPF encoder, then patches loop and delay bytes in the written file.
    /// </summary>
    public class GifGenerator
    {
        public GifGenerator()
        {
        }

        #region CreateGif
        public static void CreateGif()
        {
        }

        /// <summary>
        /// 创建Gif图像
        /// </summary>
        /// <param name="fout">文件名</param>
        /// <param name="frames">帧数组</param>
        /// <param name="delay">播放延迟</param>
        /// <param name="loops">循环播放 0-无限</param>
        public static void CrearGif(string fout, Bitmap[] frames,  int delay, int loops)
        {
            GifBitmapEncoder gifEncoder = new GifBitmapEncoder();
            int i;
            for (i = 0; i < frames.Length; i++)
            {
                //2. convert each frame from type System.Drawing.Image to type System.Windows.Media.Imaging.BitmapFrame
                MemoryStream strmImg = new MemoryStream();
                frames[i].Save(strmImg, ImageFormat.Gif);
                BitmapFrame frame = BitmapFrame.Create(strmImg);
                //add frame to Gif encoder
                gifEncoder.Frames.Add(frame);
            }   
            FileStream stream_GIF = new FileStream(fout, FileMode.Create);
            gifEncoder.Save(stream_GIF);
            stream_GIF.Close();
            stream_GIF.Dispose();
            // The encoder is given no delay or loop values; they are written in a second pass over
            // the file.
            ModificarGif(fout, delay, loops);
        }
        #endregion

        /// <summary>
        /// Copies the whole file into memory, then replaces it. Delay is in hundredths of a second,
        /// as a 16-bit little-endian value.
        /// </summary>
        public static void ModificarGif(string gif, int delay, int loops)
        {
            BinaryReader br = new BinaryReader(File.OpenRead(gif));
            MemoryStream stream = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(stream);
            // Header (6) + Logical Screen Vescriptor (7)
            bw.Write(br.ReadBytes(13));

            // dodanie extension bloku
            if (loops >= 0)
            {
                List<byte> lista = new List<byte>();
                
                byte[] skip = new byte[]{
                // Ext block
                    33,
                    255,
                    11,
                    78,
                    69,
                    84,
                    83,
                    67,
                    65,
                    80,
                    69,
                    50,
                    46,
                    48,
                // Loop..
                    3,
                    1
                };

                lista.AddRange(skip);
                // Loop count as 16-bit little-endian, 0 meaning endless; e.g. 300 gives 44 then 1.
                lista.Add(Convert.ToByte(loops & 255));
                lista.Add(Convert.ToByte((loops >> 8) & 255));

                // Block teminator
                lista.Add(0);

                bw.Write(lista.ToArray());

            }
            
            byte b = br.ReadByte();
            bw.Write(b);
            while (br.BaseStream.Position + 1 != br.BaseStream.Length)
            {
                // looking for a Graphic Control Extension block
                if (b == 33)
                {
                    b = br.ReadByte();
                    bw.Write(b);
                    // 249 marks a graphic control extension. Its block size and packed byte are
                    // copied, then the delay replaces the two old bytes, which are read and
                    // discarded. E.g. delay 20 becomes 20, 0 for 200 ms.
                    if (b == 249)
                    {
                        bw.Write(br.ReadBytes(2));
                        bw.Write(Convert.ToByte(delay & 255));
                        bw.Write(Convert.ToByte((delay >> 8) & 255));
                        br.ReadBytes(2);
                    }
                    else
                        continue;
                }
                b = br.ReadByte();
                bw.Write(b);
            }
            br.Close();
            // The original is deleted only after all of its bytes are buffered in memory.
            File.Delete(gif);

            FileStream stream1 = new FileStream(gif, FileMode.Create);
            stream1.Write(stream.ToArray(), 0, (int)(stream.Length));
            stream1.Flush();
            stream1.Close();
            stream1.Dispose();
            stream.Close();
            stream.Dispose();
            bw.Close();
            
            
        }
    }
    
}
