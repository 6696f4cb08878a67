/*
 * Lists every registered database in one read-only table and can mark one of them as selected.
 * SetApedDatabases clears and refills the rows from a sorted list of IApedDatabase values, then
 * writes the row count into the title. The designer code sets up the six columns and sorts rows by
 * their first column.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of the "Database Manager" root node: one row per registered database with its
    /// server, catalog, user, schema version and whether Data Manager may view it.
    /// </summary>
    public class ApedDatabasesCtl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.ListView lvDatabases;
        private System.Windows.Forms.ColumnHeader colAlias;
        private System.Windows.Forms.ColumnHeader colServer;
        private System.Windows.Forms.ColumnHeader colCatalog;
        private System.Windows.Forms.ColumnHeader colUser;
        private System.Windows.Forms.ColumnHeader colVersion;
        private System.Windows.Forms.ColumnHeader colAccess;

        #region Constructors

        public ApedDatabasesCtl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The root node always shows the list read-only; the rows are not edited in place.
        /// </summary>
        public bool IsReadOnly
        {
            get { return !lvDatabases.LabelEdit; }
            set { lvDatabases.LabelEdit = !value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills the list from the registered databases (alias -> IApedDatabase). The row whose
        /// alias equals database, if any, is selected.
        /// </summary>
        public void SetApedDatabases(SortedList apedDatabases, string database)
        {
            // Repaints are held off while the rows are rebuilt; the finally block releases them
            // even if a row throws.
            lvDatabases.BeginUpdate();
            try
            {
                lvDatabases.Items.Clear();
                // Each value must be an IApedDatabase with a non-null Database. The list view
                // sorts rows ascending by their Name text, so display order follows Name rather
                // than the keys of apedDatabases.
                foreach (DictionaryEntry entry in apedDatabases)
                {
                    IApedDatabase apedDatabase = (IApedDatabase)entry.Value;
                    IDatabase db = apedDatabase.Database;

                    ListViewItem item = new ListViewItem(apedDatabase.Name);
                    item.SubItems.Add(db.DataSource);
                    item.SubItems.Add(db.InitialCatalog);
                    // An empty user name means the database is reached with Windows authentication.
                    item.SubItems.Add(String.IsNullOrEmpty(db.UserName) ? "(Windows authentication)" : db.UserName);
                    item.SubItems.Add(db.Version.ToString());
                    item.SubItems.Add(db.DataManagerAccess ? "Yes" : "No");
                    lvDatabases.Items.Add(item);

                    // Matching ignores case, and a null or empty database selects no row; for
                    // example, "main" matches a database named "Main".
                    if (!String.IsNullOrEmpty(database) && String.Compare(apedDatabase.Name, database, true) == 0)
                    {
                        item.Selected = true;
                    }
                }
                // The count is of rows added: three databases give "Registered Databases (3)" and
                // an empty list gives "(0)". This text replaces the designer's title.
                lblTitle.Text = "Registered Databases (" + lvDatabases.Items.Count.ToString() + ")";
            }
            finally
            {
                lvDatabases.EndUpdate();
            }
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// lvDatabases is added before lblTitle, so the title docks to the top first and the list
        /// fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lvDatabases = new System.Windows.Forms.ListView();
            this.colAlias = new System.Windows.Forms.ColumnHeader();
            this.colServer = new System.Windows.Forms.ColumnHeader();
            this.colCatalog = new System.Windows.Forms.ColumnHeader();
            this.colUser = new System.Windows.Forms.ColumnHeader();
            this.colVersion = new System.Windows.Forms.ColumnHeader();
            this.colAccess = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            //
            // lblTitle
            //
            this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.lblTitle.Size = new System.Drawing.Size(600, 24);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Registered Databases";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // columns
            //
            this.colAlias.Text = "Database";
            this.colAlias.Width = 140;
            this.colServer.Text = "Server";
            this.colServer.Width = 120;
            this.colCatalog.Text = "Catalog";
            this.colCatalog.Width = 120;
            this.colUser.Text = "User";
            this.colUser.Width = 140;
            this.colVersion.Text = "Schema Version";
            this.colVersion.Width = 100;
            this.colAccess.Text = "Data Manager Access";
            this.colAccess.Width = 130;
            //
            // lvDatabases
            //
            this.lvDatabases.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.colAlias, this.colServer, this.colCatalog, this.colUser, this.colVersion, this.colAccess});
            this.lvDatabases.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvDatabases.FullRowSelect = true;
            this.lvDatabases.HideSelection = false;
            this.lvDatabases.LabelEdit = false;
            this.lvDatabases.MultiSelect = false;
            this.lvDatabases.Name = "lvDatabases";
            this.lvDatabases.Size = new System.Drawing.Size(600, 376);
            this.lvDatabases.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvDatabases.TabIndex = 1;
            this.lvDatabases.View = System.Windows.Forms.View.Details;
            //
            // ApedDatabasesCtl
            //
            this.Controls.Add(this.lvDatabases);
            this.Controls.Add(this.lblTitle);
            this.Name = "ApedDatabasesCtl";
            this.Size = new System.Drawing.Size(600, 400);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
