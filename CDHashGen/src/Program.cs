/*
 * Computes hashes of strings with one of several named hash algorithms and prints each result,
 * optionally filtered against a match list and appended to an output file. Main reads the
 * arguments in two passes: the first consumes flags that take a value, and the second sorts what
 * is left into boolean switches or literal strings to hash. After checking the files, it picks a
 * CDHash subclass, hashes the literal strings, and then streams the input file in batches of
 * lines. GetHash formats and emits one result per string, and ExitWithError ends the process with
 * a numeric code.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using GarvoVo.Data;
using GarvoVo.RaltaLor.CDHashes;

namespace CDHashGen
{
	class Program
	{
		protected const string ProgramName = "Crystal Dynamics Hash Generator";
		protected const string Copyright = "Copyright 2019 Jane Roe and John Doe";
		protected const string InfoURL = "https://www.toolsite.example/Software/";
		/// <summary>
		/// How many input lines are read into memory before they are hashed, which bounds the
		/// memory used by each batch.
		/// </summary>
		protected const int ReadBufferLineCount = 10000;
		static void Main(string[] args)
		{
			// A lone help switch also lands here, so it gets the help text with exit code 1, not
			// 0.
			if (args.Length < 3)
			{
				DisplayHelpMessage();
				Environment.Exit(1);
			}
			HashType h = HashType.Undefined;
			string inputPath = "";
			string matchPath = "";
			string outputPath = "";
			string separator = "\t";
			bool rawTextHash = false;
			bool bigEndian = false;
			// No argument changes this value, so the hex column is always written.
			bool hexOutput = true;
			bool base64Output = false;
			bool mergeOutput = false;
			bool overwriteOutput = false;

			// Collects every argument that was not consumed as a flag value, including switches
			// such as --append, which the second pass separates from the strings to hash.
			ArrayList declaredPaths = new ArrayList();

			for (int i = 0; i < args.Length; i++)
			{
				string t = "";
				switch (args[i])
				{
					case "--hashtype":
					case "-t":
						try
						{
							// A flag given as the last argument makes args[i + 1] throw
							// IndexOutOfRangeException, which the catch turns into exit code 3. An
							// unrecognised name leaves h as Undefined, and the check after the loop
							// reports that instead.
							t = args[i + 1];
							// Lowercasing and trimming let "SR2" or " sr2 " select the same type
							// as "sr2".
							t = t.ToLower().Trim();
							switch(t)
							{
								case "bloodomen":
								case "bo":
									h = HashType.BloodOmen;
									break;
								case "proto1":
									h = HashType.SoulReaverProto1;
									break;
								case "soulreaveralpha":
								case "sra":
									h = HashType.SoulReaverAlpha;
									break;
								case "soulreaver":
								case "sr":
									h = HashType.SoulReaver;
									break;
								case "soulreaverdreamcast":
								case "srdc":
									h = HashType.SoulReaverDreamcast;
									break;
								case "soulreaver2airforge":
								case "sr2af":
									h = HashType.SoulReaver2AirForge;
									break;
								case "soulreaver2":
								case "sr2":
									h = HashType.SoulReaver2;
									break;
								case "defiance":
									h = HashType.Defiance;
									break;
							}
							// Skips the value so the later default branch does not treat it as a
							// string to hash.
							i++;
						}
						catch (Exception ex)
						{
							ExitWithError(String.Format("Unable to parse '{0}' as a recognized hash type.", t), 3);
						}
						break;
					case "--input":
					case "-i":
						try
						{
							t = args[i + 1];
							inputPath = t;
							i++;
						}
						catch (Exception ex)
						{
							ExitWithError(String.Format("Unable to parse '{0}' as an input file path.", t), 3);
						}
						break;
					case "--match":
					case "-m":
						try
						{
							t = args[i + 1];
							matchPath = t;
							i++;
						}
						catch (Exception ex)
						{
							ExitWithError(String.Format("Unable to parse '{0}' as a match list file path.", t), 3);
						}
						break;
					case "--output":
					case "-o":
						try
						{
							t = args[i + 1];
							outputPath = t;
							i++;
						}
						catch (Exception ex)
						{
							ExitWithError(String.Format("Unable to parse '{0}' as an output file path.", t), 3);
						}
						break;
					case "--separator":
					case "-s":
						try
						{
							t = args[i + 1];
							separator = t;
							i++;
						}
						catch (Exception ex)
						{
							ExitWithError(String.Format("Unable to parse '{0}' as a field separator.", t), 3);
						}
						break;
					default:
						declaredPaths.Add(args[i]);
						break;
				}
			}

			// This check runs before the help switches are seen, so "-h" without a hash type exits
			// with code 1 rather than showing help and exiting with 0.
			if (h == HashType.Undefined)
			{
				DisplayHelpMessage();
				ExitWithError("A hash type was not specified", 1);
			}

			ArrayList cleanDeclaredPaths = new ArrayList();
			foreach (string s in declaredPaths)
			{
				if (s == "-?" || s == "-h" || s == "--help")
				{
					DisplayHelpMessage();
					Environment.Exit(0);
				}

				bool isSwitch = false;
				if (s == "--hash-raw-text")
				{
					rawTextHash = true;
					isSwitch = true;
				}
				if (s == "--big-endian")
				{
					bigEndian = true;
					isSwitch = true;
				}
				if (s == "--base64")
				{
					base64Output = true;
					isSwitch = true;
				}
				if (s == "--append")
				{
					mergeOutput = true;
					isSwitch = true;
				}
				if (s == "--overwrite")
				{
					overwriteOutput = true;
					isSwitch = true;
				}
				// Anything that is not a known switch, including a misspelled one, is hashed as a
				// literal string in argument order.
				if (!isSwitch)
				{
					cleanDeclaredPaths.Add(s);
				}
			}

			string[] matchListHashes = new string[0];

			if (inputPath != "")
			{
				if (!File.Exists(inputPath))
				{
					ExitWithError(String.Format("The file '{0}' could not be found.", inputPath), 4);
				}
			}

			if (matchPath != "")
			{
				if (!File.Exists(matchPath))
				{
					ExitWithError(String.Format("The file '{0}' could not be found.", matchPath), 4);
				}
				// Blank lines are dropped; entries are trimmed and uppercased, and GetHash
				// compares them exactly, so they can only match hex strings written in upper case.
				matchListHashes = GetLinesAsStringArray(GetFileAsString(matchPath));
				for (int i = 0; i < matchListHashes.Length; i++)
				{
					matchListHashes[i] = matchListHashes[i].Trim().ToUpper();
				}
			}

			// With --append an existing file is kept. Without it, an existing file exits with code
			// 5 unless --overwrite empties it now, so later appends start fresh. If both switches
			// are given, --append wins. A missing file is created by the first append.
			if (outputPath != "")
			{
				if (!mergeOutput)
				{
					if (File.Exists(outputPath))
					{
						if (!overwriteOutput)
						{
							ExitWithError(String.Format("The output file '{0}' already exists. Use the --append option to add to the end of the existing file, or --overwrite to replace the file.", outputPath), 5);
						}
						else
						{
							try
							{
								FileStream o = new FileStream(outputPath, FileMode.Create, FileAccess.Write);
								o.Close();
							}
							catch (Exception ex)
							{
								ExitWithError(String.Format("Could not write to the output file '{0}': {1}", outputPath, ex.Message), 10);
							}
						}
					}
				}
			}

			// h can only be Undefined or one of the eight handled values, and Undefined already
			// exited, so this placeholder is always replaced.
			CDHash thisCDHash = new CDHash();
			switch (h)
			{
				case HashType.BloodOmen:
					thisCDHash = new BloodOmenHash();
					break;
				case HashType.SoulReaverProto1:
					thisCDHash = new SoulReaverProto1DemoHash();
					break;
				case HashType.SoulReaverAlpha:
					thisCDHash = new SoulReaverAlphaHash();
					break;
				case HashType.SoulReaver:
					thisCDHash = new SoulReaverHash();
					break;
				case HashType.SoulReaverDreamcast:
					thisCDHash = new SoulReaverDreamcastHash();
					break;
				case HashType.SoulReaver2AirForge:
					thisCDHash = new SoulReaver2AirForgeHash();
					break;
				case HashType.SoulReaver2:
					thisCDHash = new SoulReaver2Hash();
					break;
				case HashType.Defiance:
					thisCDHash = new DefianceHash();
					break;
			}

			// Strings from the command line are hashed before any line of the input file.
			foreach (string s in cleanDeclaredPaths)
			{
				GetHash(thisCDHash, s, matchListHashes, outputPath, separator, hexOutput, base64Output, bigEndian, rawTextHash);
			}
			if (inputPath != "")
			{
				FileStream inputFileStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read);
				StreamReader inputStreamReader = new StreamReader(inputFileStream);
				bool inputRead = false;
				while (!inputRead)
				{
					// For example, 25,000 lines are read in batches of 10,000, 10,000 and 5,000.
					string[] lineBuffer = new string[ReadBufferLineCount];
					int linesReadThisTime = 0;
					try
					{
						for (int i = 0; i < ReadBufferLineCount; i++)
						{
							if (inputStreamReader.EndOfStream)
							{
								break;
							}
							// TrimEnd strips trailing whitespace such as a stray carriage return,
							// but leading spaces stay and are hashed. Empty lines are hashed too.
							lineBuffer[i] = inputStreamReader.ReadLine().TrimEnd();
							linesReadThisTime++;
						}
					}
					catch (Exception ex)
					{
						// Environment.Exit does not return, so lines already buffered in this
						// batch are never hashed.
						inputRead = true;
						ExitWithError(String.Format("An exception occurred while reading from the source file: {0}", ex.Message), 17);
					}
					for (int i = 0; i < linesReadThisTime; i++)
					{
						GetHash(thisCDHash, lineBuffer[i], matchListHashes, outputPath, separator, hexOutput, base64Output, bigEndian, rawTextHash);
					}
					if (inputStreamReader.EndOfStream)
					{
						inputRead = true;
					}
				}
				inputStreamReader.Close();
				inputFileStream.Close();
			}
			Console.WriteLine("");
		}

		/// <summary>
		/// Output fields are hex, then the input, then optional base64, each followed by the
		/// separator, so with a tab the string "abc" yields "HEX\tabc\t". An empty match list lets
		/// every string through.
		/// </summary>
		protected static void GetHash(CDHash h, string inputString, string[] matchList, string outputPath, string separator, bool hexOutput, bool base64Output, bool bigEndian, bool hashRawText)
		{
			StringBuilder outputString = new StringBuilder();
			byte[] rawBytes = h.GetHashBytes(inputString, bigEndian, hashRawText);
			string hashString = HexConverter.ByteArrayToHexString(rawBytes);
			bool matchFound = false;
			if (matchList.Length > 0)
			{
				if (matchList.Contains<string>(hashString))
				{
					matchFound = true;
				}
			}
			else
			{
				matchFound = true;
			}
			if (matchFound)
			{
				if (hexOutput)
				{
					outputString.Append(hashString);
					outputString.Append(separator);
				}
				outputString.Append(inputString);
				outputString.Append(separator);
				if (base64Output)
				{
					outputString.Append(Convert.ToBase64String(rawBytes));
					outputString.Append(separator);
				}
			}

			string finalOutputString = outputString.ToString();
			// A string that fails the match produces no text, so nothing is printed or written for
			// it.
			if (finalOutputString != "")
			{
				if (outputPath != "")
				{
					try
					{
						// The file is reopened for every result. A write failure is reported on
						// the console and processing continues with the next string.
						WriteToOutput(outputPath, finalOutputString, FileMode.Append);
					}
					catch (Exception ex)
					{
						Console.WriteLine(String.Format("Error writing to output file '{0}': {1}", outputPath, ex.Message));
					}
				}
				Console.WriteLine(finalOutputString);
			}
		}

		private static void DisplayHelpMessage()
		{
			DisplayBanner();

			Assembly thisExecutable = Assembly.GetExecutingAssembly();
			// The help text is read from a resource embedded in the executable, not from a file on
			// disk.
			Stream textStream = thisExecutable.GetManifestResourceStream("CDHashGen.HelpMessage.txt");
			StreamReader textReader = new StreamReader(textStream);
			Console.Write(textReader.ReadToEnd());
			Console.WriteLine();
			textReader.Close();
			textStream.Close();
		}

		private static void DisplayBanner()
		{
			Assembly thisExecutable = Assembly.GetExecutingAssembly();
			AssemblyName thisName = thisExecutable.GetName();
			int v1 = thisName.Version.Major;
			int v2 = thisName.Version.Minor;

			// Only the major and minor parts of the assembly version are shown.
			Console.WriteLine(String.Format("{0} {1}.{2}", ProgramName, v1, v2));
			Console.WriteLine(Copyright);
			Console.WriteLine(InfoURL);
			Console.WriteLine(Environment.NewLine);
		}

		/// <summary>
		/// Codes in use: 1 no hash type, 3 flag without a value, 4 file not found, 5 output exists,
		/// 10 output not writable, 17 input read error. The banner is printed before the message.
		/// </summary>
		protected static void ExitWithError(string message, int exitCode)
		{
			DisplayBanner();
			Console.WriteLine(message);
			Environment.ExitCode = exitCode;
			Environment.Exit(exitCode);
		}

		private static void WriteToOutput(string outputPath, string text, FileMode mode)
		{
			FileStream outputFileStream = new FileStream(outputPath, mode, FileAccess.Write);
			StreamWriter outputStreamWriter = new StreamWriter(outputFileStream);
			// WriteLine adds the newline, so each result occupies one line of the file.
			outputStreamWriter.WriteLine(text);
			outputStreamWriter.Close();
			outputFileStream.Close();
		}

		private static string GetFileAsString(string inputPath)
		{
			string returnVal = "";
			FileStream inputFileStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read);
			StreamReader inputStreamReader = new StreamReader(inputFileStream);
			returnVal = inputStreamReader.ReadToEnd();
			inputStreamReader.Close();
			inputFileStream.Close();
			return returnVal;

		}

		private static string[] GetLinesAsStringArray(string inputString)
		{
			// CRLF is normalised to LF first so Windows files split cleanly. RemoveEmptyEntries
			// drops only truly empty lines; a line of spaces survives and becomes an empty entry
			// after trimming.
			string lineReadyString = inputString.Replace("\r\n", "\n");
			string[] returnVal = lineReadyString.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
			return returnVal;
		}
	}
}
