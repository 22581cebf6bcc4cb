/*
 * Runs the install wizard on a freshly laid-out machine and checks what it leaves behind. It
 * should leave the driver file in the Drv folder, the driver settings under the product key, a
 * byte-for-byte copy of the setup program with its record in the PowerDesk folder, and an
 * uninstall entry. The tests also check which acad.exe the Location page accepts, and that an
 * install whose product key has vanished still copies the driver and shows a warning.
 */
using System.IO;
using System.Windows.Forms;
using Matrox.Controls;
using Microsoft.Win32;
using Xunit;

namespace PrecisionCAD.Tests
{
	/// <summary>
	/// The install wizard on the stand-in machine.
	/// </summary>
	public class InstallTests
	{
		private const string DriverKey = User.ProductKey + @"\3DGS Configuration\GSHEIDI10";

		/// <summary>
		/// Each test starts from a new machine layout, because the wizard changes both files and
		/// registry.
		/// </summary>
		public InstallTests()
		{
			User.NewMachine();
		}

		/// <summary>
		/// On the Location page, whether the Next link is enabled tells whether the chosen location
		/// can be installed to.
		/// </summary>
		private static bool InstallEnabled(Form wizard)
		{
			return User.Find<ImageLink>(wizard, "ImageLinkNext").Enabled;
		}

		[Fact]
		public void InstallsTheDriverItsSettingsAndItsUninstaller()
		{
			User.Install(delegate(Form wizard)
			{
				Assert.Equal(User.AutoCAD, User.Find<TextBox>(wizard, "TextBoxLocation").Text);
				Assert.True(InstallEnabled(wizard));
			}, null);

			Assert.True(File.Exists(User.AutoCAD + "/Drv/mtxpar7.hdi"));
			using (RegistryKey driver = Registry.LocalMachine.OpenSubKey(DriverKey))
			{
				Assert.Equal("mtxpar7.hdi", driver.GetValue("CustomHeidiDriver"));
				Assert.Equal(User.AutoCAD + @"\Drv\", driver.GetValue("CustomHeidiDriverPath"));
				Assert.Equal(32, driver.GetValue("Flags"));
			}
			Assert.True(File.Exists(User.PowerDesk + "/PrecisionCADSetup.xml"));
			// The uninstall string runs this copied setup program with /u, so the copy must match
			// the built program exactly.
			Assert.Equal(File.ReadAllBytes(User.Setup), File.ReadAllBytes(User.PowerDesk + "/PrecisionCADSetup.exe"));
			using (RegistryKey entry = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\Matrox PrecisionCAD Uninstaller"))
			{
				Assert.Equal("Matrox PrecisionCAD", entry.GetValue("DisplayName"));
				Assert.Equal(User.PowerDesk + @"\PrecisionCADSetup.exe /u", entry.GetValue("UninstallString"));
				Assert.Equal(1, entry.GetValue("NoModify"));
				Assert.Equal(1, entry.GetValue("NoRepair"));
			}
		}

		[Fact]
		public void LocationTakesOnlyTheAcadExeOfAListedProduct()
		{
			// This folder holds an acad.exe that no registered product points at, and a setup.exe
			// to try as a wrong file.
			string other = User.Machine + "/Other";
			Directory.CreateDirectory(other);
			File.WriteAllText(other + "/acad.exe", "");
			File.WriteAllText(other + "/setup.exe", "");

			// Choosing Other/acad.exe fills in the location with a manual-configuration warning,
			// but Next stays disabled, also after Back and Next. Choosing the product's acad.exe
			// enables Next. Choosing setup.exe gives a wrong-path error and disables Next again.
			User.Run(new string[0],
				User.Click("FormWizard", "ImageLinkNext"),
				User.Click("FormWizard", "ImageLinkNewLocation"),
				User.Choose(other + "/acad.exe"),
				User.Answer("Message.Warning.ManualConfiguration.Text", "OK"),
				User.Page("Location", delegate(Form wizard)
				{
					Assert.Equal(other, User.Find<TextBox>(wizard, "TextBoxLocation").Text);
					Assert.False(InstallEnabled(wizard));
				}),
				User.Click("FormWizard", "ImageLinkBack"),
				User.Page("Welcome", null),
				User.Click("FormWizard", "ImageLinkNext"),
				User.Page("Location", delegate(Form wizard)
				{
					Assert.False(InstallEnabled(wizard));
				}),
				User.Click("FormWizard", "ImageLinkNewLocation"),
				User.Choose(User.AutoCAD + "/acad.exe"),
				User.Page("Location", delegate(Form wizard)
				{
					Assert.Equal(User.AutoCAD, User.Find<TextBox>(wizard, "TextBoxLocation").Text);
					Assert.True(InstallEnabled(wizard));
				}),
				User.Click("FormWizard", "ImageLinkNewLocation"),
				User.Choose(other + "/setup.exe"),
				User.Answer("Message.Error.WrongPath.Text", "OK"),
				User.Page("Location", delegate(Form wizard)
				{
					Assert.False(InstallEnabled(wizard));
				}),
				User.Click("FormWizard", "ImageLinkCancel"));
		}

		[Fact]
		public void InstallWithoutTheProductKeyCopiesTheDriverAndWarns()
		{
			User.Install(delegate(Form wizard)
			{
				// The product key is deleted while the wizard is on the Location page, before Next
				// starts the install.
				Registry.LocalMachine.DeleteSubKeyTree(User.ProductKey);
			}, delegate(Form wizard)
			{
				Assert.True(User.Find<Label>(wizard, "LabelWarning").Visible);
				Assert.DoesNotContain("\\", User.Find<Label>(wizard, "LabelWarning").Text);
				Assert.True(User.Find<PictureBox>(wizard, "PictureBoxWarning").Visible);
			});

			Assert.True(File.Exists(User.AutoCAD + "/Drv/mtxpar7.hdi"));
			// The install copies the driver but does not create the deleted product key again.
			Assert.Null(Registry.LocalMachine.OpenSubKey(User.ProductKey));
		}
	}
}
