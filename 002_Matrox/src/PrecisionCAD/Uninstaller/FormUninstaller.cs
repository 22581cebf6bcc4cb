/*
 * Shows a fixed-size confirmation dialog with two image links: cancel asks again and quits the
 * application on Yes, while uninstall runs the removal and then quits. Removal goes through one
 * XmlManipulation object built from an XML file under the setup install path. It removes registry
 * entries and then files for the driver, then registry entries and then files for the uninstaller.
 * Every message text comes from the static StringManager resource set. When EntryPoint.Reboot is
 * set, a volatile registry key is created before the reboot message is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace Matrox.PrecisionCAD.Uninstaller
{
	/// <summary>
	/// Dialog asking the user to confirm the removal of the driver.
	/// </summary>
	public class FormUninstaller : System.Windows.Forms.Form
    {
        #region Constants
        #endregion
        #region Enumerations
        #endregion
        #region Class Attributes
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        #endregion
        #region Constructor - Destructor
        /// <summary>
        /// InitializeComponent must run here so the labels exist and both link click handlers are
        /// wired before the form is shown.
        /// </summary>
        public FormUninstaller()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Releases the components container only on an explicit dispose, not from finalization,
        /// then lets the base form release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
        #endregion
        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the two labels and two image links, loading the link bitmaps and the form icon
        /// from the form's own resource set rather than StringManager. Layout stays suspended while
        /// the controls are set up.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(
                "Matrox.PrecisionCAD.Uninstaller.FormUninstaller",
                System.Reflection.Assembly.GetExecutingAssembly()
                );
            this.LabelText = new System.Windows.Forms.Label();
            this.LabelQuestion = new System.Windows.Forms.Label();
            this.ImageLinkUninstall = new Matrox.Controls.ImageLink();
            this.ImageLinkCancel = new Matrox.Controls.ImageLink();
            this.SuspendLayout();
            // 
            // LabelText
            // 
            this.LabelText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.LabelText.Location = new System.Drawing.Point(8, 16);
            this.LabelText.Name = "LabelText";
            this.LabelText.Size = new System.Drawing.Size(536, 40);
            this.LabelText.TabIndex = 0;
            this.LabelText.Text = "This software will remove your Matrox PrecisionCAD driver from your system and w" +
                "ill also restore certain settings.";
            // 
            // LabelQuestion
            // 
            this.LabelQuestion.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.LabelQuestion.Location = new System.Drawing.Point(8, 72);
            this.LabelQuestion.Name = "LabelQuestion";
            this.LabelQuestion.Size = new System.Drawing.Size(536, 23);
            this.LabelQuestion.TabIndex = 1;
            this.LabelQuestion.Text = "Are you sure you want to remove your Matrox PrecisionCAD driver?";
            // 
            // ImageLinkUninstall
            //
            this.ImageLinkUninstall.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
            this.ImageLinkUninstall.BackColor = System.Drawing.Color.Transparent;
            this.ImageLinkUninstall.HoveringImage = (System.Drawing.Bitmap)(resources.GetObject("ImageLinkUninstall.HoveringImage"));
            this.ImageLinkUninstall.HoverLinkColor = System.Drawing.SystemColors.ControlText;
            this.ImageLinkUninstall.Image = (System.Drawing.Bitmap)(resources.GetObject("ImageLinkUninstall.Image"));
            this.ImageLinkUninstall.LinkColor = System.Drawing.SystemColors.ControlText;
            this.ImageLinkUninstall.Location = new System.Drawing.Point(145, 112);
            this.ImageLinkUninstall.Name = "ImageLinkUninstall";
            this.ImageLinkUninstall.Size = new System.Drawing.Size(120, 32);
            this.ImageLinkUninstall.TabIndex = 2;
            this.ImageLinkUninstall.Text = "&Uninstall";
            this.ImageLinkUninstall.Click += new System.EventHandler(this.ImageLinkUninstall_Click);
            // 
            // ImageLinkCancel
            // 
            this.ImageLinkCancel.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
            this.ImageLinkCancel.BackColor = System.Drawing.Color.Transparent;
            this.ImageLinkCancel.HoveringImage = (System.Drawing.Bitmap)(resources.GetObject("ImageLinkCancel.HoveringImage"));
            this.ImageLinkCancel.HoverLinkColor = System.Drawing.SystemColors.ControlText;
            this.ImageLinkCancel.Image = (System.Drawing.Bitmap)(resources.GetObject("ImageLinkCancel.Image"));
            this.ImageLinkCancel.LinkColor = System.Drawing.SystemColors.ControlText;
            this.ImageLinkCancel.Location = new System.Drawing.Point(281, 112);
            this.ImageLinkCancel.Name = "ImageLinkCancel";
            this.ImageLinkCancel.Size = new System.Drawing.Size(120, 32);
            this.ImageLinkCancel.TabIndex = 3;
            this.ImageLinkCancel.Text = "&Cancel";
            this.ImageLinkCancel.Click += new System.EventHandler(this.ImageLinkCancel_Click);
            // 
            // FormUninstaller
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(546, 160);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                         this.ImageLinkUninstall,
                                                                         this.LabelQuestion,
                                                                         this.LabelText,
                                                                         this.ImageLinkCancel});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUninstaller";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Matrox PrecisionCAD Driver Uninstaller";
            this.ResumeLayout(false);

        }
        #endregion
        #region Support functions
        /// <summary>
        /// This method is called when the cancel button is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ImageLinkCancel_Click(object sender, System.EventArgs e)
        {
            string strTitle = StringManager.GetString("Message.Uninstall.Title");
            string strQuestion = StringManager.GetString("Message.Uninstall.CancelConfirmation.Text");
            DialogResult eResult = MessageBox.Show(
                this,
                strQuestion,
                strTitle,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question
                );
            // Answering No or closing the message box leaves the dialog open.
            if (eResult == DialogResult.Yes)
            {
                Application.Exit();
            }
        }
        /// <summary>
        /// This method is called when the uninstall button is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ImageLinkUninstall_Click(object sender, System.EventArgs e)
        {
            // Change the cursor
            Cursor.Current = Cursors.WaitCursor;

            // Uninstall the files
            XmlManipulation oXmlManipulation = new XmlManipulation(
                EntryPoint.GetSetupInstallPath() + "\\" + Constants.FileDirectoryNames.XmlFilename,
                false
                );
            // Each type has its registry entries removed before its files, and the driver is
            // handled before the uninstaller.
            oXmlManipulation.UninstallRegistry(Constants.UninstallType.Driver);
            oXmlManipulation.UninstallFiles(Constants.UninstallType.Driver);
            oXmlManipulation.UninstallRegistry(Constants.UninstallType.Uninstaller);
            oXmlManipulation.UninstallFiles(Constants.UninstallType.Uninstaller);

            // Change the cursor
            Cursor.Current = Cursors.Default;

            // Tell to the user that the driver was succesfully removed
            string strTitle = StringManager.GetString("Message.Uninstall.Title");
            string strInformation;
            if (EntryPoint.Reboot)
            {
                IntPtr hKey = IntPtr.Zero;
                Int32 Disposition = 0;
                Int32 hResult;
                // A key created with REG_OPTION_VOLATILE is kept only in memory and is gone after
                // the next restart.
                hResult = Win32.RegCreateKeyEx(
                    Win32.HKEY_LOCAL_MACHINE,
                    Constants.RegistryEntries.PrecisionCADVolatile,
                    0, null,
                    Win32.REG_OPTION_VOLATILE,
                    IntPtr.Zero, 
                    IntPtr.Zero, 
                    ref hKey, 
                    ref Disposition
                    );
                // The handle is closed only when creation succeeded; on failure no key exists, yet
                // the reboot message is still chosen.
                if (hResult == Win32.ERROR_SUCCESS)
                {
                    Win32.RegCloseKey(hKey);
                }
                strInformation = StringManager.GetString("Message.Uninstall.Reboot.Text");
            }
            else
            {
                strInformation = StringManager.GetString("Message.Uninstall.UninstallationCompleted.Text");
            }
            // The user must dismiss this box before the application exits.
            MessageBox.Show(
                this,
                strInformation,
                strTitle,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information
                );
            Application.Exit();
        }
        #endregion
        #region Public methods
        #endregion
        #region Interfaces' methods
        #endregion
        #region Events' handlers
        #endregion
        #region Properties
        #endregion
        #region Attributes
        /// <summary>
        /// Static, so it is created once and serves both click handlers; it reads a different
        /// resource base name than the form's own resource manager.
        /// </summary>
        internal static ResourceManager StringManager = new ResourceManager(
            "Matrox.PrecisionCAD.Strings",
            System.Reflection.Assembly.GetExecutingAssembly()
            );
        #endregion
        private System.Windows.Forms.Label LabelText;
        private System.Windows.Forms.Label LabelQuestion;
        private Matrox.Controls.ImageLink ImageLinkCancel;
        private Matrox.Controls.ImageLink ImageLinkUninstall;
    }
}
