/*
 * Last wizard page, shown after installation. It holds only static text and button settings: Back
 * and Next are disabled, and Cancel stays enabled with the label Close, so closing is the only way
 * out.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace Matrox.PrecisionCAD.Wizard
{
	/// <summary>
	/// Page saying that the installation is finished.
	/// </summary>
	internal class PageFinish : System.Windows.Forms.UserControl, ControlPage
	{
		private System.Windows.Forms.Label LabelText1;
		private System.Windows.Forms.Label LabelText2;
		private System.ComponentModel.Container components = null;

		public PageFinish()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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
			this.LabelText2 = new System.Windows.Forms.Label();
			this.LabelText1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// LabelText2
			// 
			this.LabelText2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LabelText2.Location = new System.Drawing.Point(16, 112);
			this.LabelText2.Name = "LabelText2";
			this.LabelText2.Size = new System.Drawing.Size(544, 72);
			this.LabelText2.TabIndex = 17;
			this.LabelText2.Text = "To install a Matrox PrecisionCAD driver for another Autodesk program, run this se" +
				"tup program again and specify the path of this other Autodesk program.";
			// 
			// LabelText1
			// 
			this.LabelText1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LabelText1.Location = new System.Drawing.Point(16, 24);
			this.LabelText1.Name = "LabelText1";
			this.LabelText1.Size = new System.Drawing.Size(544, 72);
			this.LabelText1.TabIndex = 16;
			this.LabelText1.Text = "Your Matrox PrecisionCAD driver has been successfully installed and configured. " +
				"To use this driver, simply start your Autodesk program.";
			// 
			// PageFinish
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.LabelText2,
																		  this.LabelText1});
			this.Name = "PageFinish";
			this.Size = new System.Drawing.Size(568, 221);
			this.ResumeLayout(false);

		}
		#endregion

		#region Implementation of ControlPage interface		
		string ControlPage.TitleText
		{
			get {return "Finish";}
		}

		/// <summary>
		/// Going back is disabled because the installation has already been done.
		/// </summary>
		bool ControlPage.BackButtonEnabled
		{
			get {return false;}
		}

		/// <summary>
		/// Next stays off because no page follows this one.
		/// </summary>
		bool ControlPage.NextButtonEnabled
		{
			get {return false;}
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
			get {return "&Next";}
		}

		string ControlPage.CancelButtonText
		{
			// The cancel button only closes the wizard here, so it is relabelled.
			get {return "C&lose";}
		}
		#endregion
	}
}
