/*
 * Installs, then runs the uninstaller with /u and checks the machine afterwards. A driver value
 * that existed before the install must come back, while the path and flags values become empty and
 * 0. The driver file, the PowerDesk files and the uninstall entry must be gone. A file that cannot
 * be deleted is queued for the restart, and Cancel leaves only after Yes.
 */
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace PrecisionCAD.Tests
{
	/// <summary>
	/// The uninstaller, started with /u after an install on the stand-in machine.
	/// </summary>
	public class UninstallTests
	{
		private const string DriverKey = User.ProductKey + @"\3DGS Configuration\GSHEIDI10";
		private const string UninstallEntry = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\Matrox PrecisionCAD Uninstaller";

		public UninstallTests()
		{
			User.NewMachine();
		}

		[Fact]
		public void UninstallPutsTheMachineBackAsItWas()
		{
			// This value exists before the install, so the uninstall must restore it rather than
			// delete it.
			using (RegistryKey driver = Registry.LocalMachine.CreateSubKey(DriverKey))
			{
				driver.SetValue("CustomHeidiDriver", "other.hdi");
			}
			User.Install(null, null);

			User.Run(new string[] { "/u" },
				User.Click("FormUninstaller", "ImageLinkUninstall"),
				User.Answer("Message.Uninstall.UninstallationCompleted.Text", "OK"));

			using (RegistryKey driver = Registry.LocalMachine.OpenSubKey(DriverKey))
			{
				Assert.Equal("other.hdi", driver.GetValue("CustomHeidiDriver"));
				Assert.Equal("", driver.GetValue("CustomHeidiDriverPath"));
				Assert.Equal(0, driver.GetValue("Flags"));
			}
			Assert.False(File.Exists(User.AutoCAD + "/Drv/mtxpar7.hdi"));
			Assert.Empty(Directory.GetFiles(User.PowerDesk));
			Assert.Null(Registry.LocalMachine.OpenSubKey(UninstallEntry));
		}

		[Fact]
		public void AFileThatCannotBeDeletedWaitsForTheRestart()
		{
			User.Install(null, null);
			string driver = User.AutoCAD + "/Drv/mtxpar7.hdi";
			File.Delete(driver);
			// A directory at the driver's path makes the file delete fail, which forces the
			// restart path.
			Directory.CreateDirectory(driver);

			User.Run(new string[] { "/u" },
				User.Click("FormUninstaller", "ImageLinkUninstall"),
				User.Answer("Message.Uninstall.Reboot.Text", "OK"));

			// Only the driver's path is queued, and until the restart a new run refuses to
			// install.
			Assert.Equal(new string[] { driver }, File.ReadAllLines(User.Machine + "/registry/pending-deletions"));
			User.Run(new string[0], User.Answer("Message.Error.RebootBeforeReinstalling.Text", "OK"));
		}

		[Fact]
		public void CancelAsksAndOnlyYesLeaves()
		{
			User.Run(new string[] { "/u" },
				User.Click("FormUninstaller", "ImageLinkCancel"),
				User.Answer("Message.Uninstall.CancelConfirmation.Text", "No"),
				User.Click("FormUninstaller", "ImageLinkCancel"),
				User.Answer("Message.Uninstall.CancelConfirmation.Text", "Yes"));
		}
	}
}
