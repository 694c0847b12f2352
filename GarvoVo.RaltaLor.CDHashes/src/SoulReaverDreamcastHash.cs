using System;
using System.Runtime.InteropServices;

namespace GarvoVo.RaltaLor.CDHashes
{
    /// <summary>
    /// A CD checksum calculation implementation based on the variation used for Soul Reaver on Dreamcast.
    /// </summary>
    public class SoulReaverDreamcastHash : CDHash
    {
        [StructLayout(LayoutKind.Explicit)]
        private struct UIntIntOverlay
        {
            [FieldOffset(0)]
            public UInt32 UInt;

            [FieldOffset(0)]
            public Int32 Int;
        }

        /// <summary>
        /// The sign of val1 picks the shift direction: zero or above shifts left, below zero shifts
        /// right arithmetically by its magnitude. C# masks the shift count to 5 bits.
        /// </summary>
        public static Int32 sh4shld(Int32 val1, Int32 val2)
        {
            Int32 value = 0;
            if (val1 >= 0)
            {
                value = (Int32)(val2 << val1);
            }
            else
            {
                value = (Int32)(val2 >> Math.Abs(val1));
            }
            return value;
        }

        /// <summary>
        /// The unsigned form reinterprets both arguments as Int32 through the overlay, so a val2
        /// with its top bit set is shifted as a negative number.
        /// </summary>
        public static UInt32 sh4shld(UInt32 val1, UInt32 val2)
        {
            UIntIntOverlay val1_32;
            UIntIntOverlay val2_32;
            UIntIntOverlay value_32;
            val1_32.Int = 0;
            val2_32.Int = 0;
            value_32.UInt = 0;
            val1_32.UInt = val1;
            val2_32.UInt = val2;
            value_32.Int = sh4shld(val1_32.Int, val2_32.Int);
            return value_32.UInt;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SoulReaverDreamcastHash" /> class.
        /// </summary>
        public SoulReaverDreamcastHash() : base() { }

        /// <summary>
        /// Gets the checksum bytes for the specified input, using Soul Reaver Dreamcast hashing logic.
        /// </summary>
        /// <param name="input">A string containing the raw text to hash.</param>
        /// <param name="hashRawText">If <c>true</c>, interprets the text as raw; otherwise, interprets as a file path.</param>
        /// <returns>An array of bytes corresponding to Soul Reaver Dreamcast's checksum.</returns>
        public override byte[] GetHashBytes(string input, bool hashRawText)
        {
            UInt32 count = 0;
            Int32 i = 0;
            Int32 character = 0;
            UInt32 ret = 0;
            UInt32 l;
            UInt32 plus = 0, len;
            UInt32 lengthSum = 0;
            UInt32 xorSum = 0;

            if (hashRawText)
            {
                i = input.Length - 1;
            }
            else
            {
                // A leading "\kain2\" prefix is dropped before hashing, without regard to case.
                if (input.Length >= 7 && input.Substring(0, 7).ToLower() == @"\kain2\")
                {
                    input = input.Substring(7);
                }

                if (input.Contains("."))
                {
                    string ext = input.Substring(input.LastIndexOf('.') + 1).ToLower();
                    string[] extensions = { "pcm", "crm", "tim", "pmp", "pnd", "pmf", "pnf" };
                    for (i = 0; i < extensions.Length; i++)
                    {
                        if (ext.Equals(extensions[i]))
                        {
                            plus = (UInt32)i;
                            break;
                        }
                    }
                    // A matched extension skips the last four characters. An unknown one, or a
                    // name with no dot, hashes the whole string.
                    if (i < 7)
                    {
                        i = input.Length - 5;
                    }
                    else
                    {
                        i = input.Length - 1;
                    }
                }
                else
                {
                    i = input.Length - 1;
                }
            }
            // len starts at the index of the last hashed character and counts down with i, so each
            // character's weight is its own index.
            len = (UInt32)(i);
            while (i >= 0)
            {
                character = input[i];
                l = (UInt32)character;

                if (character >= 0x61 && character <= 122)
                {
                    l = (UInt32)(character & 0xFFFFFFDF);
                }

                // Backslashes are skipped entirely. They add nothing to count and do not advance the
                // weights, but len still decrements.
                if (character == 0x5C)
                {
                    i--;
                    len--;
                    continue;
                }

                l -= 0x1A;
                l &= 0xFF;
                // lengthSum adds up each character times its position. xorSum xors each character
                // times the number of characters hashed before it.
                lengthSum += l * len;
                xorSum ^= l * count;
                count++;
                i--;
                len--;
            }
            // Packing works like the other Soul Reaver variants: count<<27, sum<<15, xor<<3, then
            // the extension index.
            ret = sh4shld(27u, count);
            ret |= sh4shld(15u, lengthSum);
            ret |= xorSum << 3;
            ret |= plus;
            return UIntToByteArray(ret);
        }
    }
}
