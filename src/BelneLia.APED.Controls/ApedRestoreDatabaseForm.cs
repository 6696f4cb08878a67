/*
 * Restore wizard that gathers a backup file, a new database name, a server and credentials, then
 * leaves creating the database to the handler of FinishClicked. Finish checks the three required
 * fields, builds an ApedDatabase from them and raises the event. If the handler leaves Database
 * null, the wizard stays open. Otherwise the backup is restored through APEDSMOGlobal; on failure
 * the error is shown, the database is dropped and the wizard stays open. Any close other than a
 * successful restore sets ApedGlobal.bAbort.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Wizard that restores a database from a backup file; FinishClicked is raised with the
    /// IApedDatabaseObject describing the database to create, and the backup is then restored
    /// into the database that the node created.
    /// </summary>
    public class ApedRestoreDatabaseForm : System.Windows.Forms.Form, IApedDatabaseObject
    {
        #region Private members
        private IApedDatabase myApedDatabase = null;
        private IDatabase myDatabase = null;

        private TextBox txtFile;
        private Button btnBrowse;
        private TextBox txtDatabaseName;
        private TextBox txtServer;
        private TextBox txtUser;
        private TextBox txtPassword;
        private Button btnFinish;
        private Button btnCancel;
        #endregion

        #region Constructors

        public ApedRestoreDatabaseForm(SortedList apedDatabases)
        {
            InitializeComponent();
            // The server field starts with GlobalControl.serverName, while user and password start
            // empty.
            txtServer.Text = GlobalControl.serverName;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.txtFile = ApedDatabasesWizardForm.AddField(this, "Backup &file:", "txtFile", 0);
            this.btnBrowse = new Button();
            this.btnBrowse.Location = new Point(436, 10);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(75, 24);
            this.btnBrowse.Text = "B&rowse...";
            this.btnBrowse.TabIndex = 5;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            this.Controls.Add(this.btnBrowse);
            this.txtDatabaseName = ApedDatabasesWizardForm.AddField(this, "New &database name:", "txtDatabaseName", 1);
            this.txtServer = ApedDatabasesWizardForm.AddField(this, "&Server:", "txtServer", 2);
            this.txtUser = ApedDatabasesWizardForm.AddField(this, "&User name:", "txtUser", 3);
            this.txtPassword = ApedDatabasesWizardForm.AddField(this, "&Password:", "txtPassword", 4);
            this.txtPassword.PasswordChar = '*';

            this.btnFinish = new Button();
            this.btnFinish.Location = new Point(355, 170);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new Size(75, 24);
            this.btnFinish.Text = "&Finish";
            this.btnFinish.TabIndex = 6;
            this.btnFinish.Click += new EventHandler(this.btnFinish_Click);

            this.btnCancel = new Button();
            this.btnCancel.Location = new Point(436, 170);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 24);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TabIndex = 7;
            this.btnCancel.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.btnFinish;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(523, 206);
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApedRestoreDatabaseForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Restore Database";
            ApedApplication.SetApplicationIcon(this);
            this.ResumeLayout(false);
        }

        #endregion

        #region Events

        public event ApedClickEventHandler FinishClicked;

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Backup files (*.bak)|*.bak|All files (*.*)|*.*";
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                txtFile.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Checks the fields and raises FinishClicked; the backup is restored into the database
        /// the node created. A failed restore drops that database and leaves the wizard open.
        /// </summary>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Only the first missing field is reported, checked in the order file, database name,
            // server.
            string required = txtFile.Text.Trim().Length == 0 ? "The backup file name is required." :
                txtDatabaseName.Text.Trim().Length == 0 ? "The database name is required." :
                txtServer.Text.Trim().Length == 0 ? "The server name is required." : null;
            if (required != null)
            {
                MessageBox.Show(required, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            ApedDatabase apedDatabase = new ApedDatabase();
            apedDatabase.Name = txtDatabaseName.Text.Trim();
            apedDatabase.ServerName = txtServer.Text.Trim();
            // Only the name and server are trimmed; user and password are used as typed.
            apedDatabase.UserName = txtUser.Text;
            apedDatabase.Password = txtPassword.Text;
            myApedDatabase = apedDatabase;
            // Cleared so a database set during an earlier attempt does not count for this one.
            myDatabase = null;
            if (FinishClicked != null)
            {
                FinishClicked(this, null);
            }
            // With no handler, or a handler that set no Database, the wizard stays open and
            // nothing is restored.
            if (myDatabase == null)
            {
                return;
            }

            this.Cursor = Cursors.WaitCursor;
            string error = APEDSMOGlobal.RestoreDatabase(apedDatabase.ServerName, apedDatabase.UserName, apedDatabase.Password, apedDatabase.Name, txtFile.Text.Trim(), null);
            this.Cursor = Cursors.Default;
            // An empty error string means the restore succeeded.
            if (error.Length > 0)
            {
                MessageBox.Show("Failed to restore the database " + apedDatabase.Name + ": " + error, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // The database the handler created is dropped and the reference cleared, so the
                // next Finish starts afresh.
                APEDSMOGlobal.DropDatabase(apedDatabase.ServerName, apedDatabase.UserName, apedDatabase.Password, apedDatabase.Name);
                myDatabase = null;
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cancel, Escape, the title-bar close and any other close without OK all set the abort
            // flag.
            if (this.DialogResult != DialogResult.OK)
            {
                ApedGlobal.bAbort = true;
            }
            base.OnFormClosing(e);
        }

        #endregion

        #region Properties

        public IApedDatabase ApedDatabase
        {
            get { return myApedDatabase; }
        }

        public IDatabase Database
        {
            get { return myDatabase; }
            // Set by the FinishClicked handler; btnFinish_Click reads it right after raising the
            // event.
            set { myDatabase = value; }
        }

        public string RestoreFileName
        {
            get { return txtFile.Text.Trim(); }
        }

        #endregion
    }
}
