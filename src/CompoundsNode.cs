/*
 * Runs a "Selected Compounds" scope node in an MMC snap-in for one database. The node holds the
 * chosen compounds in a DbankCompoundList and shows them two ways: as CompoundNode children and as
 * a grid in an ApedSelectedCompoundsTabCtl result pane. Compounds arrive from the find dialog
 * through the IFindCompoundLauncher members, from the tab control's add and remove events, and
 * from data manager broadcasts; each of these goes through myCompounds.Adds or Removes. The list's
 * bulk events then push the working set to the compound manager and rebuild the children.
 * ApedGlobal.NodeName is shared state naming the node whose pane is showing, and only a node whose
 * myNodeName matches redraws its grid. Child nodes are built only after the node has been expanded
 * once.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Ironring.Management.MMC;
using BelneLia.APED.Controls;
using Microsoft.Win32;
using MenuItem = Ironring.Management.MMC.MenuItem;


namespace BelneLia.APED.ApedDataManager
{
	internal class CompoundsNode : FormNode, IFindCompoundLauncher
	{
        /// <summary>
        /// The selected compounds; every add and remove path calls Adds or Removes on this list
        /// with myNodeType and myNodeName, and its events drive the child-node rebuild.
        /// </summary>
        private DbankCompoundList myCompounds = new DbankCompoundList();
        /// <summary>
        /// Passed with each Adds and Removes; updateChildNodes redraws the grid only when the node
        /// type carried by an event equals this value.
        /// </summary>
        private BelneLia.APED.Controls.ApedNodeType myNodeType = ApedNodeType.SelectedCompounds;
        /// <summary>
        /// Set to the database name followed directly by "Selected Compounds", with no space, so a
        /// database named "Lab" gives "LabSelected Compounds"; handlers compare it with
        /// ApedGlobal.NodeName to learn whether this pane is current.
        /// </summary>
        private System.String myNodeName = "";

        public DbankCompoundList SelectedCompounds { get { return myCompounds; } }
        public System.String NodeName { get { return myNodeName; } }
	
        /// <summary>
        /// Replaced, together with the compound manager and NAME identifier, when a databaseTable
        /// update arrives for this database.
        /// </summary>
        private IDatabase myDatabase = null;
        private IApedDatabase myApedDatabase = null;
        /// <summary>
        /// Copied from the database at construction; OnSelectScope reads DatabaseRole from the
        /// database itself rather than from this field.
        /// </summary>
        private int myServerRole = -1;
        private int myDatabaseRole = -1;

        private System.Collections.SortedList myApedDatabases = null;
        private IDatabank myDatabank = null;
        private IDatabankCollection myDatabanks = null;
        /// <summary>
        /// Compounds that already have a child node from the single-add path; NewCompound compares
        /// CompoundIndex against this list so the same compound never gets a second node.
        /// </summary>
        private DbankCompoundList myListCompounds = new DbankCompoundList();
        private BelneLia.APED.Controls.DbankCompoundDialogBox dlgSelectCompounds = null;
        private IApedMMC myDataManager = null;
        private ICompoundManager myCompoundManager = null;
        private IIdentifier myIdentifier = null;
        /// <summary>
        /// Databank name the three-argument constructor searches for; the matching entry's bShow
        /// decides whether NewCompound redraws the grid.
        /// </summary>
        private System.String myApedDatabankName = "APEDGLOBALCompounds";
        /// <summary>
        /// Set by the first OnExpand; until then updateChildNodes skips building child nodes.
        /// </summary>
        private bool mybExpand = false;
        private CompoundsNode myNode = null;
        /// <summary>
        /// True only when the data source string contains all of "pipe", "tsql" and "query".
        /// </summary>
        private bool mybLocalDB = false;
        private IApedDatabank myApedDatabank = null;
        private bool mybShow= false;
        /// <summary>
        /// Path under HKEY_CURRENT_USER that SetRepProp opens, together with the value name below.
        /// </summary>
        private const string CONFIG_FILE_REGKEY = "SOFTWARE\\BelneLia\\APED\\39.0";
        private const string CONFIG_FILE_REGVALUE = "Property";

		/// <summary>
		/// Reads ServerRole and Name from apedDatabase, so it must not be null. The compound
		/// manager and NAME identifier are fetched only when the database implements
		/// ISupportsCompounds; otherwise both stay null and SetWorkingCompounds returns at once.
		/// </summary>
		public CompoundsNode(SnapinBase snapin,IDatabase database, 
			IApedDatabase apedDatabase, System.Collections.SortedList apedDatabases, 
			BelneLia.APED.Controls.IApedMMC dataManager) : base(snapin)
		{
            myDatabase = database;
            myApedDatabase = apedDatabase;
            myServerRole = myApedDatabase.ServerRole;
            myDatabaseRole = myApedDatabase.DatabaseRole;
            myApedDatabases = apedDatabases;
            myDataManager = dataManager;
            if (myCompoundManager == null)
            {
                if (myDatabase is ISupportsCompounds)
                {
                    ISupportsCompounds supportscompounds = myDatabase as ISupportsCompounds;
                    myCompoundManager = supportscompounds.CompoundManager;
                    if (myIdentifier == null)
                        myCompoundManager.GetIdentifier("NAME",ref myIdentifier);
                }
            }

            if (myDatabase != null)
            {
                // All three substrings must be present; a DataSource containing only "pipe" and
                // "tsql" leaves the flag false.
                if (myDatabase.DataSource.Contains("pipe") && 
                    myDatabase.DataSource.Contains("tsql") && myDatabase.DataSource.Contains("query"))
                {
                    mybLocalDB = true;
                }
            }
            myNode = this;
            myNodeName = myApedDatabase.Name + "Selected Compounds";
            // Initialize subscribes to events on myCompounds, myApedDatabase and myDataManager, so
            // those fields must be assigned before this call.
            Initialize();
            SetCompoundsNodeResultPaneImages(snapin);
		}
		private void Initialize()
		{
			this.DisplayName = "Selected Compounds" ;
			SetImageIndicesForNode() ;
			AddHandlers() ;
			AddMenuItems() ;
            // ShowCompounds and OnDeselectScope cast UserControl to this type, so the pane must
            // host this control.
            this.ControlType = typeof(BelneLia.APED.Controls.ApedSelectedCompoundsTabCtl);
		}

		private void AddHandlers() 
		{
            base.OnToolbarClickEvent += new NodeNotificationHandler(this.onToolbarClickEvent);
            // The bulk added and removed events each rebuild the working set and the child nodes;
            // the single-item events below add one child at a time.
            myCompounds.CompoundsAdded += new DbankCompoundsEventHandler(this.AddCompoundsToSelectedList);
            myCompounds.CompoundsRemoved += new DbankCompoundsEventHandler(this.RemoveCompoundsFromSelectedList);
            myCompounds.DatabaseUpdated += new DatabaseUpdatedEventHandler(this.OnDatabaseUpdated);
            myApedDatabase.DatabaseUpdate += new ApedDatabaseEventHandler(this.OnUpdateDatabase);
            myCompounds.CompoundAdded += new DbankCompoundListEventHandler(this.AddCompoundToSelectedList);
            myCompounds.CompoundRemoved += new DbankCompoundListEventHandler(this.RemoveCompoundFromSelectedList);
            // Other nodes and dialogs reach this node by calling DataManager.Update, which arrives
            // here in OnDataManagerUpdate.
            myDataManager.DataManagerUpdate += new ApedMMCEventHandler(this.OnDataManagerUpdate);
		}
		/// <summary>
		/// "Find Compounds..." is always added. The other items are added only when
		/// GlobalControl.localDBServer or runAdmin is true when the node is built. OnSelectScope
		/// hides them by matching their exact Name text, so any change to these captions must be
		/// made there too.
		/// </summary>
		private void AddMenuItems() 
		{
            MenuCommandHandler mch = null;
            MenuItem aMenuItem = null;
            mch = new MenuCommandHandler(OnSelectCompounds);
            aMenuItem = new MenuItem("Find Compounds...", "Select compounds for viewing and editing", mch);
            this.AddTopMenuItem(aMenuItem);
            {
                if (GlobalControl.localDBServer || GlobalControl.runAdmin)
                {
                    mch = new MenuCommandHandler(OnManageCompoundsCommand);
                    aMenuItem = new MenuItem("&Create New Compounds...",
                        "Add or Clone Compounds in Database", mch);
                    this.AddTopMenuItem(aMenuItem);
                    // Add separator line, then new menu item
                    this.AddTopMenuItem(new MenuItem(null, null, null));
                    mch = new MenuCommandHandler(OnManageIdentifiersAndGlobalPropertiesCommand);
                    aMenuItem = new MenuItem("&Compound Identifiers and Global Properties...",
                        "Add, View, and Edit Compound Identifiers and Global Properties in Database",
                        mch);
                    this.AddTopMenuItem(aMenuItem);

                    // Add Task menu items
                    mch = new MenuCommandHandler(OnViewChangesCommand);
                    aMenuItem = new MenuItem("&View Pending Changes...", "View Changes to Database", mch);
                    this.AddTaskMenuItem(aMenuItem);
                    mch = new MenuCommandHandler(OnSubmitChangesCommand);
                    aMenuItem = new MenuItem("&Submit Pending Changes...", "Submit Changes to Database", mch);
                    this.AddTaskMenuItem(aMenuItem);
                }

            }
		}

        public override void OnContextHelp()
        {
            base.OnContextHelp();
            // The page anchor is appended to the help file path with "#", and the combined string
            // goes to the HTML help viewer.
            string Page = GlobalControl.HelpFile + "#html/Selected_Compounds___Compounds_Sheet.htm";
            ApedApplication.APEDHtmlHelpDisplay(Page);
        }

        /// <summary>
        /// Acts only when this node's pane is the current one: it releases Excel in the tab control
        /// and refreshes it. A GatewayException with an empty message is replaced by the text from
        /// ApedGlobal.GatewayError, and nothing is shown if that is also empty. Other errors are
        /// shown unless their message contains the disposed-object phrase.
        /// </summary>
        public override void OnDeselectScope()
        {
            base.OnDeselectScope();
            if (BelneLia.APED.Controls.ApedGlobal.NodeName == myNodeName)
            {
                try
                {
                    // A null UserControl passes through the cast and is skipped; a control of
                    // another type throws InvalidCastException, which the general catch reports.
                    ApedSelectedCompoundsTabCtl selectedcompoundtabctl = (ApedSelectedCompoundsTabCtl)this.UserControl;
                    if (selectedcompoundtabctl != null)
                    {
                        selectedcompoundtabctl.ReleaseExcel();
                        selectedcompoundtabctl.Refresh();
                    }
                }
                catch (GatewayException gex)
                {
                    if (gex.Message == "")
                    {
                        string errorMessage = BelneLia.APED.Controls.ApedGlobal.GatewayError();
                        if (errorMessage != "")
                        {
                            MessageBox.Show(errorMessage, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                        }
                    }
                    else
                        MessageBox.Show(gex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (Exception ex)
                {
                    // Errors whose message contains "Cannot access a disposed object" are dropped
                    // without a message box; any other error is shown.
                    if (!ex.Message.Contains("Cannot access a disposed object"))
                    { 
                        System.Windows.Forms.MessageBox.Show(ex.Message, "Aped",
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        public override void OnActivate(bool bActivate)
        {
            base.OnActivate(bActivate);
        }

        public override void OnClick()
        {
            base.OnClick();
        }

        public override void OnSelectResult()
        {
            base.OnSelectResult();
        }

        public override void OnViewChangeScope(BaseNode node)
        {
            base.OnViewChangeScope(node);
        }


		/// <summary>
		/// Sets mybExpand before calling updateChildNodes, because child nodes are built only when
		/// that flag is true. ApedNodeType.Unknown is passed instead of myNodeType, and the final
		/// grid-redraw step in updateChildNodes runs only for a type equal to myNodeType.
		/// </summary>
		public override void OnExpand()
		{
			base.OnExpand();

			this.Snapin.Cursor = Cursors.WaitCursor;
            mybExpand = true;
			try
            {
                updateChildNodes(ApedNodeType.Unknown);
			}
			catch (GatewayException ex)
			{
                MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				// When building the children fails, an ErrorNode is inserted under this node; the
				// finally block restores the cursor in every case.
				ErrorNode enode = new ErrorNode(this.Snapin);
				enode.Insert(this);
			}
			catch (Exception ex)
			{
				MessageBox.Show("An error occurred initializing the list of databases: " +
					ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				ErrorNode enode = new ErrorNode(this.Snapin);
				enode.Insert(this);
			}
			finally
			{
				this.Snapin.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Records this node in ApedGlobal.NodeName before filling the grid, so later broadcasts
		/// know this pane is displayed. Returns true only when ShowCompounds completes; after any
		/// error the message is shown and it returns false.
		/// </summary>
		public override bool OnInitOcx(object objOCX)
		{
			base.OnInitOcx(objOCX);

			this.Snapin.Cursor = Cursors.WaitCursor;

            BelneLia.APED.Controls.ApedGlobal.NodeName = myNodeName;
			try
			{
                    ShowCompounds();
                return true;
			}
			catch (GatewayException ex)
			{
                MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			catch (Exception ex)
			{
				MessageBox.Show("An error occurred initializing Compound Table: " +
					ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			finally
			{
				this.Snapin.Cursor = Cursors.Default;
			}
			return false;
		}

        /// <summary>
        /// Handles three broadcast kinds. expandTreeNode redraws the grid if this pane is current,
        /// whatever database is named. compoundView for this database first applies renames from
        /// ChangedCompounds and then appends new compounds. databaseTable for this database
        /// re-reads the database object, compound manager and NAME identifier. Any other kind, or a
        /// different database name, is ignored.
        /// </summary>
        private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
        {
            {
                if (updateType == ApedUpdateType.expandTreeNode)
                {
                    {
                        if (BelneLia.APED.Controls.ApedGlobal.NodeName == myNodeName)
                        {
                            try
                            {
                                ShowCompounds();
                            }
                            catch (GatewayException gex)
                            {
                                if (gex.Message == "")
                                {
                                    string errorMessage = BelneLia.APED.Controls.ApedGlobal.GatewayError();
                                    if (errorMessage != "")
                                    {
                                        MessageBox.Show(errorMessage, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                                    }
                                }
                                else
                                    MessageBox.Show(gex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            catch (Exception ex)
                            {
                                if (!ex.Message.Contains("Cannot access a disposed object"))
                                {
                                    System.Windows.Forms.MessageBox.Show(ex.Message, "Aped",
                                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                            }

                        }
                    }
                }
                else if (updateType == ApedUpdateType.compoundView &&
                    database == myApedDatabase.Name)
                {
                    // Stays null unless the data manager has a changed-compound list and at least
                    // one rename matched a selected compound.
                    System.Collections.ArrayList changedCompoundList = null;
                    if (BelneLia.APED.Controls.ApedGlobal.DataManager.ChangedCompounds != null) 
                    {
                        GetChangedCompoundList(out changedCompoundList);
                    }
                    if (changedCompoundList != null && changedCompoundList.Count > 0)
                    {
                        try
                        {
                            // The list is cleared and the whole renamed selection is re-added, so
                            // it comes back in the new name order.
                            myCompounds.Clear();
                            myCompounds.Adds(changedCompoundList, myNodeType, myNodeName);
                        }
                        catch (GatewayException gex)
                        {
                            if (gex.Message == "")
                            {
                                string errorMessage = BelneLia.APED.Controls.ApedGlobal.GatewayError();
                                if (errorMessage != "")
                                {
                                    MessageBox.Show(errorMessage, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                                }
                            }
                            else
                                MessageBox.Show(gex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        catch (Exception ex)
                        {
                            if (!ex.Message.Contains("Cannot access a disposed object"))
                            {
                                System.Windows.Forms.MessageBox.Show(ex.Message, "Aped",
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                        }
                    }
                    System.Collections.ArrayList addedCompoundList = null;
                    // GetNewCompoundList resets bNewCompounds, so each pending batch is appended
                    // only once.
                    if (myApedDatabase.bNewCompounds)
                    {
                        GetNewCompoundList(out addedCompoundList);
                    }
                    if (addedCompoundList != null && addedCompoundList.Count > 0)
                    {
                        try
                        {
                            myCompounds.Adds(addedCompoundList, myNodeType, myNodeName);
                        }
                        catch (GatewayException gex)
                        {
                            if (gex.Message == "")
                            {
                                string errorMessage = BelneLia.APED.Controls.ApedGlobal.GatewayError();
                                if (errorMessage != "")
                                {
                                    MessageBox.Show(errorMessage, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                                }
                            }
                            else
                                MessageBox.Show(gex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        catch (Exception ex)
                        {
                            if (!ex.Message.Contains("Cannot access a disposed object"))
                            {
                                System.Windows.Forms.MessageBox.Show(ex.Message, "Aped",
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                        }
                    }
                }
                else if (updateType == ApedUpdateType.databaseTable)
                {
                    if (database == myApedDatabase.Name)
                    {
                        // Re-reads the database object from myApedDatabase, so later compound
                        // lookups go through the replaced table.
                        myDatabase = myApedDatabase.Database;
                        if (myDatabase is ISupportsCompounds)
                        {                            
                            ISupportsCompounds supportscompounds =  
                                myDatabase as ISupportsCompounds;
                            myCompoundManager = supportscompounds.CompoundManager;
                            myCompoundManager.GetIdentifier("NAME", ref myIdentifier);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Indexes the current selection by AspenName in a SortedList. For each changed compound
        /// whose OldValue names a selected compound, it writes the new value to AspenName (NAME
        /// identifier) or to both AspenName and AspenAlias (ALIAS identifier), then re-keys the
        /// entry. Example: selection "A","B" and a NAME change from "B" to "C" yields [A, C]. The
        /// output is null when nothing matched. AspenName values must be unique, since
        /// SortedList.Add throws ArgumentException on a repeated key.
        /// </summary>
        private void GetChangedCompoundList(out System.Collections.ArrayList changedCompoundList)
        {
            changedCompoundList = null;
            if (myCompounds.Count > 0)
            {
                SortedList dbcList = new SortedList();
                foreach (IDbankCompound dbc in myCompounds)
                {
                    dbcList.Add(dbc.AspenName, dbc);
                }
                bool bChanged = false;
                SortedList changedCompounds = BelneLia.APED.Controls.ApedGlobal.DataManager.ChangedCompounds;
                foreach (IApedChangedCompound dbcc in changedCompounds.Values)
                {
                    // An entry with an empty OldValue has nothing to match against and is skipped.
                    if (dbcc.OldValue != "")
                    {
                        if (myCompounds.ContainsThisName(dbcc.OldValue))
                        {
                            IDbankCompound dbc = null;
                            myCompounds.GetCompound(dbcc.OldValue,out dbc);
                            if (dbc != null)
                            {
                                if (dbcc.Identifier.Name == "NAME")
                                {
                                    dbc.AspenName = dbcc.NewValue;
                                }
                                else if (dbcc.Identifier.Name == "ALIAS")
                                {
                                    dbc.AspenName = dbcc.NewValue;
                                    dbc.AspenAlias = dbcc.NewValue;
                                }
                            }
                            // Removing the old key and adding the new one keeps the list ordered
                            // by the current names.
                            dbcList.Remove(dbcc.OldValue);
                            dbcList.Add(dbc.AspenName, dbc);
                            if (!bChanged)
                                bChanged = true;

                        }

                    }
                }
                if (bChanged)
                {
                    changedCompoundList = new System.Collections.ArrayList();
                    foreach (IDbankCompound dbc in dbcList.Values)
                    {
                        changedCompoundList.Add(dbc);
                    }
                }
            }
        }
        /// <summary>
        /// Clears bNewCompounds first. It takes NewCompounds, and falls back to SelectedCompounds
        /// only when NewCompounds is null, not when it is empty. The output stays null when the
        /// chosen list has no entries; otherwise ApedSharedMethods converts it to DbankCompound
        /// objects.
        /// </summary>
        private void GetNewCompoundList(out System.Collections.ArrayList newCompoundList)
        {
            newCompoundList = null;
            myApedDatabase.bNewCompounds = false;
            if (myApedDatabase.NewCompounds != null)
            {
                SortedList newcList = myApedDatabase.NewCompounds;
                if (newcList.Count > 0)
                {
                    ApedSharedMethods.ConvertToDbankCompounds(newcList, out newCompoundList);
                }
            }
            else if (myApedDatabase.SelectedCompounds != null)
            {
                SortedList newcList = myApedDatabase.SelectedCompounds;
                if (newcList.Count > 0)
                {
                    ApedSharedMethods.ConvertToDbankCompounds(newcList, out newCompoundList);
                }
            }
        }
        /// <summary>
        /// Handles the list's DatabaseUpdated event. When bNewCompounds is set, it clears the flag
        /// and appends new compounds, choosing between NewCompounds and SelectedCompounds the same
        /// way as GetNewCompoundList.
        /// </summary>
        private void OnDatabaseUpdated(object sender, string databaseName)
        {
            if (myApedDatabase.bNewCompounds)
            {
                myApedDatabase.bNewCompounds = false;
                ArrayList newCompoundList = null;
                if (myApedDatabase.NewCompounds != null)
                {
                    SortedList newcList = myApedDatabase.NewCompounds;
                    if (newcList.Count > 0)
                    {
                        ApedSharedMethods.ConvertToDbankCompounds(newcList, out newCompoundList);
                    }
                }
                else if (myApedDatabase.SelectedCompounds != null)
                {
                    SortedList newcList = myApedDatabase.SelectedCompounds;
                    if (newcList.Count > 0)
                    {
                        ApedSharedMethods.ConvertToDbankCompounds(newcList, out newCompoundList);
                    }
                }
                if (newCompoundList != null)
                {
                    myCompounds.Adds(newCompoundList, myNodeType, myNodeName);
                }
            }
        }
        private void OnUpdateDatabase(object sender, ApedUpdateType updateType)
        {
            if (BelneLia.APED.Controls.ApedGlobal.NodeName == myNodeName)
            {
            }
        }
        /// <summary>
        /// Once the node has been expanded, it inserts one CompoundNode per selected compound in
        /// AspenName order and then appends any pending new compounds. The grid is redrawn
        /// afterwards only when nodeType equals myNodeType and this pane is current. Before the
        /// first expand, only the redraw step can run.
        /// </summary>
        private void updateChildNodes(BelneLia.APED.Controls.ApedNodeType nodeType)
        {
            if (mybExpand)
            {
                // A repeated AspenName throws here, outside the per-compound try, so the exception
                // reaches the caller; OnExpand shows it and inserts an ErrorNode.
                SortedList dbcList = new SortedList();
                foreach (IDbankCompound dbc in myCompounds)
                {
                    dbcList.Add(dbc.AspenName, dbc);
                }
                foreach (IDbankCompound dbc in dbcList.Values)
                {
                    try
                    {
                        // A failure building one child is ignored, so the remaining compounds
                        // still get their nodes.
                        UpdateCompoundNodes(dbc);
                    }
                    catch (Exception ex) { }
                }
                if (myApedDatabase.bNewCompounds)
                {
                    myApedDatabase.bNewCompounds = false;
                    ArrayList newCompoundList = null;
                    if (myApedDatabase.NewCompounds != null)
                    {
                        SortedList newcList = myApedDatabase.NewCompounds;
                        if (newcList.Count > 0)
                        {
                            ApedSharedMethods.ConvertToDbankCompounds(newcList, out newCompoundList);
                        }
                    }
                    else if (myApedDatabase.SelectedCompounds != null)
                    {
                        SortedList newcList = myApedDatabase.SelectedCompounds;
                        if (newcList.Count > 0)
                        {
                            ApedSharedMethods.ConvertToDbankCompounds(newcList, out newCompoundList);
                        }
                    }
                    if (newCompoundList != null)
                    {
                        myCompounds.Adds(newCompoundList, myNodeType, myNodeName);
                    }
                }
            }// if this node hasn't expanded no need to be notified of changes
            if (nodeType == myNodeType)
            {
                if (BelneLia.APED.Controls.ApedGlobal.NodeName == myNodeName)
                {
                    ShowCompounds();
                }
            }
        }
        /// <summary>
        /// Called with a child node; its compound is wrapped in a one-item list because Removes
        /// takes a list.
        /// </summary>
        protected internal void RemoveCompound(CompoundNode nodeToRemove)
        {
            ArrayList compounds = new ArrayList();
            compounds.Add(nodeToRemove.Compound);
            myCompounds.Removes(compounds, myNodeType, myNodeName);
        }

        /// <summary>
        /// Each call creates and inserts a new CompoundNode that shares this node's compound list
        /// and database objects, so a child can act on the same selection.
        /// </summary>
        private void UpdateCompoundNodes(IDbankCompound dbc)
        {
            CompoundNode compoundnode =
                new CompoundNode(this.Snapin, this,
                    dbc.AspenName, myDatabank, myCompounds, myDatabase, myApedDatabase, myApedDatabases, myDataManager);
            compoundnode.Insert(this);

        }
        /// <summary>
        /// Order matters: the working compounds are pushed to the compound manager first, then
        /// Remove(true) is called, then updateChildNodes rebuilds the children. The removed-list
        /// handler below runs the same three steps.
        /// </summary>
        private void AddCompoundsToSelectedList(DbankCompoundList sender, 
            System.Collections.ArrayList compounds, 
            ApedNodeType nodeType, string nodeName)
        {
            SetWorkingCompounds();
            this.Remove(true);
            updateChildNodes(nodeType);
        }

        private void RemoveCompoundsFromSelectedList(DbankCompoundList sender, 
            System.Collections.ArrayList compounds, 
            ApedNodeType nodeType, string nodeName)
        {
            SetWorkingCompounds();
            this.Remove(true);
            updateChildNodes(nodeType);
        }

        /// <summary>
        /// Loads all property values first when bPropertyValues is set. It copies the database's
        /// bMW and bTB into ApedGlobal, marks an advanced data-manager search, and opens the find
        /// dialog. When the dialog returns it clears all four flags and broadcasts expandTreeNode
        /// so the current pane redraws. When GlobalControl.LocalDB is 6, bReport is set and the
        /// registry value is read before the dialog, and bReport is cleared after it.
        /// </summary>
        private void OnSelectCompounds(object obj, BaseNode node)
        {
            if (myApedDatabase.bPropertyValues)
            {
                ApedUtils.GetAllPropertyValues(myDatabase, myApedDatabase);
            }
            ApedGlobal.bAdvancedSearch = true;
            ApedGlobal.bDataManager = true;
            if (myApedDatabase.bMW)
            {
                ApedGlobal.bMW = true;
            }
            else
            {
                ApedGlobal.bMW = false;
            }
            if (myApedDatabase.bTB)
            {
                ApedGlobal.bTB = true;
            }
            else
            {
                ApedGlobal.bTB = false;
            }
            if (GlobalControl.LocalDB == 6)
            {
                GlobalControl.bReport = true;
                SetRepProp();
            }
            LaunchSelectCompoundsDlg();
            if (GlobalControl.LocalDB == 6)
            {
                GlobalControl.bReport = false;
            }
            ApedGlobal.bAdvancedSearch = false;
            ApedGlobal.bDataManager = false;
            ApedGlobal.bMW = false;
            ApedGlobal.bTB = false;
            // The database name is empty; the expandTreeNode branch of OnDataManagerUpdate ignores
            // the name and checks only ApedGlobal.NodeName.
            ApedGlobal.DataManager.Update(ApedUpdateType.expandTreeNode, "");

        }

        /// <summary>
        /// Copies the registry value into GlobalControl.reProp as a string, or stores an empty
        /// string when the value is missing. A missing key leaves reProp unchanged, exceptions are
        /// swallowed, and the key is closed in finally.
        /// </summary>
        private static void SetRepProp()
        {
            RegistryKey rk = null;
            try
            {

                rk = Registry.CurrentUser.OpenSubKey(CONFIG_FILE_REGKEY);
                if (rk != null)
                {
                    object value = rk.GetValue(CONFIG_FILE_REGVALUE);
                    if (value != null)
                    {
                        GlobalControl.reProp = Convert.ToString(value);
                    }
                    else
                    {
                        GlobalControl.reProp = string.Empty;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }

        }

        private void OnManageCompoundsCommand(object obj, BaseNode node)
        {
               LaunchManageCompoundsWizard();
        }
        private void OnManageIdentifiersAndGlobalPropertiesCommand(object obj, BaseNode node)
        {
            LaunchIdentifiersAndGlobalPropertiesManagerDlg();
            // After the modal form closes, an expandTreeNode broadcast redraws whichever Selected
            // Compounds pane is current.
            BelneLia.APED.Controls.ApedGlobal.DataManager.Update(ApedUpdateType.expandTreeNode, "");
        }
        private void OnViewChangesCommand(object obj, BaseNode node)
        {
            LaunchViewChangesForm();
        }
        private void OnSubmitChangesCommand(object obj, BaseNode node)
        {
            LaunchSubmitChangesForm();
        }
        /// <summary>
        /// Does nothing when the tab control is absent; an empty list empties the grid.
        /// Each call removes the two event handlers before adding them, so they stay attached once.
        /// </summary>
        private void ShowCompounds()
        {
            ApedSelectedCompoundsTabCtl selectedcompoundtabctl = 
                (ApedSelectedCompoundsTabCtl)this.UserControl;
            if (selectedcompoundtabctl != null)
            {
                selectedcompoundtabctl.CompoundsRemoved -=
                    new BelneLia.APED.Controls.ApedSelectedCompoundsCtlEventHandler(OnRemoveCompounds);
                selectedcompoundtabctl.CompoundsRemoved +=
                    new BelneLia.APED.Controls.ApedSelectedCompoundsCtlEventHandler(OnRemoveCompounds);
                selectedcompoundtabctl.NewCompoundsAdded -=
                    new BelneLia.APED.Controls.ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                selectedcompoundtabctl.NewCompoundsAdded +=
                    new BelneLia.APED.Controls.ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                // The database is handed to the control only the first time; later calls reuse it.
                if (selectedcompoundtabctl.Database == null)
                {
                    selectedcompoundtabctl.SetDatabase(myDatabase, myApedDatabase);
                }
                SortedList compoundList = new SortedList();
                if (myCompounds.Count > 0)
                {
                    foreach (IDbankCompound dbc in myCompounds)
                    {
                        try
                        {
                            // A second compound with the same AspenName throws and is skipped, so
                            // if two are named "X" only the first one enumerated appears in the
                            // grid.
                            compoundList.Add(dbc.AspenName, dbc);
                        }
                        catch { }

                    }
                }
                if (compoundList != null)
                {
                    selectedcompoundtabctl.ShowCompounds(compoundList);
                    selectedcompoundtabctl.Refresh();
                }
            }
        }

        /// <summary>
        /// The tab control passes a SortedList; its values, in key order, become the list passed to
        /// Removes. Any other argument type makes the cast throw.
        /// </summary>
        private void OnRemoveCompounds(object sender, object compounds)
        {
            SortedList removedList = (SortedList)compounds;
            ArrayList removedCompoundList = new System.Collections.ArrayList();
            for (int i = 0; i < removedList.Count; i++)
            {
                removedCompoundList.Add(removedList.GetByIndex(i));
            }
            myCompounds.Removes(removedCompoundList,myNodeType, myNodeName);
        }
        /// <summary>
        /// The tab control passes an ArrayList of added compounds, which goes straight to Adds.
        /// </summary>
        private void OnCompoundsAdded(object sender, object compounds)
        {
            System.Collections.ArrayList addedCompoundList =
                (System.Collections.ArrayList)compounds;
            myCompounds.Adds(addedCompoundList, myNodeType, myNodeName);
        }
        /// <summary>
        /// The dialog is built with this node as its IFindCompoundLauncher, so it can call the
        /// interface members at the end of this class. OKorCancel is read after construction, and
        /// both branches set the field back to null, so every call builds a new dialog.
        /// </summary>
        protected internal void LaunchSelectCompoundsDlg()
        {
            if (dlgSelectCompounds == null)
            {
                dlgSelectCompounds = new BelneLia.APED.Controls.DbankCompoundDialogBox(this);

                if (dlgSelectCompounds.TabDialogControl.OKorCancel ==
                    DbankFindTabDialogCloseEventArgs.Close_Type.Close)
                {
                    if (dlgSelectCompounds != null)
                    {
                        dlgSelectCompounds = null;
                    }
                    return;
                }
                else
                {
                    if (dlgSelectCompounds != null)
                    {
                        dlgSelectCompounds = null;
                    }
                }
            }
        }
        /// <summary>
        /// Returns at once when no NAME identifier was obtained. Each compound without a cached
        /// Compound is looked up by AspenName with the NAME identifier, or else by AspenAlias with
        /// the ALIAS identifier, and the result is cached on the entry. Entries with neither value,
        /// or whose lookup finds nothing, are left out. With an empty selection nothing is sent and
        /// ApedGlobal.bCompounds is not changed.
        /// </summary>
        private void SetWorkingCompounds()
        {
            if (myIdentifier == null)
                return;
            if (myCompounds.Count > 0)
            {
                System.Collections.ArrayList compoundobjectlist =
                    new System.Collections.ArrayList();
                foreach (IDbankCompound dbc in myCompounds)
                {
                    if (dbc.Compound == null)
                    {
                        IIdentifier identifier = null;
                        ICompound compoundobject = null;
                        if (!string.IsNullOrEmpty(dbc.AspenName))
                        {
                            myCompoundManager.GetIdentifier("NAME", ref identifier);
                            myCompoundManager.GetCompound(dbc.AspenName, 
                                identifier,
                                ref compoundobject);
                        }
                        else if (!string.IsNullOrEmpty(dbc.AspenAlias))
                        {
                            myCompoundManager.GetIdentifier("ALIAS", ref identifier);
                            myCompoundManager.GetCompound(dbc.AspenAlias,
                                identifier,
                                ref compoundobject);
                        }
                        if (identifier != null && compoundobject != null)
                        {
                            dbc.Compound = compoundobject;
                            compoundobjectlist.Add(compoundobject);
                        }
                    }
                    else
                        compoundobjectlist.Add(dbc.Compound);
                }
                myCompoundManager.SetWorkingCompounds(compoundobjectlist);
                ApedGlobal.bCompounds = true;
            }
        }
        /// <summary>
        /// Shows the wizard modally. If compounds changed, it re-fetches this database's entry from
        /// myApedDatabases by the database Alias, marks new compounds and broadcasts compoundView,
        /// so OnDataManagerUpdate appends them. If the database changed, it clears bSetup and
        /// broadcasts expandTreeNode. The wizard is disposed at the end.
        /// </summary>
        internal void LaunchManageCompoundsWizard()
        {
            ApedCompoundsWizardForm acwf = new ApedCompoundsWizardForm(myDatabase, myApedDatabases);
            acwf.FinishClicked += new BelneLia.APED.Controls.ApedClickEventHandler(OnFinishClicked);
            DialogResult drResult;
            drResult = acwf.ShowDialog();
            if (acwf.bCompoundsChanged)
            {
                myApedDatabase = (IApedDatabase)myApedDatabases[myDatabase.Alias];
                myApedDatabase.bNewCompounds = true;
                ApedGlobal.DataManager.Update(ApedUpdateType.compoundView, myApedDatabase.Name);
            }
            if (acwf.bDatabaseChanged)
            {
                myApedDatabase.bSetup = false;
                ApedGlobal.DataManager.Update(ApedUpdateType.expandTreeNode, myApedDatabase.Name);
            }
            acwf.Dispose();
        }
        private void OnFinishClicked(object sender, object changedPropertyList)
        {
        }
        internal void LaunchIdentifiersAndGlobalPropertiesManagerDlg()
        {
            ApedIdentifiersAndGlobalPropertiesManagerForm apedForm =
                new ApedIdentifiersAndGlobalPropertiesManagerForm();
            if (apedForm != null)
            {
                // The form's inner control receives the database before the form is shown modally.
                apedForm.apedIdentifiersAndGlobalPropertiesManagerCtl1.SetDatabase(myDatabase,
                    myApedDatabase);
            }
            DialogResult drResult = apedForm.ShowDialog();
            apedForm.Dispose();
        }
        /// <summary>
        /// Opens the view form when either the changed properties or the changed reactions contain
        /// entries; otherwise it only shows a message. LaunchSubmitChangesForm applies the same
        /// test before opening the submit form.
        /// </summary>
        internal void LaunchViewChangesForm()
        {

            if (myApedDatabase.AllChangedProperties != null && 
                myApedDatabase.AllChangedProperties.Count > 0)
            {
                ApedViewChangesForm viewChanges =
                    new ApedViewChangesForm(myDatabase, myApedDatabase);
                viewChanges.ShowDialog();
                viewChanges.Dispose();
            }
            else if (myApedDatabase.AllChangedReactions != null &&
                myApedDatabase.AllChangedReactions.Count > 0)
            {
                ApedViewChangesForm viewChanges =
                    new ApedViewChangesForm(myDatabase, myApedDatabase);
                viewChanges.ShowDialog();
                viewChanges.Dispose();
            }
            else
            {
                MessageBox.Show("Currently there are no pending changes", "Clear Changes");

            }
        }
        internal void LaunchSubmitChangesForm()
        {

            if (myApedDatabase.AllChangedProperties != null && 
                myApedDatabase.AllChangedProperties.Count > 0)
            {
                ApedSubmitForm submitChanges =
                    new ApedSubmitForm(myDatabase, myApedDatabase);
                submitChanges.ShowDialog();
                submitChanges.Dispose();
            }
            else if (myApedDatabase.AllChangedReactions != null &&
                myApedDatabase.AllChangedReactions.Count > 0)
            {
                ApedSubmitForm submitChanges =
                    new ApedSubmitForm(myDatabase, myApedDatabase);
                submitChanges.ShowDialog();
                submitChanges.Dispose();
            }
            else
            {
                MessageBox.Show("Currently there are no pending changes", "Clear Changes");
            }
        }
        /// <summary>
        /// Constructor without the database map or data manager. It takes the data manager from
        /// ApedGlobal, before Initialize subscribes to its event.
        /// </summary>
        public CompoundsNode(SnapinBase snapin, IDatabase database, IApedDatabase apedDatabase)
			: base(snapin)
		{
            myDatabase = database;
            myApedDatabase = apedDatabase;
            myServerRole = myApedDatabase.ServerRole;
            myDatabaseRole = myApedDatabase.DatabaseRole;
            // Only when Databanks is non-null does it look for the named databank and fetch the
            // compound manager. Otherwise myCompoundManager and myIdentifier stay null, and
            // SetWorkingCompounds does nothing.
            if (myApedDatabase.Databanks != null)
            {
                myDatabanks = myApedDatabase.Databanks;
                ArrayList apedDatabanks = myApedDatabase.ApedDatabanks;
                foreach (IApedDatabank apedDatabank in apedDatabanks)
                {
                    // The loop does not stop at a match, so if several databanks share the name,
                    // the last one is kept.
                    if (apedDatabank.Name == myApedDatabankName)
                    {
                        myApedDatabank = apedDatabank;
                    }
                }
                if (myCompoundManager == null)
                {
                    if (myDatabase is ISupportsCompounds)
                    {
                        ISupportsCompounds supportscompounds = myDatabase as ISupportsCompounds;
                        myCompoundManager = supportscompounds.CompoundManager;
                        if (myIdentifier == null)
                            myCompoundManager.GetIdentifier("NAME", ref myIdentifier);
                    }
                }
            }
            myDataManager = ApedGlobal.DataManager;
            myNode = this;
            myNodeName = myApedDatabase.Name + "Selected Compounds";


            Initialize();
            SetCompoundsNodeResultPaneImages(snapin);
		}

		internal static void  InitToolBar(ApedDataManagerSnapIn mySnapin)
		{
		}
		private void onToolbarClickEvent(object sender, NodeEventArgs args)
		{
			// Only the AddDBankComps16 command, which opens the find dialog, is handled.
			int command = ((CommandArgs)args).m_command;
			switch (command)
			{
				case (int)ApedDataManagerSnapIn.BitmapIndices.AddDBankComps16:
                    {
                        // Sets only the advanced-search flag around the dialog; unlike the menu
                        // command, it changes no other flags and sends no broadcast afterwards.
                        BelneLia.APED.Controls.ApedGlobal.bAdvancedSearch = true;
                        LaunchSelectCompoundsDlg();
                        BelneLia.APED.Controls.ApedGlobal.bAdvancedSearch = false;
                    }
					break;
				default:
					break;
			}
		}

        /// <summary>
        /// Registers the Compounds toolbar each time the node is selected. When the database role
        /// is anything other than 1, it hides the four admin items by matching their Name text; if
        /// they were never added, nothing matches.
        /// </summary>
        public override void OnSelectScope()
        {
            base.OnSelectScope();
            Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Compounds);
            if (myApedDatabase.DatabaseRole != 1)
            {
                ArrayList menuitems = myNode.m_MenuItems;
                if (menuitems != null)
                {
                    foreach (MenuItem item in menuitems)
                    {
                        if (item.Name == "&Create New Compounds..." ||
                            item.Name == "&View Pending Changes..." ||
                            item.Name == "&Submit Pending Changes...")
                        {
                            item.Visible = false;
                        }
                        if (item.Name == "&Compound Identifiers and Global Properties...")
                        {
                            item.Visible = false;
                        } 
                    }
                }

            }
        }

        /// <summary>
        /// Returns the Database icon whether the node is open or closed, with isGlobal set to true.
        /// </summary>
        protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
        {
            isGlobal = true;
            return (int)ApedDataManagerSnapIn.IconIndices.Database;
        }

        private void SetCompoundsNodeResultPaneImages(SnapinBase snapin)
        {
            // The result pane uses the snap-in's image list.
            ResultPaneImages = snapin.Images;
        }

        private void SetImageIndicesForNode()
        {
            ClosedImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Database;
            OpenImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Database;
            LargeImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Database;
            SmallImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Database;
        }
        private void OnAddDBSelectedCompounds(object obj, BaseNode node)
        {
            System.Windows.Forms.MessageBox.Show("This command not yet implemented");
        }
        /// <summary>
        /// Handles the single-add event. A child node is created only when NewCompound reports that
        /// no compound with this CompoundIndex is recorded yet; a failure creating the node is
        /// ignored.
        /// </summary>
        private void AddCompoundToSelectedList(DbankCompoundList sender,
            IDbankCompound dbc)
        {
            if (NewCompound(dbc))
            {
                try
                {
                    UpdateCompoundNodes(dbc);
                }
                catch (Exception ex) { }
            }
        }
        private void RemoveCompoundFromSelectedList(DbankCompoundList sender,
            IDbankCompound dbc)
        {
            ICompoundObject compoundobject = dbc.CompoundObjectOfId;
        }
        /// <summary>
        /// Reads the selected compounds from the dialog's find control and adds each one with Add,
        /// the single-item path, so dlgSelectCompounds must be non-null when this runs.
        /// </summary>
        private void dlgSelectCompounds_CompoundsAdded(object sender, BelneLia.APED.Controls.FindCompoundChangeEventArgs e)
        {
            System.Collections.IList selectedCompounds;
            dlgSelectCompounds.TabDialogControl.FindCompoundControl.GetSelectedCompounds(out selectedCompounds);
            if (selectedCompounds != null)
            {
                foreach (IDbankCompound dbc in selectedCompounds)
                {
                    myCompounds.Add(dbc);
                }
            }

        }
        /// <summary>
        /// Returns false if a compound with the same CompoundIndex already has a node. Otherwise
        /// records it and, unless a databank entry with bShow cleared is kept, redraws the tab
        /// control.
        /// </summary>
        private bool NewCompound(IDbankCompound dbc)
        {
            foreach (IDbankCompound dbc2 in myListCompounds)
            {
                // Duplicates are judged by the CompoundIndex of CompoundObjectOfId, so two entries
                // with different names but the same index count as one.
                if (dbc.CompoundObjectOfId.CompoundIndex ==
                    dbc2.CompoundObjectOfId.CompoundIndex)
                {
                    return false;
                }
            }
            myListCompounds.Add(dbc);
            // When no databank matched, as with the five-argument constructor, the grid is always
            // redrawn.
            if (myApedDatabank == null || myApedDatabank.bShow)
                ShowCompounds();
            return true;
        }
        #region IFindCompoundLauncher Members
        /// <summary>
        /// Called by the find dialog with its result. The list is cast to ArrayList, so any other
        /// IList type throws InvalidCastException.
        /// </summary>
        public void CompoundsAdded(System.Collections.IList AddedCompounds)
        {
            System.Collections.ArrayList addedCompoundList =
                (System.Collections.ArrayList)AddedCompounds;
            myCompounds.Adds(addedCompoundList, myNodeType, myNodeName);
        }
        /// <summary>
        /// Tells the find dialog that databank lists cannot be modified; CanShowDatabanksTab
        /// likewise keeps the databanks tab hidden.
        /// </summary>
        public bool CanModifyDatabankLists()
        {
            return false;
        }
        public bool CanShowDatabanksTab()
        {
            return false;
        }
        /// <summary>
        /// Gives a one-item collection holding myDatabank, or null when there is none;
        /// GetAvailableDatabanks answers the same way.
        /// </summary>
        public void GetSelectedDatabanks(out IDatabankCollection selectedDbanks)
        {
            if (myDatabank != null)
            {
                selectedDbanks = new DatabankCollection(new IDatabank[]{ myDatabank});
            }
            else
            {
                selectedDbanks = null;
            }
        }
        /// <summary>
        /// Ignores its argument; SetAvailableDatabanks does the same.
        /// </summary>
        public void SetSelectedDatabanks(IDatabankCollection selectedDbanks)
        {
        }
        public void GetAvailableDatabanks(out IDatabankCollection availableDbanks)
        {
            if (myDatabank != null)
            {
                availableDbanks = new DatabankCollection(new IDatabank[]{ myDatabank});
            }
            else
            {
                availableDbanks = null;
            }
        }
        public void SetAvailableDatabanks(IDatabankCollection availableDbanks)
        {
        }
        /// <summary>
        /// Enables filtering in the find dialog; GetInitialSearchString starts the search box
        /// empty.
        /// </summary>
        public bool FilterEnabled()
        {
            return true;
        }
        public string GetInitialSearchString()
        {
            return "";
        }
        /// <summary>
        /// Returns the current database object, which a databaseTable broadcast can replace.
        /// </summary>
        public IDatabase Database
        {
            get
            {
                return myDatabase;
            }
        }
        #endregion
	}


}
