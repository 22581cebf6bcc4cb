/*
 * Hosts a four-page setup wizard in a fixed-size window. It shows one page at a time inside a
 * fill-docked panel and moves between pages with Back, Next and Cancel links. The constructor adds
 * the pages in order, and the first page added is shown and sets the form's title and links. Next
 * and Back hide the current page, move the index, show the new page and refresh the title and
 * links from it. The install paths are held in static properties, so pages can read and set them
 * without a form reference.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32;

namespace Matrox.PrecisionCAD.Wizard
{
	public class FormWizard : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel PanelTitle;
		private System.Windows.Forms.Panel PanelButtons;
		private System.Windows.Forms.Panel PanelHost;
		private System.Windows.Forms.Label LabelTitle;
		private System.Windows.Forms.PictureBox PictureBoxMatrox;
		private static string mInstallLocation = null;		
		private static string mInstallRegistryLocation = null;
		private Matrox.Controls.ImageLink ImageLinkBack;
		private Matrox.Controls.ImageLink ImageLinkNext;
		private Matrox.Controls.ImageLink ImageLinkCancel;
		private System.Windows.Forms.Control[] mPages = null;	
		private int mCurrentPageIndex = 0;	
		/// <summary>
		/// Counts the pages added so far and is also the next free slot in mPages.
		/// </summary>
		private int mNumPagesIndex = 0;
		private System.ComponentModel.Container components = null;

		public FormWizard()
		{
			InitializeComponent();

			// Sized to four, one slot for each AddPage call that follows.
			mPages = new System.Windows.Forms.Control[4];
			AddPage(new PageWelcome());
			AddPage(new PageAutoCADLocation(this));
			AddPage(new PageInstallation(this));
			AddPage(new PageFinish());
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormWizard));
			this.PanelTitle = new System.Windows.Forms.Panel();
			this.PictureBoxMatrox = new System.Windows.Forms.PictureBox();
			this.LabelTitle = new System.Windows.Forms.Label();
			this.PanelButtons = new System.Windows.Forms.Panel();
			this.ImageLinkCancel = new Matrox.Controls.ImageLink();
			this.ImageLinkBack = new Matrox.Controls.ImageLink();
			this.ImageLinkNext = new Matrox.Controls.ImageLink();
			this.PanelHost = new System.Windows.Forms.Panel();
			this.PanelTitle.SuspendLayout();
			this.PanelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// PanelTitle
			// 
			this.PanelTitle.BackColor = System.Drawing.Color.White;
			this.PanelTitle.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.PictureBoxMatrox,
																					  this.LabelTitle});
			this.PanelTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.PanelTitle.Name = "PanelTitle";
			this.PanelTitle.Size = new System.Drawing.Size(568, 48);
			this.PanelTitle.TabIndex = 0;
			// 
			// PictureBoxMatrox
			// 
			this.PictureBoxMatrox.Image = ((System.Drawing.Bitmap)(resources.GetObject("PictureBoxMatrox.Image")));
			this.PictureBoxMatrox.Location = new System.Drawing.Point(440, 12);
			this.PictureBoxMatrox.Name = "PictureBoxMatrox";
			this.PictureBoxMatrox.Size = new System.Drawing.Size(120, 24);
			this.PictureBoxMatrox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.PictureBoxMatrox.TabIndex = 16;
			this.PictureBoxMatrox.TabStop = false;
			// 
			// LabelTitle
			// 
			this.LabelTitle.Dock = System.Windows.Forms.DockStyle.Left;
			this.LabelTitle.Font = new System.Drawing.Font("Verdana", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.LabelTitle.Name = "LabelTitle";
			this.LabelTitle.Size = new System.Drawing.Size(408, 48);
			this.LabelTitle.TabIndex = 0;
			this.LabelTitle.Text = "Matrox PrecisionCAD Driver Setup";
			this.LabelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// PanelButtons
			// 
			this.PanelButtons.BackColor = System.Drawing.SystemColors.Control;
			this.PanelButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.ImageLinkCancel,
																					 this.ImageLinkBack,
																					 this.ImageLinkNext});
			this.PanelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.PanelButtons.Location = new System.Drawing.Point(0, 262);
			this.PanelButtons.Name = "PanelButtons";
			this.PanelButtons.Size = new System.Drawing.Size(568, 56);
			this.PanelButtons.TabIndex = 1;
			this.PanelButtons.TabStop = true;
			// 
			// ImageLinkCancel
			// 
			this.ImageLinkCancel.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkCancel.BackColor = System.Drawing.Color.Transparent;
			this.ImageLinkCancel.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.ImageLinkCancel.HoveringImage = ((System.Drawing.Bitmap)(resources.GetObject("ImageLinkCancel.HoveringImage")));
			this.ImageLinkCancel.HoverLinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkCancel.Image = ((System.Drawing.Bitmap)(resources.GetObject("ImageLinkCancel.Image")));
			this.ImageLinkCancel.LinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkCancel.Location = new System.Drawing.Point(488, 10);
			this.ImageLinkCancel.Name = "ImageLinkCancel";
			this.ImageLinkCancel.Size = new System.Drawing.Size(80, 32);
			this.ImageLinkCancel.TabIndex = 4;
			this.ImageLinkCancel.Text = "&Cancel";
			this.ImageLinkCancel.Click += new System.EventHandler(this.ImageLinkCancel_Click);
			// 
			// ImageLinkBack
			// 
			this.ImageLinkBack.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkBack.BackColor = System.Drawing.Color.Transparent;
			this.ImageLinkBack.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.ImageLinkBack.HoveringImage = ((System.Drawing.Bitmap)(resources.GetObject("ImageLinkBack.HoveringImage")));
			this.ImageLinkBack.HoverLinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkBack.Image = ((System.Drawing.Bitmap)(resources.GetObject("ImageLinkBack.Image")));
			this.ImageLinkBack.LinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkBack.Location = new System.Drawing.Point(312, 10);
			this.ImageLinkBack.Name = "ImageLinkBack";
			this.ImageLinkBack.Size = new System.Drawing.Size(80, 32);
			this.ImageLinkBack.TabIndex = 1;
			this.ImageLinkBack.Text = "&Back";
			this.ImageLinkBack.Click += new System.EventHandler(this.ImageLinkBack_Click);
			// 
			// ImageLinkNext
			// 
			this.ImageLinkNext.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkNext.BackColor = System.Drawing.Color.Transparent;
			this.ImageLinkNext.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.ImageLinkNext.HoveringImage = ((System.Drawing.Bitmap)(resources.GetObject("ImageLinkNext.HoveringImage")));
			this.ImageLinkNext.HoverLinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkNext.Image = ((System.Drawing.Bitmap)(resources.GetObject("ImageLinkNext.Image")));
			this.ImageLinkNext.LinkColor = System.Drawing.SystemColors.ControlText;
			this.ImageLinkNext.Location = new System.Drawing.Point(400, 10);
			this.ImageLinkNext.Name = "ImageLinkNext";
			this.ImageLinkNext.Size = new System.Drawing.Size(80, 32);
			this.ImageLinkNext.TabIndex = 3;
			this.ImageLinkNext.Text = "&Next";
			this.ImageLinkNext.Click += new System.EventHandler(this.ImageLinkNext_Click);
			// 
			// PanelHost
			// 
			this.PanelHost.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PanelHost.Location = new System.Drawing.Point(0, 48);
			this.PanelHost.Name = "PanelHost";
			this.PanelHost.Size = new System.Drawing.Size(568, 214);
			this.PanelHost.TabIndex = 2;
			this.PanelHost.TabStop = true;
			// 
			// FormWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(568, 318);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		   this.PanelHost,
																		   this.PanelButtons,
																		   this.PanelTitle});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(576, 352);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(576, 352);
			this.Name = "FormWizard";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Matrox PrecisionCAD Driver Setup";
			this.PanelTitle.ResumeLayout(false);
			this.PanelButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public static string	InstallLocation
		{
			get { return mInstallLocation; }
			set	{ mInstallLocation = value;	}
		}

		public static string	InstallRegistryLocation
		{
			get { return mInstallRegistryLocation; }
			set	{ mInstallRegistryLocation = value;	}
		}

		// Handle back and next links
		private void ImageLinkNext_Click(object sender, System.EventArgs e)
		{
			// Stops at the last slot, so with four pages the index never goes past 3 and Next on
			// the final page does nothing.
			if (mCurrentPageIndex < mPages.Length-1)
			{
				mPages[mCurrentPageIndex].Visible = false;
				mCurrentPageIndex++;
				mPages[mCurrentPageIndex].Visible = true;
				UpdateWizardControls(mPages[mCurrentPageIndex]);
			}
		}

		private void ImageLinkBack_Click(object sender, System.EventArgs e)
		{			
			if (mCurrentPageIndex > 0)
			{
				mPages[mCurrentPageIndex].Visible = false;
				mCurrentPageIndex--;
				mPages[mCurrentPageIndex].Visible = true;
				UpdateWizardControls(mPages[mCurrentPageIndex]);
			}
		}

		private void ImageLinkCancel_Click(object sender, System.EventArgs e)
		{
			// Ends the application's message loop rather than only closing this form.
			Application.Exit();
		}

		// Update the wizard controls
		public void UpdateWizardControls(System.Windows.Forms.Control page)
		{
			// Each page passed here must be a ControlPage, or the cast throws
			// InvalidCastException.
			LabelTitle.Text = ((ControlPage)page).TitleText;

			ImageLinkBack.Enabled = ((ControlPage)page).BackButtonEnabled;
			ImageLinkNext.Enabled = ((ControlPage)page).NextButtonEnabled;
			ImageLinkCancel.Enabled = ((ControlPage)page).CancelButtonEnabled;

			ImageLinkBack.Text = ((ControlPage)page).BackButtonText;
			ImageLinkNext.Text = ((ControlPage)page).NextButtonText;
			ImageLinkCancel.Text = ((ControlPage)page).CancelButtonText;
		}

		private void AddPage(System.Windows.Forms.UserControl page)
		{
			page.Visible = false;

			// Only the first page added starts visible and fills in the title and links; later
			// pages stay hidden until Next reaches them.
			if (mNumPagesIndex == 0)
			{
				page.Visible = true;
				UpdateWizardControls(page);
			}

			mPages[mNumPagesIndex++] = page;			
			PanelHost.Controls.Add(page);
		}

	}
}
