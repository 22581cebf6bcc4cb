/*
 * Checks the uninstall record that XmlManipulation writes when constructed with true and reads
 * back when constructed with false. Registry keys and values are recorded together with how to
 * undo each of them. The uninstaller section is written only by the run that creates the record.
 * Each installation is added in front of the earlier ones, so the newest comes first, and
 * uninstall undoes every one.
 */
using System.IO;
using System.Xml;
using Matrox.PrecisionCAD.Constants;
using Matrox.PrecisionCAD.Uninstaller;
using Microsoft.Win32;
using Xunit;

namespace PrecisionCAD.Tests
{
	/// <summary>
	/// The rules of the uninstall record that the uninstaller rests on.
	/// </summary>
	public class XmlManipulationTests
	{
		private readonly string mRecord = User.PowerDesk + "/PrecisionCADSetup.xml";

		public XmlManipulationTests()
		{
			User.NewMachine();
		}

		private XmlNodeList Select(string path)
		{
			XmlDocument document = new XmlDocument();
			document.Load(mRecord);
			return document.SelectNodes(path);
		}

		[Fact]
		public void EachEntryAndEachOfItsValuesIsUndoneAsRecorded()
		{
			XmlManipulation record = new XmlManipulation(mRecord, true);
			XmlManipulation.KeyAttributes entry;
			entry.root = Registry.LocalMachine.Name;
			entry.name = @"Software\Tests\Created";
			// Created is marked for deletion, so the uninstall removes it. Software\Tests,
			// recorded next with delete false, stays, and it receives the values below.
			entry.delete = true;
			record.AddRegistryEntryToUninstall(entry, UninstallType.Driver);
			Registry.LocalMachine.CreateSubKey(entry.name).Close();
			entry.name = @"Software\Tests";
			entry.delete = false;
			record.AddRegistryEntryToUninstall(entry, UninstallType.Driver);
			XmlManipulation.KeyValue value;
			value.name = "Restored";
			value.type = RegistryValueTypes.DWord.ToString();
			// Restored is recorded as a DWord whose original is 7, so the 32 set below goes back
			// to 7.
			value.action = UninstallAction.Restore;
			value.originalValue = "7";
			record.AddRegistryValueToUninstall(value, UninstallType.Driver);
			value.name = "Binary";
			value.type = RegistryValueTypes.Binary.ToString();
			// The original "255" of a Binary value is written back as the single byte 255,
			// replacing {1, 2}.
			value.originalValue = "255";
			record.AddRegistryValueToUninstall(value, UninstallType.Driver);
			value.name = "Deleted";
			// Deleted keeps the Binary type, but as a Delete action it is removed whatever it
			// holds.
			value.action = UninstallAction.Delete;
			record.AddRegistryValueToUninstall(value, UninstallType.Driver);
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(entry.name))
			{
				key.SetValue("Restored", 32);
				key.SetValue("Binary", new byte[] { 1, 2 });
				key.SetValue("Deleted", 32);
			}

			// A separate instance opened with false reads the record written above and undoes what
			// it lists.
			new XmlManipulation(mRecord, false).UninstallRegistry(UninstallType.Driver);

			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(entry.name))
			{
				Assert.Equal(7, key.GetValue("Restored"));
				Assert.Equal(new byte[] { 255 }, key.GetValue("Binary"));
				Assert.Null(key.GetValue("Deleted"));
				Assert.Empty(key.GetSubKeyNames());
			}
		}

		[Fact]
		public void OnlyTheRunThatCreatesTheRecordWritesTheUninstallerSection()
		{
			new XmlManipulation(mRecord, true).AddFileToUninstall("first.exe", UninstallType.Uninstaller);
			// The record already exists at this second run, so second.exe is not written.
			new XmlManipulation(mRecord, true).AddFileToUninstall("second.exe", UninstallType.Uninstaller);

			XmlNodeList files = Select("/ACAD/uninstaller/files/file/@name");
			Assert.Equal(1, files.Count);
			Assert.Equal("first.exe", files[0].Value);
		}

		[Fact]
		public void TheNewestInstallationComesFirstAndEveryOneIsUndone()
		{
			string[] drivers = { User.AutoCAD + "/first.hdi", User.AutoCAD + "/second.hdi" };
			foreach (string driver in drivers)
			{
				File.WriteAllText(driver, "");
				new XmlManipulation(mRecord, true).AddFileToUninstall(driver, UninstallType.Driver);
			}
			// The second installation, being the newest, is listed first.
			Assert.Equal(drivers[1], Select("/ACAD/driver/installation/files/file/@name")[0].Value);

			new XmlManipulation(mRecord, false).UninstallFiles(UninstallType.Driver);

			Assert.False(File.Exists(drivers[0]));
			Assert.False(File.Exists(drivers[1]));
		}
	}
}
