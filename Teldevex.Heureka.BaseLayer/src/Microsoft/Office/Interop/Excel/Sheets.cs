/*
 * Declares the part of the spreadsheet's COM Sheets collection this program uses: enumeration and
 * looking up one sheet by name or index number.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
	[CompilerGenerated]
	[TypeIdentifier("00020840-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Excel.Sheets")]
	[Guid("000208D7-0000-0000-C000-000000000046")]
	[ComImport]
	public interface Sheets : IEnumerable
	{
		/// <summary>
		/// Reserves vtable slots ahead of the indexer so it lands at its COM position; it is never
		/// called.
		/// </summary>
		[SpecialName]
		void _VtblGap1_18();

		//
		// Summary:
		//     Returns an object from a Sheets collection.
		//
		// Parameters:
		//   Index:
		//     The name or index number of the object.
		[IndexerName("_Default")]
		[DispId(0)]
		object this[[In][MarshalAs(UnmanagedType.Struct)] object Index]
		{
			// The sheet comes back as an IDispatch object, so callers must cast it or use late
			// binding.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
		}
	}
}
