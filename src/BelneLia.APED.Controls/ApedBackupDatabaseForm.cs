/*
 * Backs a database from the configuration file's registered list up to a file the user names. The
 * constructor reads the configuration file path, keeps its folder and fills the combo box from the
 * registered databases. Picking a database proposes a default file name, which Browse can replace.
 * Backup checks the inputs, calls APEDSMOGlobal.BackupDatabase and closes with OK only when no
 * error text comes back.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Backs a registered database up to a file.
    /// </summary>
    public class ApedBackupDatabaseForm : System.Windows.Forms.Form
    {
        #region Private members
        /// <summary>
        /// Each entry is a string array, and its first element is the name shown in the combo box.
        /// Entry i matches combo item i because they are added in the same order.
        /// </summary>
        private ArrayList myDatabases;
        /// <summary>
        /// The configuration file's folder, where proposed backup files go.
        /// </summary>
        private string myFolder;

        private ComboBox cboDatabase;
        private TextBox txtFile;
        private Button btnBrowse;
        private Button btnBackup;
        private Button btnCancel;
        #endregion

        #region Constructors

        /// <summary>
        /// Lists the databases of the configuration file; the backup file is proposed beside it.
        /// </summary>
        public ApedBackupDatabaseForm()
        {
            InitializeComponent();
            string path = string.Empty;
            ApedApplication.GetConfigurationFilePath(ref path);
            myFolder = Path.GetDirectoryName(path);
            myDatabases = ApedApplication.GetRegisteredDatabases(path);
            // The combo box is a DropDownList and is not sorted, so SelectedIndex also indexes
            // myDatabases.
            foreach (string[] database in myDatabases)
            {
                cboDatabase.Items.Add(database[0]);
            }
        }

        private void InitializeComponent()
        {
            Label lblDatabase = new Label();
            Label lblFile = new Label();
            this.cboDatabase = new ComboBox();
            this.txtFile = new TextBox();
            this.btnBrowse = new Button();
            this.btnBackup = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            lblDatabase.Location = new Point(12, 15);
            lblDatabase.Size = new Size(100, 20);
            lblDatabase.Text = "&Database:";

            this.cboDatabase.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboDatabase.Location = new Point(120, 12);
            this.cboDatabase.Name = "cboDatabase";
            this.cboDatabase.Size = new Size(300, 21);
            this.cboDatabase.TabIndex = 0;
            this.cboDatabase.SelectedIndexChanged += new EventHandler(this.cboDatabase_SelectedIndexChanged);

            lblFile.Location = new Point(12, 45);
            lblFile.Size = new Size(100, 20);
            lblFile.Text = "Backup &file:";

            this.txtFile.Location = new Point(120, 42);
            this.txtFile.Name = "txtFile";
            this.txtFile.Size = new Size(300, 20);
            this.txtFile.TabIndex = 1;

            this.btnBrowse.Location = new Point(426, 40);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(75, 24);
            this.btnBrowse.Text = "B&rowse...";
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);

            this.btnBackup.Location = new Point(345, 80);
            this.btnBackup.Name = "btnBackup";
            this.btnBackup.Size = new Size(75, 24);
            this.btnBackup.Text = "&Backup";
            this.btnBackup.TabIndex = 3;
            this.btnBackup.Click += new EventHandler(this.btnBackup_Click);

            this.btnCancel.Location = new Point(426, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 24);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TabIndex = 4;
            this.btnCancel.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.btnBackup;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(513, 116);
            this.Controls.Add(lblDatabase);
            this.Controls.Add(this.cboDatabase);
            this.Controls.Add(lblFile);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnBackup);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApedBackupDatabaseForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Backup Database";
            ApedApplication.SetApplicationIcon(this);
            this.ResumeLayout(false);
        }

        #endregion

        #region Events

        private void cboDatabase_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For example, choosing "Plant" proposes "Plant.bak" in the configuration folder,
            // replacing any name typed earlier.
            txtFile.Text = Path.Combine(myFolder, cboDatabase.Text + ".bak");
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Backup files (*.bak)|*.bak|All files (*.*)|*.*";
            // The dialog opens on the current name; if the user cancels, the text box keeps it.
            dialog.FileName = txtFile.Text;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                txtFile.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Backs the database picked up to the file, with the login of its registration.
        /// </summary>
        private void btnBackup_Click(object sender, EventArgs e)
        {
            // Both checks only warn and leave the form open for another try.
            if (cboDatabase.SelectedIndex < 0)
            {
                MessageBox.Show("Select the database to back up.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (txtFile.Text.Trim().Length == 0)
            {
                MessageBox.Show("The backup file name is required.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string[] database = (string[])myDatabases[cboDatabase.SelectedIndex];
            this.Cursor = Cursors.WaitCursor;
            // An empty string means success; any other text is the failure message shown below.
            string error = APEDSMOGlobal.BackupDatabase(database[1], database[3], database[4], database[2], txtFile.Text.Trim());
            this.Cursor = Cursors.Default;
            if (error.Length > 0)
            {
                MessageBox.Show("Failed to back up the database " + database[0] + ": " + error, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion
    }
}
