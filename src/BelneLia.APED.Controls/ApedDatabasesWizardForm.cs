/*
 * Collects a name, server, credentials and an optional source database, builds an ApedDatabase
 * from them and raises FinishClicked so a handler can create the database. The handler reports
 * success by assigning the new database through the Database setter, and only then does the wizard
 * close with OK. Any other close sets ApedGlobal.bAbort. The combo box lists "(none)" first and
 * then the keys of the SortedList given to the constructor. Index 0 therefore means no source, and
 * LogFileName returns the log path only when a source is picked.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Wizard that creates a new database on a server; FinishClicked is raised with the
    /// IApedDatabaseObject describing it before the wizard closes. The new database may take the
    /// properties and units of a registered database; what is added is written to the log file.
    /// </summary>
    public class ApedDatabasesWizardForm : System.Windows.Forms.Form, IApedDatabaseObject
    {
        #region Private members
        /// <summary>
        /// The first combo entry. Code tests it by index 0, not by this text.
        /// </summary>
        private const string NoDatabase = "(none)";

        /// <summary>
        /// Registered databases keyed by name. Their keys fill the combo, and btnFinish_Click looks
        /// up the picked one by the combo text.
        /// </summary>
        private SortedList myApedDatabases;
        /// <summary>
        /// Built anew on each Finish click. The ApedDatabase property returns it, and the Database
        /// setter gives it the created database.
        /// </summary>
        private IApedDatabase myApedDatabase = null;
        /// <summary>
        /// Cleared before FinishClicked is raised. A non-null value after the event means a handler
        /// created the database, and only that closes the wizard.
        /// </summary>
        private IDatabase myDatabase = null;

        private TextBox txtDatabaseName;
        private TextBox txtServer;
        private TextBox txtUser;
        private TextBox txtPassword;
        private TextBox txtCreatorPassword;
        private ComboBox cboProperties;
        private TextBox txtLogFile;
        private Button btnFinish;
        private Button btnCancel;
        #endregion

        #region Constructors

        public ApedDatabasesWizardForm(SortedList apedDatabases)
        {
            myApedDatabases = apedDatabases;
            InitializeComponent();
            txtServer.Text = GlobalControl.serverName;
            cboProperties.Items.Add(NoDatabase);
            // Keys come in the SortedList's key order, so the entries after "(none)" follow that
            // order.
            foreach (string name in apedDatabases.Keys)
            {
                cboProperties.Items.Add(name);
            }
            cboProperties.SelectedIndex = 0;
            string configurationFile = string.Empty;
            // The log goes in a Logs folder beside the configuration file: "dir\app.config" gives
            // "dir\Logs\CreateDatabase.log".
            ApedApplication.GetConfigurationFilePath(ref configurationFile);
            txtLogFile.Text = Path.Combine(Path.Combine(Path.GetDirectoryName(configurationFile), "Logs"), "CreateDatabase.log");
        }

        /// <summary>
        /// Adds a labelled text box in the given row of a form's fields (the restore form's too).
        /// </summary>
        internal static TextBox AddField(Control form, string label, string name, int row)
        {
            // Rows are 30 pixels apart: row 2 puts the label at y 75 and the box at y 72. TabIndex
            // equals the row, so tabbing follows the rows.
            Label lbl = new Label();
            lbl.Location = new Point(12, 15 + row * 30);
            lbl.Size = new Size(150, 20);
            lbl.Text = label;
            TextBox txt = new TextBox();
            txt.Location = new Point(170, 12 + row * 30);
            txt.Name = name;
            txt.Size = new Size(260, 20);
            txt.TabIndex = row;
            form.Controls.Add(lbl);
            form.Controls.Add(txt);
            return txt;
        }

        /// <summary>
        /// The combo is placed by hand at the AddField position for row 5, between rows 4 and 6.
        /// Finish is the AcceptButton, so Enter runs the same checks. Cancel carries
        /// DialogResult.Cancel, so it closes without OK and OnFormClosing sets bAbort.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.txtDatabaseName = AddField(this, "&Database name:", "txtDatabaseName", 0);
            this.txtServer = AddField(this, "&Server:", "txtServer", 1);
            this.txtUser = AddField(this, "&User name:", "txtUser", 2);
            this.txtPassword = AddField(this, "&Password:", "txtPassword", 3);
            this.txtPassword.PasswordChar = '*';
            this.txtCreatorPassword = AddField(this, "&Creator password:", "txtCreatorPassword", 4);
            this.txtCreatorPassword.PasswordChar = '*';

            Label lblProperties = new Label();
            lblProperties.Location = new Point(12, 165);
            lblProperties.Size = new Size(150, 20);
            lblProperties.Text = "P&roperties and units of:";
            this.cboProperties = new ComboBox();
            this.cboProperties.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboProperties.Location = new Point(170, 162);
            this.cboProperties.Name = "cboProperties";
            this.cboProperties.Size = new Size(260, 21);
            this.cboProperties.TabIndex = 5;
            this.Controls.Add(lblProperties);
            this.Controls.Add(this.cboProperties);
            this.txtLogFile = AddField(this, "&Log file:", "txtLogFile", 6);

            this.btnFinish = new Button();
            this.btnFinish.Location = new Point(274, 230);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new Size(75, 24);
            this.btnFinish.Text = "&Finish";
            this.btnFinish.TabIndex = 7;
            this.btnFinish.Click += new EventHandler(this.btnFinish_Click);

            this.btnCancel = new Button();
            this.btnCancel.Location = new Point(355, 230);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 24);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TabIndex = 8;
            this.btnCancel.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.btnFinish;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(442, 266);
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApedDatabasesWizardForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Create a New Database";
            ApedApplication.SetApplicationIcon(this);
            this.ResumeLayout(false);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with this form as sender and a null list. Handlers read ApedDatabase and
        /// LogFileName, and set Database.
        /// </summary>
        public event ApedClickEventHandler FinishClicked;

        /// <summary>
        /// Checks the fields, takes the properties of the database picked, and raises
        /// FinishClicked; the wizard closes once the node has created the database.
        /// </summary>
        private void btnFinish_Click(object sender, EventArgs e)
        {
            // Name and server must be non-blank after trimming. User name and passwords are taken
            // exactly as typed and may be empty.
            if (txtDatabaseName.Text.Trim().Length == 0)
            {
                MessageBox.Show("The database name is required.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (txtServer.Text.Trim().Length == 0)
            {
                MessageBox.Show("The server name is required.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A log file is required only when a source database is picked.
            if (cboProperties.SelectedIndex > 0 && txtLogFile.Text.Trim().Length == 0)
            {
                MessageBox.Show("The log file name is required.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            ApedDatabase apedDatabase = new ApedDatabase();
            apedDatabase.Name = txtDatabaseName.Text.Trim();
            apedDatabase.ServerName = txtServer.Text.Trim();
            apedDatabase.UserName = txtUser.Text;
            apedDatabase.Password = txtPassword.Text;
            apedDatabase.CreatorPwd = txtCreatorPassword.Text;
            // True means no source. When false, GetAllProperties copies the source's properties
            // and units into the new entry.
            apedDatabase.bProperty = cboProperties.SelectedIndex == 0;
            if (!apedDatabase.bProperty)
            {
                try
                {
                    ApedUtils.GetAllProperties(((IApedDatabase)myApedDatabases[cboProperties.Text]).Database, apedDatabase);
                }
                catch (GatewayException ex)
                {
                    // A gateway failure while reading the source keeps the wizard open and raises
                    // no event.
                    MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            myApedDatabase = apedDatabase;
            // Drops a database left from an earlier click, so each Finish is judged only by its
            // own handler call.
            myDatabase = null;
            if (FinishClicked != null)
            {
                FinishClicked(this, null);
            }
            // With no subscriber, or a handler that did not set Database, the wizard stays open
            // for another try.
            if (myDatabase != null)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Cancel, Escape and the title-bar close all end without OK and so flag the abort.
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

        /// <summary>
        /// The database the node created, which is also the wizard's ApedDatabase's.
        /// </summary>
        public IDatabase Database
        {
            get { return myDatabase; }
            set
            {
                myDatabase = value;
                // Also stores the database on the ApedDatabase built by the latest Finish click.
                myApedDatabase.Database = value;
            }
        }

        /// <summary>
        /// The log of the properties and units added, when a database to take them from was picked.
        /// </summary>
        public string LogFileName
        {
            get { return cboProperties.SelectedIndex > 0 ? txtLogFile.Text : string.Empty; }
        }

        /// <summary>
        /// The wizard adds no compounds.
        /// </summary>
        public bool bCompoundsChanged
        {
            get { return false; }
        }

        #endregion
    }
}
