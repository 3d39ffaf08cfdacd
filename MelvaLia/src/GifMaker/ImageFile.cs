/*
 * Holds an image path and a per-frame delay, both fixed at construction; GifToolbox reads the
 * delay as milliseconds.
 */
using System.Drawing;
using System.IO;

namespace MelvaLia.GifMaker {
    public class ImageFile {
        public ImageFile(string filename, int delay = 200) { 
            this.Filename = filename; 
            this.Delay = delay;
        }
        private string fileName;
        private int delayTime;

        public string Filename {
            get { return fileName; }
            private set { fileName = value; }
        }

        public int Delay {
            get { return delayTime; }
            private set { delayTime = value; }
        }

        public Bitmap GetBitmapFile() {
            // Each call loads a new Bitmap from disk, which the caller then holds.
            if (File.Exists(Filename)) return new Bitmap(Filename);
            else throw new IOException(string.Format("文件{0}'不存在", Filename));
        }

        public override string ToString() {
            return this.Filename;
        }
    }
}
