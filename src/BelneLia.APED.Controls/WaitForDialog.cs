/*
 * A modal box with no control box shows a title and three lines of text while work runs on another
 * thread. The form is never closed by a direct call from that thread. Setting bClose to true lets
 * the timer, started when the form loads and ticking every 500 ms, stop itself and close the form
 * with an OK result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Modal "please wait" box shown while a background thread works. The worker cannot touch the
    /// form, so it only sets bClose; a timer on the form's own thread polls the flag and closes
    /// the dialog.
    /// </summary>
    public class WaitForDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblLine1;
        private System.Windows.Forms.Label lblLine2;
        private System.Windows.Forms.Label lblLine3;
        private System.Windows.Forms.Timer timerClose;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Written from another thread but read by the timer handler on the UI thread, so it is
        /// volatile and each tick sees the latest value.
        /// </summary>
        private volatile bool mybClose = false;

        #region Constructors/Dispose

        public WaitForDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposing the container also disposes timerClose, which was created inside it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        public string title
        {
            set { this.Text = value; }
        }

        public string line1
        {
            set { lblLine1.Text = value; }
        }

        public string line2
        {
            set { lblLine2.Text = value; }
        }

        public string line3
        {
            set { lblLine3.Text = value; }
        }

        /// <summary>
        /// Set from the worker thread when the work is done; the dialog closes at the next tick.
        /// </summary>
        public bool bClose
        {
            set { mybClose = value; }
        }

        #endregion

        #region Events

        private void WaitForDialog_Load(object sender, System.EventArgs e)
        {
            // Polling starts only once the form has loaded. If bClose was set before the dialog
            // was shown, the first tick, about 500 ms later, closes it.
            timerClose.Start();
        }

        private void timerClose_Tick(object sender, System.EventArgs e)
        {
            if (mybClose)
            {
                // The timer is stopped before Close so that a later tick cannot try to close the
                // form a second time.
                timerClose.Stop();
                // Setting DialogResult makes ShowDialog return OK to the caller.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        #endregion

        #region InitializeComponent

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblLine1 = new System.Windows.Forms.Label();
            this.lblLine2 = new System.Windows.Forms.Label();
            this.lblLine3 = new System.Windows.Forms.Label();
            this.timerClose = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            //
            // lblLine1
            //
            this.lblLine1.Location = new System.Drawing.Point(16, 16);
            this.lblLine1.Name = "lblLine1";
            this.lblLine1.Size = new System.Drawing.Size(400, 20);
            this.lblLine1.TabIndex = 0;
            //
            // lblLine2
            //
            this.lblLine2.Location = new System.Drawing.Point(16, 44);
            this.lblLine2.Name = "lblLine2";
            this.lblLine2.Size = new System.Drawing.Size(400, 20);
            this.lblLine2.TabIndex = 1;
            //
            // lblLine3
            //
            this.lblLine3.Location = new System.Drawing.Point(16, 72);
            this.lblLine3.Name = "lblLine3";
            this.lblLine3.Size = new System.Drawing.Size(400, 20);
            this.lblLine3.TabIndex = 2;
            //
            // timerClose
            //
            this.timerClose.Interval = 500;
            this.timerClose.Tick += new System.EventHandler(this.timerClose_Tick);
            //
            // WaitForDialog
            //
            this.ClientSize = new System.Drawing.Size(432, 108);
            this.ControlBox = false;
            this.Controls.Add(this.lblLine1);
            this.Controls.Add(this.lblLine2);
            this.Controls.Add(this.lblLine3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitForDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.WaitForDialog_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
