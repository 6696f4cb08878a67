/*
 * A fixed-size dialog that offers the instance names held as keys of
 * GlobalControl.listOfSQLInstances and the path of the command-line restore tool, filled in from
 * SqlServer.GetRestoreProgramPath. After the dialog closes, callers read IsCancel, sqlInstanceName
 * and sqlCMDPath. SetSwitch only changes the title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SqlServerStandIn;

namespace BelneLia.APED.AspenProperties
{
	/// <summary>
	/// Picks the SQL Server instance (and the sqlcmd program) that the databases are restored to:
	/// one of the instances of this machine (GlobalControl.listOfSQLInstances) and the path of the
	/// command-line tool that restores them.
	/// </summary>
	public class ApRestoreDB : Form
	{
		#region Private members
		private ComboBox cboInstance;
		private TextBox txtSqlCmdPath;
		private Button btnOK;
		private Button btnCancel;
		#endregion

		#region Constructor
		public ApRestoreDB()
		{
			InitializeComponent();
			if (GlobalControl.listOfSQLInstances != null)
			{
				foreach (string instance in GlobalControl.listOfSQLInstances.Keys)
				{
					cboInstance.Items.Add(instance);
				}
			}
			// With no instances the list stays empty and nothing is selected, so sqlInstanceName
			// returns an empty string.
			if (cboInstance.Items.Count > 0)
			{
				cboInstance.SelectedIndex = 0;
			}
			txtSqlCmdPath.Text = SqlServer.GetRestoreProgramPath();
		}

		private void InitializeComponent()
		{
			Label lblInstance = new Label();
			Label lblSqlCmdPath = new Label();
			this.cboInstance = new ComboBox();
			this.txtSqlCmdPath = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			lblInstance.Location = new Point(12, 15);
			lblInstance.Size = new Size(140, 20);
			lblInstance.Text = "SQL Server &instance:";

			this.cboInstance.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboInstance.Location = new Point(160, 12);
			this.cboInstance.Name = "cboInstance";
			this.cboInstance.Size = new Size(280, 21);
			this.cboInstance.TabIndex = 0;

			lblSqlCmdPath.Location = new Point(12, 45);
			lblSqlCmdPath.Size = new Size(140, 20);
			lblSqlCmdPath.Text = "&Command-line tool:";

			this.txtSqlCmdPath.Location = new Point(160, 42);
			this.txtSqlCmdPath.Name = "txtSqlCmdPath";
			this.txtSqlCmdPath.Size = new Size(280, 20);
			this.txtSqlCmdPath.TabIndex = 1;

			this.btnOK.Location = new Point(284, 80);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 24);
			this.btnOK.Text = "OK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);

			this.btnCancel.Location = new Point(365, 80);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 24);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(452, 116);
			this.Controls.Add(lblInstance);
			this.Controls.Add(this.cboInstance);
			this.Controls.Add(lblSqlCmdPath);
			this.Controls.Add(this.txtSqlCmdPath);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ApRestoreDB";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Restore Databases";
			BelneLia.APED.Controls.ApedApplication.SetApplicationIcon(this);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The dialog picks the SQL Server that the SQLLocalDB databases move to.
		/// </summary>
		public void SetSwitch()
		{
			this.Text = "Switch from SQLLocalDB to SQL Server";
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		public bool IsCancel()
		{
			// Anything other than OK counts as a cancel, including Escape, the Cancel button, the
			// close box, or a dialog never shown.
			return this.DialogResult != DialogResult.OK;
		}

		public string sqlInstanceName
		{
			get { return cboInstance.Text; }
		}

		public string sqlCMDPath
		{
			// Surrounding spaces typed around the path are trimmed; the instance name needs no
			// trimming because the drop-down list cannot be edited.
			get { return txtSqlCmdPath.Text.Trim(); }
		}
	}
}
