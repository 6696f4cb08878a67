/*
 * Dialog that hosts the properties-and-parameters tab control above a bottom strip with OK and
 * Cancel buttons. OK calls the tab control's SaveChanges. It closes with DialogResult.OK only when
 * SaveChanges returns without an exception; an exception is shown as a warning and the dialog
 * stays open. Cancel, or Escape through CancelButton, closes with DialogResult.Cancel without
 * saving. The caller must call SetDatabase on the public tab control before OK is pressed, because
 * SaveChanges works on the tables and database that SetDatabase sets.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Dialog around ApedPropertiesAndParametersManagerTabCtl: OK writes the changes to the
    /// database, Cancel drops them.
    /// </summary>
    public class ApedPropertiesAndParametersManagerForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Public so the code that opens the dialog can call SetDatabase on it before showing it.
        /// </summary>
        public ApedPropertiesAndParametersManagerTabCtl apedPropertiesAndParametersManagerTabCtl1;
        private Panel pnlButtons;
        private Button btnOK;
        private Button btnCancel;

        #region Constructors

        public ApedPropertiesAndParametersManagerForm()
        {
            this.apedPropertiesAndParametersManagerTabCtl1 = new ApedPropertiesAndParametersManagerTabCtl();
            this.pnlButtons = new Panel();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            this.apedPropertiesAndParametersManagerTabCtl1.Name = "apedPropertiesAndParametersManagerTabCtl1";
            this.apedPropertiesAndParametersManagerTabCtl1.Dock = DockStyle.Fill;

            this.pnlButtons.Dock = DockStyle.Bottom;
            this.pnlButtons.Height = 40;

            this.btnOK.Location = new Point(512, 8);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 24);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);

            this.btnCancel.Location = new Point(593, 8);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 24);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(680, 420);
            // The panel is added after the filled control, so it is docked first and takes the
            // bottom 40 pixels before the tab control fills the rest. Reversing the two adds would
            // let the tab control cover the buttons.
            this.Controls.Add(this.apedPropertiesAndParametersManagerTabCtl1);
            this.Controls.Add(this.pnlButtons);
            this.Name = "ApedPropertiesAndParametersManagerForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Properties and Parameters";
            ApedApplication.SetApplicationIcon(this);
            this.ResumeLayout(false);
        }

        #endregion

        #region Events

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // SaveChanges accepts each row right after writing it. If it fails part-way, the
                // rows already written are not sent again when OK is pressed once more.
                this.apedPropertiesAndParametersManagerTabCtl1.SaveChanges();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                // Only the message is shown, and the dialog stays open so the user can correct the
                // rows and press OK again.
                MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion
    }
}
