/*
 * Prints a text file to a named printer without showing any interface, then quits. The constructor
 * takes the file path from argv[0] and the printer name from argv[1]. When the form loads, it
 * reaches btnPrint_Click through a button's PerformClick. That handler reads every line, resets
 * the static line cursor and calls Print. PrintPage then draws the lines page by page, deletes the
 * file and exits the application, setting exit code 1 if anything threw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace SelbeVan
{
	public class PrintersForm : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Drawing.Printing.PrintDocument printDocumentControl;
		/// <summary>
		/// Index of the first line the next PrintPage call draws. It is static, so it is shared by
		/// every instance, and it is reset to 0 before each print job.
		/// </summary>
		private static int iNoOfLinePrinted;

		string[] sLines;
		int iLineCount;
		string sPrinterName=string.Empty;
		string sPrintFileName=string.Empty;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	private void InitializeComponent()
	{
		this.printDocumentControl = new System.Drawing.Printing.PrintDocument();		
		this.SuspendLayout();
		// printDocumentControl
		this.printDocumentControl.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocumentControl_PrintPage);
		// PrintersForm
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(10,10);		
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		this.MinimizeBox = false;
		this.Name = "PrintersForm";
		this.Text = "PrinterMainForm";
		this.Load += new System.EventHandler(this.PrintersForm_Load);
		this.ResumeLayout(false);		
	}

		public PrintersForm(string[] argv)
		{
			InitializeComponent();
			// argv needs at least two elements, or this line throws before the form exists.
			sPrinterName = argv[1];
			sPrintFileName = argv[0];
		}
		private void printDocumentControl_PrintPage(object sender, PrintPageEventArgs ev)
		{
			// Fourteen stops 80 units apart, used with a monospaced font, line up tab-separated
			// columns.
			float[] tabStops = { 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80, 80 };
			StringFormat format = new StringFormat();
			format.SetTabStops(0, tabStops);
			Graphics graphics = ev.Graphics;
			SolidBrush black = new SolidBrush(Color.Black);
			Font font = new Font("Courier New", 8);			
			// PaperSize dimensions are in hundredths of an inch.
			ev.PageSettings.PaperSize = new PaperSize("A4", 850, 1100);
			float printableHeight = ev.PageSettings.PrintableArea.Height;
			float LineHeight = font.GetHeight();
			int Xpos = 40, TopM = 30, Ypos = 40;
			// The first line sits 70 units down; once the next line would pass the printable height
			// while lines remain, the page ends, and the next call resumes after the last drawn line.
			for (int i=iNoOfLinePrinted; i < iLineCount; ++i)
			{

				graphics.DrawString(sLines[i], font, black, Xpos, TopM + Ypos,format);
				Ypos += (int)LineHeight;
				// Example: with LineHeight 12.5 the step is 12, and with printableHeight 1000 the
				// break comes when 70+12n+12.5 exceeds 1000, so after 77 lines.
				if (TopM + Ypos + LineHeight > printableHeight && i + 1 < iLineCount)
				{
					ev.HasMorePages = true;
					Ypos = 0;					
					iNoOfLinePrinted = i + 1;
					break;
				}
				else
				{
					ev.HasMorePages = false;
				}
			}
			font.Dispose();
			black.Dispose();
			format.Dispose();
		}
		
		private void PrintersForm_Load(object sender, EventArgs e)
		{
			Button btn = new Button();
			btn.Click += new EventHandler(this.btnPrint_Click);
			btn.PerformClick();
		}

		private void btnPrint_Click(object sender, EventArgs e)
		{
			try
			{
				iNoOfLinePrinted = 0;
				sLines = File.ReadAllLines(sPrintFileName);
				// An empty file skips printing but is still deleted below.
				iLineCount = sLines.Count();
				if (iLineCount > 0)
				{
					// Swaps in StandardPrintController so no progress dialog is shown.
					printDocumentControl.PrintController = new StandardPrintController();
					printDocumentControl.PrinterSettings.PrinterName = sPrinterName;
					printDocumentControl.Print();
					printDocumentControl.Dispose();
				}
				if (File.Exists(sPrintFileName))
				{
					File.Delete(sPrintFileName);
				}

			}
			catch (Exception)
			{
				// A failure before the delete leaves the file in place.
				Environment.ExitCode = 1;
			}
			
			Application.Exit();
		}

		
	}
}
