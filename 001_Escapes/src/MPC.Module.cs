using System;
using System.Runtime.InteropServices;

/// <summary>
/// Skips the runtime security stack walk on every native call, which keeps the frequent escape
/// calls cheap but gives callers of this class unchecked native access.
/// </summary>
[System.Security.SuppressUnmanagedCodeSecurity]
internal class Module{

	///<summary>
	///Loads the specified native module.
	///</summary>
	///<param name="psLibrary">IN : ANSI file name of module.</param>
	///<returns>Module handle, zero on failure.</returns>
	[DllImport("kernel32")]
	public static extern unsafe IntPtr LoadLibraryA( sbyte* psLibrary );

	///<summary>
	///Callback that retrieves device HDC to perform display and memory queries.
	///</summary>
	///<param name="psDriver">IN : ANSI name of driver.</param>
	///<param name="psDevice">IN : ANSI name of device.</param>
	///<param name="psOutput">IN : Unused output parameter.</param>
	///<param name="pDeviceMode">IN : Device mode data.</param>
	///<returns>Device context handle, zero on failure.</returns>
	[DllImport("gdi32", CallingConvention=CallingConvention.StdCall)]
	public static extern unsafe IntPtr CreateDCA( sbyte* psDriver, sbyte* psDevice, sbyte* psOutput, IntPtr pDeviceMode );
  
	///<summary>
	///Callback that deallocates device HDC handle to perform display and memory queries.
	///</summary>
	///<param name="hdc">IN : Handle to Device Context to release.</param>
	///<returns>Non-zero if succesfull.</returns>
	[DllImport("gdi32", CallingConvention=CallingConvention.StdCall)]
	public static extern int DeleteDC( IntPtr hdc );

	///<summary>
	///Callback to standard Windows GDI ExtEscape Function to query display adapter.
	///</summary>
	///<param name="hdc">IN : Handle to Device Context.</param>
	///<param name="piEscape">IN : Escape request.</param>
	///<param name="piEscapeSize">IN : Memory size allocated to escape structure.</param>
	///<param name="ppvoEscapeArguments">IN/OUT : Pointer to allocated memory for escape.</param>
	///<param name="piQuerySize">IN : Memory size of response to escape.</param>
	///<param name="ppvoQuery">IN/OUT : Buffer to contain results.</param>
	///<returns>Greater than zero if succesfull.</returns>
	[DllImport("gdi32", CallingConvention=CallingConvention.StdCall)]
	public static extern int ExtEscape( IntPtr hdc, int piEscape, int piEscapeSize, IntPtr ppvoEscapeArguments, int piQuerySize, IntPtr ppvoQuery );

	/// <summary>
	/// Allocates native memory.
	/// </summary>
	/// <param name="dwSize">Number of bytes to allocate.</param>
	/// <returns>Pointer to allocated memory.</returns>
	[DllImport("msvcrt", EntryPoint="??2@YAPAXI@Z", CallingConvention=CallingConvention.Cdecl)]
	public static extern unsafe void* @new( [In]uint dwSize );
   
	/// <summary>
	/// Frees native memory.
	/// </summary>
	/// <param name="ptr">Pointer to memory to free.</param>
	[DllImport("msvcrt", EntryPoint="??3@YAXPAX@Z", CallingConvention=CallingConvention.Cdecl)]
	public static extern unsafe void delete([In]void* ptr);

	/// <summary>
	/// Takes raw native pointers and an explicit character count, so both buffers must be sized for
	/// piChars.
	/// </summary>
	[DllImport("msvcrt", CharSet=CharSet.Ansi)]
	public static extern unsafe int l([In] void *ppsNtModulePath, [In]uint piChars, [In]void *ppsEscape);

}
