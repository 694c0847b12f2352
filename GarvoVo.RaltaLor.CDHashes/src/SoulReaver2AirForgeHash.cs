using System;

namespace GarvoVo.RaltaLor.CDHashes {
    /// <summary>
    /// A CD checksum calculation implementation based on the variation used for the Soul Reaver 2 Air Forge prototype, June 2000.
    /// </summary>
    public class SoulReaver2AirForgeHash : CDHash {
        /// <summary>
        /// Creates a new instance of the <see cref="SoulReaver2AirForgeHash" /> class.
        /// </summary>
        public SoulReaver2AirForgeHash() : base() { }

        /// <summary>
        /// Gets the checksum bytes for the specified input, using Air Forge hashing logic.
        /// </summary>
        /// <param name="input">A string containing the raw text to hash.</param>
        /// <param name="hashRawText">If <c>true</c>, interprets the text as raw; otherwise, interprets as a file path.</param>
        /// <returns>An array of bytes corresponding to Air Forge's checksum.</returns>
        public override byte[] GetHashBytes(string input, bool hashRawText) {
            UInt32 a, tmp2, tmp10, State = 0, CurrentIteration = 0, Signature = 0, total = 0, ret;

            UInt32 len = (UInt32)(input.Length);
            Int32 i = (Int32)len - 1;
            Int32 offs = input.IndexOf('.', 0);

            // Only a dot at index 0 skips this block; a name with no dot (offs = -1) still enters
            // it.
            if (offs != 0)
            {
                // there are 5 characters in an extension in this hashing algorithm
                len -= 5;

                string[] Extensions = new string[7];
                Extensions[0] = "drm";
                Extensions[1] = "vrm";
                Extensions[2] = "raw";
                Extensions[3] = "smp";
                Extensions[4] = "snd";
                Extensions[5] = "smf";
                Extensions[6] = "snf";

                UInt32 extensionIndex = 0;
                while (extensionIndex < 7)
                {
                    // The match is a case-insensitive suffix test, so the dot itself is never
                    // checked.
                    if (input.EndsWith(Extensions[extensionIndex], StringComparison.InvariantCultureIgnoreCase))
                    {
                        State = extensionIndex;
                        break;
                    }
                    extensionIndex++;
                }
                // A matched extension starts hashing just before the final five characters. With
                // no match, every character is hashed.
                if (extensionIndex < 7)
                {
                    i = (Int32)len;
                }
            }

            // When nothing is left to hash, the result is 1.
            ret = (UInt32)(i < 0 ? 1 : 0);
            if (i >= 0)
            {
                tmp2 = 0;
                // If the starting character is a backslash, no characters are hashed, and only
                // State survives in the packed result.
                if (input[i] != 0x5C) // ascii '\'
                {
                    a = input[i];
                    while (true)
                    {
                        if (a - 0x61 < 26)
                        {
                            a &= 0xFFFFFFDF; // ~0x20, clears the lowercase bit
                        }
                        // The offset character is shifted into the top byte and back down. This
                        // keeps the low 8 bits and carries over bit 31.
                        tmp10 = (a - 26) << 24;
                        i--;
                        a = (tmp10 >> 24) | (tmp10 & 0x80000000);
                        Signature ^= a * CurrentIteration;
                        total += a;
                        CurrentIteration++;
                        if (i < 0)
                        {
                            // If hashing reaches the start of the string, the total is replaced
                            // with 1 instead of being packed at bit 15; only a backslash stop
                            // keeps total<<15.
                            tmp2 = 1;
                            break;
                        }
                        if (input[i] == 0x5C)
                        {
                            tmp2 = total << 0xF;
                            break;
                        }
                        a = input[i];
                    }
                }
                ret = (CurrentIteration << 27) | tmp2 | (Signature << 3) | State;
            }
            return UIntToByteArray(ret);
        }
    }
}
