/*
 * Hosts the manager control above a Close button. The caller must call SetDatabase on the public
 * control field, since the form never does. Edits are already written when made, so closing only
 * ends the dialog.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// Dialog around ApedIdentifiersAndGlobalPropertiesManagerCtl; its changes are made in the
	/// database as they are entered, Close ends it.
	/// </summary>
	public class ApedIdentifiersAndGlobalPropertiesManagerForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Public so the caller can pass the database to SetDatabase.
		/// </summary>
		public ApedIdentifiersAndGlobalPropertiesManagerCtl apedIdentifiersAndGlobalPropertiesManagerCtl1;
		private Button btnClose;

		#region Constructors

		public ApedIdentifiersAndGlobalPropertiesManagerForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.apedIdentifiersAndGlobalPropertiesManagerCtl1 = new ApedIdentifiersAndGlobalPropertiesManagerCtl();
			this.btnClose = new Button();
			this.SuspendLayout();

			this.apedIdentifiersAndGlobalPropertiesManagerCtl1.Location = new Point(8, 8);
			this.apedIdentifiersAndGlobalPropertiesManagerCtl1.Name = "apedIdentifiersAndGlobalPropertiesManagerCtl1";

			this.btnClose.Location = new Point(425, 364);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(75, 24);
			this.btnClose.Text = "Close";
			this.btnClose.Click += new EventHandler(this.btnClose_Click);

			this.CancelButton = this.btnClose;
			this.ClientSize = new Size(508, 396);
			this.Controls.Add(this.apedIdentifiersAndGlobalPropertiesManagerCtl1);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ApedIdentifiersAndGlobalPropertiesManagerForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Compound Identifiers and Global Properties";
			ApedApplication.SetApplicationIcon(this);
			this.ResumeLayout(false);
		}

		#endregion

		#region Events

		private void btnClose_Click(object sender, EventArgs e)
		{
			// Escape also clicks this button through CancelButton, so the dialog always ends with
			// OK.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		#endregion
	}
}
