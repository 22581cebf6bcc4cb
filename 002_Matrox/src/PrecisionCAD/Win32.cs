/*
 * P/Invoke declarations into Kernel32 and Advapi32 for moving and copying files and for creating,
 * opening and closing registry keys, together with the flag and root-key constants those calls
 * take. EntryPoint uses RegOpenKey, RegCloseKey, HKEY_LOCAL_MACHINE and ERROR_SUCCESS.
 */
namespace Matrox.PrecisionCAD
{
    using System;
    using System.Runtime.InteropServices;

	internal class Win32
    {
		/// <summary>
		/// Bit flags that are ORed together into MoveFileEx's dwFlags. DELAY_UNTIL_REBOOT defers
		/// the move until the next restart.
		/// </summary>
		public const int MOVEFILE_REPLACE_EXISTING = 0x00000001;
		public const int MOVEFILE_COPY_ALLOWED = 0x00000002;
		public const int MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004;
		public const int MOVEFILE_WRITE_THROUGH = 0x00000008;

		/// <summary>
		/// Passed as RegCreateKeyEx's dwOptions, this makes a key that is held only in memory and
		/// disappears at restart.
		/// </summary>
		public const int REG_OPTION_VOLATILE            = 0x00000001;
		/// <summary>
		/// Registry functions return 0 on success and a Win32 error code otherwise.
		/// </summary>
		public const int ERROR_SUCCESS                  = 0;
		/// <summary>
		/// 0x80000002 is out of int range, hence uint.
		/// </summary>
		public const uint HKEY_LOCAL_MACHINE = 0x80000002;

		[DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
		public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, int dwFlags);

		[DllImport("Advapi32.dll", CharSet=CharSet.Auto)]
		public static extern int RegCreateKeyEx(uint hKey, string lpSubKey, int Reserved, 
												string lpClass, int dwOptions, 
												IntPtr samDesired, IntPtr lpSecurityAttributes, 
												ref IntPtr phkResult, ref int lpdwDisposition);

		[DllImport("Advapi32.dll")]
		public static extern int RegCloseKey( IntPtr hKey );
		
		/// <summary>
		/// Opens an existing key only. A handle it returns must be released with RegCloseKey.
		/// </summary>
		[DllImport("Advapi32.dll", CharSet=CharSet.Auto)]
		public static extern int RegOpenKey( uint hKey, string lpSubKey, ref IntPtr phkResult );


		/// <summary>
		/// With bFailIfExists true, the copy fails when the destination already exists.
		/// </summary>
		[DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
		public static extern bool CopyFile(string lpExistingFileName, string lpNewFileName, bool bFailIfExists);


	}
}
