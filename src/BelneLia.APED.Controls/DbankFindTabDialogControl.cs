/*
 * Hosts the compound search together with OK and Cancel buttons, and turns each click into a
 * DialogClose event carrying the matching close type. The type is stored in OKorCancel before the
 * event is raised. As a result, a handler that closes the form, and code reading the property
 * after ShowDialog returns, both see the stored value. If neither button was clicked, the value
 * stays Close.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// The find-compounds dialog's content: the search (FindCompoundControl) with OK and Cancel.
	/// OKorCancel tells how the dialog was closed (Close until a button is clicked).
	/// </summary>
	public class DbankFindTabDialogControl : System.Windows.Forms.UserControl
	{
		#region Private members
		private DbankFindTabDialogCloseEventArgs.Close_Type myOKorCancel = DbankFindTabDialogCloseEventArgs.Close_Type.Close;

		private FindCompoundControl findCompoundControl1;
		private Button btnOK;
		private Button btnCancel;
		#endregion

		#region Constructors

		public DbankFindTabDialogControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.findCompoundControl1 = new FindCompoundControl();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			this.findCompoundControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.findCompoundControl1.Location = new Point(0, 0);
			this.findCompoundControl1.Name = "findCompoundControl1";
			this.findCompoundControl1.Size = new Size(535, 296);
			this.findCompoundControl1.TabIndex = 0;

			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.Location = new Point(371, 302);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 24);
			this.btnOK.Text = "OK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);

			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.Location = new Point(452, 302);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 24);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

			this.Controls.Add(this.findCompoundControl1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Name = "DbankFindTabDialogControl";
			this.Size = new Size(535, 334);
			this.ResumeLayout(false);
		}

		#endregion

		#region Events

		/// <summary>
		/// Raised when OK or Cancel is clicked.
		/// </summary>
		public event EventHandler<DbankFindTabDialogCloseEventArgs> DialogClose;

		private void btnOK_Click(object sender, EventArgs e)
		{
			OnDialogClose(DbankFindTabDialogCloseEventArgs.Close_Type.OK);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			OnDialogClose(DbankFindTabDialogCloseEventArgs.Close_Type.Cancel);
		}

		private void OnDialogClose(DbankFindTabDialogCloseEventArgs.Close_Type closeType)
		{
			myOKorCancel = closeType;
			// The delegate is copied to a local before the null check, so a handler removed
			// between the check and the call cannot cause a NullReferenceException.
			EventHandler<DbankFindTabDialogCloseEventArgs> handler = DialogClose;
			if (handler != null)
				handler(this, new DbankFindTabDialogCloseEventArgs(closeType));
		}

		#endregion

		#region Properties

		public DbankFindTabDialogCloseEventArgs.Close_Type OKorCancel
		{
			get { return myOKorCancel; }
		}

		public FindCompoundControl FindCompoundControl
		{
			get { return findCompoundControl1; }
		}

		#endregion
	}
}
