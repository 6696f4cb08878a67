/*
 * Fills a details list with one row per databank of a database, showing its name, description and
 * the kinds of data it holds. It loads the databanks first when the database has none loaded yet.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of a database's Databanks node: the databanks of the database with their
    /// description and the kinds of data they hold.
    /// </summary>
    public class ApedDatabanksCtl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.ListView lvDatabanks;
        private System.Windows.Forms.ColumnHeader colName;
        private System.Windows.Forms.ColumnHeader colDescription;
        private System.Windows.Forms.ColumnHeader colContents;

        #region Constructors

        public ApedDatabanksCtl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lvDatabanks = new System.Windows.Forms.ListView();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.colContents = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();

            this.colName.Text = "Databank";
            this.colName.Width = 160;
            this.colDescription.Text = "Description";
            this.colDescription.Width = 300;
            this.colContents.Text = "Contents";
            this.colContents.Width = 200;

            this.lvDatabanks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.colName, this.colDescription, this.colContents });
            this.lvDatabanks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvDatabanks.FullRowSelect = true;
            this.lvDatabanks.Name = "lvDatabanks";
            this.lvDatabanks.View = System.Windows.Forms.View.Details;

            this.Controls.Add(this.lvDatabanks);
            this.Name = "ApedDatabanksCtl";
            this.Size = new System.Drawing.Size(680, 360);
            this.ResumeLayout(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// A read-only list cannot be edited in place.
        /// </summary>
        public bool IsReadOnly
        {
            set
            {
                // Label editing is the opposite of the flag. The property has no getter.
                lvDatabanks.LabelEdit = !value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lists the databanks of the database, loading them first when they are not loaded.
        /// </summary>
        public void SetApedDatabase(IApedDatabase apedDatabase)
        {
            if (apedDatabase.Databanks == null)
            {
                // Loads the databanks into apedDatabase so that Databanks is set before the loop
                // reads it.
                ApedSharedMethods.GetAllDatabanks(apedDatabase);
            }

            // BeginUpdate and EndUpdate suppress redrawing while the list is refilled.
            lvDatabanks.BeginUpdate();
            lvDatabanks.Items.Clear();
            foreach (IDatabank databank in apedDatabase.Databanks)
            {
                ICollection types = null;
                databank.GetContentDataTypes(ref types);
                ArrayList contents = new ArrayList();
                foreach (ContentDataType type in types)
                {
                    contents.Add(type.ToString());
                }
                ListViewItem item = new ListViewItem(databank.Name);
                item.SubItems.Add(databank.Description);
                // Joins the text of each content type with ", ", so two types show as their two
                // texts separated by a comma. A databank with no types shows an empty cell.
                item.SubItems.Add(String.Join(", ", (string[])contents.ToArray(typeof(string))));
                lvDatabanks.Items.Add(item);
            }
            lvDatabanks.EndUpdate();
        }

        #endregion
    }
}
