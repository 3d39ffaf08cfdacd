/*
 * Encrypts and decrypts byte arrays and strings with a chosen symmetric algorithm, AES by default,
 * using CBC mode and ANSI X9.23 padding. GetAlgorithm builds the cipher and derives its key from
 * the caller's key with PBKDF2, using the IV as salt. A fresh random IV is made for each
 * encryption and written in front of the ciphertext, where decryption reads it back. The string
 * forms add a length prefix and padding characters before encrypting and return the bytes passed
 * through GT.BytesToHex. Failures inside encryption or decryption give empty results, but errors
 * raised while setting the key propagate to the caller.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 因为使用了弱密钥或半弱密钥,密钥会被修改成其它的密钥
    /// DES算法：弱密钥 
    /// 0x0101 0101 0101 0101 
    /// 0XFEFE FEFE FEFE FEFE 
    /// 0X1F1F 1F1F 0E0E 0E0E 
    /// 0XE0E0 E0E0 F1F1 F1F1
    /// 半弱密钥
    /// 0x01FE 01FE 01FE 01FE }  0XFE01 FE01 FE01 FE01  
    /// 0x1FE0 1FE0 0EF1 0EF1  0XE01F E01F F10E F10E  
    /// 0x01E0 01E0 01F1 01F1  0XE001 E001 F101 F101  
    /// 0x1FFE 1FFE 0EFE 0EFE  0XFE1F FE1F FE0E FE0E  
    /// 0x011F 011F 010E 010E  0X1F01 1F01 0E01 0E01
    /// 0xE0FE E0FE F1FE F1FE  0XFEE0 FEE0 FEF1 FEF1
    /// </summary>
    internal class WeekKeyOrSemiWeekKeyException : Exception
    {
        /// <summary>
        /// 错误的密钥
        /// </summary>
        private byte[] m_key;
        internal WeekKeyOrSemiWeekKeyException() { }
        internal WeekKeyOrSemiWeekKeyException(string message) : base(message) { }
        /// <summary>
        /// The key is kept only so that ToString can show it.
        /// </summary>
        internal WeekKeyOrSemiWeekKeyException(byte[] key)
        {
            m_key = key;
        }
        internal WeekKeyOrSemiWeekKeyException(string message, byte[] key)
            : base(message)
        {
            this.m_key = key;
        }
        public override string ToString()
        {
            // Appends the key, passed through GT.BytesToHex, when one was given, and then the
            // usual exception text.
            return "您使用的是弱密钥或半弱密钥" + (m_key == null ? "!" : ": " + GT.BytesToHex(m_key))
                + Environment.NewLine + base.ToString();
        }
    }
    /// <summary>
    /// 加密类实现对数据的加密解密
    /// 请查阅： http://www.codeproject.com/KB/security/ImpCryptography.aspx
    /// http://blogs.msdn.com/b/shawnfa/archive/2005/05/11/416528.aspx
    /// </summary>
    internal class Crypter
    {
        /// <summary>
        /// Used by the overloads that take no algorithm; it is a static field shared by all
        /// callers.
        /// </summary>
        private static CrypteAlgorithm DefaultCrypteAlgorithm = CrypteAlgorithm.AES;
        /// <summary>
        /// Repeated in order to fill the plaintext up to a multiple of 32 characters.
        /// </summary>
        private static readonly string PAD_STRING = "CALNOVIO";
        /// <summary>
        /// 获得加/解密对象,
        /// 网上有资料介绍：  
        ///WEAK KEYS:  Y1 (hex)= 1     1     1     1     1     1     1     1   
        ///            Y2       = F     F     F     F     E     E     E     E   
        ///            Y3       = 1     F     1     F     0     E     0     E   
        ///            Y4       = E     0     F     1     E     0     F     1   
        ///SEMI WEAK KEYS:  
        ///            Y5 (hex) = 1     1     E     E     F     F     1     1   
        ///            Y6       = F     F     1     1     E     E     1     1   
        ///            Y7       = E     0     E     0     F     1     F     1   
        ///            Y8       = F     1     F     1     F     E     F     E   
        ///            Y9       = 1     F     1     F     0     E     0     E   
        ///            Y10      = 0     E     0     E     1     F     1     F   
        /// </summary>
        private static SymmetricAlgorithm GetAlgorithm(CrypteAlgorithm algorithm, byte[] key, byte[] data, int ivStart)
        {
            SymmetricAlgorithm alg = null;
            switch (algorithm)
            {
                case CrypteAlgorithm.RC2:
                    alg = new RC2CryptoServiceProvider();
                    alg.KeySize = 128;
                    alg.BlockSize = 64;
                    break;
                case CrypteAlgorithm.DES:
                    alg = new DESCryptoServiceProvider();
                    alg.KeySize = 64;
                    alg.BlockSize = 64;
                    break;
                case CrypteAlgorithm.TripleDES:
                    alg = new TripleDESCryptoServiceProvider();
                    {
                        alg.KeySize = 192;
                        alg.BlockSize = 64;
                    }
                    break;
                default:
                // Any value not listed falls through to AES with a 256-bit key and a 128-bit
                // block, so an unknown algorithm never fails here.
                case CrypteAlgorithm.AES:
                    alg = new RijndaelManaged();
                    alg.KeySize = 256;
                    alg.BlockSize = 128;
                    break;
            }
            // When data is null (encryption), the IV is left for the algorithm to generate when it
            // is first read. Decryption copies BlockSize/8 bytes starting at ivStart, for example
            // 16 bytes at offset 4 for AES with a stored size.
            if (data != null)
            {
                //解密时IV取自密文的开头，加密时用随机生成的IV
                byte[] IV = new byte[alg.BlockSize / 8];
                Array.Copy(data, ivStart, IV, 0, IV.Length);
                alg.IV = IV;
            }
            // The IV doubles as the PBKDF2 salt, so the same key text yields a different cipher
            // key for each message, and decryption must set the IV before the key is derived.
            byte[] lkey = PrepareKeyToLength(key, alg.IV, alg.KeySize);
            try
            {
                alg.Key = lkey;
            }
            catch (CryptographicException ex)
            {
                // DES and TripleDES reject weak and semi-weak keys when Key is set. This branch
                // rethrows that error as WeekKeyOrSemiWeekKeyException, carrying the derived key.
                if ((algorithm == CrypteAlgorithm.DES) || (algorithm == CrypteAlgorithm.TripleDES))
                {
                    throw new WeekKeyOrSemiWeekKeyException(ex.Message, lkey);
                }
                else
                {
                    throw ex;
                }
            }
            //http://blogs.msdn.com/b/shawnfa/archive/2005/05/11/416528.aspx
            alg.Mode = CipherMode.CBC;
            alg.FeedbackSize = 8;
            // ANSI X9.23 pads with zero bytes followed by a final length byte, so decryption must
            // use the same padding mode.
            alg.Padding = PaddingMode.ANSIX923;
            return alg;
        }
        /// <summary>
        /// 用PBKDF2从密钥和盐(即IV)导出指定长度的密钥
        /// </summary>
        private static byte[] PrepareKeyToLength(byte[] key, byte[] salt, int BitLength)
        {
            // Rounds the bit count up to whole bytes: 256 gives 32, 192 gives 24, 128 gives 16 and
            // 64 gives 8. The derivation runs 10000 iterations.
            int Len = (BitLength + 7) / 8;
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(key, salt, 10000))
            {
                return kdf.GetBytes(Len);
            }
        }
        internal static string Encrypt(string data, string key)
        {
            return Encrypt(DefaultCrypteAlgorithm, data, key);
        }
        internal static string Decrypt(string data, string key)
        {
            return Decrypt(DefaultCrypteAlgorithm, data, key);
        }
        /// <summary>
        /// 加密字符串数据
        /// </summary>
        internal static string Encrypt(CrypteAlgorithm algorithm, string data, string key)
        {
            Encoding enc = System.Text.Encoding.Unicode;
            StringBuilder sd = new StringBuilder();
            // The original length and a "-" go first so that Decrypt can cut the text back out of
            // the padded result; for example, "abc" becomes "3-abc".
            sd.Append(data.Length.ToString() + "-");
            sd.Append(data);
            int i = 0;
            while (true)
            {
                // The length is checked before each character is appended, so text already at a
                // multiple of 32 gets no padding. "3-abc" has 5 characters and receives 27 more,
                // cycling through PAD_STRING.
                if (sd.Length % 32 == 0) break; //长度是32的倍数
                if (i == PAD_STRING.Length) i = 0;
                sd.Append(PAD_STRING[i]);
                i++;
            }
            // Encoding.Unicode uses 2 bytes per character, so 32 characters become 64 bytes, which
            // is four AES blocks.
            byte[] ret = Encrypt(algorithm, enc.GetBytes(sd.ToString()), enc.GetBytes(key));
            return GT.BytesToHex(ret);
        }
        /// <summary>
        /// 解密字符串数据
        /// </summary>
        internal static string Decrypt(CrypteAlgorithm algorithm, string data, string key)
        {
            Encoding enc = Encoding.Unicode;
            byte[] srcData = GT.HexToBytes(data);
            // Empty input gives empty output without touching the cipher.
            if (srcData.Length == 0) return string.Empty;
            byte[] rb = Decrypt(algorithm, srcData, enc.GetBytes(key));
            try
            {
                string str = enc.GetString(rb);
                // The first "-" follows the length digits, so a "-" inside the text itself does
                // not interfere; p must also be greater than 0.
                int p = str.IndexOf("-");
                if (p > 0)
                {
                    // For "3-abc…", p is 1, L is 3 and the result is "abc". A non-numeric prefix
                    // gives L = 0 and an empty string, and a length running past the text throws
                    // and is caught as an empty string.
                    int L = GT.StringToIntDef(str.Substring(0, p), 0);
                    return str.Substring(p + 1, L);
                }
                else return string.Empty;
            }
            catch { return string.Empty; }
        }
        internal static byte[] Encrypt(byte[] data, byte[] key)
        {
            // The byte overloads without saveSize write no length prefix.
            return Encrypt(DefaultCrypteAlgorithm, data, key, false);
        }
        internal static byte[] Decrypt(byte[] data, byte[] key)
        {
            return Decrypt(DefaultCrypteAlgorithm, data, key, false);
        }
        internal static byte[] Encrypt(CrypteAlgorithm algorithm, byte[] data, byte[] key)
        {
            return Encrypt(algorithm, data, key, false);
        }
        internal static byte[] Decrypt(CrypteAlgorithm algorithm, byte[] data, byte[] key)
        {
            return Decrypt(algorithm, data, key, false);
        }
        /// <summary>
        /// 加密字节数组
        /// </summary>
        /// <param name="algorithm">加密算法</param>
        /// <param name="data">待加密的数据</param>
        /// <param name="key">密钥</param>
        internal static byte[] Encrypt(CrypteAlgorithm algorithm, byte[] data, byte[] key, bool saveSize)
        {
            // Called outside the try block, so weak-key and other key errors reach the caller
            // instead of producing an empty array.
            SymmetricAlgorithm alg = GetAlgorithm(algorithm, key, null, 0);
            try
            {
                using (MemoryStream MS = new MemoryStream())
                {
                    if (saveSize)
                    {
                        // With saveSize, the plaintext length is written first as 4 little-endian
                        // bytes: 300 (0x12C) becomes 2C 01 00 00.
                        int dlen = data.Length;
                        for (int i = 0; i < 4; i++)
                        {
                            MS.WriteByte((byte)((dlen >> (8 * i)) & 0x00FF));
                        }
                    }
                    // The output layout is [4-byte length when saveSize] followed by the IV and
                    // then the ciphertext; Decrypt relies on this order.
                    MS.Write(alg.IV, 0, alg.IV.Length);
                    using (CryptoStream CS = new CryptoStream(MS, alg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Disposing the CryptoStream flushes the final padded block into MS, and
                        // MemoryStream.ToArray still works after the stream has been closed.
                        CS.Write(data, 0, data.Length);
                    }
                    return MS.ToArray();
                }
            }
            catch { return new byte[] { }; }
            finally
            {
                // The algorithm object is disposed on every path.
                alg.Dispose();
            }
        }
        /// <summary>
        /// 解密字节数组
        /// </summary>
        /// <param name="algorithm">解密算法</param>
        /// <param name="data">待解密的数据</param>
        /// <param name="key">密钥</param>
        internal static byte[] Decrypt(CrypteAlgorithm algorithm, byte[] data, byte[] key, bool saveSize)
        {
            // The IV is read from offset 4 when a size prefix is present and from offset 0
            // otherwise, matching the layout Encrypt writes.
            SymmetricAlgorithm alg = GetAlgorithm(algorithm, key, data, saveSize ? 4 : 0);
            try
            {
                using (MemoryStream MS = new MemoryStream())
                {
                    int padLen = 0;
                    int ivLen = alg.IV.Length;
                    if (saveSize)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            // Rebuilds the little-endian length, so bytes 2C 01 00 00 give 300.
                            padLen += (data[i] << (8 * i));
                        }
                        // Only the ciphertext that follows the prefix and the IV goes into the
                        // stream.
                        MS.Write(data, 4 + ivLen, data.Length - 4 - ivLen);
                    }
                    else
                    {
                        // Without a stored size, the output buffer is sized to the whole input,
                        // and bytes beyond the plaintext stay zero. The string form does not
                        // depend on them, because it cuts the text out by its length prefix.
                        padLen = data.Length;
                        MS.Write(data, ivLen, data.Length - ivLen);
                    }
                    // Rewound so that the CryptoStream reads the ciphertext from its start.
                    MS.Position = 0;
                    using (CryptoStream CS = new CryptoStream(MS, alg.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        byte[] resultData = new byte[padLen];
                        CS.Read(resultData, 0, padLen);
                        return resultData;
                    }
                }
            }
            catch { return new byte[] { }; }
            finally
            {
                alg.Dispose();
            }
        }

    }
}
