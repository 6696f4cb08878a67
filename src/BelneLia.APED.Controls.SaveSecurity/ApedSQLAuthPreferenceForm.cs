/*
 * A modal choice between SQL Server and Windows authentication that reads and writes the shared
 * flag GlobalControl.SQLAuthentication. The constructor checks the radio button that matches the
 * flag. Only OK writes the flag back, so Cancel, Escape or closing the window leaves the setting
 * as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls.SaveSecurity
{
	/// <summary>
	/// Lets the user choose how registrations sign in to SQL Server by default: SQL Server
	/// authentication (user name and password) or Windows authentication. OK keeps the choice in
	/// GlobalControl.SQLAuthentication (the setting "SQLAuthentication").
	/// </summary>
	public class ApedSQLAuthPreferenceForm : Form
	{
		#region Private members
		private Label lblMessage;
		private RadioButton rbSQLServer;
		private RadioButton rbWindows;
		private Button btnOK;
		private Button btnCancel;
		#endregion

		#region Constructor
		public ApedSQLAuthPreferenceForm()
		{
			InitializeComponent();
			if (GlobalControl.SQLAuthentication)
				rbSQLServer.Checked = true;
			else
				rbWindows.Checked = true;
		}

		private void InitializeComponent()
		{
			this.lblMessage = new Label();
			this.rbSQLServer = new RadioButton();
			this.rbWindows = new RadioButton();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			this.lblMessage.Location = new Point(12, 12);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new Size(376, 32);
			this.lblMessage.Text = "Select how Database Manager signs in to SQL Server when you register databases:";

			this.rbSQLServer.Location = new Point(24, 50);
			this.rbSQLServer.Name = "rbSQLServer";
			this.rbSQLServer.Size = new Size(364, 24);
			this.rbSQLServer.Text = "&SQL Server authentication (user name and password)";
			this.rbSQLServer.TabIndex = 0;

			this.rbWindows.Location = new Point(24, 78);
			this.rbWindows.Name = "rbWindows";
			this.rbWindows.Size = new Size(364, 24);
			this.rbWindows.Text = "&Windows authentication";
			this.rbWindows.TabIndex = 1;

			this.btnOK.Location = new Point(232, 116);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 24);
			this.btnOK.Text = "OK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);

			this.btnCancel.Location = new Point(313, 116);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 24);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(400, 152);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.rbSQLServer);
			this.Controls.Add(this.rbWindows);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ApedSQLAuthPreferenceForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Select User Authentication Method";
			ApedApplication.SetApplicationIcon(this);
			this.ResumeLayout(false);
		}
		#endregion

		#region Events
		private void btnOK_Click(object sender, EventArgs e)
		{
			// True means SQL Server authentication; the two buttons sit in the same container, so
			// exactly one of them is checked.
			GlobalControl.SQLAuthentication = rbSQLServer.Checked;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		#endregion
	}
}
