using System;
using System.Text;

namespace GarvoVo.RaltaLor.CDHashes
{
    /// <summary>
    /// A CD checksum calculation implementation based on the variation used for the first Soul Reaver prototype demo, September 1998.
    /// </summary>
    public class SoulReaverProto1DemoHash : CDHash
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SoulReaverProto1DemoHash" /> class.
        /// </summary>
        public SoulReaverProto1DemoHash() : base() { }

        /// <summary>
        /// Gets the checksum bytes for the specified input, using Soul Reaver Prototype 1 Demo hashing logic.
        /// </summary>
        /// <param name="input">A string containing the raw text to hash.</param>
        /// <param name="hashRawText">If <c>true</c>, interprets the text as raw; otherwise, interprets as a file path.</param>
        /// <returns>An array of bytes corresponding to Soul Reaver Prototype 1 Demo's checksum.</returns>
        public override byte[] GetHashBytes(string input, bool hashRawText)
        {
            int i = 0;
            UInt32 tmp;
            UInt32 total = 0;
            UInt32 xorSum = 0;
            UInt32 count = 0;
            // Non-ASCII characters are encoded as '?'. All characters are hashed, with no handling
            // for extensions or backslashes.
            byte[] characters = Encoding.ASCII.GetBytes(input);

            for (i = 0; i < characters.Length; i++)
            {
                UInt32 currentChar = characters[i];
                // Adding 0xFF9F modulo 0x10000 subtracts 'a', so tmp < 26 holds only for lowercase
                // letters, which are then folded to uppercase.
                tmp = (currentChar + 0xFF9F) & 0xFFFF;
                UInt32 upperChar = currentChar;
                if (tmp < 26)
                {
                    upperChar = (currentChar & 0xFFFFFFDF);
                }
                tmp = upperChar & 0xFF;
                xorSum ^= tmp * count;
                total += tmp;
                count++;
            }

            // count is placed at bit 24 and the sum at bit 12, and the xor is ORed in without any
            // shift; overflowing fields overlap.
            tmp = count << 24;
            tmp |= total << 12;
            tmp |= xorSum;
            return UIntToByteArray(tmp);
        }
    }
}
