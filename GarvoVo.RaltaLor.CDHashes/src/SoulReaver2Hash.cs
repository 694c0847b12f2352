using System;

namespace GarvoVo.RaltaLor.CDHashes
{
    /// <summary>
    /// A CD checksum calculation implementation based on the variation used for Soul Reaver 2.
    /// </summary>
    public class SoulReaver2Hash : CDHash
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SoulReaver2Hash" /> class.
        /// </summary>
        public SoulReaver2Hash() : base() { }

        /// <summary>
        /// Gets the checksum bytes for the specified input, using Soul Reaver 2 hashing logic.
        /// </summary>
        /// <param name="input">A string containing the raw text to hash.</param>
        /// <param name="hashRawText">If <c>true</c>, interprets the text as raw; otherwise, interprets as a file path.</param>
        /// <returns>An array of bytes corresponding to Soul Reaver 2's checksum.</returns>
        public override byte[] GetHashBytes(string input, bool hashRawText)
        {
            char[] input_chars, output_chars;
            UInt32 tmp_shift_bits, tmp_current_char, more_lanes, crc_array, append, output_crc, lane;
            // The extension index (0 to 7) ends up in the low bits of the result; unknown
            // extensions and raw text count as "drm", index 0.
            int index_in_extensions = -1; // extension to append

            if (hashRawText)
            {
                // Do not modify raw input
                index_in_extensions = 0; // append drm
            }
            else // hash a path
            {
                string ext = input.Contains(".") ? input.Substring(input.LastIndexOf('.') + 1).ToLower() : "";
                int i = 0;
                string[] extensions = new string[] {
                    "drm", "vrm", "raw", "mus", "sam",
                    "smf", "snf", "str" };
                for (i = 0; i < extensions.Length; i++)
                {
                    if (ext.Equals(extensions[i]))
                    {
                        index_in_extensions = i;
                        break;
                    }
                }
                if (index_in_extensions == -1)
                {
                    index_in_extensions = 0; // append drm
                }
                else
                {
                    // A recognised extension, dot included, is removed before hashing; an unknown
                    // one stays in the text that gets hashed.
                    input = input.Substring(0, input.LastIndexOf('.'));
                }
            }
            input_chars = input.ToCharArray();
            tmp_shift_bits = 0;
            tmp_current_char = 0;
            more_lanes = 0;
            lane = 0;
            crc_array = 0;
            append = (UInt32)index_in_extensions;
            output_crc = 0;

            // The characters are reversed, so hashing starts from the last one.
            output_chars = new char[input_chars.Length];
            for (int i = 0; i < input_chars.Length; i++)
            {
                output_chars[input_chars.GetUpperBound(0) - i] = input_chars[i];
            }
            input_chars = output_chars;
            foreach (char c in input_chars)
            {
                tmp_current_char = (UInt32)c;
                if (tmp_current_char >= 'a' && tmp_current_char <= 'z')
                {
                    // Lowercase letters are turned to uppercase by subtracting 0x20.
                    tmp_current_char = tmp_current_char - ' ';
                }
                // The shift works out to 7*k+3 for k from 0 to 3, giving 3, 10, 17 and 24. After
                // four characters the lanes wrap and are xored over the earlier ones.
                tmp_shift_bits = (UInt32)((lane << 3) - lane) + 3;
                tmp_current_char = (UInt32)(tmp_current_char - 26);
                lane++;
                tmp_current_char <<= (int)tmp_shift_bits;
                if (lane < 4)
                {
                    more_lanes = 1;
                }
                else
                {
                    more_lanes = 0;
                }
                crc_array ^= (tmp_current_char);
                if (more_lanes == 0)
                {
                    lane = 0;
                }
            }
            output_crc = append | crc_array;
            return UIntToByteArray(output_crc);
        }
    }
}
