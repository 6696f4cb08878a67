/*
 * Runs a console scope node that shows reaction data for one databank of an APED database, hosted
 * in an ApedReactionsDataTabCtl view. The constructor stores the databank, its database and the
 * shared compound lists, and Initialize then sets the icons, subscribes to compound-list, database
 * and data-manager events, and names the control type. When the view's control is created,
 * OnInitOcx writes this node's name into ApedGlobal.NodeName, and most handlers act only while
 * that global still equals this name, so only the node on screen refreshes or saves. Compounds in
 * the shared root list are copied into CompoundObject items for the control, and compounds added
 * from the control or the find dialog are written back into that list, whose events redraw the
 * view.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using BelneLia.APED.Controls;
using Ironring.Management.MMC;

namespace BelneLia.APED.ApedDataManager
{
	internal class ReactionsDataNode : FormNode, IFindCompoundLauncher
	{
        // fields
        private IDatabase myDatabase;
        private IDatabank myDatabank;
		private IDatabankCollection myDatabanks = null;
        /// <summary>
        /// Gateway restricted to a collection that holds only this node's databank.
        /// </summary>
        private ICompoundPropertyGateway myCompGateway;
        /// <summary>
        /// Shared compound list whose CompoundsAdded and CompoundsRemoved events redraw this node,
        /// and the list that added compounds are written back to.
        /// </summary>
        private DbankCompoundList myRootCompounds;
        private DbankCompoundList mySelectedCompounds;
        private IApedDatabase myApedDatabase;
        private IApedDatabank myApedDatabank;
        private IApedMMC myDataManager;
		private ApedNodeType myNodeType = ApedNodeType.ReactionsData;
	    /// <summary>
	    /// Key compared against ApedGlobal.NodeName to tell whether this node owns the active view,
	    /// for example "Lab" + "Main" + "Reactions" gives "LabMainReactions".
	    /// </summary>
	    private string myNodeName = "";

		// methods
        public ReactionsDataNode(SnapinBase snapin, IDatabank dbank, DbankCompoundList rootCompounds, 
            DbankCompoundList selectedCompounds, IApedDatabase apedDatabase, 
            IApedDatabank apedDatabank, IApedMMC dataManager)

            : base(snapin)
		{
            myDatabank = dbank;
            // Reads dbank.Database, so a null dbank throws here before any field that depends on
            // it is set.
            myDatabase = dbank.Database;
            myApedDatabase = apedDatabase;
            myApedDatabank = apedDatabank;
            // Including the databank name keeps the key distinct from the per-database
            // ReactionsNode key, which has no databank part.
            myNodeName = myApedDatabase.Name + myDatabank.Name + "Reactions";
            myDataManager = dataManager;
            myDatabanks = apedDatabase.Databanks;
		    myRootCompounds = rootCompounds;
	        mySelectedCompounds = selectedCompounds;
            myCompGateway = new CompoundPropertyGateway();
            myCompGateway.Databanks = new DatabankCollection(myDatabank);
            // Runs last because AddHandlers needs myRootCompounds, myApedDatabase and
            // myDataManager already assigned.
            Initialize();
		}
		
		private void Initialize()
		{
			// initialize image indices for scope item
			this.DisplayName = "Reactions";
			SetImageIndicesForNode();
			// handlers
			AddHandlers();
			// menu items
			AddMenuItems();

			// displayed view
            this.ControlType = typeof( ApedReactionsDataTabCtl );
		}

		internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
		{
		}

        public override void OnSelectScope()
        {
            base.OnSelectScope ();
		    // Registers the Reactions toolbar each time this node becomes the selected scope item.
		    m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Reactions);
        }

		protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
		{
			// The same Reactions icon is returned whether the item is open or closed.
			isGlobal = true;
			return (int)ApedDataManagerSnapIn.IconIndices.Reactions;
		}

		private void SetImageIndicesForNode()
		{
			this.ClosedImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Reactions;
			this.OpenImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Reactions;
			this.LargeImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Reactions;
			this.SmallImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Reactions;
		}

		private void AddHandlers( )
		{
			OnToolbarClickEvent += new NodeNotificationHandler(onToolbarClickEvent);

            myRootCompounds.CompoundsAdded += new DbankCompoundsEventHandler(AddCompoundsToSelectedList);
            myRootCompounds.CompoundsRemoved += new DbankCompoundsEventHandler(RemoveCompoundsFromSelectedList);
            myApedDatabase.DatabaseUpdate += new ApedDatabaseEventHandler(OnUpdateDatabase);
            myDataManager.DataManagerUpdate += new ApedMMCEventHandler(OnDataManagerUpdate);		
		}

		private void onToolbarClickEvent(object sender, NodeEventArgs args)
		{
			// The cast throws InvalidCastException if the arguments are not CommandArgs; the CUT
			// case takes no action.
			int nID = ((CommandArgs) args).m_command;
			switch ( nID ) 
			{
				case (int)NodeCommandID.CUT:
					break;
			}
		}

		// menu handlers
		private void AddMenuItems()
		{
		}

        private void AddCompoundsToSelectedList(DbankCompoundList sender, ArrayList compounds, ApedNodeType nodeType, string nodeName)
        {
            // Redraws when the change was tagged with this node's type, or when this node's view
            // is the active one, whichever node made the change.
            if (nodeType == myNodeType || ApedGlobal.NodeName == myNodeName)
            {
                ShowCompounds();
            }
        }

        private void RemoveCompoundsFromSelectedList(DbankCompoundList sender, ArrayList compounds, ApedNodeType nodeType, string nodeName)
        {
            if (nodeType == myNodeType || ApedGlobal.NodeName == myNodeName)
            {
                ShowCompounds();
            }
        }

        /// <summary>
        /// Fires when the tab control reports new compounds; tagging them with this node's type and
        /// name makes the root list's CompoundsAdded event pass the filter above and redraw.
        /// </summary>
        private void OnCompoundsAdded(object sender, object compounds)
        {
            ArrayList list = (ArrayList) compounds;
            myRootCompounds.Adds(list, myNodeType, myNodeName);
        }

		private void onSelectCompoundsCommand(object obj, BaseNode node)
		{
			// call the select compounds dialog box
			ApedGlobal.bAdvancedSearch = true;
			// ApedGlobal.bAdvancedSearch is global and stays true after the dialog closes.
			LaunchSelectCompoundsDlg();
		}

		protected internal void LaunchSelectCompoundsDlg()
		{
			// The dialog receives this node as its IFindCompoundLauncher, so it reads the databank
			// and filter settings below and returns picks through CompoundsAdded.
			DbankCompoundDialogBox dbds = new DbankCompoundDialogBox(this);
			if (dbds.TabDialogControl.OKorCancel == DbankFindTabDialogCloseEventArgs.Close_Type.Cancel) return;
		}

		public override SCOPEDATAITEM GetScopeDataItem(BaseNode parentNode)
		{
			SCOPEDATAITEM sdi = base.GetScopeDataItem (parentNode);
			// Reports no children, so the console shows no expand control for this item.
			sdi.cChildren = 0;
			return sdi;
		}

		public override void OnContextHelp()
		{
			base.OnContextHelp ();
			string strHtmlFileName = GlobalControl.HelpFile + "#html/Reactions__View_Sheet.htm";
			ApedApplication.APEDHtmlHelpDisplay(strHtmlFileName);
		}

        public override void OnDeselectScope()
        {
            // Pending reaction edits are saved only when this node owns the active view;
            // deselecting while another node's view is active saves nothing.
            if (ApedGlobal.NodeName == myNodeName)
            {
                ApedReactionsDataTabCtl ctl = (ApedReactionsDataTabCtl) this.UserControl;
                if (ctl != null)
                {
                    ctl.SaveReactionChanges();
                }
            }
        }

		public override void OnActivate(bool bActivate)
		{
			base.OnActivate(bActivate);
		}

		public override void OnClick()
		{
			base.OnClick ();
		}

		public override void OnSelectResult() 
		{ 
			base.OnSelectResult(); 
		}

		public override void OnViewChangeScope(BaseNode node)
		{
			base.OnViewChangeScope(node);
		}

		public override bool OnInitOcx(object objOCX)
		{
			base.OnInitOcx (objOCX);
			m_Snapin.Cursor = Cursors.WaitCursor;
			// Claiming the global name before ShowCompounds makes this node the one that later
			// update and deselect handlers act on.
			ApedGlobal.NodeName = myNodeName;
			try
			{
                ShowCompounds();
			    // The finally block still restores the default cursor on this successful return as
			    // well as after either catch.
			    return true;
			}
			catch (GatewayException exc)
			{
				MessageBox.Show(exc.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch (Exception exc)
			{
				MessageBox.Show("An error occurred initializing reactions data " + exc.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				m_Snapin.Cursor = Cursors.Default;
			}
			// Reached only after a caught exception, which tells the caller the control could not
			// be initialised.
			return false;
		}

        private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
        {
            // A commit reloads the control from the root list and refreshes every part of it, but
            // only while this node owns the view.
            if (updateType == ApedUpdateType.commit)
			{
                if (ApedGlobal.NodeName == myNodeName)
                {
                    try
                    {
                        ApedReactionsDataTabCtl ctl = (ApedReactionsDataTabCtl) this.UserControl;
                        if (ctl != null) 
                        {
                            ShowAllCompounds(ctl);
                            ctl.RefreshAll();
                        }
                    }
                    catch (GatewayException exc)
                    {
                        // With an empty exception message the text comes from
                        // ApedGlobal.GatewayError(), and nothing is shown if that is empty too.
                        if (exc.Message == "")
                        {
                            string gwException = ApedGlobal.GatewayError();
                            if (gwException !="")
                            {
                                MessageBox.Show(gwException, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                        else
                        {
                            MessageBox.Show(exc.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    catch (Exception exc)
                    {
                        // Exceptions whose message contains the disposed-object text are dropped
                        // quietly, which covers a view whose control has already been torn down.
                        if (!exc.Message.Contains("Cannot access a disposed object"))
                        {
                            MessageBox.Show(exc.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
            }
            else if (updateType == ApedUpdateType.reconnect)
            {
                // Only a reconnect of this node's database rebinds myDatabase, which the Database
                // property and any later SetDatabase call then use.
                if (database == myApedDatabase.Name)
                {
                    myDatabase = myApedDatabase.Database;
                }
            }
        }

        private void OnUpdateDatabase(object sender, ApedUpdateType updateType)
        {
            if (ApedGlobal.NodeName == myNodeName)
            {
                try
                {
                    ApedReactionsDataTabCtl ctl = (ApedReactionsDataTabCtl) UserControl;
                    if (ctl != null)
                    {
                        // Only create updates reload the view; other update types are ignored
                        // here.
                        if (updateType == ApedUpdateType.create)
                        {
                            ShowAllCompounds(ctl);
                            ctl.RefreshAll();
                        }
                    }
                }
                catch (GatewayException exc)
                {
                    if (exc.Message == "")
                    {
                        string gwException = ApedGlobal.GatewayError();
                        if (gwException !="")
                        {
                            MessageBox.Show(gwException, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        MessageBox.Show(exc.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                catch (Exception exc)
                {
                    if (!exc.Message.Contains("Cannot access a disposed object"))
                    {
                        MessageBox.Show(exc.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        private void ShowCompounds()
        {
            ApedReactionsDataTabCtl ctl = (ApedReactionsDataTabCtl) this.UserControl;
            if (ctl != null) 
            {
                // Removing before adding keeps exactly one subscription however often this runs,
                // since removing a handler that is not attached does nothing.
                ctl.NewCompoundsAdded -= new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                ctl.NewCompoundsAdded += new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                // The database is bound only once, on the first call with a fresh control; later
                // calls keep whatever the control already holds.
                if (ctl.Database == null)
                {
                    ctl.SetDatabase(myDatabase, myApedDatabase, myDatabank);
                }
                ShowAllCompounds(ctl);
                ctl.Refresh();
            }
        }

        private void ShowAllCompounds(ApedReactionsDataTabCtl reactionsDataTabCtl)
        {
            // With an empty root list the control is switched to adding compounds and
            // SetWorkingCompounds is not called, so its earlier working list stays.
            if (myRootCompounds.Count > 0)	
            {
                ArrayList list = new ArrayList();
                foreach (IDbankCompound c in myRootCompounds)
                {
                    // The second name slot is filled from the alias on the databank entry c rather
                    // than from the compound itself.
                    CompoundObject cmp = new CompoundObject(c.Compound.Id, c.Compound.Compound1Name, c.AspenAlias, c.Compound.Compound3Name, c.Compound.Compound4Name, c.Compound.Identifier, c.Compound.CompoundType, c.Compound.InteractionType, c.Compound.IsReverse);
                    list.Add(cmp);
                }
                reactionsDataTabCtl.SetWorkingCompounds(list);
            }
            else
            {
                reactionsDataTabCtl.ActivateAddCompounds();
            }
        }

        public void CompoundsAdded(IList AddedCompounds)
        {
            // The cast throws if the caller passes an IList that is not an ArrayList.
            ArrayList list = (ArrayList) AddedCompounds;
            myRootCompounds.Adds(list, myNodeType, myNodeName);
        }

		public bool CanModifyDatabankLists()
		{
			// The find dialog may not change databank lists or show a databanks tab for this node.
			return false;
		}

		public bool CanShowDatabanksTab()
		{
			return false;
		}

		public void GetSelectedDatabanks(out IDatabankCollection selectedDbanks)
		{
			// databank must be selected
			if (myDatabank != null)
			{
				// The dialog always searches only this node's own databank.
				selectedDbanks = new DatabankCollection(myDatabank);
			}
			else
			{
				selectedDbanks = null;		// for C++ callable
			}
		}

		public void SetSelectedDatabanks(IDatabankCollection selectedDbanks)
		{
		}

		public void GetAvailableDatabanks(out IDatabankCollection availableDbanks)
		{
			IDatabank dbank = myApedDatabase.Databank;
			// Offers only the database's single Databank as available, not the full myDatabanks
			// collection.
			availableDbanks = new DatabankCollection(dbank);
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

        public IDatabase Database { get { return myDatabase; } }
	}
}
