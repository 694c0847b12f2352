/*
 * Runs the built CDHashGen program as a child process and checks its printed lines, exit codes and
 * output files against hashes computed directly through the CDHash classes. Each test writes its
 * input, match and output files into its own temporary directory, which Dispose deletes. Hex
 * supplies the expected hash text for the program's default settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using GarvoVo.RaltaLor.CDHashes;
using Xunit;

namespace CDHashGen.Tests
{
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test case, so each case gets a fresh directory and
        /// files never carry over between cases.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory("cdhashgen").FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string Write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        // Runs the built program as a user does and returns its exit code and printed lines.
        private static (int Code, string[] Lines) Run(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "CDHashGen.dll"));
            foreach (string a in args)
            {
                info.ArgumentList.Add(a);
            }
            using Process p = Process.Start(info);
            // Output is read to the end before waiting, since waiting first could stall once the
            // child fills the pipe buffer.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // Empty entries are dropped, so the final newline and any blank line add no element.
            return (p.ExitCode, output.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }

        private static string Hex(CDHash hash, string name)
        {
            // The second flag is false here but true in HashTests; the program's default lines
            // match this form, as ABCD prints 41424344 here but gives 44434241 there.
            return Convert.ToHexString(hash.GetHashBytes(name, false, false));
        }

        [Theory]
        [InlineData("bloodomen", typeof(BloodOmenHash))]
        [InlineData("bo", typeof(BloodOmenHash))]
        [InlineData("proto1", typeof(SoulReaverProto1DemoHash))]
        [InlineData("soulreaveralpha", typeof(SoulReaverAlphaHash))]
        [InlineData("sra", typeof(SoulReaverAlphaHash))]
        [InlineData("soulreaver", typeof(SoulReaverHash))]
        [InlineData("sr", typeof(SoulReaverHash))]
        [InlineData("soulreaverdreamcast", typeof(SoulReaverDreamcastHash))]
        [InlineData("srdc", typeof(SoulReaverDreamcastHash))]
        [InlineData("soulreaver2airforge", typeof(SoulReaver2AirForgeHash))]
        [InlineData("sr2af", typeof(SoulReaver2AirForgeHash))]
        [InlineData("soulreaver2", typeof(SoulReaver2Hash))]
        [InlineData("sr2", typeof(SoulReaver2Hash))]
        [InlineData("defiance", typeof(DefianceHash))]
        public void HashTypeNamePicksItsClass(string name, Type hashClass)
        {
            CDHash hash = (CDHash)Activator.CreateInstance(hashClass);
            // Each expected line is the hash, the input as given, and a trailing separator.
            var (code, lines) = Run("-t", name, @"\area\under5.tim", "abc");
            Assert.Equal(0, code);
            Assert.Equal(new[] { Hex(hash, @"\area\under5.tim") + "\t" + @"\area\under5.tim" + "\t", Hex(hash, "abc") + "\tabc\t" }, lines);
        }

        [Fact]
        public void InputFileLinesAreTrimmedAndHashed()
        {
            // Trailing spaces and both CRLF and LF endings must give the same hash as the bare
            // text.
            string input = Write("in.txt", "ABCD  \r\n123456789\n");
            Assert.Equal(new[] { "41424344\tABCD\t", "3D04040C\t123456789\t" }, Run("-t", "bo", "-i", input).Lines);
        }

        [Fact]
        public void MatchListKeepsOnlyListedHashes()
        {
            // Lower-case hex still matches the upper-case printed hash and the blank line is
            // ignored, so only 123456789 is printed.
            string match = Write("match.txt", "3d04040c\r\n\r\n");
            Assert.Equal(new[] { "3D04040C\t123456789\t" }, Run("-t", "bo", "-m", match, "ABCD", "123456789").Lines);
        }

        [Fact]
        public void OutputFileIsRefusedAppendedOrOverwritten()
        {
            string output = Path.Combine(dir, "out.txt");
            Assert.Equal(0, Run("-t", "bo", "-o", output, "ABCD").Code);
            // Writing to an existing file without --append or --overwrite must exit with 5 and
            // leave the file unchanged.
            Assert.Equal(5, Run("-t", "bo", "-o", output, "ABCD").Code);
            Assert.Equal(new[] { "41424344\tABCD\t" }, File.ReadAllLines(output));
            Run("-t", "bo", "-o", output, "--append", "123456789");
            Assert.Equal(new[] { "41424344\tABCD\t", "3D04040C\t123456789\t" }, File.ReadAllLines(output));
            Run("-t", "bo", "-o", output, "--overwrite", "123456789");
            Assert.Equal(new[] { "3D04040C\t123456789\t" }, File.ReadAllLines(output));
        }

        [Fact]
        public void SeparatorIsUsedBetweenFields()
        {
            Assert.Equal(new[] { "3D04040C,123456789," }, Run("-t", "bo", "-s", ",", "123456789").Lines);
        }

        [Fact]
        public void Base64ColumnHoldsTheHashBytes()
        {
            // The Base64 column holds the same four bytes printed as hex and has its own trailing
            // separator.
            Assert.Equal(new[] { "3D04040C\t123456789\tPQQEDA==\t" }, Run("-t", "bo", "--base64", "123456789").Lines);
        }

        [Fact]
        public void BigEndianSwapsTheHashBytes()
        {
            // The printed byte order is reversed: 3D04040C becomes 0C04043D.
            Assert.Equal(new[] { "0C04043D\t123456789\t" }, Run("-t", "bo", "--big-endian", "123456789").Lines);
        }

        [Fact]
        public void RawTextSkipsExtensionHandling()
        {
            string[] path = Run("-t", "sr2", "abc.drm").Lines;
            string[] raw = Run("-t", "sr2", "--hash-raw-text", "abc", "abc.drm").Lines;
            // The default hash of abc.drm equals the raw hash of abc, while the raw hash of
            // abc.drm differs, so raw mode hashes the extension as text.
            Assert.Equal(path[0].Split('\t')[0], raw[0].Split('\t')[0]);
            Assert.NotEqual(path[0].Split('\t')[0], raw[1].Split('\t')[0]);
        }

        [Fact]
        public void HelpAndUsageErrors()
        {
            var (code, lines) = Run("-t", "sr", "--help");
            Assert.Equal(0, code);
            Assert.Contains(lines, l => l.Contains("--hashtype"));
            (code, lines) = Run("-t", "sr");
            // With no input text, usage is printed and the exit code is 1.
            Assert.Equal(1, code);
            Assert.Contains(lines, l => l.Contains("--hashtype"));
            (code, lines) = Run("-t", "nosuch", "x");
            Assert.Equal(1, code);
            Assert.Contains("A hash type was not specified", lines);
            // Exit code 3 means an option is missing its value; 4 means the input file does not
            // exist.
            Assert.Equal(3, Run("-t", "sr", "-i").Code);
            Assert.Equal(4, Run("-t", "sr", "-i", Path.Combine(dir, "missing.txt")).Code);
        }
    }
}
