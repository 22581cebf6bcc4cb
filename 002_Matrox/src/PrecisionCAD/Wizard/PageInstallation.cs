/*
 * Performs the installation as soon as the page becomes visible. It copies the driver file into a
 * subfolder of FormWizard.InstallLocation, writes driver values under the product key named by
 * FormWizard.InstallRegistryLocation, then copies the running setup program and registers it as an
 * uninstaller. Each file, key and value it touches is recorded through
 * Uninstaller.XmlManipulation, which the constructor creates, so they can be removed or restored
 * later. Status icons switch between to-install, installing, installed and failed while the three
 * steps run in order on the UI thread. Back and Cancel are always disabled, and Next is enabled
 * only when the work has finished.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using Microsoft.Win32;

namespace Matrox.PrecisionCAD.Wizard
{
	/// <summary>
	/// Page visualising the installation/configuration progression.
	/// </summary>
	internal class PageInstallation : System.Windows.Forms.UserControl, ControlPage
	{
		private System.Windows.Forms.Label LabelRegistry;
		private System.Windows.Forms.Label LabelFiles;
		private System.Windows.Forms.Label LabelWarning;
		private System.Windows.Forms.PictureBox PictureBoxWarning;
		private System.Windows.Forms.PictureBox PictureBoxRegistryStatus;
		private System.Windows.Forms.PictureBox PictureBoxFilesStatus;

		internal static ResourceManager mResourceManager = new ResourceManager("Matrox.PrecisionCAD.Wizard", System.Reflection.Assembly.GetExecutingAssembly());

		private string mSetupInstallPath;
		/// <summary>
		/// Collects the uninstall records written by all three installation steps. It is created
		/// once per page in the constructor.
		/// </summary>
		private Uninstaller.XmlManipulation mXmlManipulation;

		/// <summary>
		/// Stays false until VisibleChanged has run the installation, so the user cannot move on
		/// part way through.
		/// </summary>
		private bool mNextButtonEnabled = false;
		private FormWizard mWizard = null;
		private System.ComponentModel.Container components = null;

		public PageInstallation(FormWizard wizard)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			mWizard = wizard;
			
			// Build uninstall xml file
			mSetupInstallPath = EntryPoint.GetSetupInstallPath();
			// The XML file lives in the setup install path and is itself registered for removal,
			// so the uninstaller also deletes its own record file.
			mXmlManipulation = new Uninstaller.XmlManipulation(mSetupInstallPath + "\\" + Constants.FileDirectoryNames.XmlFilename, true);
			mXmlManipulation.AddFileToUninstall(mSetupInstallPath + "\\" + Constants.FileDirectoryNames.XmlFilename,  Constants.UninstallType.Uninstaller);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PageInstallation));
			this.LabelRegistry = new System.Windows.Forms.Label();
			this.LabelFiles = new System.Windows.Forms.Label();
			this.LabelWarning = new System.Windows.Forms.Label();
			this.PictureBoxWarning = new System.Windows.Forms.PictureBox();
			this.PictureBoxRegistryStatus = new System.Windows.Forms.PictureBox();
			this.PictureBoxFilesStatus = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// LabelRegistry
			// 
			this.LabelRegistry.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LabelRegistry.Location = new System.Drawing.Point(72, 80);
			this.LabelRegistry.Name = "LabelRegistry";
			this.LabelRegistry.Size = new System.Drawing.Size(200, 24);
			this.LabelRegistry.TabIndex = 7;
			this.LabelRegistry.Text = "Processing registry entries";
			this.LabelRegistry.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LabelFiles
			// 
			this.LabelFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LabelFiles.Location = new System.Drawing.Point(72, 32);
			this.LabelFiles.Name = "LabelFiles";
			this.LabelFiles.Size = new System.Drawing.Size(200, 24);
			this.LabelFiles.TabIndex = 6;
			this.LabelFiles.Text = "Processing files";
			this.LabelFiles.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// LabelWarning
			// 
			this.LabelWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LabelWarning.Location = new System.Drawing.Point(72, 131);
			this.LabelWarning.Name = "LabelWarning";
			this.LabelWarning.Size = new System.Drawing.Size(488, 80);
			this.LabelWarning.TabIndex = 8;
			this.LabelWarning.Text = "A Matrox PrecisionCAD driver has been copied to the specified path, but because c" +
				"ertain entries weren\'t found in the Windows registry, new registry information" +
				" wasn\'t be copied. You\'ll need to manually configure your Matrox PrecisionCAD d" +
				"river in your Autodesk program. For more information on how to manually install" +
				" the driver, see the \"Readme\" file included with this driver.";
			this.LabelWarning.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.LabelWarning.Visible = false;
			// 
			// PictureBoxWarning
			// 
			this.PictureBoxWarning.Image = ((System.Drawing.Bitmap)(resources.GetObject("PictureBoxWarning.Image")));
			this.PictureBoxWarning.Location = new System.Drawing.Point(16, 152);
			this.PictureBoxWarning.Name = "PictureBoxWarning";
			this.PictureBoxWarning.Size = new System.Drawing.Size(38, 38);
			this.PictureBoxWarning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.PictureBoxWarning.TabIndex = 9;
			this.PictureBoxWarning.TabStop = false;
			this.PictureBoxWarning.Visible = false;
			// 
			// PictureBoxRegistryStatus
			// 
			this.PictureBoxRegistryStatus.Location = new System.Drawing.Point(16, 73);
			this.PictureBoxRegistryStatus.Name = "PictureBoxRegistryStatus";
			this.PictureBoxRegistryStatus.Size = new System.Drawing.Size(38, 38);
			this.PictureBoxRegistryStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.PictureBoxRegistryStatus.TabIndex = 10;
			this.PictureBoxRegistryStatus.TabStop = false;
			// 
			// PictureBoxFilesStatus
			// 
			this.PictureBoxFilesStatus.Location = new System.Drawing.Point(16, 24);
			this.PictureBoxFilesStatus.Name = "PictureBoxFilesStatus";
			this.PictureBoxFilesStatus.Size = new System.Drawing.Size(38, 38);
			this.PictureBoxFilesStatus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.PictureBoxFilesStatus.TabIndex = 11;
			this.PictureBoxFilesStatus.TabStop = false;
			// 
			// PageInstallation
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.PictureBoxFilesStatus,
																		  this.PictureBoxRegistryStatus,
																		  this.PictureBoxWarning,
																		  this.LabelWarning,
																		  this.LabelRegistry,
																		  this.LabelFiles});
			this.Name = "PageInstallation";
			this.Size = new System.Drawing.Size(568, 221);
			this.VisibleChanged += new System.EventHandler(this.PageInstallation_VisibleChanged);
			this.ResumeLayout(false);

		}
		#endregion

		#region Implementation of ControlPage interface

		string ControlPage.TitleText
		{
			get {return "Installation";}
		}

		bool ControlPage.BackButtonEnabled
		{
			get {return false;}
		}

		bool ControlPage.NextButtonEnabled
		{
			get {return mNextButtonEnabled;}
		}

		bool ControlPage.CancelButtonEnabled
		{
			// Cancel is disabled, so the user cannot interrupt the file and registry work once it
			// has started.
			get {return false;}
		}

		string ControlPage.BackButtonText
		{
			get {return "&Back";}
		}

		string ControlPage.NextButtonText
		{
			get {return "&Next";}
		}

		string ControlPage.CancelButtonText
		{
			get {return "&Cancel";}
		}
		#endregion

		#region Event handlers

		// Begin process when this window shows up
		private void PageInstallation_VisibleChanged(object sender, System.EventArgs e)
		{
			// All work runs synchronously in this handler. The page does not repaint while it
			// runs, and the wait cursor is the only sign of activity.
			if(this.Visible)
			{
				PictureBoxFilesStatus.Image = Matrox.ResourceManagement.SolvitraResourceReader.ReadImage( System.Reflection.Assembly.GetExecutingAssembly(), "ToInstall.png");
				PictureBoxRegistryStatus.Image = Matrox.ResourceManagement.SolvitraResourceReader.ReadImage( System.Reflection.Assembly.GetExecutingAssembly(), "ToInstall.png");

				// With an empty location, both steps are shown as failed and nothing is copied or
				// written. Next is still enabled afterwards.
				if(FormWizard.InstallLocation.Length == 0)
				{
					PictureBoxFilesStatus.Image = Matrox.ResourceManagement.SolvitraResourceReader.ReadImage( System.Reflection.Assembly.GetExecutingAssembly(), "InstallFailed.png");
					PictureBoxRegistryStatus.Image = Matrox.ResourceManagement.SolvitraResourceReader.ReadImage( System.Reflection.Assembly.GetExecutingAssembly(), "InstallFailed.png");
				}
				else
				{
					Cursor.Current = Cursors.WaitCursor;
				
					// Here is our coding of the different tasks
					StartFileCopying();
					StartRegistryCopying();
					PrepareUninstallation();

					Cursor.Current = Cursors.Default;
				}
				
				// Next is enabled whatever the outcome of the steps, so the user always moves on
				// to the finish page.
				mNextButtonEnabled = true;
				mWizard.UpdateWizardControls(this);
			}
		}

		// Real task taking place to copy/custom files
		private void StartFileCopying()
		{
			PictureBoxFilesStatus.Image = Matrox.ResourceManagement.SolvitraResourceReader.ReadImage( System.Reflection.Assembly.GetExecutingAssembly(), "Installing.png");

			string tmpSource = Application.StartupPath + "\\" + Constants.FileDirectoryNames.PrecisionCADDriverFilename;
			// No separator is added between the location and the subdirectory constant. For
			// example, a location of C:\A gets the constant appended directly, and
			// GetDirectoryName always returns the folder without a trailing backslash.
			string tmpDestination = FormWizard.InstallLocation + Constants.FileDirectoryNames.PrecisionCADDriverSubDirectory + Constants.FileDirectoryNames.PrecisionCADDriverFilename;
			
			// Creates the driver subfolder when it is missing, so the copy has a target directory.
			if(!Directory.Exists(Path.GetDirectoryName(tmpDestination)))
				Directory.CreateDirectory(Path.GetDirectoryName(tmpDestination));

			// Copy the driver at the specified location
			bool tmpCopied = Win32.CopyFile(tmpSource, tmpDestination, false);
			// The destination is recorded for uninstall whether or not the copy succeeded.
			mXmlManipulation.AddFileToUninstall(tmpDestination, Constants.UninstallType.Driver);
			
			PictureBoxFilesStatus.Image = Matrox.ResourceManagement.SolvitraResourceReader.ReadImage( System.Reflection.Assembly.GetExecutingAssembly(), tmpCopied ? "Installed.png" : "InstallFailed.png");
		}

		// Real task taking place to copy/custom the registry
		private void StartRegistryCopying()
		{
			PictureBoxRegistryStatus.Image = Matrox.ResourceManagement.SolvitraResourceReader.ReadImage( System.Reflection.Assembly.GetExecutingAssembly(), "Installing.png");

			bool tmpRegOK = false;

			string tmpStrRegKey = FormWizard.InstallRegistryLocation + "\\" + Constants.RegistryEntries.AutoCADDriverSubKey;
			// Removes the hive name so the path is relative to Registry.LocalMachine. For example,
			// HKEY_LOCAL_MACHINE\A\B plus the driver subkey becomes A\B\ followed by that subkey.
			tmpStrRegKey = tmpStrRegKey.Remove(0, tmpStrRegKey.IndexOf("\\") + 1);
				
			// Go browse to the registry location
			RegistryKey tmpRegistry = Registry.LocalMachine.OpenSubKey(tmpStrRegKey, true);

			// To build remove entry
			Uninstaller.XmlManipulation.KeyAttributes tmpKeyEntry;
			tmpKeyEntry.name = tmpStrRegKey;

			// The driver subkey is missing, so the code opens the product key itself with write
			// access and creates the subkey under it.
			if(tmpRegistry == null)
			{
				// Override the subkey
				tmpStrRegKey = FormWizard.InstallRegistryLocation.Remove(0, FormWizard.InstallRegistryLocation.IndexOf("\\") + 1);
				tmpRegistry = Registry.LocalMachine.OpenSubKey(tmpStrRegKey, true);
			
				// If the registry entry is not null
				if(tmpRegistry != null)
				{
					// Create a new registry key
					RegistryKey tmpProductKey = tmpRegistry;
					// The product key is closed as soon as the new subkey is returned, because
					// only the subkey is written to afterwards.
					tmpRegistry = tmpProductKey.CreateSubKey(Constants.RegistryEntries.AutoCADDriverSubKey);
					tmpProductKey.Close();
					tmpRegOK = true;
				}
				else
				{
					tmpRegOK = false;
				}
			}
			else
			{
				// The driver subkey already exists and is open for writing.
				tmpRegOK = true;
			}

			if(tmpRegOK)
			{
				// Add key to uninstall XML file
				tmpKeyEntry.root = Registry.LocalMachine.Name;
				// The key is recorded with delete false, unlike the uninstaller key in
				// PrepareUninstallation, so uninstalling restores its values instead of removing
				// it.
				tmpKeyEntry.delete = false;
				mXmlManipulation.AddRegistryEntryToUninstall(tmpKeyEntry, Constants.UninstallType.Driver);
				
				object tmpStrEntry;
				Uninstaller.XmlManipulation.KeyValue tmpKeyValue;

				// Set "CustomHeidiDriver" value to "mtxpar7.hdi"
				tmpStrEntry = tmpRegistry.GetValue(Constants.RegistryValues.PrecisionCADDriverFile);
				tmpRegistry.SetValue(Constants.RegistryValues.PrecisionCADDriverFile, Constants.FileDirectoryNames.PrecisionCADDriverFilename);
				tmpKeyValue.name = Constants.RegistryValues.PrecisionCADDriverFile;
				tmpKeyValue.type = Constants.RegistryValueTypes.String.ToString();
				tmpKeyValue.action = Constants.UninstallAction.Restore;
				if(tmpStrEntry != null)
					tmpKeyValue.originalValue = tmpStrEntry.ToString();
				else
					tmpKeyValue.originalValue = "";
				mXmlManipulation.AddRegistryValueToUninstall(tmpKeyValue, Constants.UninstallType.Driver);
		
				// Set "CustomHeidiDriverPath" value to the "Drv" folder of the install location
				tmpStrEntry = tmpRegistry.GetValue(Constants.RegistryValues.PrecisionCADDriverPath);
				tmpRegistry.SetValue(Constants.RegistryValues.PrecisionCADDriverPath, FormWizard.InstallLocation + Constants.FileDirectoryNames.PrecisionCADDriverSubDirectory);
				tmpKeyValue.name = Constants.RegistryValues.PrecisionCADDriverPath;
				tmpKeyValue.type = Constants.RegistryValueTypes.String.ToString();
				tmpKeyValue.action = Constants.UninstallAction.Restore;
				if(tmpStrEntry != null)
					tmpKeyValue.originalValue = tmpStrEntry.ToString();
				else
					tmpKeyValue.originalValue = "";
				mXmlManipulation.AddRegistryValueToUninstall(tmpKeyValue, Constants.UninstallType.Driver);

				// Set "Flags" dword value to "32" meaningless by the driver
				tmpStrEntry = tmpRegistry.GetValue(Constants.RegistryValues.PrecisionCADDriverFlags);
				// Passing an int makes SetValue write a DWORD value.
				tmpRegistry.SetValue(Constants.RegistryValues.PrecisionCADDriverFlags, 32);
				tmpKeyValue.name = Constants.RegistryValues.PrecisionCADDriverFlags;
				tmpKeyValue.type = Constants.RegistryValueTypes.DWord.ToString();
				tmpKeyValue.action = Constants.UninstallAction.Restore;
				if(tmpStrEntry != null)
					tmpKeyValue.originalValue = tmpStrEntry.ToString();
				else
					tmpKeyValue.originalValue = Convert.ToString(0);
				mXmlManipulation.AddRegistryValueToUninstall(tmpKeyValue, Constants.UninstallType.Driver);
			
			
				// Close the registry to store new settings
				tmpRegistry.Flush();
				tmpRegistry.Close();
			}
			else
			{
				// Display a warning to notify the failure of this process to the user
				PictureBoxWarning.Visible = true;
				// A failed registry step changes no values. The warning explains that the driver
				// must be configured by hand.
				LabelWarning.Visible = true;
			}
			
			// This icon shows Installed in both branches, so on failure only the warning picture
			// and label signal the problem.
			PictureBoxRegistryStatus.Image = Matrox.ResourceManagement.SolvitraResourceReader.ReadImage( System.Reflection.Assembly.GetExecutingAssembly(), "Installed.png");
		}

		/// <summary>
		/// Copies the running setup program into the setup install path and creates a control panel
		/// uninstall entry that points at the copy. Every value is recorded with the Delete action
		/// and the key with delete true, so uninstalling removes the entry completely.
		/// </summary>
		private void PrepareUninstallation()
		{
			// Will copy the current installation setup to the setup folder so that it can uninstall it self
			string tmpActiveLocation = Application.ExecutablePath;
			string tmpDestinationLocation = mSetupInstallPath + "\\" + Path.GetFileName(Application.ExecutablePath);

			if(!Directory.Exists(mSetupInstallPath))
				Directory.CreateDirectory(mSetupInstallPath);

			// The copy result is not checked, and the destination is recorded for uninstall either
			// way.
			Win32.CopyFile(tmpActiveLocation, tmpDestinationLocation, false);
			mXmlManipulation.AddFileToUninstall(tmpDestinationLocation, Constants.UninstallType.Uninstaller);

			// Prepare the control panel regsitry settings
			RegistryKey tmpRegistry = Registry.LocalMachine.OpenSubKey(Constants.RegistryEntries.Uninstall, true);
			// Without the Uninstall key, no control panel entry is made and only the copied
			// program is recorded.
			if(tmpRegistry != null)
			{
				// Create a new registry key
				RegistryKey tmpUninstallKey = tmpRegistry;
				tmpRegistry = tmpUninstallKey.CreateSubKey(Constants.RegistryEntries.UninstallerSubKey);
				tmpUninstallKey.Close();

				// Add certain keys to the XML so that it can be restored
				Uninstaller.XmlManipulation.KeyAttributes tmpKeyEntry;
				tmpKeyEntry.root = Registry.LocalMachine.Name;
				tmpKeyEntry.name = Constants.RegistryEntries.Uninstall + "\\" + Constants.RegistryEntries.UninstallerSubKey;
				tmpKeyEntry.delete = true;
				mXmlManipulation.AddRegistryEntryToUninstall(tmpKeyEntry, Constants.UninstallType.Uninstaller);

				Uninstaller.XmlManipulation.KeyValue tmpKeyValue;

				// To set registry entry:
				// [HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Uninstall\Matrox PrecisionCAD Uninstaller]
				tmpRegistry.SetValue(Constants.RegistryValues.DisplayName, Constants.RegistryValues.Uninstaller);
				tmpKeyValue.name = Constants.RegistryValues.DisplayName;
				tmpKeyValue.type = Constants.RegistryValueTypes.String.ToString();
				tmpKeyValue.action = Constants.UninstallAction.Delete;
				tmpKeyValue.originalValue = "";
				mXmlManipulation.AddRegistryValueToUninstall(tmpKeyValue, Constants.UninstallType.Uninstaller);
				
				// For example, a setup path of C:\S and a program named Setup.exe give
				// C:\S\Setup.exe /u.
				tmpRegistry.SetValue(Constants.RegistryValues.UninstallString, tmpDestinationLocation + " /u");
				tmpKeyValue.name = Constants.RegistryValues.UninstallString;
				tmpKeyValue.type = Constants.RegistryValueTypes.String.ToString();
				tmpKeyValue.action = Constants.UninstallAction.Delete;
				tmpKeyValue.originalValue = "";
				mXmlManipulation.AddRegistryValueToUninstall(tmpKeyValue, Constants.UninstallType.Uninstaller);

				tmpRegistry.SetValue("NoModify", 1);
				tmpKeyValue.name = "NoModify";
				tmpKeyValue.type = Constants.RegistryValueTypes.DWord.ToString();
				tmpKeyValue.action = Constants.UninstallAction.Delete;
				tmpKeyValue.originalValue = "";
				mXmlManipulation.AddRegistryValueToUninstall(tmpKeyValue, Constants.UninstallType.Uninstaller);

				tmpRegistry.SetValue("NoRepair", 1);
				tmpKeyValue.name = "NoRepair";
				tmpKeyValue.type = Constants.RegistryValueTypes.DWord.ToString();
				tmpKeyValue.action = Constants.UninstallAction.Delete;
				tmpKeyValue.originalValue = "";
				mXmlManipulation.AddRegistryValueToUninstall(tmpKeyValue, Constants.UninstallType.Uninstaller);

				// Close the registry to store new settings
				tmpRegistry.Flush();
				// Flush writes the four values before the key handle is released.
				tmpRegistry.Close();
			}
		}
		#endregion
	}
}
