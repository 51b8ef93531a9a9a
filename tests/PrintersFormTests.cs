/*
 * These tests start the program's assembly with one quoted argument, a file path and a printer
 * name joined by an asterisk. They then poll the print queue until it empties and check whether
 * the input file survived and what reached the printed output. One test instead calls the entry
 * point in-process while another thread holds the named mutex.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace SelbeVan.Tests
{
	/// <summary>
	/// Runs SelbeVan.exe as the calling program does, against the stand-in printer of
	/// stubs/printer (the CUPS queue FilePrinter writing /tmp/FilePrinter.ps).
	/// </summary>
	public class PrintersFormTests
	{
		const string sPrintedFile = "/tmp/FilePrinter.ps";

		static string Run(string sFileName, params string[] args)
		{
			Process process = new Process();
			process.StartInfo.FileName = sFileName;
			process.StartInfo.Arguments = string.Join(" ", args);
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.RedirectStandardOutput = true;
			process.Start();
			// Reading all output before WaitForExit keeps a full output pipe from blocking the
			// child.
			string sOutput = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return sOutput;
		}

		static string NewFile(string sText)
		{
			string sFile = Path.GetTempFileName();
			File.WriteAllText(sFile, sText);
			return sFile;
		}

		static void Print(string sFile, string sPrinter)
		{
			// Deleting the previous output first keeps a stale file from one test from deciding
			// another test's assertions.
			File.Delete(sPrintedFile);
			Run(typeof(PrintersForm).Assembly.Location, "\"" + sFile + "*" + sPrinter + "\"");
			// lpstat prints nothing once FilePrinter has no pending jobs, so this waits until the
			// job is written.
			while (Run("lpstat", "-o", "FilePrinter") != string.Empty)
			{
				Thread.Sleep(500);
			}
		}

		[Fact]
		public void PrintsEachLineInOrderThenDeletesTheFile()
		{
			string sFile = NewFile("alpha one\nbeta\ttwo\ngamma three\n");
			Print(sFile, "FilePrinter");
			Assert.False(File.Exists(sFile));
			// The \s+ gaps accept the tab between beta and two and any line breaks ps2ascii
			// produces.
			Assert.Matches(@"alpha one\s+beta\s+two\s+gamma three", Run("ps2ascii", sPrintedFile));
			// Three input lines must give three pages.
			Assert.Contains("%%Pages: 3", File.ReadAllText(sPrintedFile));
		}

		[Fact]
		public void EmptyFileIsDeletedUnprinted()
		{
			string sFile = NewFile(string.Empty);
			Print(sFile, "FilePrinter");
			Assert.False(File.Exists(sFile));
			Assert.False(File.Exists(sPrintedFile));
		}

		[Fact]
		public void UnknownPrinterLeavesTheFile()
		{
			string sFile = NewFile("alpha\n");
			Print(sFile, "NoSuchPrinter");
			Assert.True(File.Exists(sFile));
			File.Delete(sFile);
		}

		[Fact]
		public void NoArgumentShowsTheErrorBox()
		{
			Process process = Process.Start(typeof(PrintersForm).Assembly.Location);
			try
			{
				// xdotool's --sync waits for a window titled exactly Error, and timeout caps that
				// wait at 60 seconds.
				Assert.NotEqual(string.Empty, Run("timeout", "60", "xdotool", "search", "--sync", "--name", "'^Error$'"));
			}
			finally
			{
				process.Kill();
			}
		}

		[Fact]
		public void SecondInstanceExitsAtOnce()
		{
			string sFile = NewFile("alpha\n");
			ManualResetEvent held = new ManualResetEvent(false);
			ManualResetEvent done = new ManualResetEvent(false);
			Thread thread = new Thread(() =>
			{
				// Passing true takes ownership of the named mutex before held is set.
				using (Mutex mutex = new Mutex(true, "SelbeVan"))
				{
					held.Set();
					done.WaitOne();
					mutex.ReleaseMutex();
				}
			});
			thread.Start();
			held.WaitOne();
			// The argument is passed unquoted here, since no command line is parsed.
			typeof(PrintersForm).Assembly.EntryPoint.Invoke(null, new object[] { new string[] { sFile + "*FilePrinter" } });
			done.Set();
			thread.Join();
			Assert.True(File.Exists(sFile));
			File.Delete(sFile);
		}
	}
}
