using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// Asks before a licence is checked out from the licence server: OK checks out, Cancel
	/// closes Database Manager. "Do not show this message again" is kept in the setting
	/// "ShowLicenseCheckoutMessage" (0 once checked); the dialog then answers OK at once
	/// without showing itself.
	/// </summary>
	public class ApedSLMCheckout : Form
	{
		#region Private members
		private const string ShowMessageSetting = "ShowLicenseCheckoutMessage";

		private Label lblMessage;
		private CheckBox chkDontShow;
		private Button btnOK;
		private Button btnCancel;

		private bool mybOK = false;
		private bool mybCancel = true;
		private bool mybShowMessage = true;
		#endregion

		#region Constructor
		public ApedSLMCheckout()
		{
			InitializeComponent();
			mybShowMessage = GlobalControl.ReadBool(ShowMessageSetting, true);
		}

		private void InitializeComponent()
		{
			this.lblMessage = new Label();
			this.chkDontShow = new CheckBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			this.lblMessage.Location = new Point(12, 12);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new Size(376, 64);
			this.lblMessage.Text = "Database Manager needs a product licence. Click OK to check out a licence from the licence server, or Cancel to close Database Manager.";

			this.chkDontShow.Location = new Point(12, 84);
			this.chkDontShow.Name = "chkDontShow";
			this.chkDontShow.Size = new Size(376, 24);
			this.chkDontShow.Text = "&Do not show this message again";
			this.chkDontShow.TabIndex = 0;

			this.btnOK.Location = new Point(232, 118);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 24);
			this.btnOK.Text = "OK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);

			this.btnCancel.Location = new Point(313, 118);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 24);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(400, 154);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.chkDontShow);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ApedSLMCheckout";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Licence Checkout";
			ApedApplication.SetApplicationIcon(this);
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties
		/// <summary>
		/// True when OK was clicked (or the message is turned off).
		/// </summary>
		public bool bOK
		{
			get { return mybOK; }
		}

		/// <summary>
		/// True unless OK was clicked: Cancel, or the dialog was closed.
		/// </summary>
		public bool bCancel
		{
			get { return mybCancel; }
		}

		/// <summary>
		/// False once the user asked not to see the message again.
		/// </summary>
		public bool bShowMessage
		{
			get { return mybShowMessage; }
		}
		#endregion

		#region Events
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!mybShowMessage)
			{
				mybOK = true;
				mybCancel = false;
				this.DialogResult = DialogResult.OK;
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			mybOK = true;
			mybCancel = false;
			if (chkDontShow.Checked)
			{
				mybShowMessage = false;
				GlobalControl.WriteSetting(ShowMessageSetting, 0);
			}
			this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			mybOK = false;
			mybCancel = true;
			this.DialogResult = DialogResult.Cancel;
		}
		#endregion
	}
}
