/*
 * Searches a database's compounds by one chosen identifier and lists the results with check boxes.
 * SetDatabase must run first: it stores the database and its compound manager, fills the
 * identifier choices and adds the columns, and btnSearch_Click relies on all of these. Each search
 * replaces the list and tags every row with its ICompound. GetSelectedCompounds then wraps the
 * tags of the checked rows as DbankCompound objects.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// The search tab of the find-compounds dialog: the database's compounds whose identifier (the
	/// one the user picks) matches the search text (* and ? as wildcards), listed with their
	/// identifiers (and MW and TB when ApedGlobal.bMW/bTB); the checked ones are the selection.
	/// </summary>
	public class FindCompoundControl : System.Windows.Forms.UserControl
	{
		#region Private members
		private IDatabase myDatabase = null;
		private ICompoundManager myCompoundManager = null;

		private Label lblIdentifier;
		private ComboBox cbIdentifier;
		private Label lblSearch;
		private TextBox txtSearch;
		private Button btnSearch;
		private ListView lvCompounds;
		#endregion

		#region Constructors

		public FindCompoundControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblIdentifier = new Label();
			this.cbIdentifier = new ComboBox();
			this.lblSearch = new Label();
			this.txtSearch = new TextBox();
			this.btnSearch = new Button();
			this.lvCompounds = new ListView();
			this.SuspendLayout();

			this.lblIdentifier.Location = new Point(8, 12);
			this.lblIdentifier.Name = "lblIdentifier";
			this.lblIdentifier.Size = new Size(64, 20);
			this.lblIdentifier.Text = "&Identifier:";

			this.cbIdentifier.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbIdentifier.Location = new Point(76, 8);
			this.cbIdentifier.Name = "cbIdentifier";
			this.cbIdentifier.Size = new Size(120, 21);
			this.cbIdentifier.TabIndex = 0;

			this.lblSearch.Location = new Point(208, 12);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new Size(60, 20);
			this.lblSearch.Text = "S&earch for:";

			this.txtSearch.Location = new Point(268, 8);
			this.txtSearch.Name = "txtSearch";
			this.txtSearch.Size = new Size(176, 20);
			this.txtSearch.TabIndex = 1;

			this.btnSearch.Location = new Point(452, 7);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new Size(75, 23);
			this.btnSearch.Text = "&Search";
			this.btnSearch.TabIndex = 2;
			this.btnSearch.Click += new EventHandler(this.btnSearch_Click);

			this.lvCompounds.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lvCompounds.CheckBoxes = true;
			this.lvCompounds.FullRowSelect = true;
			this.lvCompounds.Location = new Point(8, 40);
			this.lvCompounds.Name = "lvCompounds";
			this.lvCompounds.Size = new Size(519, 248);
			this.lvCompounds.TabIndex = 3;
			this.lvCompounds.View = View.Details;

			this.Controls.Add(this.lblIdentifier);
			this.Controls.Add(this.cbIdentifier);
			this.Controls.Add(this.lblSearch);
			this.Controls.Add(this.txtSearch);
			this.Controls.Add(this.btnSearch);
			this.Controls.Add(this.lvCompounds);
			this.Name = "FindCompoundControl";
			this.Size = new Size(535, 296);
			this.ResumeLayout(false);
		}

		#endregion

		#region Methods

		/// <summary>
		/// The database to search, its identifiers offered (NAME first) and the initial search text.
		/// </summary>
		public void SetDatabase(IDatabase database, string searchString)
		{
			myDatabase = database;
			// The cast requires the database to implement ISupportsCompounds; any other database
			// throws InvalidCastException here.
			myCompoundManager = ((ISupportsCompounds)database).CompoundManager;
			ICollection identifiers = null;
			myCompoundManager.GetAllIdentifiers(ref identifiers);
			foreach (IIdentifier identifier in identifiers)
				cbIdentifier.Items.Add(identifier.Name);
			// The first identifier returned is preselected, so a search can run without the user
			// choosing one. With no identifiers, SelectedItem stays null.
			if (cbIdentifier.Items.Count > 0)
				cbIdentifier.SelectedIndex = 0;
			txtSearch.Text = searchString;

			lvCompounds.Columns.Add("Name", 120, HorizontalAlignment.Left);
			lvCompounds.Columns.Add("Alias", 100, HorizontalAlignment.Left);
			lvCompounds.Columns.Add("Formula", 100, HorizontalAlignment.Left);
			lvCompounds.Columns.Add("CAS Number", 90, HorizontalAlignment.Left);
			// The MW and TB columns exist only while their ApedGlobal flags are set.
			// btnSearch_Click adds sub-items under the same flags, so the flags must keep the same
			// values between the two calls, or values land under the wrong headers.
			if (ApedGlobal.bMW)
				lvCompounds.Columns.Add("MW", 50, HorizontalAlignment.Right);
			if (ApedGlobal.bTB)
				lvCompounds.Columns.Add("TB", 50, HorizontalAlignment.Right);
		}

		/// <summary>
		/// The checked compounds, as an ArrayList of IDbankCompound.
		/// </summary>
		public void GetSelectedCompounds(out IList selectedCompounds)
		{
			ArrayList list = new ArrayList();
			foreach (ListViewItem item in lvCompounds.Items)
			{
				if (item.Checked)
					list.Add(new DbankCompound((ICompound)item.Tag));
			}
			selectedCompounds = list;
		}

		private void btnSearch_Click(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			try
			{
				IIdentifier identifier = null;
				myCompoundManager.GetIdentifier((string)cbIdentifier.SelectedItem, ref identifier);
				ICollection compounds = null;
				// The search text is trimmed before FindCompounds, so "  water " is searched as
				// "water". The matching itself is done by the compound manager.
				myCompoundManager.FindCompounds(identifier, txtSearch.Text.Trim(), ref compounds);
				lvCompounds.BeginUpdate();
				lvCompounds.Items.Clear();
				foreach (ICompound compound in compounds)
				{
					ListViewItem item = new ListViewItem(new string[] { compound.Compound1Name, compound.Compound2Name, compound.Compound3Name, compound.Compound4Name });
					if (ApedGlobal.bMW)
						item.SubItems.Add(ApedUtils.GetPropertyValue(myDatabase, "MW", compound.Id));
					if (ApedGlobal.bTB)
						item.SubItems.Add(ApedUtils.GetPropertyValue(myDatabase, "TB", compound.Id));
					item.Tag = compound;
					lvCompounds.Items.Add(item);
				}
				lvCompounds.EndUpdate();
			}
			catch (GatewayException ex)
			{
				// Only GatewayException is reported here. Any other exception propagates after the
				// finally block restores the cursor.
				MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		#endregion
	}
}
