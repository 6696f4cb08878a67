/*
 * Shows one databank: its description in a text box that can be switched to editing, and its
 * properties sorted by kind into four list views, one per tab. SetDatabank stores the databank and
 * refills the lists, and SetTabPages picks which of the four prebuilt tabs appear. Save and Cancel
 * use the stored databank, so SetDatabank must have run before either is clicked.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using BelneLia.APED.ApedDataProvider;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of a databank node: its description and one tab each for its Pure, Binary,
    /// Ternary and Pair properties and parameters. ToggleDescription(true) makes the description
    /// editable; Save writes it to the database.
    /// </summary>
    public class ApedDatabankTabCtl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.Button btnSaveDescription;
        private System.Windows.Forms.Button btnCancelDescription;
        private System.Windows.Forms.TabControl tabProperties;
        /// <summary>
        /// Built once in InitializeComponent, one per kind in the order of Kinds, and reused.
        /// SetTabPages only adds them to tabProperties or removes them.
        /// </summary>
        private System.Windows.Forms.TabPage[] myTabPages;
        /// <summary>
        /// Indexed like Kinds, so myListViews[i] lists the properties whose Kind equals Kinds[i].
        /// </summary>
        private System.Windows.Forms.ListView[] myListViews;

        private IDatabank myDatabank = null;

        /// <summary>
        /// The kinds of the tabs, in their order.
        /// </summary>
        private static readonly string[] Kinds = { "PURE", "BINARY", "TERNARY", "PAIR" };

        #region Constructors

        public ApedDatabankTabCtl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.btnSaveDescription = new System.Windows.Forms.Button();
            this.btnCancelDescription = new System.Windows.Forms.Button();
            this.tabProperties = new System.Windows.Forms.TabControl();
            this.SuspendLayout();

            this.lblDescription.Location = new Point(8, 11);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new Size(80, 20);
            this.lblDescription.Text = "Description:";

            this.txtDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtDescription.Location = new Point(92, 8);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ReadOnly = true;
            this.txtDescription.Size = new Size(420, 20);

            this.btnSaveDescription.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSaveDescription.Location = new Point(518, 6);
            this.btnSaveDescription.Name = "btnSaveDescription";
            this.btnSaveDescription.Size = new Size(75, 24);
            this.btnSaveDescription.Text = "&Save";
            this.btnSaveDescription.Visible = false;
            this.btnSaveDescription.Click += new EventHandler(this.btnSaveDescription_Click);

            this.btnCancelDescription.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnCancelDescription.Location = new Point(597, 6);
            this.btnCancelDescription.Name = "btnCancelDescription";
            this.btnCancelDescription.Size = new Size(75, 24);
            this.btnCancelDescription.Text = "Cancel";
            this.btnCancelDescription.Visible = false;
            this.btnCancelDescription.Click += new EventHandler(this.btnCancelDescription_Click);

            this.tabProperties.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabProperties.Location = new Point(8, 40);
            this.tabProperties.Name = "tabProperties";
            this.tabProperties.Size = new Size(664, 312);

            string[] titles = { "Pure", "Binary", "Ternary", "Pair" };
            myTabPages = new TabPage[titles.Length];
            myListViews = new ListView[titles.Length];
            for (int i = 0; i < titles.Length; i++)
            {
                ListView listView = new ListView();
                listView.Columns.Add("Property", 160);
                listView.Columns.Add("Description", 300);
                listView.Columns.Add("Units", 100);
                listView.Dock = DockStyle.Fill;
                listView.FullRowSelect = true;
                listView.Name = "lv" + titles[i];
                listView.View = View.Details;
                TabPage tabPage = new TabPage(titles[i]);
                tabPage.Name = "tp" + titles[i];
                tabPage.Controls.Add(listView);
                myTabPages[i] = tabPage;
                myListViews[i] = listView;
            }

            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.btnSaveDescription);
            this.Controls.Add(this.btnCancelDescription);
            this.Controls.Add(this.tabProperties);
            this.Name = "ApedDatabankTabCtl";
            this.Size = new Size(680, 360);
            this.ResumeLayout(false);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Makes the description editable (with Save and Cancel), or read-only again.
        /// </summary>
        public void ToggleDescription(bool edit)
        {
            txtDescription.ReadOnly = !edit;
            btnSaveDescription.Visible = edit;
            btnCancelDescription.Visible = edit;
            if (edit)
            {
                txtDescription.Focus();
            }
        }

        /// <summary>
        /// The databank sheet hosts no Excel: nothing to release.
        /// </summary>
        public void ReleaseExcel()
        {
        }

        /// <summary>
        /// Shows the databank's description (unless it is being edited) and lists its properties
        /// and parameters that have values in it, by kind.
        /// </summary>
        public void SetDatabank(IDatabank databank, IApedDatabank apedDatabank)
        {
            myDatabank = databank;
            // A description being edited is left as typed, so a refresh does not discard the
            // user's text.
            if (txtDescription.ReadOnly)
            {
                txtDescription.Text = databank.Description;
            }

            ICollection properties = null;
            ((ISupportsProperties)databank.Database).PropertyManager.GetAllProperties(databank, true, ref properties);
            // All four lists are cleared, including those of tabs not shown.
            foreach (ListView listView in myListViews)
            {
                listView.Items.Clear();
            }
            foreach (IProperty property in properties)
            {
                // Kind must equal one of Kinds exactly. For example, a kind of BINARY goes to the
                // second list, and any other kind is not listed.
                int i = Array.IndexOf(Kinds, property.Kind);
                if (i >= 0)
                {
                    ListViewItem item = new ListViewItem(property.Name);
                    item.SubItems.Add(property.Description);
                    item.SubItems.Add(property.Unit);
                    myListViews[i].Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Shows the tabs of the kinds given, in their order.
        /// </summary>
        public void SetTabPages(bool pure, bool binary, bool ternary, bool pair)
        {
            bool[] shown = { pure, binary, ternary, pair };
            // Clearing and re-adding keeps the tabs in the fixed order Pure, Binary, Ternary,
            // Pair, whatever was shown before.
            tabProperties.TabPages.Clear();
            for (int i = 0; i < shown.Length; i++)
            {
                if (shown[i])
                {
                    tabProperties.TabPages.Add(myTabPages[i]);
                }
            }
        }

        #endregion

        #region Events

        private void btnSaveDescription_Click(object sender, EventArgs e)
        {
            try
            {
                ((Database)myDatabank.Database).ChangeDatabankDescription(myDatabank, txtDescription.Text);
                // Edit mode ends only when the save succeeded, and on a GatewayException the typed
                // text stays editable. Other exceptions are not caught here.
                ToggleDescription(false);
            }
            catch (GatewayException ex)
            {
                MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void btnCancelDescription_Click(object sender, EventArgs e)
        {
            // Restores the stored description, dropping the edit.
            txtDescription.Text = myDatabank.Description;
            ToggleDescription(false);
        }

        #endregion
    }
}
