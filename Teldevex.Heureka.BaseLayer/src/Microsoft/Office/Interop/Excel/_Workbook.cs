/*
 * Declares the two workbook members this program uses: Close, taking optional save, file name and
 * routing arguments as VARIANTs, and the Worksheets collection returned as the Sheets interface
 * declared alongside. LCIDConversion(3) has the runtime pass the thread's locale ID as a fourth
 * argument after the three optional ones. ComImport and the Guid bind the interface to the COM
 * type, and TypeIdentifier lets the runtime treat it as equivalent to the spreadsheet's own
 * workbook type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[CompilerGenerated]
	[TypeIdentifier("00020819-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Excel._Workbook")]
	[Guid("000208DA-0000-0000-C000-000000000046")]
	[ComImport]
	public interface _Workbook
	{
		/// <summary>
		/// Reserves the vtable slots ahead of Close so it lands at its COM position; it is never
		/// called.
		/// </summary>
		[SpecialName]
		void _VtblGap1_20();

		//
		// Summary:
		//     Closes the object. You can optionally save the object.
		//
		// Parameters:
		//   SaveChanges:
		//     True to save changes to the object. If the object has never been saved and you
		//     omit this argument, the user is prompted to save the file. When using the Excel
		//     object model in your code, always consider the appropriate UI. For example,
		//     for workbooks and templates, display the Save Changes dialog to the user. Display
		//     this dialog by setting SaveChanges to xlDoNotSaveChanges and calling Worksheet.SaveAs
		//     . For more information, see the CloseHasUserInterface property for the Application
		//     object.
		//
		//   Filename:
		//     If this argument is omitted and the object hasn't need been saved, the application
		//     will use the name "Book1" or "Book2" "Template1" or "Template2" whichever is
		//     appropriate. If the object has already been saved, this argument is ignored.
		//
		//   RouteWorkbook:
		//     True to route the object to the next recipient. If no route slip has been attached
		//     to the file, this argument is ignored.
		[MethodImpl(MethodImplOptions.InternalCall)]
		[LCIDConversion(3)]
		[DispId(277)]
		void Close([In][Optional][MarshalAs(UnmanagedType.Struct)] object SaveChanges, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Filename, [In][Optional][MarshalAs(UnmanagedType.Struct)] object RouteWorkbook);

		/// <summary>
		/// A second reserved run between Close and Worksheets, so the property getter reaches its
		/// own slot rather than the one after Close.
		/// </summary>
		[SpecialName]
		void _VtblGap2_103();

		/// <summary>
		/// Because Sheets is the interface declared alongside, a caller can index the result by
		/// sheet name or number straight away.
		/// </summary>
		[DispId(494)]
		Sheets Worksheets
		{
			// The getter hands back a COM interface pointer, which the runtime wraps as Sheets.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(494)]
			get;
		}
	}
}
