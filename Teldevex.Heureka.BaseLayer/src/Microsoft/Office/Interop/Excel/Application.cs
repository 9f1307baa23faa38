/*
 * The spreadsheet program itself, a plain stand-in: there is no Excel and no COM on these machines,
 * so creating it throws the COMException "class not registered" that a machine without Excel gives.
 * The program asks for the Excel.Application ProgID before it offers any Excel command, so that
 * path is the one that runs; the members exist so the chart exports compile.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	public class Application
	{
		public Application()
		{
			throw new COMException("Excel is not available: class not registered.", unchecked((int)0x80040154));
		}

		public Workbooks Workbooks { get { throw new COMException("Excel is not available."); } }

		public Workbook ActiveWorkbook { get { throw new COMException("Excel is not available."); } }

		public Window ActiveWindow { get { throw new COMException("Excel is not available."); } }

		public bool Visible { get; set; }

		public void Quit()
		{
		}
	}
}
