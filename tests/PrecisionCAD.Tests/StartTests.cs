/*
 * Checks what the entry point opens from its arguments and the machine's state. It must show an
 * error when the driver file is not beside the program, and an error while a volatile product key
 * left by an uninstall exists. Otherwise it opens the wizard on its Welcome page with Back
 * disabled, or the uninstaller only for lowercase /u and /uninst.
 */
using System.IO;
using System.Windows.Forms;
using Matrox.Controls;
using Microsoft.Win32;
using Xunit;

namespace PrecisionCAD.Tests
{
	/// <summary>
	/// What EntryPoint.Main opens, or refuses, from the program's start.
	/// </summary>
	public class StartTests
	{
		public StartTests()
		{
			User.NewMachine();
		}

		[Fact]
		public void RefusesWhenTheDriverFileIsNotBesideTheProgram()
		{
			string driver = Path.Combine(Path.GetDirectoryName(User.Setup), "mtxpar7.hdi");
			File.Move(driver, driver + ".away");
			try
			{
				User.Run(new string[0], User.Answer("Message.Error.MissingFile.Text", "OK"));
			}
			finally
			{
				// The file is moved back in finally, so later tests find the driver even when this
				// test fails.
				File.Move(driver + ".away", driver);
			}
		}

		[Fact]
		public void RefusesUntilTheMachineRestartsAfterAnUninstall()
		{
			// A volatile key lasts only until the machine restarts, so the program must refuse to
			// run while it exists.
			Registry.LocalMachine.CreateSubKey(@"Software\Matrox\PrecisionCAD", RegistryKeyPermissionCheck.Default, RegistryOptions.Volatile).Close();
			User.Run(new string[0], User.Answer("Message.Error.RebootBeforeReinstalling.Text", "OK"));
		}

		[Fact]
		public void OpensTheWizardOnItsWelcomePage()
		{
			User.Run(new string[0],
				User.Page("Welcome", delegate(Form wizard)
				{
					Assert.False(User.Find<ImageLink>(wizard, "ImageLinkBack").Enabled);
				}),
				User.Click("FormWizard", "ImageLinkCancel"));
		}

		[Fact]
		public void OpensTheUninstallerForSlashUAndSlashUninstOnly()
		{
			User.Run(new string[] { "/u" }, User.Check("FormUninstaller", delegate(Form form) { form.Close(); }));
			User.Run(new string[] { "/uninst" }, User.Check("FormUninstaller", delegate(Form form) { form.Close(); }));
			// Uppercase /U opens the wizard instead, so the argument match is case-sensitive.
			User.Run(new string[] { "/U" }, User.Check("FormWizard", delegate(Form form) { form.Close(); }));
		}
	}
}
