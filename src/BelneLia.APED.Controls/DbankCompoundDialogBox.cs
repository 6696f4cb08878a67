/*
 * Runs the whole find-compounds exchange from its constructor. It points the inner search control
 * at the launcher's database and initial text, shows itself modally, and after the dialog closes
 * reads the close type that the inner control recorded. Only an OK close with at least one checked
 * compound calls launcher.CompoundsAdded; Cancel or closing the window sends nothing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// The find-compounds dialog. The constructor shows it modally; on OK the checked compounds go
	/// to the launcher's CompoundsAdded as an ArrayList of IDbankCompound.
	/// </summary>
	public class DbankCompoundDialogBox : System.Windows.Forms.Form
	{
		#region Private members
		private DbankFindTabDialogControl dbankFindTabDialogControl1;
		#endregion

		#region Constructors

		public DbankCompoundDialogBox(IFindCompoundLauncher launcher)
		{
			InitializeComponent();
			dbankFindTabDialogControl1.FindCompoundControl.SetDatabase(launcher.Database, launcher.GetInitialSearchString());
			// ShowDialog blocks until OnDialogClose or the window's close box ends the dialog, so
			// the check below sees the final close type.
			this.ShowDialog();
			if (dbankFindTabDialogControl1.OKorCancel == DbankFindTabDialogCloseEventArgs.Close_Type.OK)
			{
				IList selectedCompounds;
				dbankFindTabDialogControl1.FindCompoundControl.GetSelectedCompounds(out selectedCompounds);
				if (selectedCompounds.Count > 0)
					launcher.CompoundsAdded(selectedCompounds);
			}
		}

		private void InitializeComponent()
		{
			this.dbankFindTabDialogControl1 = new DbankFindTabDialogControl();
			this.SuspendLayout();

			this.dbankFindTabDialogControl1.Dock = DockStyle.Fill;
			this.dbankFindTabDialogControl1.Name = "dbankFindTabDialogControl1";
			this.dbankFindTabDialogControl1.DialogClose += new EventHandler<DbankFindTabDialogCloseEventArgs>(this.OnDialogClose);

			this.ClientSize = new Size(535, 334);
			this.Controls.Add(this.dbankFindTabDialogControl1);
			this.MinimizeBox = false;
			this.Name = "DbankCompoundDialogBox";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Find Compounds";
			ApedApplication.SetApplicationIcon(this);
			this.ResumeLayout(false);
		}

		#endregion

		#region Events

		private void OnDialogClose(object sender, DbankFindTabDialogCloseEventArgs e)
		{
			this.DialogResult = e.CloseType == DbankFindTabDialogCloseEventArgs.Close_Type.OK ? DialogResult.OK : DialogResult.Cancel;
			this.Close();
		}

		#endregion

		#region Properties

		public DbankFindTabDialogControl TabDialogControl
		{
			get { return dbankFindTabDialogControl1; }
		}

		#endregion
	}
}
