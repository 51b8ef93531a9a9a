/*
 * A single-instance launcher: it takes one argument of the form file*printer, splits it on '*',
 * and runs PrintersForm with the parts. A second concurrent instance returns at once.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace SelbeVan
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] argv)
		{
			string sMutexName = "SelbeVan";
			using (Mutex mutex = new Mutex(false, sMutexName))
			{
				// A zero timeout tests ownership without blocking.
				if (mutex.WaitOne(0, false) == false)
				{
					return;
				}
				if (argv.Length > 0 && !String.IsNullOrEmpty(argv[0]) && argv[0].Contains("*"))
				{
					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);

					// "a.txt*P1" yields ["a.txt","P1"].
					string[] args = argv[0].Split('*');
					Application.Run(new PrintersForm(args));
				}
				else
				{
					MessageBox.Show("Invalid Input Prameters for printer", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

	}
}
