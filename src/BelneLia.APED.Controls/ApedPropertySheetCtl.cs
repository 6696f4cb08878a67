/*
 * Builds one grid per databank for one property kind and tracks edits to it in stages. RefreshAll
 * rebuilds every page from the stored values (myValues). Where the database already holds a
 * pending change for a cell, that change is shown instead. grid_CellValueChanged records a user
 * edit in myEdits, with the stored value as its old value. KeepEdits moves those edits into the
 * database's pending lists; it runs at the start of every RefreshAll and from
 * CheckAnyPendingChanges and SaveReactionChanges. SetDatabase must come before RefreshAll,
 * SetWorkingCompounds or ActivateAddCompounds, since RefreshAll reads the IApedDatabase.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The sheet of the values of one kind of properties (PURE, BINARY, PAIR or REACTION) for the
    /// working compounds: one page per databank (the gateway's, else the database's), one row per
    /// compound, ordered pair of compounds or reaction in which any of them takes part, one column per
    /// element of each property of the kind. A value edited in the sheet becomes a pending change
    /// of the database (AllChangedProperties, AllChangedReactions) when the edits are kept.
    /// </summary>
    public class ApedPropertySheetCtl : System.Windows.Forms.UserControl, IFindCompoundLauncher
    {
        #region Data Members
        /// <summary>
        /// Compared with IProperty.Kind to pick the property columns. "REACTION" and "PURE" also
        /// pick the rows and key columns; any other kind gets ordered compound pairs.
        /// </summary>
        private string myKind;
        private bool myReadOnly;
        private IDatabase myDatabase;
        private IApedDatabase myApedDatabase;
        private IDatabank myDatabank;
        private ICompoundPropertyGateway myGateway;
        private ArrayList myCompounds = new ArrayList();
        /// <summary>
        /// Stored values from the last RefreshAll, by change key. The old value of each edit is
        /// read from here.
        /// </summary>
        private Hashtable myValues = new Hashtable();
        /// <summary>
        /// Edits made since the last KeepEdits, by change key, so only the latest edit of a cell is
        /// held.
        /// </summary>
        private Hashtable myEdits = new Hashtable();
        /// <summary>
        /// True while RefreshAll fills the grids, so that filling raises no edits.
        /// </summary>
        private bool myLoading = false;
        private TabControl tabDatabanks;
        private Button btnAddCompounds;
        #endregion

        #region Constructors

        protected ApedPropertySheetCtl(string kind, bool readOnly)
        {
            myKind = kind;
            myReadOnly = readOnly;

            this.tabDatabanks = new TabControl();
            this.tabDatabanks.Name = "tabDatabanks";
            this.tabDatabanks.Dock = DockStyle.Fill;
            this.btnAddCompounds = new Button();
            this.btnAddCompounds.Name = "btnAddCompounds";
            this.btnAddCompounds.Text = "Add Compounds...";
            this.btnAddCompounds.Dock = DockStyle.Top;
            this.btnAddCompounds.Visible = false;
            this.btnAddCompounds.Click += new EventHandler(this.btnAddCompounds_Click);
            // The Top button is added last, so it is docked first and the tab control fills the
            // space left below it.
            this.Controls.Add(this.tabDatabanks);
            this.Controls.Add(this.btnAddCompounds);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with the compounds (an ArrayList of IDbankCompound) that the user added.
        /// </summary>
        public event ApedSelectedCompoundsCtlEventHandler NewCompoundsAdded;

        #endregion

        #region Properties

        public IDatabase Database
        {
            get { return myDatabase; }
        }

        public IDatabank Databank
        {
            get { return myDatabank; }
        }

        public ICompoundPropertyGateway CompoundPropertyGateway
        {
            get { return myGateway; }
        }

        #endregion

        #region Methods

        public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
        {
            myDatabase = database;
            myApedDatabase = apedDatabase;
        }

        public void SetDatabank(IDatabank databank)
        {
            myDatabank = databank;
        }

        /// <summary>
        /// The gateway whose databanks the sheet shows (without one: all of the database's).
        /// </summary>
        public void SetGateway(ICompoundPropertyGateway gateway)
        {
            myGateway = gateway;
        }

        /// <summary>
        /// Shows the values of the compounds (ICompound items).
        /// </summary>
        public void SetWorkingCompounds(ArrayList compounds)
        {
            // Copied so later changes to the caller's list do not change the rows.
            myCompounds = new ArrayList(compounds);
            // The button is hidden once there are compounds; an empty list leaves it as it was.
            if (myCompounds.Count > 0)
                btnAddCompounds.Visible = false;
            RefreshAll();
        }

        /// <summary>
        /// With no compounds to show, offers the user to add some (NewCompoundsAdded).
        /// </summary>
        public void ActivateAddCompounds()
        {
            myCompounds = new ArrayList();
            btnAddCompounds.Visible = true;
            RefreshAll();
        }

        /// <summary>
        /// Keeps the edits, then reads the values again.
        /// </summary>
        public void RefreshAll()
        {
            // Edits are kept first because the grids holding them are thrown away below.
            // Afterwards, the cells show the pending changes those edits became.
            KeepEdits();
            // The property list is reloaded when absent or when bProperties is set, as the
            // manager's SaveChanges does after writing.
            if (myApedDatabase.PropertiesAndParameters == null || myApedDatabase.bProperties)
                ApedUtils.GetAllProperties(myDatabase, myApedDatabase);
            ArrayList properties = new ArrayList();
            foreach (IProperty property in myApedDatabase.PropertiesAndParameters.Values)
            {
                if (property.Kind == myKind)
                    properties.Add(property);
            }

            CompoundPropertyGateway gateway = new CompoundPropertyGateway();
            // A fresh gateway over the given gateway's databanks, or over all of the database's;
            // each databank gets one page.
            gateway.Databanks = myGateway != null ? myGateway.Databanks : myApedDatabase.Databanks;
            // Filling cells raises CellValueChanged, and this flag keeps those events from being
            // taken as edits. The finally block clears it even if loading fails.
            myLoading = true;
            try
            {
                tabDatabanks.TabPages.Clear();
                myValues.Clear();
                foreach (IDatabank databank in gateway.Databanks)
                {
                    DataGridView grid = new DataGridView();
                    grid.Name = "grid" + databank.Name;
                    grid.Tag = databank;
                    grid.Dock = DockStyle.Fill;
                    grid.AllowUserToAddRows = false;
                    grid.AllowUserToDeleteRows = false;
                    grid.RowHeadersVisible = false;
                    grid.ReadOnly = myReadOnly;
                    grid.CellValueChanged += new DataGridViewCellEventHandler(this.grid_CellValueChanged);
                    TabPage page = new TabPage(databank.Name);
                    page.Name = "tab" + databank.Name;
                    page.Controls.Add(grid);
                    tabDatabanks.TabPages.Add(page);

                    // Key columns are Reaction and Equation for reactions, one Compound column for
                    // PURE, and two for any other kind. Their count is also the index where the
                    // property columns start.
                    string[] headers = myKind == "REACTION" ? new string[] { "Reaction", "Equation" } :
                        myKind == "PURE" ? new string[] { "Compound" } : new string[] { "Compound 1", "Compound 2" };
                    foreach (string header in headers)
                    {
                        DataGridViewColumn column = grid.Columns[grid.Columns.Add(header, header)];
                        column.ReadOnly = true;
                        column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                    }
                    foreach (IProperty property in properties)
                    {
                        for (int element = 1; element <= property.ElementCount; element++)
                        {
                            // One column per element. For example, property A with three elements
                            // and no unit gives A/1, A/2 and A/3, while Tc with one element and
                            // unit K gives Tc (K). The column name always carries the element
                            // number.
                            string header = property.Name + (property.ElementCount > 1 ? "/" + element : "") + (property.Unit != "" ? " (" + property.Unit + ")" : "");
                            // The tag pairs the property with its 1-based element, and Change uses
                            // it to map a cell back to what it holds.
                            grid.Columns[grid.Columns.Add(property.Name + "/" + element, header)].Tag = new object[] { property, element };
                        }
                    }

                    // Stored values of every databank go into the one table, which was cleared
                    // before the loop.
                    foreach (DictionaryEntry value in gateway.GetPropertyValues(databank, myKind, myCompounds))
                        myValues[value.Key] = value.Value;
                    ArrayList subjects = myKind == "REACTION" ? gateway.GetReactions(databank, myCompounds) : CompoundSets();
                    foreach (object subject in subjects)
                    {
                        DataGridViewRow row = grid.Rows[grid.Rows.Add()];
                        row.Tag = subject;
                        for (int column = 0; column < grid.Columns.Count; column++)
                        {
                            // Cells past the key columns hold property values. Key cells show the
                            // compound names in order, or, for a reaction, the items after its
                            // leading id, which Change reads as an int.
                            if (column >= headers.Length)
                            {
                                // A change with empty values only serves to compute the cell's
                                // key. A pending change for that key wins over the stored value,
                                // so kept edits survive a refresh.
                                ApedChangedProperty change = Change(grid, row.Index, column, "", "");
                                ApedChangedProperty pending = (ApedChangedProperty)Pending(change)[Key(change)];
                                row.Cells[column].Value = pending != null ? pending.NewValue : (string)myValues[Key(change)];
                            }
                            else if (subject is ICompound[])
                                row.Cells[column].Value = ((ICompound[])subject)[column].Compound1Name;
                            else
                                row.Cells[column].Value = ((object[])subject)[column + 1];
                        }
                    }
                }
            }
            finally
            {
                myLoading = false;
            }
        }

        /// <summary>
        /// The rows' compounds: each working compound (PURE), each ordered pair of them.
        /// </summary>
        private ArrayList CompoundSets()
        {
            // Example with working compounds A, B and C and a non-PURE kind: (A,B), (A,C), (B,A),
            // (B,C), (C,A), (C,B), so n compounds give n·(n−1) rows; PURE gives A, B, C. The
            // comparison is by reference, so a compound is never paired with itself.
            ArrayList sets = new ArrayList();
            foreach (ICompound first in myCompounds)
            {
                if (myKind == "PURE")
                    sets.Add(new ICompound[] { first });
                else
                {
                    foreach (ICompound second in myCompounds)
                    {
                        if (second != first)
                            sets.Add(new ICompound[] { first, second });
                    }
                }
            }
            return sets;
        }

        /// <summary>
        /// The change of the value in a cell of a property column.
        /// </summary>
        private ApedChangedProperty Change(DataGridView grid, int row, int column, string oldValue, string newValue)
        {
            // Only property columns carry the object[] tag; key columns have none, so this works
            // only for cells past the key columns.
            object[] element = (object[])grid.Columns[column].Tag;
            object subject = grid.Rows[row].Tag;
            // Compound rows give a property change. Reaction rows give an ApedChangedReaction,
            // built from the row's int id and the string shown under Reaction.
            if (subject is ICompound[])
                return new ApedChangedProperty((IProperty)element[0], (IDatabank)grid.Tag, (ICompound[])subject, (int)element[1], oldValue, newValue);
            object[] reaction = (object[])subject;
            return new ApedChangedReaction((IProperty)element[0], (IDatabank)grid.Tag, (int)reaction[0], (string)reaction[1], (int)element[1], oldValue, newValue);
        }

        private static string Key(ApedChangedProperty change)
        {
            // Reaction changes are keyed by ReactionKey and all others by Key. Pending picks the
            // matching list, so the two must agree.
            return change is ApedChangedReaction ? ((ApedChangedReaction)change).ReactionKey : change.Key;
        }

        private SortedList Pending(ApedChangedProperty change)
        {
            return change is ApedChangedReaction ? myApedDatabase.AllChangedReactions : myApedDatabase.AllChangedProperties;
        }

        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Skips events raised while RefreshAll fills the grids, and header-row events (row
            // index −1).
            if (myLoading || e.RowIndex < 0)
                return;
            DataGridView grid = (DataGridView)sender;
            // Key of the edited cell, from a change built only to compute it.
            string key = Key(Change(grid, e.RowIndex, e.ColumnIndex, "", ""));
            // The old value is the stored one, not the previous cell text, so a cell with no
            // stored value counts as empty.
            string oldValue = (string)myValues[key] ?? "";
            // A later edit of the same cell replaces the earlier one. The new text is trimmed, and
            // an empty cell becomes an empty string.
            myEdits[key] = Change(grid, e.RowIndex, e.ColumnIndex, oldValue, Convert.ToString(grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value).Trim());
            ApedGlobal.bEdit = true;
        }

        /// <summary>
        /// The edits become pending changes of the database; an edit back to the stored value
        /// drops its pending change.
        /// </summary>
        private void KeepEdits()
        {
            foreach (ApedChangedProperty change in myEdits.Values)
            {
                // Example: the stored value is 300, and the user types 310 and then 300. The last
                // edit has equal old and new values, so any pending change for the cell is dropped
                // rather than kept as a no-op.
                if (change.NewValue == change.OldValue)
                    Pending(change).Remove(Key(change));
                else
                    Pending(change)[Key(change)] = change;
            }
            // Cleared so the same edits are not applied again by the next call.
            myEdits.Clear();
        }

        /// <summary>
        /// Keeps the sheet's edits as pending changes (when the node is left).
        /// </summary>
        public void CheckAnyPendingChanges()
        {
            KeepEdits();
        }

        /// <summary>
        /// Keeps the reactions' edits as pending changes (when the node is left).
        /// </summary>
        public void SaveReactionChanges()
        {
            KeepEdits();
        }

        /// <summary>
        /// Ends an edit in progress in the sheet.
        /// </summary>
        public void ReleaseExcel()
        {
            // Each page holds only its grid. EndEdit commits the cell being edited, which raises
            // CellValueChanged, so the value reaches myEdits.
            foreach (TabPage page in tabDatabanks.TabPages)
                ((DataGridView)page.Controls[0]).EndEdit();
        }

        private void btnAddCompounds_Click(object sender, EventArgs e)
        {
            // This control is passed as the dialog's IFindCompoundLauncher. CompoundsAdded below
            // forwards the compounds it is given to NewCompoundsAdded.
            new DbankCompoundDialogBox(this);
        }

        #endregion

        #region IFindCompoundLauncher Members

        public void CompoundsAdded(IList addedCompounds)
        {
            // Handlers get a copy of the list, not the list itself.
            if (NewCompoundsAdded != null)
                NewCompoundsAdded(this, new ArrayList(addedCompounds));
        }

        public bool CanModifyDatabankLists()
        {
            // As launcher, the sheet lets the dialog neither change the databank lists nor show
            // its databanks tab.
            return false;
        }

        public bool CanShowDatabanksTab()
        {
            return false;
        }

        public void GetSelectedDatabanks(out IDatabankCollection selectedDbanks)
        {
            // The selected databanks are those the sheet shows; the available ones are all of the
            // database's.
            selectedDbanks = myGateway != null ? myGateway.Databanks : myApedDatabase.Databanks;
        }

        public void SetSelectedDatabanks(IDatabankCollection selectedDbanks)
        {
        }

        public void GetAvailableDatabanks(out IDatabankCollection availableDbanks)
        {
            availableDbanks = myApedDatabase.Databanks;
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
