using System;

namespace GarvoVo.RaltaLor.CDHashes
{
    /// <summary>
    /// A CD checksum calculation implementation based on the variation used for Legacy of Kain: Defiance.
    /// </summary>
    public class DefianceHash : CDHash
    {
        /// <summary>
        /// Creates a new instance of the <see cref="DefianceHash" /> class.
        /// </summary>
        public DefianceHash() : base() { }

        /// <summary>
        /// Gets the checksum bytes for the specified input, using Defiance hashing logic.
        /// </summary>
        /// <param name="input">A string containing the raw text to hash.</param>
        /// <param name="hashRawText">If <c>true</c>, interprets the text as raw; otherwise, interprets as a file path.</param>
        /// <returns>An array of bytes corresponding to Defiance's checksum.</returns>
        public override byte[] GetHashBytes(string input, bool hashRawText)
        {
            char[] chars = input.ToLower().ToCharArray();
            UInt32 ret = 0;
            UInt32 tmp;
            UInt32 crc = UInt32.MaxValue;
            UInt32 sign;
            UInt32 tmp2 = 0;
            UInt32 POLY = 0x04C11DB7;
            UInt32 TOPBIT = 0x80000000;
            foreach (char c in chars)
            {
                tmp2 = (UInt32)c;
                // Each character is xored into the top byte, as the MSB-first form requires. Only
                // the low 8 bits of the character survive the shift left by 24.
                tmp2 <<= 24;
                crc ^= (tmp2);
                for (int bit = 0; bit < 8; ++bit)
                {
                    sign = (crc) & (TOPBIT);
                    tmp = (crc) << 1;
                    crc = tmp ^ (POLY);
                    // The polynomial is applied only when the bit shifted out was set.
                    if ((sign) == 0)
                    {
                        crc = tmp;
                    }
                }
            }

            ret = ~crc;
            return UIntToByteArray(ret);
        }
    }
}
