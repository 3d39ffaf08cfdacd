// Stand-in for GifComponents.GifFrame of the GifComponents library (not served on NuGet):
// one frame of an animated GIF, as MelvaLia's GifToolbox builds it.
using System.Drawing;

namespace GifComponents {
    /// <summary>
    /// One frame: its image and how long it shows.
    /// </summary>
    public class GifFrame {
        public GifFrame(Image theImage) {
            TheImage = theImage;
        }

        public Image TheImage { get; private set; }

        /// <summary>
        /// How long the frame shows, in hundredths of a second.
        /// </summary>
        public int Delay { get; set; }
    }
}
