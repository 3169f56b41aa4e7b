/*
 * Tests the cleaner end to end by running its built dll through dotnet and checking its printed
 * output and, after a real run, which files remain in a temporary tree.
 */
using System.Diagnostics;
using Xunit;

namespace CleanAllBinDlls.Tests;

// Runs the built program as a child process, as a user would: Main's Console.ReadKey
// can't run inside the test host.
public class ProgramTests
{
	static string Run(params string[] args)
	{
		var start = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "CleanAllBinDlls.dll"));
		foreach (var arg in args) start.ArgumentList.Add(arg);
		using var process = Process.Start(start)!;
		// Closing input at once means a prompt in the child gets no keypress to wait for.
		process.StandardInput.Close();
		// Reading errors alongside output keeps the child from stalling on a full error pipe.
		_ = process.StandardError.ReadToEndAsync();
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return output;
	}

	[Fact]
	public void NoPathPrintsUsage()
	{
		string output = Run();

		Assert.Contains("CleanAllBinDlls \"path\"", output);
		Assert.Contains("Press [ENTER] to continue...", output);
		Assert.DoesNotContain("Cleanup complete", output);
	}

	[Fact]
	public void MissingFolderPrintsPathMessage()
	{
		// A fresh GUID under the temp folder names a path that doesn't exist.
		string output = Run(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));

		Assert.Contains("Path not found or no permissions", output);
		Assert.DoesNotContain("Cleanup complete", output);
	}

	[Fact]
	public void CleanDeletesOnlyMatchingFiles()
	{
		string root = Directory.CreateTempSubdirectory().FullName;
		// Dlls under bin/Debug or bin/Release in any case, and anything under obj, should go;
		// other files should stay.
		string[] gone = { "A/bin/Debug/A.dll", "A/bin/Release/net48/B.DLL", "A/obj/Debug/x.cache" };
		string[] kept = { "A/bin/Debug/A.pdb", "A/bin/Other/C.dll", "A/src/Keep.dll" };
		foreach (var file in gone.Concat(kept))
		{
			string path = Path.Combine(root, file);
			Directory.CreateDirectory(Path.GetDirectoryName(path)!);
			File.WriteAllText(path, "");
		}

		string output = Run(root);

		Assert.Contains("Cleanup complete", output);
		var left = Directory.GetFiles(root, "*", SearchOption.AllDirectories)
			.Select(path => Path.GetRelativePath(root, path).Replace('\\', '/')).Order();
		Assert.Equal(kept, left);
		Directory.Delete(root, true);
	}
}
