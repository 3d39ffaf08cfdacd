/*
 * Computes MD5, RIPEMD-160, SHA-1, SHA-256, SHA-384 and SHA-512 digests of byte arrays, strings or
 * streams, returned either as raw bytes or as uppercase hex text. Every algorithm follows the same
 * ladder: string overloads encode the text and call the byte-array overload, and each ...String
 * overload passes the ...Value result to BytesToHex. Strings given without an encoding use
 * Encoding.Unicode (UTF-16 little-endian), so "abc" hashes differently here than its UTF-8 bytes
 * would. Callers comparing against digests made elsewhere must pass the matching encoding.
 */
namespace Dalrarel.Tools.Hashs
{
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    internal class MessageDigestHelper
    {
        /// <summary>
        /// Whole-array form, giving the hex of every byte from index 0 to the end.
        /// </summary>
        internal static string BytesToHex(byte[] data)
        {
            return BytesToHex(data, 0, data.Length);
        }

        /// <summary>
        /// Appends two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF". The loop also
        /// stops at the array end, so a range running past it is cut short instead of failing, and
        /// a null array returns null.
        /// </summary>
        internal static string BytesToHex(byte[] data, int start, int len)
        {
            if (data == null)
                return null;
            var builder = new StringBuilder();
            for (int i = start; i < start + len && i < data.Length; i++)
                builder.Append(data[i].ToString("X2"));

            return builder.ToString();
        }

        /// <summary>
        /// Returns the 16-byte MD5 digest, which MD5String turns into 32 hex characters. The using
        /// block disposes the provider once ComputeHash returns.
        /// </summary>
        internal static byte[] MD5Value(byte[] datum)
        {
            using (var hasher = new MD5CryptoServiceProvider())
                return hasher.ComputeHash(datum);
        }

        /// <summary>
        /// Encodes with Encoding.Unicode, so the text "A" is hashed as the two bytes 0x41 0x00.
        /// </summary>
        internal static byte[] MD5Value(string text)
        {
            return MD5Value(Encoding.Unicode.GetBytes(text));
        }

        /// <summary>
        /// The encoding decides the bytes, so the same text under UTF-8 and under UTF-16 gives
        /// unrelated digests.
        /// </summary>
        internal static byte[] MD5Value(string text, Encoding encoding)
        {
            return MD5Value(encoding.GetBytes(text));
        }

        /// <summary>
        /// Hashes from the stream's current position to its end, and leaves the stream open and
        /// positioned at the end.
        /// </summary>
        internal static byte[] MD5Value(Stream stream)
        {
            using (var hasher = new MD5CryptoServiceProvider())
                return hasher.ComputeHash(stream);
        }

        /// <summary>
        /// Gives 32 hex characters, two per digest byte.
        /// </summary>
        internal static string MD5String(byte[] datum)
        {
            return BytesToHex(MD5Value(datum));
        }

        internal static string MD5String(string text)
        {
            return BytesToHex(MD5Value(text));
        }

        internal static string MD5String(string text, Encoding encoding)
        {
            return BytesToHex(MD5Value(text, encoding));
        }

        internal static string MD5String(Stream stream)
        {
            return BytesToHex(MD5Value(stream));
        }


        /// <summary>
        /// Returns the 20-byte RIPEMD-160 digest, which RIPEMDString turns into 40 hex characters.
        /// </summary>
        internal static byte[] RIPEMDValue(byte[] datum)
        {
            var hasher = new RIPEMD160Managed();
            return hasher.ComputeHash(datum);
        }

        /// <summary>
        /// Uses the same UTF-16 default as the other string overloads without an encoding.
        /// </summary>
        internal static byte[] RIPEMDValue(string text)
        {
            return RIPEMDValue(Encoding.Unicode.GetBytes(text));
        }

        internal static byte[] RIPEMDValue(string text, Encoding encoding)
        {
            return RIPEMDValue(encoding.GetBytes(text));
        }

        /// <summary>
        /// Like the MD5 stream form, reads from the current position to the end of the stream.
        /// </summary>
        internal static byte[] RIPEMDValue(Stream stream)
        {
            var hasher = new RIPEMD160Managed();
            return hasher.ComputeHash(stream);
        }

        internal static string RIPEMDString(byte[] datum)
        {
            return BytesToHex(RIPEMDValue(datum));
        }

        internal static string RIPEMDString(string text)
        {
            return BytesToHex(RIPEMDValue(text));
        }

        internal static string RIPEMDString(string text, Encoding encoding)
        {
            return BytesToHex(RIPEMDValue(text, encoding));
        }

        internal static string RIPEMDString(Stream stream)
        {
            return BytesToHex(RIPEMDValue(stream));
        }


        /// <summary>
        /// Returns the 20-byte SHA-1 digest, which SHA1String turns into 40 hex characters.
        /// </summary>
        internal static byte[] SHA1Value(byte[] datum)
        {
            var hasher = new SHA1Managed();
            return hasher.ComputeHash(datum);
        }

        /// <summary>
        /// Text is hashed as UTF-16 little-endian bytes.
        /// </summary>
        internal static byte[] SHA1Value(string text)
        {
            return SHA1Value(Encoding.Unicode.GetBytes(text));
        }

        internal static byte[] SHA1Value(string text, Encoding encoding)
        {
            return SHA1Value(encoding.GetBytes(text));
        }

        internal static byte[] SHA1Value(Stream stream)
        {
            var hasher = new SHA1Managed();
            return hasher.ComputeHash(stream);
        }

        internal static string SHA1String(byte[] datum)
        {
            return BytesToHex(SHA1Value(datum));
        }

        internal static string SHA1String(string text)
        {
            return BytesToHex(SHA1Value(text));
        }

        internal static string SHA1String(string text, Encoding encoding)
        {
            return BytesToHex(SHA1Value(text, encoding));
        }

        internal static string SHA1String(Stream stream)
        {
            return BytesToHex(SHA1Value(stream));
        }


        /// <summary>
        /// Hashes datum from start for len bytes. A negative len (the default) means everything
        /// from start to the end, so a 10-byte array with start 4 hashes 6 bytes, and with both
        /// defaults the whole array is hashed. A range past the end makes ComputeHash throw.
        /// </summary>
        internal static byte[] SHA256Value(byte[] datum, int start = 0, int len = -1)
        {
            if (len < 0)
                len = datum.Length - start;
            var hasher = new SHA256Managed();
            return hasher.ComputeHash(datum, start, len);
        }

        internal static byte[] SHA256Value(string text)
        {
            return SHA256Value(Encoding.Unicode.GetBytes(text));
        }

        internal static byte[] SHA256Value(string text, Encoding encoding)
        {
            return SHA256Value(encoding.GetBytes(text));
        }

        internal static byte[] SHA256Value(Stream stream)
        {
            var hasher = new SHA256Managed();
            return hasher.ComputeHash(stream);
        }

        /// <summary>
        /// Applies the same range rules through SHA256Value and returns 64 hex characters.
        /// </summary>
        internal static string SHA256String(byte[] datum, int start = 0, int len = -1)
        {
            return BytesToHex(SHA256Value(datum, start, len));
        }

        internal static string SHA256String(string text)
        {
            return BytesToHex(SHA256Value(text));
        }

        internal static string SHA256String(string text, Encoding encoding)
        {
            return BytesToHex(SHA256Value(text, encoding));
        }

        internal static string SHA256String(Stream stream)
        {
            return BytesToHex(SHA256Value(stream));
        }


        /// <summary>
        /// Returns the 48-byte SHA-384 digest, which SHA384String turns into 96 hex characters.
        /// </summary>
        internal static byte[] SHA384Value(byte[] datum)
        {
            var hasher = new SHA384Managed();
            return hasher.ComputeHash(datum);
        }

        internal static byte[] SHA384Value(string text)
        {
            return SHA384Value(Encoding.Unicode.GetBytes(text));
        }

        internal static byte[] SHA384Value(string text, Encoding encoding)
        {
            return SHA384Value(encoding.GetBytes(text));
        }

        internal static byte[] SHA384Value(Stream stream)
        {
            var hasher = new SHA384Managed();
            return hasher.ComputeHash(stream);
        }

        internal static string SHA384String(byte[] datum)
        {
            return BytesToHex(SHA384Value(datum));
        }

        internal static string SHA384String(string text)
        {
            return BytesToHex(SHA384Value(text));
        }

        internal static string SHA384String(string text, Encoding encoding)
        {
            return BytesToHex(SHA384Value(text, encoding));
        }

        internal static string SHA384String(Stream stream)
        {
            return BytesToHex(SHA384Value(stream));
        }

        //SHA512
        internal static byte[] SHA512Value(byte[] datum)
        {
            // Produces the 64-byte SHA-512 digest, which SHA512String turns into 128 hex
            // characters.
            var hasher = new SHA512Managed();
            return hasher.ComputeHash(datum);
        }

        internal static byte[] SHA512Value(string text)
        {
            return SHA512Value(Encoding.Unicode.GetBytes(text));
        }

        internal static byte[] SHA512Value(string text, Encoding encoding)
        {
            return SHA512Value(encoding.GetBytes(text));
        }

        internal static byte[] SHA512Value(Stream stream)
        {
            var hasher = new SHA512Managed();
            return hasher.ComputeHash(stream);
        }

        internal static string SHA512String(byte[] datum)
        {
            return BytesToHex(SHA512Value(datum));
        }

        internal static string SHA512String(string text)
        {
            return BytesToHex(SHA512Value(text));
        }

        internal static string SHA512String(string text, Encoding encoding)
        {
            return BytesToHex(SHA512Value(text, encoding));
        }

        internal static string SHA512String(Stream stream)
        {
            return BytesToHex(SHA512Value(stream));
        }
    }
}
