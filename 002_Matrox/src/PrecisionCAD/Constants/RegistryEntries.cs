namespace Matrox.PrecisionCAD.Constants
{ 
    using System;
    using Microsoft.Win32;

	/// <summary>
	/// Enum values start at 1, so the default value 0 is never a named member.
	/// </summary>
	public enum RegistryValueTypes
	{
		String  = 1, 
		DWord = 2, 
		Binary = 3
	}

	public class RegistryEntries
	{
		/// <summary>
		/// Key paths are relative and carry no hive; the root is chosen where each one is opened.
		/// </summary>
		public const string AutoCADBaseKey = @"Software\AutoDesk\AutoCAD\R15.0";
		public const string AutoCADDriverSubKey = @"3DGS Configuration\GSHEIDI10";

		public const string Uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
		public const string UninstallerSubKey = "Matrox PrecisionCAD Uninstaller";

		public const string PowerDeskPath = @"Software\Matrox\PowerDesk\Version8\CurrentSettings\Paths";

		/// <summary>
		/// Created volatile by the uninstaller when a restart is pending; Main refuses to install
		/// while it exists.
		/// </summary>
		public const string PrecisionCADVolatile = @"Software\Matrox\PrecisionCAD";
	}

	public class RegistryValues
	{
		// AutoCAD values
		public const string AutoCADLocation = "AcadLocation";

		// PrecisionCAD driver values
		public const string PrecisionCADDriverFile = "CustomHeidiDriver";
		public const string PrecisionCADDriverPath = "CustomHeidiDriverPath";
		public const string PrecisionCADDriverFlags = "Flags";

		// Uninstaller values
		public const string Uninstaller = "Matrox PrecisionCAD";
		public const string DisplayName = "DisplayName";
		public const string UninstallString = "UninstallString";

		// PowerDesk install location
		public const string PowerDeskPath = "PowerDesk";
	}

	/// <summary>
	/// Numbering starts at 1 here too, so an uninitialized 0 matches no action.
	/// </summary>
	public enum UninstallAction
	{
		Delete = 1,
		Restore = 2,
	}
	
	public enum UninstallType
	{
		Driver = 1,
		Uninstaller = 2,
	}
}
