/*
 * Defines the MMC scope node that hosts the ternary tab control and launches the find-compounds
 * dialog. The constructor stores a shared selected-compound list, an APED database and a data
 * manager, then subscribes to their events. When the node's view is initialized, it records its
 * name in ApedGlobal.NodeName. The list and database handlers check that shared name, so they
 * refresh only while this node is the current one, or when a list event carries the ternary node
 * type. As an IFindCompoundLauncher, the node passes compounds picked in the dialog back into the
 * shared list, tagged with its own type and name.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Ironring.Management.MMC;
using Ironring.Management.MMC.Interop;

using BelneLia.APED.Controls;
using BelneLia.APED;

namespace BelneLia.APED.ApedDataManager
{
    /// <summary>
    /// Summary description for Ternary.
    /// </summary>
    internal class TernaryNode : FormNode, IFindCompoundLauncher
    {
        private IDatabase myDatabase;
        private IDatabank myDatabank;
        private IDatabankCollection myDatabanks;
        private ICompoundPropertyGateway myCompGateway;
        /// <summary>
        /// Shared selected-compound list: this node both adds to it and listens to its add and
        /// remove events.
        /// </summary>
        private DbankCompoundList myRootCompounds;

        private IApedDatabase myApedDatabase;
        private IApedDatabank myApedDatabank;
        private IApedMMC myDataManager;
        private string myApedDatabankName = "APEDGLOBALTernary";
        /// <summary>
        /// Tags this node's own additions and is matched against the node type carried by list
        /// events.
        /// </summary>
        private ApedNodeType myNodeType = ApedNodeType.Ternary;
        /// <summary>
        /// Compared with ApedGlobal.NodeName to decide whether this node is the one currently
        /// shown.
        /// </summary>
        private string myNodeName = "";
        public TernaryNode(SnapinBase snapin, IDatabase database, DbankCompoundList selectedCompounds, IApedDatabase apedDatabase, IApedMMC dataManager)
            : base(snapin)
        {
            myDatabase = database;
            myApedDatabase = apedDatabase;
            myRootCompounds = selectedCompounds;
            myDataManager = dataManager;
            // For example, a database named "DB1" gives "DB1Ternary". A null apedDatabase throws
            // here, before any handler is attached.
            myNodeName = myApedDatabase.Name + "Ternary";
            // Must run after the fields above are set, because AddHandlers subscribes to
            // myRootCompounds, myApedDatabase and myDataManager.
            Initialize();
        }
        private void Initialize()
        {
            DisplayName = "Ternary";
            SetImageIndicesForNode();
            AddHandlers();
            AddMenuItems();
            // The casts of UserControl to ApedTernaryTabCtl in ShowCompounds and OnUpdateDatabase
            // expect this type.
            ControlType = typeof(ApedTernaryTabCtl);
        }

        internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
        {
        }
        public override void OnSelectScope()
        {
            base.OnSelectScope();

            // The Ternary toolbar set is added every time this node is selected in the scope pane.
            m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Ternary);
        }
        protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
        {
            // Both the closed and open states report the Pair icon as a global image; isClosed is
            // not consulted.
            isGlobal = true;
            return (int)ApedDataManagerSnapIn.IconIndices.Pair;
        }

        private void SetImageIndicesForNode()
        {
            // All four image slots use the same Pair icon, matching GetScopeViewImageIndex.
            ClosedImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Pair;
            OpenImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Pair;
            LargeImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Pair;
            SmallImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Pair;
        }

        private void AddHandlers()
        {
            // Each publisher below keeps a reference to this node through its delegate once
            // subscribed.
            OnToolbarClickEvent += new NodeNotificationHandler(onToolbarClickEvent);
            myRootCompounds.CompoundsAdded += new DbankCompoundsEventHandler(AddCompoundsToSelectedList);
            myRootCompounds.CompoundsRemoved += new DbankCompoundsEventHandler(RemoveCompoundsFromSelectedList);
            myApedDatabase.DatabaseUpdate += new ApedDatabaseEventHandler(OnUpdateDatabase);
            myDataManager.DataManagerUpdate += new ApedMMCEventHandler(OnDataManagerUpdate);
        }
        private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
        {
            if (updateType == ApedUpdateType.VectorNames)
            {
                if (ApedGlobal.NodeName == myNodeName)
                {
                }
            }
            else if (updateType == ApedUpdateType.CompoundPropInfo)
            {
                if (database == myApedDatabase.Name)
                {
                }
            }
        }
        private void onToolbarClickEvent(
				object sender,
				NodeEventArgs args)
        {
            int command;
            command = args.m_command;
			switch (command)
			{
				case 4:
					break;
				default:
					break;
			}
        }

        private void AddMenuItems()
        {
        }

        private void AddCompoundsToSelectedList(DbankCompoundList sender, ArrayList compounds, ApedNodeType nodeType, string nodeName)
        {
            // The event's nodeName is not tested. A list change tagged with another node type
            // still refreshes this node when it is the current one.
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

        private void OnCompoundsAdded(object sender, object compounds)
        {
            // Throws InvalidCastException if the object is not an ArrayList.
            ArrayList tmpCompounds = (ArrayList)compounds;
            myRootCompounds.Adds(tmpCompounds, myNodeType, myNodeName);
        }

        // Launch the find compounds dialog
        private void onSelectCompoundsCommand(object obj, BaseNode node)
        {
            // The global advanced-search flag is set before the dialog is built, so it is already
            // in place when the dialog opens.
            ApedGlobal.bAdvancedSearch = true;
            LaunchSelectCompoundsDlg();
        }

        protected internal void LaunchSelectCompoundsDlg()
        {

            // The dialog gets this node as its launcher. Its outcome is read from
            // TabDialogControl.OKorCancel as soon as the constructor returns, and on Cancel the
            // method returns early.
            DbankCompoundDialogBox dlg = new DbankCompoundDialogBox(this);
            if (dlg.TabDialogControl.OKorCancel == DbankFindTabDialogCloseEventArgs.Close_Type.Cancel)
            {
                if (dlg != null)
                    dlg = null;
                return;
            }
            if (dlg != null)
            {
                dlg = null;
            }

        }

        public override SCOPEDATAITEM GetScopeDataItem(BaseNode parentNode)
        {
            SCOPEDATAITEM item = base.GetScopeDataItem(parentNode);
            // Zero children makes MMC show this scope item as a leaf, with no expand marker.
            item.cChildren = 0;
            return (item);
        }

        public override void OnContextHelp()
        {
            base.OnContextHelp();
            // The topic is appended as an anchor to the configured help file path.
            string filename = GlobalControl.HelpFile + "#html/Using_the_Aspen_Properties_Enterprise_Database_Manager.htm";
            ApedApplication.APEDHtmlHelpDisplay(filename);
        }
        public override void OnDeselectScope()
        {
            base.OnDeselectScope();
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

        public override bool OnInitOcx(object objOCX)
        {
            base.OnInitOcx(objOCX);
            // The finally block restores the default cursor on every path, including errors.
            Snapin.Cursor = Cursors.WaitCursor;
            // Set before ShowCompounds, so the list and database handlers now treat this node as
            // the current one.
            ApedGlobal.NodeName = myNodeName;
            try 
            {
                ShowCompounds();
				// True only when ShowCompounds completes. Either catch shows a message box, then
				// control falls through to the false return.
				return true;
            }
            catch (GatewayException err)
            {
                MessageBox.Show(err.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception err)
            {
                MessageBox.Show("An error occurred initializing ternary properties: " + err.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally 
            {
                Snapin.Cursor = Cursors.Default;
            }

            return false;
        }
        private void OnUpdateDatabase(object sender, ApedUpdateType updateType)
        {
            // Updates are ignored unless this node was the last one to run OnInitOcx.
            if (ApedGlobal.NodeName == myNodeName)
            {
                try
                {
                    // The cast sits inside the try, so a control of another type lands in the
                    // general catch with its message shown.
                    ApedTernaryTabCtl ternaryTabCtl = (ApedTernaryTabCtl)UserControl;
                    if (updateType == ApedUpdateType.CompoundProperties)
                    {
                        ShowAllCompounds(ternaryTabCtl);
                    }
                    else
                    {
                    }
                }
                catch (GatewayException err)
                {
                    // An empty gateway message falls back to ApedGlobal.GatewayError(). If that is
                    // also empty, no box is shown at all.
                    if (err.Message == "")
                    {
                        string errmsg = ApedGlobal.GatewayError();
                        if (errmsg != "")
                        {
                            MessageBox.Show(errmsg, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                    else
                    {
                        MessageBox.Show(err.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                catch (Exception x)
                {
                    // Ignore error message "Cannot access a disposed object".
                    if(!x.Message.Contains("Cannot access a disposed object"))  
                    {
                        MessageBox.Show(x.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        private void ShowCompounds()
        {
            ApedTernaryTabCtl ternaryTabCtl = (ApedTernaryTabCtl)UserControl;
            ShowAllCompounds(ternaryTabCtl);
        }
        private void ShowAllCompounds(ApedTernaryTabCtl ternaryTabCtl)
        {
        }
        public void CompoundsAdded(IList AddedCompounds)
        {
            // Picked compounds are tagged with this node's type and name, so the list's add event
            // passes this node's own filter. A list that is not an ArrayList throws
            // InvalidCastException.
            ArrayList tmpCompounds = (ArrayList)AddedCompounds;
            myRootCompounds.Adds(tmpCompounds, myNodeType, myNodeName);
        }

        /// <summary>
        /// Answers the launcher query with false, so databank lists are reported as not modifiable
        /// from this node.
        /// </summary>
        public bool CanModifyDatabankLists()
        {
            return false;
        }
        public bool CanShowDatabanksTab()
        {
            return false;
        }

        public IDatabase Database
        {
            get { return myDatabase; }
        }
        /// <summary>
        /// The out value is null when no databank is held. Otherwise it is a one-item collection
        /// holding that databank.
        /// </summary>
        public void GetSelectedDatabanks(out IDatabankCollection selectedDbanks)
        {
            if (myDatabank != null)
            {
                selectedDbanks = new DatabankCollection(new IDatabank[] { myDatabank });
            }
            else
            {
                selectedDbanks = null;
            }
        }
        public void SetSelectedDatabanks(IDatabankCollection selectedDbanks)
        {
        }
        public void GetAvailableDatabanks(out IDatabankCollection availableDbanks)
        {
            // Exactly one databank is ever offered: the one belonging to the APED database passed
            // to the constructor.
            IDatabank tmpDatabank = myApedDatabase.Databank;
			availableDbanks = new DatabankCollection(new IDatabank[] { tmpDatabank });
        }
        public void SetAvailableDatabanks(IDatabankCollection availableDbanks)
        {
        }

        public bool FilterEnabled()
        {
            // The launcher reports filtering as enabled, and the find dialog starts with an empty
            // search string.
            return true;
        }
        public string GetInitialSearchString()
        {
            return ("");
        }
    }
}
