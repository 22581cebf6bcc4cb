/*
 * Lets the user confirm or choose the folder of the Autodesk program and stores the choice in the
 * static FormWizard.InstallLocation and FormWizard.InstallRegistryLocation, which the installation
 * page reads later. On load it checks only the first product subkey under the AutoCAD base key in
 * HKEY_LOCAL_MACHINE, and preselects that subkey's location value if it has one. A file picked
 * through the link must end in acad.exe. Its folder is then matched against every product subkey
 * to find a registry location. The page keeps the Install state in a flag, and the wizard reads
 * that flag through ControlPage.NextButtonEnabled after each UpdateWizardControls call.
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
	/// Page to confirm or specify a new AutoCAD path location.
	/// </summary>
	internal class PageAutoCADLocation : System.Windows.Forms.UserControl, ControlPage
	{
		private System.Windows.Forms.Label LabelText;
		private System.Windows.Forms.GroupBox GroupBoxLocation;
		private System.Windows.Forms.TextBox TextBoxLocation;
		private Matrox.Controls.ImageLink ImageLinkNewLocation;
		private System.Windows.Forms.OpenFileDialog OpenFileDialog;

		/// <summary>
		/// Supplies the titles and texts of this page's warning and error message boxes.
		/// </summary>
		internal static ResourceManager StringManager = new ResourceManager("Matrox.PrecisionCAD.Strings", System.Reflection.Assembly.GetExecutingAssembly());
		/// <summary>
		/// Read through NextButtonEnabled. It is recomputed whenever the page becomes visible and
		/// after each file pick.
		/// </summary>
		private bool mInstallButtonEnabled = true;
		private FormWizard mWizard = null;
		private System.ComponentModel.Container components = null;

		public PageAutoCADLocation(FormWizard wizard)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			mWizard = wizard;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PageAutoCADLocation));
			this.LabelText = new System.Windows.Forms.Label();
			this.GroupBoxLocation = new System.Windows.Forms.GroupBox();
			this.ImageLinkNewLocation = new Matrox.Controls.ImageLink();
			this.TextBoxLocation = new System.Windows.Forms.TextBox();
			this.OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.GroupBoxLocation.SuspendLayout();
			this.SuspendLayout();
			// 
			// LabelText
			// 
			this.LabelText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LabelText.Location = new System.Drawing.Point(16, 24);
			this.LabelText.Name = "LabelText";
			this.LabelText.Size = new System.Drawing.Size(544, 72);
			this.LabelText.TabIndex = 15;
			this.LabelText.Text = "Specify the path where your Autodesk software is located. This path will be used " +
				"by your Matrox PrecisionCAD driver.";
			// 
			// GroupBoxLocation
			// 
			this.GroupBoxLocation.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.ImageLinkNewLocation,
																						   this.TextBoxLocation});
			this.GroupBoxLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.GroupBoxLocation.Location = new System.Drawing.Point(16, 114);
			this.GroupBoxLocation.Name = "GroupBoxLocation";
			this.GroupBoxLocation.Size = new System.Drawing.Size(544, 72);
			this.GroupBoxLocation.TabIndex = 16;
			this.GroupBoxLocation.TabStop = false;
			this.GroupBoxLocation.Text = "Current Autodesk path:";
			// 
			// ImageLinkNewLocation
			// 
			this.ImageLinkNewLocation.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkNewLocation.BackColor = System.Drawing.Color.Transparent;
			this.ImageLinkNewLocation.HoverLinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkNewLocation.Image = ((System.Drawing.Bitmap)(resources.GetObject("ImageLinkNewLocation.Image")));
			this.ImageLinkNewLocation.LinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkNewLocation.Location = new System.Drawing.Point(328, 27);
			this.ImageLinkNewLocation.Name = "ImageLinkNewLocation";
			this.ImageLinkNewLocation.Size = new System.Drawing.Size(208, 32);
			this.ImageLinkNewLocation.TabIndex = 6;
			this.ImageLinkNewLocation.Text = "&Specify Autodesk path...";
			this.ImageLinkNewLocation.Click += new System.EventHandler(this.ImageLinkNewLocation_Click);
			// 
			// TextBoxLocation
			// 
			this.TextBoxLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.TextBoxLocation.Location = new System.Drawing.Point(12, 32);
			this.TextBoxLocation.Name = "TextBoxLocation";
			this.TextBoxLocation.ReadOnly = true;
			this.TextBoxLocation.Size = new System.Drawing.Size(308, 22);
			this.TextBoxLocation.TabIndex = 5;
			this.TextBoxLocation.Text = "";
			// 
			// OpenFileDialog
			// 
			this.OpenFileDialog.DefaultExt = "exe";
			this.OpenFileDialog.Filter = ".exe files|*.exe";
			this.OpenFileDialog.Title = "Specify Autodesk program";
			// 
			// PageAutoCADLocation
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.LabelText,
																		  this.GroupBoxLocation});
			this.Name = "PageAutoCADLocation";
			this.Size = new System.Drawing.Size(568, 221);
			this.VisibleChanged += new System.EventHandler(this.PageAutoCADLocation_VisibleChanged);
			this.Load += new System.EventHandler(this.PageAutoCADLocation_Load);
			this.GroupBoxLocation.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Implementation of ControlPage interface

		string ControlPage.TitleText
		{
			get {return "Location";}
		}

		bool ControlPage.BackButtonEnabled
		{
			get {return true;}
		}

		bool ControlPage.NextButtonEnabled
		{
			get {return mInstallButtonEnabled;}
		}

		bool ControlPage.CancelButtonEnabled
		{
			get {return true;}
		}

		string ControlPage.BackButtonText
		{
			get {return "&Back";}
		}

		string ControlPage.NextButtonText
		{
			// The wizard's Next button is labelled Install on this page, so pressing it leads on
			// to the installation step.
			get {return "&Install";}
		}

		string ControlPage.CancelButtonText
		{
			get {return "&Cancel";}
		}
		#endregion

		#region Event handlers

		private void ImageLinkNewLocation_Click(object sender, System.EventArgs e)
		{
			// The dialog opens in the current location, which Load has already set to the registry
			// path or the system folder.
			OpenFileDialog.InitialDirectory = FormWizard.InstallLocation;
			
			if(OpenFileDialog.ShowDialog(this.Parent) == DialogResult.OK)
			{
				// Holds the folder without a trailing backslash, for example C:\A\acad.exe gives
				// C:\A.
				string tmpStrLocation = Path.GetDirectoryName(OpenFileDialog.FileName);

				// The check is case-sensitive, so a name ending in ACAD.EXE goes to the error
				// branch.
				if(OpenFileDialog.FileName.EndsWith("acad.exe"))
				{
					mInstallButtonEnabled = true;

					// If no product key lists this folder, the folder is still stored and shown,
					// but Install is turned off, the registry location is cleared and a
					// manual-configuration warning appears.
					if(NewLocationIsValid(tmpStrLocation) == false)
					{
						// Registry path not found
						mInstallButtonEnabled = false;
						FormWizard.InstallRegistryLocation = null;

						string messageBoxTitle = StringManager.GetString("Message.Warning.Title");
						string messageBoxText = StringManager.GetString("Message.Warning.ManualConfiguration.Text");
						MessageBox.Show(this.Parent, messageBoxText, messageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}

					// Pushes the new Install state to the wizard buttons.
					mWizard.UpdateWizardControls(this);

					// The folder is stored even when no product key matched, so the installation
					// page still copies the driver there.
					FormWizard.InstallLocation = tmpStrLocation;
					
					UpdateTextBox();
				}
				else
				{
					string messageBoxTitle = StringManager.GetString("Message.Error.Title");
					string messageBoxText = StringManager.GetString("Message.Error.WrongPath.Text");
					MessageBox.Show(this.Parent, messageBoxText, messageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
					
					// On a wrong file, InstallLocation and the text box keep their previous
					// values, but Install is turned off.
					mInstallButtonEnabled = false;
					mWizard.UpdateWizardControls(this);
				}
			}
		}

		/// <summary>
		/// Sets defaults first, so a missing base key, a base key with no subkeys, or a subkey
		/// without the location value all leave the system folder with no registry location.
		/// </summary>
		private void PageAutoCADLocation_Load(object sender, System.EventArgs e)
		{
			// Generate the possible location
			string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);

			// Register key to find the possible location
			RegistryKey foundKey = Registry.LocalMachine.OpenSubKey(Constants.RegistryEntries.AutoCADBaseKey);

			// Default
			FormWizard.InstallLocation = systemFolder;
			// With no registry location, VisibleChanged keeps Install disabled until a listed
			// folder is picked.
			FormWizard.InstallRegistryLocation = null;

			// When the base key is missing, UpdateTextBox is never called, so the text box stays
			// empty even though InstallLocation holds the system folder.
			if(foundKey != null)
			{
				// Get the first test location
				string[] productsKeys = foundKey.GetSubKeyNames();

				// Open key to find the possible location
				RegistryKey possibleKey = productsKeys.Length > 0 ? foundKey.OpenSubKey(productsKeys[0]) : null;

				// Only the first name returned by GetSubKeyNames is tried. With several installed
				// products, the others are checked only by NewLocationIsValid.
				if(possibleKey != null)
				{
					string acadLocation = (string) possibleKey.GetValue(Constants.RegistryValues.AutoCADLocation);

					// If the registry entry is not null
					if(acadLocation != null)
					{
						// Save it into the settings
						FormWizard.InstallLocation = acadLocation;
						// RegistryKey.Name is the full path starting with HKEY_LOCAL_MACHINE.
						// PageInstallation removes everything up to the first backslash before
						// reopening it.
						FormWizard.InstallRegistryLocation = possibleKey.Name;
					}

					possibleKey.Flush();
					possibleKey.Close();
				}

				// Update TextBox
				UpdateTextBox();
			
				foundKey.Flush();
				foundKey.Close();
			}
		}

		private void UpdateTextBox()
		{
			TextBoxLocation.Text = FormWizard.InstallLocation;
		}

		/// <summary>
		/// Compares the folder with each product's location value by exact string equality, so a
		/// difference in case or a trailing backslash counts as no match. On the first match it
		/// stores that key's full name in FormWizard.InstallRegistryLocation and returns true. It
		/// returns false when the base key is missing or nothing matches.
		/// </summary>
		private bool NewLocationIsValid(string newLocation)
		{
			// Register key to find the possible location
			RegistryKey foundKey = Registry.LocalMachine.OpenSubKey(Constants.RegistryEntries.AutoCADBaseKey);

			if(foundKey != null)
			{
				string[] productsKeys = foundKey.GetSubKeyNames();

				foreach(string productKey in productsKeys)
				{
					RegistryKey possibleKey = foundKey.OpenSubKey(productKey);

					if(possibleKey != null)
					{
						string acadLocation = (string) possibleKey.GetValue(Constants.RegistryValues.AutoCADLocation);

						// If this product key lists the folder
						if(newLocation == acadLocation)
						{
							FormWizard.InstallRegistryLocation = possibleKey.Name;
							possibleKey.Flush();
							possibleKey.Close();
							foundKey.Close();
							return true;
						}

						possibleKey.Flush();
						possibleKey.Close();
					}
				}

				foundKey.Flush();
				foundKey.Close();
			}

			return false;
		}

		private void PageAutoCADLocation_VisibleChanged(object sender, System.EventArgs e)
		{
			if(this.Visible)
			{
				// Recomputed each time the page is shown, so Install is enabled whenever a path is
				// displayed that a product key lists.
				mInstallButtonEnabled = TextBoxLocation.Text != "" && FormWizard.InstallRegistryLocation != null;
				mWizard.UpdateWizardControls(this);
			}
		}

		#endregion
	}
}
