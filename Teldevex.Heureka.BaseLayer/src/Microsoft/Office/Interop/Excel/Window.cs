/*
 * Declares only the spreadsheet window's Activate call, reached through IDispatch by dispatch ID
 * 304, since the interface is declared IDispatch-only.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[CompilerGenerated]
	[TypeIdentifier("00020821-0000-0000-C000-000000000046", "Microsoft.Office.Interop.Excel.Window")]
	[Guid("00020893-0000-0000-C000-000000000046")]
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Window
	{
		/// <summary>
		/// Reserves the slots ahead of Activate; it is never called.
		/// </summary>
		[SpecialName]
		void _VtblGap1_3();

		//
		// Summary:
		//     Activates the specified window or pane. This method is equivalent to setting
		//     the Window.Visible property to True.
		[DispId(304)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object Activate();
	}
}
