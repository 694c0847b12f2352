using System;

namespace GarvoVo.RaltaLor.CDHashes
{
    /// <summary>
    /// A checksum calculation implementation based on the variation used for Blood Omen: Legacy of Kain.
    /// </summary>
    public class BloodOmenHash : CDHash
    {
        /// <summary>
        /// Creates a new instance of the <see cref="BloodOmenHash" /> class.
        /// </summary>
        public BloodOmenHash() : base() { }

        /// <summary>
        /// Gets the checksum bytes for the specified input, using Blood Omen hashing logic.
        /// </summary>
        /// <param name="input">A string containing the raw text to hash.</param>
        /// <param name="hashRawText">If <c>true</c>, interprets the text as raw; otherwise, interprets as a file path.</param>
        /// <returns>An array of bytes corresponding to Blood Omen's checksum.</returns>
        public override byte[] GetHashBytes(string input, bool hashRawText)
        {
            char[] chars_array = input.ToCharArray();
            UInt32 ret = 0;
            // Padding with '\0' brings the length up to a multiple of 4. For example, a
            // 5-character input becomes 8.
            int skew = chars_array.Length % 4;

            if (skew > 0)
            {
                // create a new array large enough to accommodate the data
                char[] new_chars_array = new char[chars_array.Length + (4 - skew)];
                for (int i = 0; i < new_chars_array.Length; i++)
                {
                    // initialize each of the new array's members with a null value
                    new_chars_array[i] = '\0';
                }
                for (int i = 0; i < chars_array.Length; i++)
                {
                    // copy data from the old array to the new array
                    new_chars_array[i] = chars_array[i];
                }
                // assign the new array the original array variable
                chars_array = new_chars_array;
            }

            for (int i = 0; i < chars_array.Length; i += 4)
            {
                UInt32 wordToAdd = 0;
                // Each group of four characters is read little-endian, so "ABCD" gives 0x44434241.
                // Each char is cast to UInt32 and shifted whole, so anything above 0xFF bleeds
                // into the neighbouring bytes.
                wordToAdd = ((UInt32)chars_array[i + 3] << 24)
                        | ((UInt32)chars_array[i + 2] << 16)
                        | ((UInt32)chars_array[i + 1] << 8)
                        | ((UInt32)chars_array[i]);
                ret ^= wordToAdd;
            }

            return UIntToByteArray(ret);
        }
    }
}
