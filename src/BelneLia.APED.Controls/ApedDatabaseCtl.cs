/*
 * Fills a two-column list with one database's registration and the information read from it, and
 * lets the user edit and save the database's description. SetApedDatabase rebuilds every row each
 * time it is called. ToggleDescription switches the description box between read-only and
 * editable; the Leave and Enter-key handlers call it to end an edit. myDescription holds the last
 * text loaded or saved. While mybEditDescription is true, SetApedDatabase does not overwrite what
 * is being typed.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using BelneLia.APED.ApedDataProvider;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of a database node: the database's general information and its description.
    /// </summary>
    public class ApedDatabaseCtl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.ListView lvGeneral;
        private System.Windows.Forms.ColumnHeader colItem;
        private System.Windows.Forms.ColumnHeader colValue;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.TextBox txtDescription;

        /// <summary>
        /// Kept so that ToggleDescription saves to the database last shown.
        /// </summary>
        private IApedDatabase myApedDatabase = null;
        private bool mybEditDescription = false;
        /// <summary>
        /// The last description loaded or saved; an edit is written only when the box differs from
        /// it, and a failed save restores it.
        /// </summary>
        private string myDescription = "";

        #region Constructors

        public ApedDatabaseCtl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The database node always shows its information read-only; the rows are not edited in place.
        /// </summary>
        public bool IsReadOnly
        {
            set { lvGeneral.LabelEdit = !value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the database's registration and the information read from the database: its
        /// versions, the counts of its databanks and properties, and its description.
        /// </summary>
        public void SetApedDatabase(IApedDatabase apedDatabase)
        {
            myApedDatabase = apedDatabase;
            // Both apedDatabase and its Database must be non-null, since they are dereferenced
            // without a check.
            IDatabase db = apedDatabase.Database;

            lblTitle.Text = apedDatabase.Name;
            // Repaints are held off while rows are rebuilt; the finally block releases them even
            // if reading the database throws, and the exception then reaches the caller.
            lvGeneral.BeginUpdate();
            try
            {
                // The list has no sorting, so rows appear in the order they are added here.
                lvGeneral.Items.Clear();
                AddItem("Database", db.Alias);
                AddItem("Server", db.DataSource);
                AddItem("Catalog", db.InitialCatalog);
                // An empty user name means the database is reached with Windows authentication.
                AddItem("User", String.IsNullOrEmpty(db.UserName) ? "(Windows authentication)" : db.UserName);
                AddItem("Schema Version", db.Version.ToString());
                AddItem("Data Version", db.DataVersion);
                AddItem("Server Version", db.DatabaseVersion.ToString());

                // A database of version 0 could not be read: it has no counts and no description.
                string description = "";
                if (db.Version != 0)
                {
                    IDatabankCollection databanks = null;
                    db.EnumerateDatabanks(ref databanks);
                    // The cast below throws if db does not implement ISupportsProperties.
                    ICollection properties = null;
                    ((ISupportsProperties)db).PropertyManager.GetAllProperties(null, false, ref properties);
                    int globals = 0;
                    // Only a Kind of exactly "GLOBAL" (case-sensitive) counts as global; all
                    // others count as properties and parameters. For example, 12 properties of
                    // which 4 are global give 4 and 8.
                    foreach (IProperty property in properties)
                    {
                        if (property.Kind == "GLOBAL")
                            globals++;
                    }
                    AddItem("Databanks", databanks.Count.ToString());
                    AddItem("Global Properties", globals.ToString());
                    AddItem("Properties and Parameters", (properties.Count - globals).ToString());
                    // Requires db to be the concrete Database type, or the cast throws.
                    description = ((Database)db).GetDescription();
                }

                // While the user edits the description, the text being typed stays.
                if (!mybEditDescription)
                {
                    myDescription = description;
                    txtDescription.Text = description;
                }
            }
            finally
            {
                lvGeneral.EndUpdate();
            }
        }

        private void AddItem(string name, string value)
        {
            ListViewItem item = new ListViewItem(name);
            item.SubItems.Add(value);
            lvGeneral.Items.Add(item);
        }

        /// <summary>
        /// True: the description can be edited; the edit ends when the description loses the focus
        /// or Enter is pressed. False: ends the edit and saves a changed description to the database.
        /// </summary>
        public void ToggleDescription(bool edit)
        {
            // Starting an edit while one is already open only refocuses the box and reselects its
            // text.
            if (edit)
            {
                mybEditDescription = true;
                txtDescription.ReadOnly = false;
                txtDescription.Focus();
                txtDescription.SelectAll();
                return;
            }
            // Ending when not editing does nothing; this keeps the Leave that follows an Enter
            // from saving a second time.
            if (!mybEditDescription)
                return;

            // Edit mode ends before the save, so a failed save leaves the box read-only with the
            // old text.
            mybEditDescription = false;
            txtDescription.ReadOnly = true;
            // Unchanged text makes no database call.
            if (txtDescription.Text == myDescription)
                return;
            try
            {
                ((Database)myApedDatabase.Database).UpdateDescription(txtDescription.Text);
                // myDescription follows only after a successful write, so the next comparison is
                // against the saved text.
                myDescription = txtDescription.Text;
            }
            catch (GatewayException ex)
            {
                // Only GatewayException is caught: the box reverts to the last saved text and a
                // warning is shown. Any other exception propagates with the typed text still in
                // the box.
                txtDescription.Text = myDescription;
                MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion

        #region Events

        private void txtDescription_Leave(object sender, EventArgs e)
        {
            ToggleDescription(false);
        }

        private void txtDescription_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyCode ignores modifier keys, so Shift+Enter also ends the edit. Enter outside an
            // edit is left alone.
            if (e.KeyCode == Keys.Enter && mybEditDescription)
            {
                // Suppressing the key press keeps Enter from adding a line break to the multiline
                // box.
                e.SuppressKeyPress = true;
                ToggleDescription(false);
            }
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Docking runs from the last-added control back, so lblTitle takes the top, then
        /// txtDescription the bottom, then lblDescription just above it, and lvGeneral, added
        /// first, fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lvGeneral = new System.Windows.Forms.ListView();
            this.colItem = new System.Windows.Forms.ColumnHeader();
            this.colValue = new System.Windows.Forms.ColumnHeader();
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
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
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // columns
            //
            this.colItem.Text = "General";
            this.colItem.Width = 180;
            this.colValue.Text = "Value";
            this.colValue.Width = 300;
            //
            // lvGeneral
            //
            this.lvGeneral.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colItem, this.colValue });
            this.lvGeneral.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvGeneral.FullRowSelect = true;
            this.lvGeneral.HideSelection = false;
            this.lvGeneral.LabelEdit = false;
            this.lvGeneral.MultiSelect = false;
            this.lvGeneral.Name = "lvGeneral";
            this.lvGeneral.Size = new System.Drawing.Size(600, 256);
            this.lvGeneral.TabIndex = 1;
            this.lvGeneral.View = System.Windows.Forms.View.Details;
            //
            // lblDescription
            //
            this.lblDescription.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.lblDescription.Size = new System.Drawing.Size(600, 20);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "Description:";
            this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // txtDescription
            //
            this.txtDescription.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtDescription.MaxLength = 1024;
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ReadOnly = true;
            this.txtDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDescription.Size = new System.Drawing.Size(600, 100);
            this.txtDescription.TabIndex = 3;
            this.txtDescription.Leave += new System.EventHandler(this.txtDescription_Leave);
            this.txtDescription.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtDescription_KeyDown);
            //
            // ApedDatabaseCtl
            //
            this.Controls.Add(this.lvGeneral);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.lblTitle);
            this.Name = "ApedDatabaseCtl";
            this.Size = new System.Drawing.Size(600, 400);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
