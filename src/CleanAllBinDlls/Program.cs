/*
 * Deletes build output under a folder given as the first argument by removing every file whose
 * full path matches one of three wildcard patterns. Main calls DeleteMatches once per pattern;
 * each call lists all files beneath the root and tests each path with the recursive
 * CompareWildcard matcher, ignoring case. A DirectoryNotFoundException or
 * UnauthorizedAccessException while listing ends the run with a message, while files that fail to
 * delete are reported and skipped.
 */
using System;
using System.IO;

namespace CleanAllBinDlls
{
	class Program
	{
		/// <summary>
		/// Patterns are matched against whole paths, so the leading '*' takes up the drive and
		/// parent folders.
		/// </summary>
		const string debug_pattern = @"*\bin\debug\*.dll";
		const string release_pattern = @"*\bin\release\*.dll";
        const string obj_pattern = @"*\obj\*";

        static void ShowPathMessage()
		{
			Console.WriteLine("Path not found or no permissions");
		}

		
		static void ShowUsageMessage()
		{
			Console.WriteLine("Usage:");
			Console.WriteLine("CleanAllBinDlls \"path\" ");
			Console.WriteLine();
			Console.WriteLine("Path: path to check. All files in subfolders");
			Console.WriteLine(@"      *\bin\debug\*.dll");
			Console.WriteLine(@"      *\bin\release\*.dll");
			Console.WriteLine("      and");
			Console.WriteLine(@"      *\obj\*");
			Console.WriteLine("      will be deleted");
			Console.WriteLine();
			Console.WriteLine("Pattern: file name pattern to match against. May use");
			Console.WriteLine("      Wildcards '*' and '?'");
			Console.WriteLine();
			Console.WriteLine("Example:");
			Console.WriteLine(@"      CleanAllBinDlls ""C:\Projects\Contoso.Portal\"" ");
			Console.WriteLine();
			Console.WriteLine("Press [ENTER] to continue...");
			Console.ReadKey();
		}


		static void Main(string[] args)
		{
			if (args.Length == 0)
			{
				ShowUsageMessage();
				return;
			}
			string RootPath = args[0];
			// Creating the DirectoryInfo does not check the path; a bad path only fails inside
			// DeleteMatches.
			DirectoryInfo rootInfo = new DirectoryInfo(RootPath);

			try
			{
				// Each call lists the tree again, so files deleted by an earlier pattern are not
				// seen by later ones.
				DeleteMatches(debug_pattern, rootInfo);
				DeleteMatches(release_pattern, rootInfo);
				DeleteMatches(obj_pattern, rootInfo);
			}
			catch (Exception e) when (e is DirectoryNotFoundException || e is UnauthorizedAccessException)
			{
				ShowPathMessage();
				return;
			}
			Console.WriteLine("Cleanup complete");
		}


		/// <summary>
		/// Deletes files in rootfolder and subfolders matching Pattern
		/// </summary>
		private static void DeleteMatches(string Pattern, DirectoryInfo RootPath)
		{
			// The list is fetched in full before any deletion, so deleting files does not disturb
			// the loop.
			var files = RootPath.GetFiles("*", SearchOption.AllDirectories);

			foreach (var child in files)
			{
				string fullName = "";

				try
				{
					fullName = child.FullName;
				}
				catch (IOException) { continue; }


				// Separators are turned into backslashes so the backslash patterns also match
				// paths that use '/'.
				bool IsMatch = CompareWildcard(fullName.Replace(Path.DirectorySeparatorChar, '\\'), Pattern, true);

				if (!IsMatch) continue;
				try
				{
					child.Delete();
				}
				catch
				{
					// Any failure is reported here so that one locked file does not stop the rest.
					Console.WriteLine("Could not delete " + fullName);
				}

			}
		}


		#region Pattern matching
		/// <summary>Compares a string against a string pattern.</summary>
		/// <param name="WildString">The string to check, can't contain wildcards.</param>
		/// <param name="Mask">The string to check against, can contain wildcards (* and ?).</param>
		/// <param name="IgnoreCase">Determines if we are case-sensitive.</param>
		/// <returns>True if string matches the mask, otherwise false.</returns>
		private static bool CompareWildcard(string WildString, string Mask, bool IgnoreCase)
		{
			int maskLen = 0, wildLen = 0;
			while (wildLen != WildString.Length)
			{

				if (maskLen >= Mask.Length)
				{
					return false;
				}
				switch (Mask[maskLen])
				{
					case '*':
						// A '*' at the end of the mask matches whatever is left.
						if (maskLen + 1 == Mask.Length) return true;
							while (wildLen != WildString.Length)
							{
								// Each later start point is tried; since the substring skips the
								// current character, a '*' inside the mask takes at least one
								// character.
								if (CompareWildcard(WildString.Substring(wildLen + 1), Mask.Substring(maskLen + 1), IgnoreCase)) return true;
								wildLen++;
							}
							return false;
					case '?':
						break;
					default:
						if (!IgnoreCase && WildString[wildLen] != Mask[maskLen]) return false;
						if (IgnoreCase && (char.ToLower(WildString[wildLen]) != char.ToLower(Mask[maskLen]))) return false;
						break;
				}
				maskLen++;
				wildLen++;
			}
			if (wildLen == WildString.Length)
			{ // end of both strings
				// A match also holds when the rest of the mask starts with ';' or '*', so a
				// trailing '*' can match nothing.
				if (maskLen >= Mask.Length || Mask[maskLen] == ';' || Mask[maskLen] == '*')
					return true;
			}
			return false;

		}
		#endregion
	}
}
