/*
 * Shows one database's registration values in read-only boxes on a fixed dialog, whose single
 * button is both the accept and the cancel button. The constructor calls InitializeComponent
 * first, because that call creates the text boxes through AddRow. Only after that does it copy the
 * IDatabase values into them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Shows the registration properties of a database: alias, server, catalog, login and schema
    /// version, read-only.
    /// </summary>
    public class DatabasePropertiesForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox txtAlias;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.TextBox txtCatalog;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.TextBox txtVersion;
        private System.Windows.Forms.Button btnClose;

        #region Constructors

        public DatabasePropertiesForm(IDatabase database, IApedDatabase apedDatabase)
        {
            InitializeComponent();
            txtAlias.Text = database.Alias;
            txtServer.Text = database.DataSource;
            txtCatalog.Text = database.InitialCatalog;
            // An empty user name means the database is reached with Windows authentication.
            txtUser.Text = String.IsNullOrEmpty(database.UserName) ? "(Windows authentication)" : database.UserName;
            txtVersion.Text = database.Version.ToString();
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// A label and a read-only box per value, one row each from the top.
        /// </summary>
        private TextBox AddRow(int row, string label, string name)
        {
            Label lbl = new Label();
            // Rows are 30 pixels apart, and each label sits 3 pixels lower than its box so the
            // texts line up. Row 4 (Version) places its box at y 132, which ends at 152, so the
            // Close button fits below it at y 164.
            lbl.Location = new Point(12, 15 + row * 30);
            lbl.Size = new Size(100, 20);
            lbl.Text = label;
            TextBox box = new TextBox();
            box.Location = new Point(116, 12 + row * 30);
            box.Name = name;
            box.ReadOnly = true;
            box.Size = new Size(272, 20);
            // The row number doubles as the tab order, so the boxes tab from 0 to 4 and the Close
            // button at 5 comes after them.
            box.TabIndex = row;
            this.Controls.Add(lbl);
            this.Controls.Add(box);
            return box;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.txtAlias = AddRow(0, "Alias:", "txtAlias");
            this.txtServer = AddRow(1, "Server:", "txtServer");
            this.txtCatalog = AddRow(2, "Database:", "txtCatalog");
            this.txtUser = AddRow(3, "User name:", "txtUser");
            this.txtVersion = AddRow(4, "Version:", "txtVersion");

            this.btnClose = new Button();
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(313, 164);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 24);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "Close";

            this.AcceptButton = this.btnClose;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(400, 200);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabasePropertiesForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Database Registration Properties";
            ApedApplication.SetApplicationIcon(this);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
