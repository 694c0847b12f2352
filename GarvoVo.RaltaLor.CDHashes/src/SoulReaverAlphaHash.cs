using System;

namespace GarvoVo.RaltaLor.CDHashes
{
    /// <summary>
    /// A CD checksum calculation implementation based on the variation used for Soul Reaver Alpha.
    /// </summary>
    public class SoulReaverAlphaHash : CDHash
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SoulReaverAlphaHash" /> class.
        /// </summary>
        public SoulReaverAlphaHash() : base() { }

        /// <summary>
        /// Gets the checksum bytes for the specified input, using Soul Reaver Alpha hashing logic.
        /// </summary>
        /// <param name="input">A string containing the raw text to hash.</param>
        /// <param name="hashRawText">If <c>true</c>, interprets the text as raw; otherwise, interprets as a file path.</param>
        /// <returns>An array of bytes corresponding to Soul Reaver Alpha's checksum.</returns>
        public override byte[] GetHashBytes(string input, bool hashRawText)
        {
            UInt32 count = 0;
            int i = 0;
            int total = 0;
            UInt32 ret = 0, tmp;
            UInt32 l;
            UInt32 plus = 0;
            // Raw text hashes every character. A recognised path extension skips the last four
            // characters, meaning the dot and the three letters.
            if (hashRawText)
            {
                i = input.Length - 1;
            }
            else
            {
                string ext = input.Contains(".") ? input.Substring(input.LastIndexOf('.') + 1).ToLower() : "";
                string[] extensions = { "drm", "crm", "tim", "smp", "snd", "smf", "snf" };
                for (i = 0; i < extensions.Length; i++)
                {
                    if (ext.Equals(extensions[i]))
                    {
                        // The extension's position in the list, from 0 to 6, goes into the low
                        // three bits of the result.
                        plus = (UInt32)i;
                        break;
                    }
                }
                // i only reaches 7 when no extension matched; in that case plus stays 0 and the
                // whole string is hashed.
                if (i < 7)
                {
                    i = input.Length - 5;
                }
                else
                {
                    i = input.Length - 1;
                }
            }

            while (i >= 0)
            {
                l = input[i];
                // Lowercase ASCII letters are folded to uppercase by clearing bit 5.
                if (l >= 0x61 && l <= 0x7A)
                {
                    l &= 0xFFFFFFDF;
                }
                // Each character is offset by 0x1A and kept to 8 bits. For example, 'A' (0x41)
                // becomes 0x27.
                l -= 0x1A;
                l &= 0xFF;
                // The first character processed, the last in the string, is weighted by 0, so it
                // adds to total but not to ret.
                tmp = l * count;
                total += (int)l;
                count++;
                ret ^= (tmp);
                i--;
            }
            // Bits are packed as count<<27, total<<15, ret<<3 and plus. These fields overlap when
            // their values grow large, because they are ORed together.
            UInt32 r = (count << 27) | (UInt32)(total << 15) | (ret << 3) | plus;
            return UIntToByteArray(r);
        }
    }
}
