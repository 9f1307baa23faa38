/*
 * Declares the spreadsheet's Workbooks collection with enumeration and Add, which creates a
 * workbook and returns it as a Workbook interface. Template is optional and passed as a VARIANT,
 * so omitting it sends an empty optional argument. LCIDConversion(1) makes the runtime insert the
 * calling thread's locale ID as the COM method's second argument, right after Template.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
	[CompilerGenerated]
	[TypeIdentifier("00020845-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Excel.Workbooks")]
	[Guid("000208DB-0000-0000-C000-000000000046")]
	[DefaultMember("_Default")]
	[ComImport]
	public interface Workbooks : IEnumerable
	{
		/// <summary>
		/// Reserves vtable slots ahead of Add so it lands at its COM position; it is never called.
		/// </summary>
		[SpecialName]
		void _VtblGap1_3();

		//
		// Summary:
		//     Creates a new workbook.
		//
		// Parameters:
		//   Template:
		//     If this argument contains a string, Microsoft Excel creates a new _Workbook
		//     and bases it on the Microsoft Excel template saved with that name. Excel uses
		//     built-in templates if there are no matches for installed templates. If a template
		//     does not have a path, Excel searches the default workbook path set on the General
		//     tab of the Options dialog box. If you omit this argument, Excel creates a new
		//     _Workbook and bases it on the Microsoft Excel template file Normal.xlt, which
		//     is stored in the Xlstart directory. If you also omit the Workbooks collection's
		//     Type argument, Excel creates a _Worksheet by default. If this argument contains
		//     an XlWBATemplate constant, Excel creates a new workbook of the specified type.
		[DispId(181)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[LCIDConversion(1)]
		Workbook Add([In][Optional][MarshalAs(UnmanagedType.Struct)] object Template);
	}
}
