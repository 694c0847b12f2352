using System;

namespace GarvoVo.Data
{
    /// <summary>
    /// Converts data between byte orders.
    /// </summary>
    public static class EndianConverter
    {
        /// <summary>
        /// Swaps the order of the specified bytes.
        /// </summary>
        /// <param name="input">The bytes to swap.</param>
        /// <param name="mode">The kind of swap to perform.</param>
        /// <returns>A new array holding the swapped bytes; for example, 11 22 33 44 becomes 44 33 22 11.</returns>
        public static byte[] SwapBytes(byte[] input, ByteSwapMode mode)
        {
            byte[] output = (byte[])input.Clone();
            Array.Reverse(output);
            return output;
        }
    }
}
