/*
 * Compresses and decompresses whole byte arrays with BZip2 through in-memory streams; each call
 * stands alone, and the output of BZip2Compress is the input BZip2Decompress expects.
 */
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 数据压缩(BZip2)
    /// </summary>
    internal static class Compression
    {
        internal static byte[] BZip2Compress(byte[] data)
        {
            using (MemoryStream input = new MemoryStream(data))
            using (MemoryStream output = new MemoryStream())
            {
                // The false argument leaves the streams to the using blocks to close, and 9 is the
                // compression level passed to the library.
                BZip2.Compress(input, output, false, 9);
                return output.ToArray();
            }
        }

        internal static byte[] BZip2Decompress(byte[] data)
        {
            using (MemoryStream input = new MemoryStream(data))
            using (MemoryStream output = new MemoryStream())
            {
                BZip2.Decompress(input, output, false);
                return output.ToArray();
            }
        }
    }
}
