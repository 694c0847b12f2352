namespace GarvoVo.Data
{
    /// <summary>
    /// Identifies the ways in which bytes can be swapped.
    /// </summary>
    public enum ByteSwapMode
    {
        /// <summary>
        /// Converts between Little Endian and Big Endian order by reversing the bytes
        /// </summary>
        LittleAndBigEndian
    }
}
