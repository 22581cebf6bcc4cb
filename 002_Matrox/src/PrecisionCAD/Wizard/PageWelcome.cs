/*
 * A designer-built user control holding one label of fixed text, used as the wizard's welcome
 * page. Its ControlPage members are implemented explicitly, so they are reachable only through a
 * ControlPage reference. They return constants: the title "Welcome", Back disabled, and Next and
 * Cancel enabled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace Matrox.PrecisionCAD.Wizard
{
	internal class PageWelcome : System.Windows.Forms.UserControl, ControlPage
	{
		private System.Windows.Forms.Label LabelText;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PageWelcome()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, because on the
			// finalizer path they may already have been collected.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			this.LabelText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// LabelText
			// 
			this.LabelText.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.LabelText.Location = new System.Drawing.Point(16, 24);
			this.LabelText.Name = "LabelText";
			this.LabelText.Size = new System.Drawing.Size(544, 72);
			this.LabelText.TabIndex = 19;
			this.LabelText.Text = "This program sets up your Matrox Parhelia PrecisionCAD driver for \"Autodesk Auto" + 
				"CAD 2002\" and \"Autodesk Architectural Desktop 3.3\". This driver improves graphic" + 
				"s performance and reliability with these programs.";
			// 
			// PageWelcome
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.LabelText});
			this.Name = "PageWelcome";
			this.Size = new System.Drawing.Size(568, 221);
			this.ResumeLayout(false);

		}
		#endregion

		#region Implementation of ControlPage
		string ControlPage.TitleText
		{
			get
			{
				return "Welcome";
			}
		}
		
		bool ControlPage.BackButtonEnabled
		{
			get
			{
				return false;
			}
		}
		bool ControlPage.NextButtonEnabled
		{
			get
			{
				return true;
			}
		}
		bool ControlPage.CancelButtonEnabled
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// An ampersand before a letter makes that letter the button's Alt access key.
		/// </summary>
		string ControlPage.BackButtonText{	get	{	return "&Back";}}
		string ControlPage.NextButtonText {	get	{	return "&Next";}}
		string ControlPage.CancelButtonText{	get	{	return "&Cancel";} }

		#endregion
	}
}
