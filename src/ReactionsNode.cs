/*
 * Runs a console scope node that shows reactions across one APED database, hosted in an
 * ApedReactionsTabCtl view. It follows the same pattern as ReactionsDataNode: the constructor
 * stores the database, the shared compound list and the data manager, and Initialize sets icons,
 * subscribes to events and names the control type. OnInitOcx claims ApedGlobal.NodeName for this
 * node, and update and deselect handlers act only while that claim holds. Compounds from the
 * shared list are converted to CompoundObject items and pushed into the control, and compounds
 * added from the control or the find dialog go back into that list, whose events trigger a redraw.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using BelneLia.APED.Controls;
using Ironring.Management.MMC;

namespace BelneLia.APED.ApedDataManager
{
	internal class ReactionsNode : FormNode, IFindCompoundLauncher
	{
        // fields
        private IDatabase myDatabase;
        private IDatabank myDatabank;
		private IDatabankCollection myDatabanks = null;
        private ICompoundPropertyGateway myCompGateway;
        /// <summary>
        /// Receives the selectedCompounds argument; its add and remove events redraw this node, and
        /// added compounds are written back here.
        /// </summary>
        private DbankCompoundList myRootCompounds;
        private IApedDatabase myApedDatabase;
        private IApedDatabank myApedDatabank;
        private IApedMMC myDataManager;
		/// <summary>
		/// Node type Reactions is distinct from ReactionsData, so each node's list-change filter
		/// recognises only its own tagged changes.
		/// </summary>
		private ApedNodeType myNodeType = ApedNodeType.Reactions;
	    /// <summary>
	    /// Key compared with ApedGlobal.NodeName; for a database named "Lab" it is "LabReactions",
	    /// with no databank part.
	    /// </summary>
	    private string myNodeName = "";

		// methods
        public ReactionsNode(SnapinBase snapin, IDatabase database, DbankCompoundList selectedCompounds, 
            IApedDatabase apedDatabase, IApedMMC dataManager)

            : base(snapin)
		{
            myDatabase = database;
            myApedDatabase = apedDatabase;
		    myRootCompounds = selectedCompounds;
            myDataManager = dataManager;
            myNodeName = myApedDatabase.Name + "Reactions";
            // Runs last because AddHandlers subscribes to myRootCompounds, myApedDatabase and
            // myDataManager, which must already be set.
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
            this.ControlType = typeof( ApedReactionsTabCtl );
		}

		internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
		{
        }

        public override void OnSelectScope()
        {
            base.OnSelectScope ();
		    // Registers the same Reactions toolbar as the databank-level reactions node.
		    m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Reactions);
        }

		protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
		{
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
			// Throws InvalidCastException for arguments that are not CommandArgs; the CUT case
			// does nothing.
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
            // Redraws for changes tagged with this node type, or for any change while this node's
            // view is active.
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
        /// Tags compounds added in the control with this node, so the shared list's CompoundsAdded
        /// event passes the filter above and redraws.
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
			// Leaves ApedGlobal.bAdvancedSearch set to true for whatever reads it afterwards.
			LaunchSelectCompoundsDlg();
		}

		protected internal void LaunchSelectCompoundsDlg()
		{
			// Passes this node as the launcher; the dialog returns chosen compounds through
			// CompoundsAdded.
			DbankCompoundDialogBox dbds = new DbankCompoundDialogBox(this);
			if (dbds.TabDialogControl.OKorCancel == DbankFindTabDialogCloseEventArgs.Close_Type.Cancel) return;
		}

		public override SCOPEDATAITEM GetScopeDataItem(BaseNode parentNode)
		{
			SCOPEDATAITEM sdi = base.GetScopeDataItem (parentNode);
			// Zero children means the console shows no expand control for this item.
			sdi.cChildren = 0;
			return sdi;
		}

		public override void OnContextHelp()
		{
			base.OnContextHelp ();
			string strHtmlFileName = GlobalControl.HelpFile + "#html/Properties_and_Parameters__Reactions__Edit_Sheet.htm";
			ApedApplication.APEDHtmlHelpDisplay(strHtmlFileName);
		}

        public override void OnDeselectScope()
        {
            // Saves reaction edits only if this node's view is active when it is deselected.
            if (ApedGlobal.NodeName == myNodeName)
            {
                ApedReactionsTabCtl ctl = (ApedReactionsTabCtl) this.UserControl;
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
			// Claiming the global name first lets the update and deselect handlers recognise this
			// node as the active one.
			ApedGlobal.NodeName = myNodeName;
			try
			{
                ShowCompounds();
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
				// The cursor is reset on every path, including the successful return inside the
				// try.
				m_Snapin.Cursor = Cursors.Default;
			}
			// False tells the caller that loading the compounds failed and a warning was already
			// shown.
			return false;
		}

        private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
        {
            if (updateType == ApedUpdateType.commit)
			{
                if (ApedGlobal.NodeName == myNodeName)
                {
                    try
                    {
                        ApedReactionsTabCtl ctl = (ApedReactionsTabCtl) this.UserControl;
                        if (ctl != null) 
                        {
                            ShowAllCompounds(ctl);
                            ctl.RefreshAll();
                        }
                    }
                    catch (GatewayException exc)
                    {
                        // An empty message falls back to ApedGlobal.GatewayError(), shown only
                        // when it is not empty.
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
                        // Errors mentioning a disposed object are swallowed without a message box.
                        if (!exc.Message.Contains("Cannot access a disposed object"))
                        {
                            MessageBox.Show(exc.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
            }
            else if (updateType == ApedUpdateType.reconnect)
            {
                // Rebinds myDatabase only when the reconnected database is this node's, matched by
                // name.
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
                    ApedReactionsTabCtl ctl = (ApedReactionsTabCtl) UserControl;
                    if (ctl != null)
                    {
                        // Only a create update reloads and refreshes the view.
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
            ApedReactionsTabCtl ctl = (ApedReactionsTabCtl) this.UserControl;
            if (ctl != null) 
            {
                // Remove then add so repeated calls never stack duplicate handlers.
                ctl.NewCompoundsAdded -= new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                ctl.NewCompoundsAdded += new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                // Binds the control to the database only when it has none, so a control that is
                // already bound keeps its database.
                if (ctl.Database == null)
                {
                    ctl.SetDatabase(myDatabase, myApedDatabase);
                }
                ShowAllCompounds(ctl);
                ctl.Refresh();
            }
        }

        private void ShowAllCompounds(ApedReactionsTabCtl reactionsTabCtl)
        {
            ArrayList arrayList = new ArrayList();
            // When the database's bDatabanks flag is set, ApedUtils.GetAllDatabanks is called with
            // the database and its wrapper before the compounds are read.
            if (myApedDatabase.bDatabanks)
            {
                ApedUtils.GetAllDatabanks(myDatabase, myApedDatabase);
            }
            if (myRootCompounds.Count > 0)	
            {
                foreach (IDbankCompound c in myRootCompounds)
                {
                    // The alias for the second name slot comes from the databank entry c, and the
                    // other names come from its Compound.
                    CompoundObject cmp = new CompoundObject(c.Compound.Id, c.Compound.Compound1Name, c.AspenAlias, c.Compound.Compound3Name, c.Compound.Compound4Name, c.Compound.Identifier, c.Compound.CompoundType, c.Compound.InteractionType, c.Compound.IsReverse);
                    arrayList.Add(cmp);
                }
            }
            else
            {
                // Unlike the databank-level node, it also calls SetWorkingCompounds below with the
                // empty list, so the control's previous compounds are replaced.
                reactionsTabCtl.ActivateAddCompounds();
            }
            reactionsTabCtl.SetWorkingCompounds(arrayList);
        }

        public void CompoundsAdded(IList AddedCompounds)
        {
            // Throws if the IList passed in is not an ArrayList.
            ArrayList list = (ArrayList) AddedCompounds;
            myRootCompounds.Adds(list, myNodeType, myNodeName);
        }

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
			// databank must be selected
			if (myDatabank != null)
			{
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
			// Only the database's single Databank is offered as available to the find dialog.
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
