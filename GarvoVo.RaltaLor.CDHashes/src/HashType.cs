namespace GarvoVo.RaltaLor.CDHashes
{
    /// <summary>
    /// Identifies the checksum types available.
    /// </summary>
    public enum HashType
    {
        /// <summary>
        /// Indicates no checksum type is available or known
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Indicates the checksum used by Blood Omen
        /// </summary>
        BloodOmen,

        /// <summary>
        /// Indicates the checksum used by Soul Reaver's first prototype demo
        /// </summary>
        SoulReaverProto1,

        /// <summary>
        /// Indicates the checksum used by Soul Reaver Alpha
        /// </summary>
        SoulReaverAlpha,

        /// <summary>
        /// Indicates the checksum used by Soul Reaver
        /// </summary>
        SoulReaver,

        /// <summary>
        /// Indicates the checksum used by Soul Reaver Dreamcast
        /// </summary>
        SoulReaverDreamcast,
        
        /// <summary>
        /// Indicates the checksum used by the Air Forge prototype of Soul Reaver 2
        /// </summary>
        SoulReaver2AirForge,

        /// <summary>
        /// Indicates the checksum used by Soul Reaver 2
        /// </summary>
        SoulReaver2,

        /// <summary>
        /// Indicates the checksum used by Defiance
        /// </summary>
        Defiance
    }
}
