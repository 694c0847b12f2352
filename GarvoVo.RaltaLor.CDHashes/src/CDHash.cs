using System;
using GarvoVo.Data;

namespace GarvoVo.RaltaLor.CDHashes
{
    /// <summary>
    /// A 32-bit checksum with specific hashing logic.
    /// </summary>
    public class CDHash
    {
        /// <summary>
        /// Creates a new instance of the <see cref="CDHash" /> class.
        /// </summary>
        public CDHash()
        {
        }

        /// <summary>
        /// Gets the checksum bytes for the specified input, using a specific hashing method.
        /// </summary>
        /// <param name="input">A string containing the raw text to hash.</param>
        /// <param name="bigEndian">A value indicating whether the hash should be performed with Big Endian data.</param>
        /// <param name="hashRawText">If <c>true</c>, interprets the text as raw; otherwise, interprets as a file path.</param>
        /// <returns>An array of bytes corresponding to the checksum, or null if the checksum hash method has not been defined.</returns>
        public virtual byte[] GetHashBytes(string input, bool bigEndian, bool hashRawText)
        {
            // The two-argument overload produces the checksum in big-endian order; byte swapping
            // happens only when bigEndian is false, so a true value hands back that order
            // unchanged.
            byte[] hashBytes = GetHashBytes(input, hashRawText);
            if (!bigEndian)
            {
                // The swap reverses the four bytes into little-endian order, so a checksum of
                // 0x11223344 goes from 11 22 33 44 to 44 33 22 11.
                hashBytes = EndianConverter.SwapBytes(hashBytes, ByteSwapMode.LittleAndBigEndian);
            }
            return hashBytes;
        }

        /// <summary>
        /// Gets the checksum bytes for the specified input, using a specific hashing method.
        /// </summary>
        /// <param name="input">A string containing the raw text to hash.</param>
        /// <param name="hashRawText">If <c>true</c>, interprets the text as raw; otherwise, interprets as a file path.</param>
        /// <returns>An array of bytes corresponding to the checksum, or null if the checksum hash method has not been defined.</returns>
        public virtual byte[] GetHashBytes(string input, bool hashRawText)
        {
            // The base class yields an empty array rather than null, so callers must check the
            // length before reading any bytes.
            return new byte[0];
        }

        /// <summary>
        /// Converts a <see cref="UInt32" /> value to an equivalent array of bytes in Big Endian order.
        /// </summary>
        /// <param name="inputUInt">The value to convert.</param>
        /// <returns>An array of Big Endian bytes containing the <see cref="UInt32" /> value.</returns>
        protected byte[] UIntToByteArray(UInt32 inputUInt)
        {
            byte[] output = new byte[4];
            UInt32 byte0 = (inputUInt & 0xFF000000);
            UInt32 byte1 = (inputUInt & 0xFF0000);
            UInt32 byte2 = (inputUInt & 0xFF00);
            UInt32 byte3 = (inputUInt & 0xFF);

            output[0] = (byte)(byte0 >> 24);
            output[1] = (byte)(byte1 >> 16);
            output[2] = (byte)(byte2 >> 8);
            output[3] = (byte)(byte3);

            return output;
        }

        /// <summary>
        /// Converts a <see cref="long" /> value to an equivalent array of bytes in Big Endian order.
        /// </summary>
        /// <param name="inputLong">The value to convert.</param>
        /// <returns>An array of Big Endian bytes containing the <see cref="long" /> value.</returns>
        protected byte[] LongToByteArray(long inputLong)
        {
            byte[] output = new byte[4];
            long byte0 = (inputLong & 0xFF000000);
            long byte1 = (inputLong & 0xFF0000);
            long byte2 = (inputLong & 0xFF00);
            long byte3 = (inputLong & 0xFF);

            output[0] = (byte)(byte0 >> 24);
            output[1] = (byte)(byte1 >> 16);
            output[2] = (byte)(byte2 >> 8);
            output[3] = (byte)(byte3);

            return output;
        }
    }
}
