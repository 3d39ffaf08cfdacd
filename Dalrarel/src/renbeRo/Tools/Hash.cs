/*
 * SHA-256 hashing returned as hex text through GT.BytesToHex. The stream overload reads a file
 * once in pieceLen chunks. It hashes each chunk on its own into the caller's list while feeding
 * the same bytes into a running whole-file hash. GetPublishID joins a file hash with the piece
 * length in MiB.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Dalrarel.Tools;

namespace Dalrarel.renbeRo.Tools
{
    class Hash
    {
        /// <summary>
        /// Reads from the stream's current position to its end. It appends piece hashes in order;
        /// the last piece may be shorter than pieceLen.
        /// </summary>
        internal static string CalculateHash(FileStream fs, int pieceLen, List<string> pieceHashs)
        {
            SHA256Managed hashRoot = new SHA256Managed();
            SHA256Managed hashPiece = new SHA256Managed();
            byte[] buffer = new byte[pieceLen];
            while (true)
            {
                int read = fs.Read(buffer, 0, pieceLen);
                if (read == 0)
                    break;

                // ComputeHash is self-contained, so the one hashPiece instance serves every piece.
                pieceHashs.Add(ComputePieceHash(hashPiece, buffer, 0, read));
                hashRoot.TransformBlock(buffer, 0, read, null, 0);
            }
            // An empty final block closes the running hash so Hash becomes available.
            hashRoot.TransformFinalBlock(buffer, 0, 0);
            return GT.BytesToHex(hashRoot.Hash);
        }

        internal static string ComputePieceHash(byte[] piece)
        {
            return ComputePieceHash(new SHA256Managed(), piece, 0, piece.Length);
        }

        internal static string ComputePieceHash(byte[] piece, int start, int len)
        {
            return ComputePieceHash(new SHA256Managed(), piece, start, len);
        }

        private static string ComputePieceHash(SHA256Managed sha256, byte[] piece, int start, int len)
        {
            // A null or empty array gives null, not the hash of nothing; a zero len on a non-empty
            // array is still hashed.
            if (piece == null || piece.Length == 0)
                return null;

            return GT.BytesToHex(sha256.ComputeHash(piece, start, len));
        }

        internal static string CalculateHash(byte[] data)
        {
            return CalculateHash(data, 0, data.Length);
        }

        internal static string CalculateHash(byte[] data, int start, int length)
        {
            return GT.BytesToHex(new SHA256Managed().ComputeHash(data, start, length));
        }

        internal static string GetPublishID(string fileHash, int pieceLen)
        {
            // Integer division: a pieceLen of 4194304 gives "<hash>.4", and any piece under 1 MiB
            // gives ".0".
            return string.Format("{0}.{1}", fileHash, pieceLen / 1024 / 1024);
        }
    }
}
