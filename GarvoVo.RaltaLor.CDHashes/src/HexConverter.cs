using System;

namespace GarvoVo.Data
{
    /// <summary>
    /// Converts binary data to hexadecimal text.
    /// </summary>
    public static class HexConverter
    {
        /// <summary>
        /// Converts an array of bytes to a string of hexadecimal digits.
        /// </summary>
        /// <param name="input">The bytes to convert.</param>
        /// <returns>Two upper-case hexadecimal digits for each byte, in order, with nothing between them.</returns>
        public static string ByteArrayToHexString(byte[] input)
        {
            return Convert.ToHexString(input);
        }
    }
}
