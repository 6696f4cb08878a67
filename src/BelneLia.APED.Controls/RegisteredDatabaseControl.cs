/*
 * Collects a server, an optional SQL login and the databases to register, and turns the picked
 * ones into connected SqlServerDatabase objects. The host seeds the control through
 * SetApedDatabases and SetLastServerAndUserName. The user then presses List Databases to fetch the
 * server's databases and checks some of them. Finally the host calls ValidateInput, which connects
 * each picked database and, only if all succeed, fills DatabaseAlias, DatabaseName, InitialCatalog
 * and IDatabaseList with the same names. With bEdit set, the host fills DatabaseAlias itself and
 * calls SetEditStatus; ValidateInput then checks only the server name and that an alias exists.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using BelneLia.APED.ApedDataProvider;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Edits a database registration: the server, the login (an empty user name means Windows
    /// authentication) and the databases to register, picked from those found on the server.
    /// Each picked database is registered under its own name as alias and initial catalog.
    /// In edit mode (SetEditStatus) the control shows the registration it was given instead.
    /// </summary>
    public class RegisteredDatabaseControl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label lblServer;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Label lblUser;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.Label lblUserNote;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnListDatabases;
        private System.Windows.Forms.Label lblDatabases;
        private System.Windows.Forms.ListView lvDatabases;
        private System.Windows.Forms.ColumnHeader colDatabase;
        private System.Windows.Forms.ColumnHeader colRegistered;

        /// <summary>
        /// Registered aliases, read from the keys, used only to mark list rows as registered. While
        /// this is null, no row is marked.
        /// </summary>
        private SortedList myApedDatabases = null;
        private IDatabase myDatabase = null;
        /// <summary>
        /// After a successful ValidateInput, DatabaseAlias, DatabaseName and InitialCatalog hold
        /// the same names in the same order, so index i of each describes one registration.
        /// </summary>
        private ArrayList myDatabaseAlias = new ArrayList();
        private ArrayList myDatabaseName = new ArrayList();
        private ArrayList myInitialCatalog = new ArrayList();
        /// <summary>
        /// ValidateInput replaces this whole list with a new one instead of adding to the old one.
        /// </summary>
        private SortedList myDatabaseList = new SortedList();
        private DatabaseTypes myDatabaseType = DatabaseTypes.SqlServer;
        private bool mybAliasIsReadOnly = false;
        private bool mybEdit = false;
        /// <summary>
        /// Set by any edit of the password box, including clearing it; SetEditStatus resets it.
        /// </summary>
        private bool mybPasswordChanged = false;

        #region Constructors

        public RegisteredDatabaseControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Enums

        public enum DatabaseTypes
        {
            SqlServer = 0,
            Oracle = 1
        }

        #endregion

        #region Properties

        public DatabaseTypes DatabaseType
        {
            get { return myDatabaseType; }
            set { myDatabaseType = value; }
        }

        /// <summary>
        /// A read-only alias cannot be changed: the database list and the "List Databases" button
        /// are disabled.
        /// </summary>
        public bool AliasIsReadOnly
        {
            get { return mybAliasIsReadOnly; }
            set
            {
                mybAliasIsReadOnly = value;
                // The setter applies at once. SetEditStatus applies the same flag again after
                // refilling the list, so setting it before or after that call gives the same
                // result.
                lvDatabases.Enabled = !value;
                btnListDatabases.Enabled = !value;
            }
        }

        public bool bEdit
        {
            get { return mybEdit; }
            set { mybEdit = value; }
        }

        /// <summary>
        /// The aliases of the picked databases (filled by ValidateInput), or of the registration
        /// being edited.
        /// </summary>
        public ArrayList DatabaseAlias
        {
            get { return myDatabaseAlias; }
            set { myDatabaseAlias = value; }
        }

        /// <summary>
        /// Alias -> connected IDatabase for each picked database (filled by ValidateInput).
        /// </summary>
        public SortedList IDatabaseList
        {
            get { return myDatabaseList; }
            set { myDatabaseList = value; }
        }

        public string ServerName
        {
            // Trimmed on read: a box holding "  srv " is used as "srv" for listing and connecting,
            // while the box itself keeps the spaces.
            get { return txtServer.Text.Trim(); }
            set { txtServer.Text = value; }
        }

        public ArrayList DatabaseName
        {
            get { return myDatabaseName; }
            set { myDatabaseName = value; }
        }

        public string Username
        {
            get { return txtUser.Text.Trim(); }
            set { txtUser.Text = value; }
        }

        public string Password
        {
            // Not trimmed, unlike Username, so leading or trailing spaces in a password are kept.
            get { return txtPassword.Text; }
        }

        public ArrayList InitialCatalog
        {
            get { return myInitialCatalog; }
            set { myInitialCatalog = value; }
        }

        /// <summary>
        /// True once the password field has been typed into.
        /// </summary>
        public bool PasswordChanged
        {
            get { return mybPasswordChanged; }
        }

        #endregion

        #region Methods

        #region SetApedDatabases

        /// <summary>
        /// The registered databases (alias -> IApedDatabase) let the list mark the databases that
        /// are registered already.
        /// </summary>
        public void SetApedDatabases(SortedList apedDatabases)
        {
            myApedDatabases = apedDatabases;
        }

        /// <summary>
        /// View mode: the registration of database is shown.
        /// </summary>
        public void SetApedDatabases(SortedList apedDatabases, IDatabase database)
        {
            // Copies the registration's server and user into the boxes and leaves the password box
            // as it is. With a null database, only the alias list is stored.
            myApedDatabases = apedDatabases;
            myDatabase = database;
            if (myDatabase != null)
            {
                txtServer.Text = myDatabase.DataSource;
                txtUser.Text = myDatabase.UserName;
            }
        }

        #endregion

        #region SetLastServerAndUserName

        public void SetLastServerAndUserName(string serverName, string userName)
        {
            txtServer.Text = serverName;
            txtUser.Text = userName;
        }

        #endregion

        #region SetFocus1/SetFocus

        /// <summary>
        /// Focus on the first field when the dialog opens.
        /// </summary>
        public void SetFocus1()
        {
            txtServer.Focus();
            txtServer.SelectAll();
        }

        /// <summary>
        /// Focus on the first field still to be filled in: the server, then the password of a
        /// named login, else the database list.
        /// </summary>
        public void SetFocus()
        {
            // Example: with a server filled in, user "sa" and an empty password, the password box
            // gets focus. With a server and an empty user, the database list gets focus, because
            // Windows authentication needs no password.
            if (txtServer.Text.Trim() == "")
            {
                txtServer.Focus();
            }
            else if (txtUser.Text.Trim() != "" && txtPassword.Text == "")
            {
                txtPassword.Focus();
            }
            else
            {
                lvDatabases.Focus();
            }
        }

        #endregion

        #region SetEditStatus

        /// <summary>
        /// Edit mode: the list shows the registration's aliases (DatabaseAlias) instead of the
        /// databases found on the server.
        /// </summary>
        public void SetEditStatus()
        {
            // The rows come from DatabaseAlias, so the host must set it before this call. Each row
            // is shown checked and marked "Yes", and the list and button then follow
            // AliasIsReadOnly.
            lblDatabases.Text = "Registered database:";
            lvDatabases.Items.Clear();
            foreach (object alias in myDatabaseAlias)
            {
                ListViewItem item = new ListViewItem(alias.ToString());
                item.SubItems.Add("Yes");
                item.Checked = true;
                lvDatabases.Items.Add(item);
            }
            lvDatabases.Enabled = !mybAliasIsReadOnly;
            btnListDatabases.Enabled = !mybAliasIsReadOnly;
            // Clearing the flag here makes PasswordChanged report only edits made after edit mode
            // began.
            mybPasswordChanged = false;
        }

        #endregion

        #region ValidateInput

        /// <summary>
        /// Checks the input and says what is missing. Outside edit mode the picked databases are
        /// connected, one IDatabase per alias in IDatabaseList; a database that cannot be
        /// connected is reported and the input is refused.
        /// </summary>
        public bool ValidateInput()
        {
            // The server check runs in both modes and moves focus to the server box when it fails.
            if (!CheckServerName())
            {
                return false;
            }

            if (mybEdit)
            {
                // In edit mode nothing is connected, and the name lists and IDatabaseList keep
                // what the host put there.
                if (myDatabaseAlias.Count == 0)
                {
                    MessageBox.Show("The database alias is required.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
                return true;
            }

            // Only checked rows count. A row's text is the database name, which is used below as
            // the alias, the database name and the initial catalog alike.
            ArrayList picked = new ArrayList();
            foreach (ListViewItem item in lvDatabases.Items)
            {
                if (item.Checked)
                {
                    picked.Add(item.Text);
                }
            }
            if (picked.Count == 0)
            {
                MessageBox.Show("Select at least one database to register. Use \"List Databases\" to see the databases on the server.",
                    "APED", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                lvDatabases.Focus();
                return false;
            }

            string serverName = ServerName;
            string userName = null;
            string password = null;
            // An empty user name leaves both credentials null: Windows authentication.
            if (Username != "")
            {
                userName = Username;
                password = Password;
            }

            // Connections are first collected in a local list, so a failure on any database leaves
            // IDatabaseList and the three name lists as they were. Example: if A and B are picked
            // and B fails, the method returns false after A was already connected, and the lists
            // keep their previous contents.
            SortedList databaseList = new SortedList();
            // The previous cursor is saved so that the finally block restores it on every return
            // path, including the early returns inside the loop.
            Cursor oldCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                foreach (string name in picked)
                {
                    try
                    {
                        SqlServerDatabase database = new SqlServerDatabase();
                        // A false result from Connect and an exception from it are reported alike,
                        // and either one stops at the first database that fails.
                        if (!database.Connect(name, serverName, userName, password, name))
                        {
                            MessageBox.Show("Could not connect to database " + name + " on server " + serverName + ".",
                                "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }
                        // The indexer is used, so a name picked twice replaces its earlier
                        // connection instead of throwing as SortedList.Add would.
                        databaseList[name] = database;
                    }
                    catch (GatewayException ex)
                    {
                        MessageBox.Show("Could not connect to database " + name + " on server " + serverName + ": " + ex.Message,
                            "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Could not connect to database " + name + " on server " + serverName + ": " + ex.Message,
                            "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
            }
            finally
            {
                this.Cursor = oldCursor;
            }

            // Reached only when every picked database connected; the three lists are then cleared
            // and refilled in the order the databases were picked.
            myDatabaseAlias.Clear();
            myDatabaseName.Clear();
            myInitialCatalog.Clear();
            foreach (string name in picked)
            {
                myDatabaseAlias.Add(name);
                myDatabaseName.Add(name);
                myInitialCatalog.Add(name);
            }
            myDatabaseList = databaseList;
            return true;
        }

        private bool CheckServerName()
        {
            if (txtServer.Text.Trim() == "")
            {
                MessageBox.Show("The server name is required.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                txtServer.Focus();
                return false;
            }
            return true;
        }

        #endregion

        #region ListDatabases

        /// <summary>
        /// Lists the databases on the server, logging in with the given user and password (an
        /// empty user name: Windows authentication). Registered aliases are marked.
        /// </summary>
        private void ListDatabases()
        {
            if (!CheckServerName())
            {
                return;
            }

            // Same credential rule as ValidateInput: a non-empty user name sends the user and the
            // password, and an empty one sends null for both.
            string userName = null;
            string password = null;
            if (Username != "")
            {
                userName = Username;
                password = Password;
            }

            ICollection names = null;
            Cursor oldCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // Any exception is shown and the method returns before touching the list, so the
                // previous rows stay.
                names = SqlServerStandIn.SqlServer.ListDatabases(ServerName, userName, password);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not list the databases on server " + ServerName + ": " + ex.Message,
                    "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                this.Cursor = oldCursor;
            }

            lvDatabases.BeginUpdate();
            try
            {
                // Rows are rebuilt unchecked, so checks made before a new listing are lost.
                lvDatabases.Items.Clear();
                foreach (object name in names)
                {
                    ListViewItem item = new ListViewItem(name.ToString());
                    item.SubItems.Add(IsRegistered(name.ToString()) ? "Yes" : "No");
                    lvDatabases.Items.Add(item);
                }
            }
            finally
            {
                lvDatabases.EndUpdate();
            }

            if (lvDatabases.Items.Count == 0)
            {
                MessageBox.Show("No databases were found on server " + ServerName + ".", "APED", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private bool IsRegistered(string alias)
        {
            if (myApedDatabases == null)
            {
                return false;
            }
            foreach (object key in myApedDatabases.Keys)
            {
                // String.Compare with ignoreCase set to true makes a database named "Plant" count
                // as registered when the alias "PLANT" exists. The keys are scanned one at a time.
                if (String.Compare(key.ToString(), alias, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #endregion

        #region Events

        private void btnListDatabases_Click(object sender, System.EventArgs e)
        {
            ListDatabases();
        }

        private void txtPassword_TextChanged(object sender, System.EventArgs e)
        {
            mybPasswordChanged = true;
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Lays out the labels, boxes, button and list from top to bottom. txtPassword masks its
        /// input with '*' and reports each edit to txtPassword_TextChanged. lvDatabases has check
        /// boxes and sorts ascending, so rows appear ordered by name whatever order the server
        /// returns them in.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblServer = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.lblUser = new System.Windows.Forms.Label();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.lblUserNote = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnListDatabases = new System.Windows.Forms.Button();
            this.lblDatabases = new System.Windows.Forms.Label();
            this.lvDatabases = new System.Windows.Forms.ListView();
            this.colDatabase = new System.Windows.Forms.ColumnHeader();
            this.colRegistered = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            //
            // lblServer
            //
            this.lblServer.Location = new System.Drawing.Point(0, 11);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new System.Drawing.Size(80, 16);
            this.lblServer.TabIndex = 0;
            this.lblServer.Text = "&Server:";
            //
            // txtServer
            //
            this.txtServer.Location = new System.Drawing.Point(88, 8);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(272, 20);
            this.txtServer.TabIndex = 1;
            //
            // lblUser
            //
            this.lblUser.Location = new System.Drawing.Point(0, 39);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(80, 16);
            this.lblUser.TabIndex = 2;
            this.lblUser.Text = "&User name:";
            //
            // txtUser
            //
            this.txtUser.Location = new System.Drawing.Point(88, 36);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(272, 20);
            this.txtUser.TabIndex = 3;
            //
            // lblUserNote
            //
            this.lblUserNote.Location = new System.Drawing.Point(88, 58);
            this.lblUserNote.Name = "lblUserNote";
            this.lblUserNote.Size = new System.Drawing.Size(272, 16);
            this.lblUserNote.TabIndex = 4;
            this.lblUserNote.Text = "Leave empty for Windows authentication.";
            //
            // lblPassword
            //
            this.lblPassword.Location = new System.Drawing.Point(0, 83);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(80, 16);
            this.lblPassword.TabIndex = 5;
            this.lblPassword.Text = "&Password:";
            //
            // txtPassword
            //
            this.txtPassword.Location = new System.Drawing.Point(88, 80);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(272, 20);
            this.txtPassword.TabIndex = 6;
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
            //
            // btnListDatabases
            //
            this.btnListDatabases.Location = new System.Drawing.Point(240, 108);
            this.btnListDatabases.Name = "btnListDatabases";
            this.btnListDatabases.Size = new System.Drawing.Size(120, 24);
            this.btnListDatabases.TabIndex = 7;
            this.btnListDatabases.Text = "&List Databases";
            this.btnListDatabases.Click += new System.EventHandler(this.btnListDatabases_Click);
            //
            // lblDatabases
            //
            this.lblDatabases.Location = new System.Drawing.Point(0, 140);
            this.lblDatabases.Name = "lblDatabases";
            this.lblDatabases.Size = new System.Drawing.Size(360, 16);
            this.lblDatabases.TabIndex = 8;
            this.lblDatabases.Text = "&Databases on the server (check the ones to register):";
            //
            // colDatabase
            //
            this.colDatabase.Text = "Database";
            this.colDatabase.Width = 250;
            //
            // colRegistered
            //
            this.colRegistered.Text = "Registered";
            this.colRegistered.Width = 80;
            //
            // lvDatabases
            //
            this.lvDatabases.CheckBoxes = true;
            this.lvDatabases.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.colDatabase, this.colRegistered});
            this.lvDatabases.FullRowSelect = true;
            this.lvDatabases.HideSelection = false;
            this.lvDatabases.Location = new System.Drawing.Point(0, 160);
            this.lvDatabases.Name = "lvDatabases";
            this.lvDatabases.Size = new System.Drawing.Size(360, 194);
            this.lvDatabases.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvDatabases.TabIndex = 9;
            this.lvDatabases.View = System.Windows.Forms.View.Details;
            //
            // RegisteredDatabaseControl
            //
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.lblUserNote);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.btnListDatabases);
            this.Controls.Add(this.lblDatabases);
            this.Controls.Add(this.lvDatabases);
            this.Name = "RegisteredDatabaseControl";
            this.Size = new System.Drawing.Size(360, 354);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
