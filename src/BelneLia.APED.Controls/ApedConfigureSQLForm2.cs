/*
 * Lists the logins of a server picked from the known SQL instances, shows each login's server role
 * and, for the login picked, its role in every database, and writes changed roles back through
 * APEDSMOGlobal. Choosing a server fills the login list, choosing a login fills the database list
 * and the server-role box, and choosing a database sets the database-role box. Apply sends only
 * the roles that differ from those shown. It then reads the server role back and refills the
 * database list by calling the login handler directly.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Sets the server and database roles of the logins: the logins of a server of this machine
    /// with their server role, and the role of the login picked in each database. Apply gives
    /// the login the roles chosen. The server is reached with Windows authentication.
    /// </summary>
    public class ApedConfigureSQLForm2 : System.Windows.Forms.Form
    {
        #region Private members
        /// <summary>
        /// CheckLogin returns a server-role number that indexes this array, and SetServerRole takes
        /// that same number as an index. The order here must match the numbering both calls use,
        /// and cboServerRole holds the same items in the same order.
        /// </summary>
        private static readonly string[] ServerRoleNames = { "sysadmin", "dbcreator", "securityadmin", "(none)" };
        /// <summary>
        /// A database role number r above zero from GetLoginDatabaseRole shows as entry r - 1. For
        /// example, 1 shows db_owner, and 0 shows an empty role.
        /// </summary>
        private static readonly string[] DatabaseRoleNames = { "db_owner", "db_datawriter", "db_datareader" };

        private ComboBox cboServer;
        private ListView lvLogins;
        private ComboBox cboServerRole;
        private ListView lvDatabases;
        private ComboBox cboDatabaseRole;
        private Button btnApply;
        private Button btnClose;
        #endregion

        #region Constructors

        public ApedConfigureSQLForm2()
        {
            InitializeComponent();
            cboServerRole.Items.AddRange(ServerRoleNames);
            cboDatabaseRole.Items.AddRange(DatabaseRoleNames);
            if (GlobalControl.listOfSQLInstances != null)
            {
                foreach (object instance in GlobalControl.listOfSQLInstances.Values)
                {
                    // Each instance string is split on ';' and its second field is shown as the
                    // server name. A string with no ';' throws here.
                    cboServer.Items.Add(instance.ToString().Split(';')[1]);
                }
            }
            // Adds the current server when the instance list lacks it, so the selection below can
            // find it.
            if (!String.IsNullOrEmpty(GlobalControl.serverName) && !cboServer.Items.Contains(GlobalControl.serverName))
            {
                cboServer.Items.Add(GlobalControl.serverName);
            }
            // When this selects an item, cboServer_SelectedIndexChanged runs and fills the logins.
            cboServer.SelectedItem = GlobalControl.serverName;
        }

        private ListView AddList(string name, Point location, string column1, string column2)
        {
            ListView list = new ListView();
            list.Columns.Add(column1, 190);
            list.Columns.Add(column2, 100);
            list.FullRowSelect = true;
            // Keeps the picked row highlighted while the combo boxes have the focus.
            list.HideSelection = false;
            list.MultiSelect = false;
            list.View = View.Details;
            list.Location = location;
            list.Name = name;
            list.Size = new Size(300, 220);
            this.Controls.Add(list);
            return list;
        }

        private ComboBox AddCombo(string name, Point location)
        {
            ComboBox combo = new ComboBox();
            // DropDownList keeps Text equal to the selected item, so the handlers can pass
            // cboServer.Text as the server name.
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.Location = location;
            combo.Name = name;
            combo.Size = new Size(200, 21);
            this.Controls.Add(combo);
            return combo;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            Label lblServer = new Label();
            lblServer.Location = new Point(12, 15);
            lblServer.Size = new Size(60, 20);
            lblServer.Text = "&Server:";
            this.Controls.Add(lblServer);
            this.cboServer = AddCombo("cboServer", new Point(80, 12));
            this.cboServer.SelectedIndexChanged += new EventHandler(this.cboServer_SelectedIndexChanged);

            this.lvLogins = AddList("lvLogins", new Point(12, 44), "Login", "Server role");
            this.lvLogins.SelectedIndexChanged += new EventHandler(this.lvLogins_SelectedIndexChanged);
            this.cboServerRole = AddCombo("cboServerRole", new Point(12, 272));

            this.lvDatabases = AddList("lvDatabases", new Point(324, 44), "Database", "Role");
            this.lvDatabases.SelectedIndexChanged += new EventHandler(this.lvDatabases_SelectedIndexChanged);
            this.cboDatabaseRole = AddCombo("cboDatabaseRole", new Point(324, 272));

            this.btnApply = new Button();
            this.btnApply.Location = new Point(468, 310);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new Size(75, 24);
            this.btnApply.Text = "&Apply";
            this.btnApply.Click += new EventHandler(this.btnApply_Click);

            this.btnClose = new Button();
            this.btnClose.Location = new Point(549, 310);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 24);
            this.btnClose.Text = "Close";
            this.btnClose.DialogResult = DialogResult.Cancel;

            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(636, 346);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApedConfigureSQLForm2";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Configure SQL Server";
            ApedApplication.SetApplicationIcon(this);
            this.ResumeLayout(false);
        }

        #endregion

        #region Events

        /// <summary>
        /// Lists the logins of the server with their server roles.
        /// </summary>
        private void cboServer_SelectedIndexChanged(object sender, EventArgs e)
        {
            lvLogins.Items.Clear();
            lvDatabases.Items.Clear();
            try
            {
                foreach (string login in APEDSMOGlobal.GetLogins(cboServer.Text))
                {
                    // Starting value for CheckLogin, which may replace it through ref. Whatever it
                    // leaves must be a valid index into ServerRoleNames.
                    int serverRole = (int)GlobalControl.ServerRoles.Viewer;
                    APEDSMOGlobal.CheckLogin(cboServer.Text, login, ref serverRole);
                    lvLogins.Items.Add(new ListViewItem(new string[] { login, ServerRoleNames[serverRole] }));
                }
            }
            catch (Exception ex)
            {
                // On a failure, the logins read before it stay listed.
                MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Shows the server role of the login picked and its role in each database of the server.
        /// </summary>
        private void lvLogins_SelectedIndexChanged(object sender, EventArgs e)
        {
            lvDatabases.Items.Clear();
            // The list also raises this event when its selection is cleared before a new row is
            // picked, and the database list then stays empty.
            if (lvLogins.SelectedItems.Count == 0)
            {
                return;
            }
            string login = lvLogins.SelectedItems[0].Text;
            // The shown text came from ServerRoleNames, so it matches an item of the combo.
            cboServerRole.SelectedItem = lvLogins.SelectedItems[0].SubItems[1].Text;
            try
            {
                foreach (string database in APEDSMOGlobal.GetDatabases(cboServer.Text, "", ""))
                {
                    int role = APEDSMOGlobal.GetLoginDatabaseRole(cboServer.Text, login, database);
                    lvDatabases.Items.Add(new ListViewItem(new string[] { database, role > 0 ? DatabaseRoleNames[role - 1] : "" }));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void lvDatabases_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selects the role shown for the database. The empty text of a database where the
            // login has no role matches no item.
            if (lvDatabases.SelectedItems.Count > 0)
            {
                cboDatabaseRole.SelectedItem = lvDatabases.SelectedItems[0].SubItems[1].Text;
            }
        }

        /// <summary>
        /// Gives the login picked the server role chosen and, in the database picked, the database
        /// role chosen; then reads the roles back.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            if (lvLogins.SelectedItems.Count == 0)
            {
                MessageBox.Show("Select a login.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            ListViewItem loginItem = lvLogins.SelectedItems[0];
            string login = loginItem.Text;
            string error = string.Empty;
            // The server role is sent only when one is chosen and it differs from the shown one.
            // Its index is the role number.
            if (cboServerRole.SelectedIndex >= 0 && cboServerRole.Text != loginItem.SubItems[1].Text)
            {
                error = APEDSMOGlobal.SetServerRole(cboServer.Text, login, cboServerRole.SelectedIndex);
            }
            // The database role is sent only when the server-role step gave no error, a database
            // is picked, and the chosen role differs from the shown one. An empty error string
            // means success.
            if (error.Length == 0 && lvDatabases.SelectedItems.Count > 0 && cboDatabaseRole.SelectedIndex >= 0
                && cboDatabaseRole.Text != lvDatabases.SelectedItems[0].SubItems[1].Text)
            {
                error = APEDSMOGlobal.AddLogintoDatabase(cboServer.Text, login, lvDatabases.SelectedItems[0].Text, cboDatabaseRole.Text);
            }
            if (error.Length > 0)
            {
                MessageBox.Show(error, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Reads the server role back even after an error, so the row shows the server's state
            // rather than the choice.
            int serverRole = (int)GlobalControl.ServerRoles.Viewer;
            APEDSMOGlobal.CheckLogin(cboServer.Text, login, ref serverRole);
            loginItem.SubItems[1].Text = ServerRoleNames[serverRole];
            // Refills the database list with the roles read back, which also clears its selection.
            lvLogins_SelectedIndexChanged(lvLogins, EventArgs.Empty);
        }

        #endregion
    }
}
