using System;

namespace GarvoVo.RaltaLor.CDHashes
{
    /// <summary>
    /// A CD checksum calculation implementation based on the variation used by Soul Reaver.
    /// </summary>
    public class SoulReaverHash : CDHash
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SoulReaverHash" /> class.
        /// </summary>
        public SoulReaverHash() : base() { }

        /// <summary>
        /// Gets the checksum bytes for the specified input, using Soul Reaver hashing logic.
        /// </summary>
        /// <param name="input">A string containing the raw text to hash.</param>
        /// <param name="hashRawText">If <c>true</c>, interprets the text as raw; otherwise, interprets as a file path.</param>
        /// <returns>An array of bytes corresponding to Soul Reaver's checksum.</returns>
        public override byte[] GetHashBytes(string input, bool hashRawText)
        {
            UInt32 count = 0, tmp;
            int i = 0, total = 0, plus = 0;
            UInt32 ret = 0;
            if (hashRawText)
            {
                i = input.Length - 1;
            }
            else
            {
                string ext = input.Contains(".") ? input.Substring(input.LastIndexOf('.') + 1).ToLower() : "";
                // Both "drm" and "pcm" map to index 0, so the two extensions give the same low
                // bits.
                System.Collections.Hashtable ext_ht = new System.Collections.Hashtable();
                ext_ht.Add("drm", 0);
                ext_ht.Add("pcm", 0);
                ext_ht.Add("crm", 1);
                ext_ht.Add("tim", 2);
                ext_ht.Add("smp", 3);
                ext_ht.Add("snd", 4);
                ext_ht.Add("smf", 5);
                ext_ht.Add("snf", 6);
                if (ext_ht.ContainsKey(ext))
                {
                    i = (int)(ext_ht[ext]);
                    plus = i;
                }
                else
                {
                    // For an unknown extension, i becomes one more than the largest index, which
                    // is 7, so the full string is hashed and plus stays 0.
                    foreach (string x in ext_ht.Keys)
                    {
                        int j = (int)ext_ht[x];
                        if (j > i)
                        {
                            i = j;
                        }
                    }
                    i++;
                }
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
                Int32 l = input[i];
                if (l >= 0x61 && l <= 0x7A)
                {
                    l &= 0xDF;
                }
                // Backslash (92) characters are skipped and do not advance count.
                if (l == 92)
                {
                    i--;
                    continue;
                }
                // Adding 230 and masking to 8 bits is the same as subtracting 0x1A modulo 256.
                l += 230;
                l &= 255;
                tmp = (UInt32)(l * count);
                total += l;
                count++;
                ret ^= tmp;
                i--;
            }

            // After the two 12-bit shifts, count ends at bit 24 and total at bit 12; the whole
            // value is then shifted up 3 more bits to make room for the extension index.
            count <<= 12;
            count |= (UInt32)total;
            count <<= 12;
            ret |= count;
            ret <<= 3;
            ret |= (UInt32)plus;
            return UIntToByteArray(ret);
        }
    }
}
