/*
 * Hosts the pair-properties tab control as an MMC scope node and keeps it in step with a compound
 * list it shares with other nodes. The constructor stores its collaborators and subscribes to
 * events on the compound list, the database and the data manager. When MMC initializes the view
 * control, the node writes its name into ApedGlobal.NodeName and pushes its compounds into the
 * control. Later list, database and data-manager events reload the control, mostly only while that
 * global name still matches this node, and deselecting the node settles pending edits or releases
 * Excel. It also answers the compound search dialog's databank questions through
 * IFindCompoundLauncher.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Ironring.Management.MMC;

using BelneLia.APED.Controls;

namespace BelneLia.APED.ApedDataManager 
{
    internal class PairNode : Ironring.Management.MMC.FormNode, IFindCompoundLauncher
    {
        /// <summary>
        /// Passed to the tab control and to ApedUtils.GetAllDatabanks; OnDataManagerUpdate replaces
        /// it with myApedDatabase.Database when a DBClose arrives for this database's name.
        /// </summary>
        private IDatabase                           myDatabase;
        /// <summary>
        /// GetSelectedDatabanks returns null while this field is null.
        /// </summary>
        private IDatabank                           myDatabank;
        private IDatabankCollection                 myDatabanks;
        private ICompoundPropertyGateway            myCompGateway;

        private string							    myApedDatabankName      = "APEDGLOBALPair";
        
        /// <summary>
        /// Type and name tag the compounds this node adds to the shared list, and the list-change
        /// handlers use them to decide whether to redraw.
        /// </summary>
        ApedNodeType                                myNodeType              = ApedNodeType.Pair;
        /// <summary>
        /// Set in the constructor to the database name plus "Pair", so a database named "Solvents"
        /// gives "SolventsPair"; compared against ApedGlobal.NodeName to tell whether this node is
        /// the active one.
        /// </summary>
        string                                      myNodeName              = "";

        /// <summary>
        /// Shared compound list; its add and remove events both lead to a full redisplay through
        /// ShowCompounds.
        /// </summary>
        private DbankCompoundList                   myRootCompounds;
        private IApedDatabase                       myApedDatabase;
        private IApedDatabank                       myApedDatabank;
        private IApedMMC                            myDataManager;

        public IDatabase Database
        {
            get { return myDatabase; }
        }

        /// <summary>
        /// All four collaborators must be assigned before Initialize runs, because AddHandlers
        /// subscribes to events on selectedCompounds, apedDatabase and dataManager and would throw
        /// on a null one.
        /// </summary>
        public PairNode(SnapinBase snapin, IDatabase database, 
            DbankCompoundList selectedCompounds, 
            IApedDatabase apedDatabase, 
            IApedMMC dataManager) : 
            base(snapin)
        {
            myDatabase              = database;
            myApedDatabase          = apedDatabase;
            myRootCompounds         = selectedCompounds;
            myDataManager           = dataManager;

            myNodeName              = myApedDatabase.Name + "Pair";
        
            Initialize();
        }

        /// <summary>
        /// Setting ControlType tells the base node which control to create for the result view;
        /// every later handler reaches that instance by casting UserControl.
        /// </summary>
        void Initialize()
        {
            this.DisplayName        = "Pair";
            SetImageIndicesForNode();
            AddHandlers();
            AddMenuItems();
            ControlType             = typeof(ApedPairTabCtl);
        }

        internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
        {
        }

        public override void OnSelectScope()
        {
            base.OnSelectScope();
            // Registers the Pair toolbar each time the node is selected in the scope pane.
            m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Pair);
        }

        protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
        {
			// Reports the Pair icon index as a global image index, the same value
			// SetImageIndicesForNode uses for every state.
			isGlobal = true;
			return (int)ApedDataManagerSnapIn.IconIndices.Pair;
		}

		private void SetImageIndicesForNode()
        {
            ClosedImageIndex    = (int)ApedDataManagerSnapIn.IconIndices.Pair;
            OpenImageIndex      = (int)ApedDataManagerSnapIn.IconIndices.Pair;
            LargeImageIndex     = (int)ApedDataManagerSnapIn.IconIndices.Pair;
            SmallImageIndex     = (int)ApedDataManagerSnapIn.IconIndices.Pair;
        }

		private void AddHandlers()
		{
            this.OnToolbarClickEvent                    += new NodeNotificationHandler(onToolbarClickEvent);
            // Adds and removes are handled the same way: the whole compound list is redisplayed
            // instead of applying only the changed compounds.
            myRootCompounds.CompoundsAdded              += new BelneLia.APED.Controls.DbankCompoundsEventHandler(AddCompoundsToSelectedList);
            myRootCompounds.CompoundsRemoved            += new BelneLia.APED.Controls.DbankCompoundsEventHandler(RemoveCompoundsFromSelectedList);
            myApedDatabase.DatabaseUpdate               += new ApedDatabaseEventHandler(OnUpdateDatabase);
            myDataManager.DataManagerUpdate             += new ApedMMCEventHandler(OnDataManagerUpdate);
		}

        private void onToolbarClickEvent(object sender, NodeEventArgs args)
        {
            // The arguments are cast to CommandArgs, so a notification carrying another
            // NodeEventArgs type throws InvalidCastException here; command 4 and every other value
            // currently leave the switch without action.
            int command = ((CommandArgs)args).m_command;
            
            switch (command)
            {
                case 4:
                {
                    break;
                }
            }
        }

        private void AddMenuItems()
        {
        }

        private void AddCompoundsToSelectedList(DbankCompoundList sender, System.Collections.ArrayList compounds,
            ApedNodeType nodeType, string nodeName)
        {
            // Redraws if the change came from any Pair node or if this node is the active one;
            // ShowCompounds does nothing while no control exists.
            if (nodeType == myNodeType || ApedGlobal.NodeName == myNodeName)
            {
                ShowCompounds();
            }
        }

        private void RemoveCompoundsFromSelectedList(DbankCompoundList sender, System.Collections.ArrayList compounds, 
            ApedNodeType nodeType, string nodeName)
        {
            if (nodeType == myNodeType || ApedGlobal.NodeName == myNodeName)
            {
                ShowCompounds();
            }
        }

        /// <summary>
        /// Handler for the control's NewCompoundsAdded event; the cast throws unless an ArrayList
        /// is passed, and adding to the shared list raises CompoundsAdded, which brings control
        /// back to AddCompoundsToSelectedList and a redraw.
        /// </summary>
        private void OnCompoundsAdded(object sender, object compounds)
        {
            //Call selectcompound in DataMgr
            System.Collections.ArrayList alCompounds = (System.Collections.ArrayList)compounds;          
            myRootCompounds.Adds(alCompounds, myNodeType, myNodeName);
        }

        private void onSelectCompoundsCommand(object obj, Ironring.Management.MMC.BaseNode node)
        {
            // The global advanced-search flag is set before the dialog opens.
            ApedGlobal.bAdvancedSearch = true;
            LaunchSelectCompoundsDlg();
        }

        protected internal void LaunchSelectCompoundsDlg()
        {
            // The dialog receives this node as its IFindCompoundLauncher host; the OK branch is
            // empty, so the dialog result changes nothing here.
            DbankCompoundDialogBox newDlg = new DbankCompoundDialogBox(this);
            if (newDlg.TabDialogControl.OKorCancel == DbankFindTabDialogCloseEventArgs.Close_Type.OK) // Only if OK.     
            {
            }
            if (newDlg != null) { newDlg = null; }
        }

        public override SCOPEDATAITEM GetScopeDataItem(BaseNode parentNode)
        {
            SCOPEDATAITEM newItem = base.GetScopeDataItem(parentNode);
            // A child count of zero means MMC shows no expand button for this node.
            newItem.cChildren = 0;
            return newItem;
        }

        public override void OnContextHelp()
        {
            base.OnContextHelp();
            // The topic anchor is appended to the shared help file path.
            string htmlHelp = GlobalControl.HelpFile + "#html/Properties_and_Parameters___Pair___View_Sheet.htm";
            ApedApplication.APEDHtmlHelpDisplay(htmlHelp); 
        }

        public override void OnDeselectScope()
        {
            base.OnDeselectScope();
            // Only the active Pair node tidies the control, so deselecting an inactive node leaves
            // the control alone.
            if (ApedGlobal.NodeName == myNodeName)
            {
                try
                {
                    ApedPairTabCtl pairTabCtl = (ApedPairTabCtl)UserControl;
                    if (pairTabCtl != null)
                    {
                        // In edit mode the global flag is cleared first and the control checks for
                        // pending changes; otherwise it releases its Excel session.
                        if (ApedGlobal.bEdit)
                        {
                            ApedGlobal.bEdit = false;
                            pairTabCtl.CheckAnyPendingChanges();
                        }
                        else
                        {
                            pairTabCtl.ReleaseExcel();
                        }

                        pairTabCtl.Refresh();
                    }
                }
                catch (GatewayException gatewayEx)
                {
                    // A gateway exception with an empty message falls back to
                    // ApedGlobal.GatewayError, and nothing is shown if that text is empty too.
                    if (gatewayEx.Message == "")
                    {
                        string strDBError = ApedGlobal.GatewayError();
                        if (strDBError != "")
                            MessageBox.Show(strDBError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                        MessageBox.Show(gatewayEx.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (Exception generalEx)
                {
                    // Exceptions whose message mentions a disposed object are swallowed without a
                    // message box, which covers a control already torn down.
                    if(!generalEx.Message.Contains("Cannot access a disposed object"))
                          MessageBox.Show(generalEx.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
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

        public override bool OnInitOcx(object objOCX) //objOCX is a pointer to the ActiveX Control
        {
            base.OnInitOcx(objOCX);

            // The wait cursor is put back to default in the finally block on every path, including
            // the early return true.
            Snapin.Cursor = Cursors.WaitCursor;
            // Claiming ApedGlobal.NodeName before ShowCompounds makes later event handlers treat
            // this node as active.
            ApedGlobal.NodeName = myNodeName;
	        
            try
            {
                ShowCompounds();
                // Returns true only when ShowCompounds completes; any exception shows a message
                // and ends in the false below.
                return true;
            }
            catch (GatewayException gatewayEx)
            {
                MessageBox.Show(gatewayEx.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception generalEx)
            {
                MessageBox.Show("An error occurred initializing pair properties: " + generalEx.Message, "APED",
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                Snapin.Cursor = Cursors.Default;
            }
            
			return false;
        }

        private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
        {
            // DBChanged reloads and refreshes the control when this node is active, DBOpen does
            // nothing, DBClose swaps in the database object for a matching name, and other update
            // types are ignored.
            switch (updateType)
            {
                case ApedUpdateType.DBChanged :
                {
                    if (ApedGlobal.NodeName == myNodeName)
                    {
                            try
                            {
                                ApedPairTabCtl pairTabCtl = (ApedPairTabCtl)UserControl;
                                if (pairTabCtl != null)
                                {
                                    ShowAllCompounds(pairTabCtl);
                                    pairTabCtl.RefreshAll();
                                }
                            }
                            catch (GatewayException gatewayEx)
                            {
                                if (gatewayEx.Message == "")
                                {
                                    string strDBError = ApedGlobal.GatewayError();
                                    if (strDBError != "")
                                        MessageBox.Show(strDBError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                                else
                                    MessageBox.Show(gatewayEx.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            catch (Exception generalEx)
                            {
                                if (!generalEx.Message.Contains("Cannot access a disposed object"))
                                    MessageBox.Show(generalEx.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                    }
                    break;
                }
                case ApedUpdateType.DBOpen :
                {
                    break;
                }
                case ApedUpdateType.DBClose :
                {
                    if (database == myApedDatabase.Name)
                        myDatabase = myApedDatabase.Database;
                    break;
                }
            }
        }

        /// <summary>
        /// Handles the database's own update event; only DataChanged causes a reload, and errors
        /// are reported the same way as in OnDeselectScope.
        /// </summary>
        private void OnUpdateDatabase(object sender, ApedUpdateType updateType)
        {
            if (ApedGlobal.NodeName == myNodeName)
            {
                try
                {
                    ApedPairTabCtl pairTabCtl = (ApedPairTabCtl)UserControl;
                    if (pairTabCtl != null)
                    {
                        if (updateType == ApedUpdateType.DataChanged)      
                        {
                            ShowAllCompounds(pairTabCtl);
                            pairTabCtl.RefreshAll();
                        }
                    }
                }
                catch (GatewayException gatewayEx)
                {
                    if (gatewayEx.Message == "")
                    {
                        string strDBError = ApedGlobal.GatewayError();
                        if (strDBError != "")
                            MessageBox.Show(strDBError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    else
                        MessageBox.Show(gatewayEx.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (Exception generalEx)
                {
                    if (!generalEx.Message.Contains("Cannot access a disposed object"))
                        MessageBox.Show(generalEx.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        private void ShowCompounds()
        {
            ApedPairTabCtl pairTabCtl = (ApedPairTabCtl)UserControl;
            if (pairTabCtl != null)
            {
                // Removing before adding keeps a single subscription even though ShowCompounds
                // runs many times, since removing a handler that is not attached has no effect.
                pairTabCtl.NewCompoundsAdded -= new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                pairTabCtl.NewCompoundsAdded += new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                // The database is handed to the control only while the control still has none, so
                // later calls keep its first database.
                if(pairTabCtl.Database == null)
                    pairTabCtl.SetDatabase(myDatabase, myApedDatabase);
                ShowAllCompounds(pairTabCtl);
                pairTabCtl.Refresh();
            }
        }

        /// <summary>
        /// The compounds are unwrapped from the shared list in list order, so three entries produce
        /// a three-item working list; an empty list switches the control to adding compounds
        /// instead.
        /// </summary>
        private void ShowAllCompounds(ApedPairTabCtl pairTabCtl)
        {
            // databanks are necessary for APED2SRK to get compound property data
            if (myApedDatabase.bDatabanks)
            {
                ApedUtils.GetAllDatabanks(myDatabase, myApedDatabase);
            }

            if (myRootCompounds.Count > 0)
            {
                System.Collections.ArrayList myCompounds = new System.Collections.ArrayList();
                foreach (IDbankCompound dbankCompound in myRootCompounds)
                {
                    myCompounds.Add(dbankCompound.Compound);
                }
                pairTabCtl.SetWorkingCompounds(myCompounds);
            }
            else
            {
                pairTabCtl.ActivateAddCompounds();
            }
        }

        /// <summary>
        /// Public form of OnCompoundsAdded with the same steps; the cast throws unless the list
        /// passed is an ArrayList.
        /// </summary>
        public void CompoundsAdded(System.Collections.IList AddedCompounds)
        {
            //Call selectcompound in DataMgr
            System.Collections.ArrayList alCompounds = (System.Collections.ArrayList)AddedCompounds;          
            myRootCompounds.Adds(alCompounds, myNodeType, myNodeName);
        }

        #region IFindCompoundLauncher Members

        /// <summary>
        /// The search dialog may not change databank lists, and the databanks tab stays hidden.
        /// </summary>
        public bool CanModifyDatabankLists()
        {
            return false;
        }

        public bool CanShowDatabanksTab() // If false, don't show  databanks tab
        {
            return false;
        }

        public void GetSelectedDatabanks(out IDatabankCollection selectedDbanks) // Get selected databanks from Host
        {
            // Gives the search one-element collection holding myDatabank, or null when no databank
            // is set.
            if (myDatabank != null)
                selectedDbanks = new DatabankCollection(new IDatabank[] { myDatabank });
            else
                selectedDbanks = null;
        }

        public void SetSelectedDatabanks(IDatabankCollection selectedDbanks) // Give databanks selected back to Host
        {
        }                                                                    // that need  to be  imported.

        /// <summary>
        /// Always offers a one-element collection built from myApedDatabase.Databank.
        /// </summary>
        public void GetAvailableDatabanks(out IDatabankCollection availableDbanks) // Get databanks to list in databanks tab
        {   // APED810 no need to filter pair databank since the sheet opens one bank per time
            IDatabank databank = myApedDatabase.Databank; // APED2SRK uses Import/Export
            availableDbanks = new DatabankCollection(new IDatabank[] { databank });
        }

        public void SetAvailableDatabanks(IDatabankCollection availableDbanks) // Set available databanks back to Host 
        {                                                                      // if they were changed during search
        }

        /// <summary>
        /// Filtering is enabled in the search dialog, and GetInitialSearchString starts the search
        /// field empty.
        /// </summary>
        public bool FilterEnabled()
        {
            return true;
        }

        public string GetInitialSearchString() // Return a string to specify the text that appears in search field
        {
            return "";
        }

        #endregion
    }
}
