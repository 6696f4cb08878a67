/*
 * Lists compounds in a details list view, where each row's Tag holds its IDbankCompound, and
 * reports changes to the list through two events. Rows come only from ShowCompounds, which
 * rebuilds the whole list. "Find Compounds..." hands this control to DbankCompoundDialogBox as its
 * IFindCompoundLauncher, and a call to CompoundsAdded then raises NewCompoundsAdded; no rows are
 * added here. "Remove" deletes the selected rows at once, then raises CompoundsRemoved with them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// Result pane of the Selected Compounds node: the selected compounds with their identifiers.
	/// "Find Compounds..." adds compounds (NewCompoundsAdded, an ArrayList of IDbankCompound) and
	/// "Remove" takes the selected rows out (CompoundsRemoved, a SortedList of IDbankCompound).
	/// </summary>
	public class ApedSelectedCompoundsTabCtl : System.Windows.Forms.UserControl, IFindCompoundLauncher
	{
		#region Private members
		/// <summary>
		/// Set only by SetDatabase; null until then.
		/// </summary>
		private IDatabase myDatabase = null;

		private ListView lvCompounds;
		private Button btnFind;
		private Button btnRemove;
		#endregion

		#region Constructors

		public ApedSelectedCompoundsTabCtl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lvCompounds = new ListView();
			this.btnFind = new Button();
			this.btnRemove = new Button();
			this.SuspendLayout();

			this.lvCompounds.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lvCompounds.FullRowSelect = true;
			this.lvCompounds.HideSelection = false;
			this.lvCompounds.Location = new Point(8, 8);
			this.lvCompounds.Name = "lvCompounds";
			this.lvCompounds.Size = new Size(584, 348);
			this.lvCompounds.TabIndex = 0;
			this.lvCompounds.View = View.Details;
			this.lvCompounds.Columns.Add("Name", 160, HorizontalAlignment.Left);
			this.lvCompounds.Columns.Add("Alias", 120, HorizontalAlignment.Left);
			this.lvCompounds.Columns.Add("Formula", 120, HorizontalAlignment.Left);
			this.lvCompounds.Columns.Add("CAS Number", 120, HorizontalAlignment.Left);

			this.btnFind.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnFind.Location = new Point(8, 364);
			this.btnFind.Name = "btnFind";
			this.btnFind.Size = new Size(120, 24);
			this.btnFind.Text = "&Find Compounds...";
			this.btnFind.TabIndex = 1;
			this.btnFind.Click += new EventHandler(this.btnFind_Click);

			this.btnRemove.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.btnRemove.Location = new Point(136, 364);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new Size(75, 24);
			this.btnRemove.Text = "&Remove";
			this.btnRemove.TabIndex = 2;
			this.btnRemove.Click += new EventHandler(this.btnRemove_Click);

			this.Controls.Add(this.lvCompounds);
			this.Controls.Add(this.btnFind);
			this.Controls.Add(this.btnRemove);
			this.Name = "ApedSelectedCompoundsTabCtl";
			this.Size = new Size(600, 396);
			this.ResumeLayout(false);
		}

		#endregion

		#region Events

		public event ApedSelectedCompoundsCtlEventHandler CompoundsRemoved;
		public event ApedSelectedCompoundsCtlEventHandler NewCompoundsAdded;

		private void btnFind_Click(object sender, EventArgs e)
		{
			// The dialog object is not kept: this control reaches it only as its launcher.
			new DbankCompoundDialogBox(this);
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			SortedList removed = new SortedList();
			foreach (ListViewItem item in lvCompounds.SelectedItems)
			{
				IDbankCompound dbankCompound = (IDbankCompound)item.Tag;
				// Keyed by AspenName, so two removed rows with the same name leave only the later
				// compound in the list sent out, though both rows go.
				removed[dbankCompound.AspenName] = dbankCompound;
				lvCompounds.Items.Remove(item);
			}
			// The event is raised only when at least one row was removed and a handler is
			// attached.
			if (removed.Count > 0 && CompoundsRemoved != null)
				CompoundsRemoved(this, removed);
		}

		#endregion

		#region Properties

		public IDatabase Database
		{
			get { return myDatabase; }
		}

		#endregion

		#region Methods

		public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
		{
			myDatabase = database;
		}

		/// <summary>
		/// Lists the compounds (name to IDbankCompound), one row each.
		/// </summary>
		public void ShowCompounds(SortedList compounds)
		{
			lvCompounds.BeginUpdate();
			// Each call replaces every row; rows follow the key order of the sorted list.
			lvCompounds.Items.Clear();
			foreach (IDbankCompound dbankCompound in compounds.Values)
			{
				ICompound compound = dbankCompound.Compound;
				// A compound without an ICompound shows its AspenAlias in the second column and
				// leaves the last two empty.
				ListViewItem item = compound == null
					? new ListViewItem(new string[] { dbankCompound.AspenName, dbankCompound.AspenAlias, "", "" })
					: new ListViewItem(new string[] { dbankCompound.AspenName, compound.Compound2Name, compound.Compound3Name, compound.Compound4Name });
				// btnRemove_Click reads the compound back from this Tag.
				item.Tag = dbankCompound;
				lvCompounds.Items.Add(item);
			}
			lvCompounds.EndUpdate();
		}

		/// <summary>
		/// The pane holds no Excel instance: nothing to release.
		/// </summary>
		public void ReleaseExcel()
		{
		}

		#endregion

		#region IFindCompoundLauncher Members

		public void CompoundsAdded(IList addedCompounds)
		{
			// The cast throws InvalidCastException if the list passed in is any IList other than
			// an ArrayList.
			if (NewCompoundsAdded != null)
				NewCompoundsAdded(this, (ArrayList)addedCompounds);
		}

		/// <summary>
		/// The launcher answers below keep databanks out of the find dialog: no list changes, no
		/// databanks tab, null collections, and setters that keep nothing.
		/// </summary>
		public bool CanModifyDatabankLists()
		{
			return false;
		}

		public bool CanShowDatabanksTab()
		{
			return false;
		}

		public void GetSelectedDatabanks(out IDatabankCollection selectedDbanks)
		{
			selectedDbanks = null;
		}

		public void SetSelectedDatabanks(IDatabankCollection selectedDbanks)
		{
		}

		public void GetAvailableDatabanks(out IDatabankCollection availableDbanks)
		{
			availableDbanks = null;
		}

		public void SetAvailableDatabanks(IDatabankCollection availableDbanks)
		{
		}

		public bool FilterEnabled()
		{
			return true;
		}

		public string GetInitialSearchString()
		{
			return "";
		}

		#endregion
	}
}
