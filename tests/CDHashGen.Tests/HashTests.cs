using System;
using GarvoVo.RaltaLor.CDHashes;
using Xunit;

namespace CDHashGen.Tests
{
    public class HashTests
    {
        // Each value is worked out by hand from the class's algorithm, or is a published check value.
        [Theory]
        [InlineData(typeof(BloodOmenHash), "ABCD", "44434241")]                  // xor of little-endian words
        [InlineData(typeof(SoulReaverProto1DemoHash), "ab", "02083042")]        // 2<<24 | (0x41+0x42)<<12 | 0x42*1
        [InlineData(typeof(SoulReaverAlphaHash), "ab.tim", "1027813A")]         // 2<<27 | 0x4F<<15 | 0x27<<3 | tim=2
        [InlineData(typeof(SoulReaverHash), @"\ab.tim", "1027813A")]            // backslash skipped
        [InlineData(typeof(SoulReaverDreamcastHash), @"\KAIN2\ab.tim", "1014013A")] // prefix dropped; 2<<27 | 0x28<<15 | 0x27<<3 | 2
        [InlineData(typeof(SoulReaver2AirForgeHash), @"\ab.snd", "1027813C")]   // stops at backslash; snd=4
        [InlineData(typeof(SoulReaver2Hash), "ab.mus", "00009D43")]             // 0x28<<3 ^ 0x27<<10 | mus=3
        [InlineData(typeof(SoulReaver220010717Hash), "ab.str", "00009D47")]     // str=7
        [InlineData(typeof(DefianceHash), "123456789", "FC891918")]             // CRC-32/BZIP2 check value
        public void EachClassGivesItsChecksum(Type hashClass, string input, string expected)
        {
            CDHash hash = (CDHash)Activator.CreateInstance(hashClass);
            Assert.Equal(expected, Convert.ToHexString(hash.GetHashBytes(input, true, false)));
        }
    }
}
