/*
 * Displays the pure-component data of one databank in a management-console scope node, using an
 * ApedPureDataTabCtl as the result view. The constructor subscribes to events from the shared root
 * compound list, the APED database and the data manager. Each handler redraws only when a change
 * is tagged for this node, or when this node's name is the one held in ApedGlobal.NodeName.
 * OnInitOcx records this node as current and calls ShowCompounds. ShowCompounds binds the control
 * to the database, the databank and a gateway limited to that databank, then loads the list's
 * compounds, or opens the add-compounds path if the list is empty. Compounds added in the control
 * or through the find dialog are written back into the shared list.
 */
namespace BelneLia.APED.ApedDataManager
{
    using System;
    using BelneLia.APED.Controls;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Ironring.Management.MMC;

    /// <summary>
    /// The node also acts as the launcher for the compound find dialog. It lets the dialog show and
    /// edit databank lists, limits the selection to this node's databank, and offers all of the
    /// APED database's databanks.
    /// </summary>
    internal class PureDataNode : FormNode, IFindCompoundLauncher
    {
        #region Data Member Declaration
        /// <summary>
        /// The database that owns myDatabank. The constructor reads it from the databank, so the
        /// control is always bound to the databank's own database.
        /// </summary>
        private IDatabase myDatabase;
        private IDatabank myDatabank;
        /// <summary>
        /// The databank collection offered to the find dialog as available, captured once from the
        /// APED database in the constructor.
        /// </summary>
        private IDatabankCollection myDatabanks;
        /// <summary>
        /// Compound list shared with other nodes. This node both listens to its add and remove
        /// events and writes new compounds into it.
        /// </summary>
        private DbankCompoundList myRootCompounds;
        private DbankCompoundList mySelectedCompounds;
        /// <summary>
        /// Gateway restricted to this node's databank. It is handed to the control only when the
        /// control has no gateway yet.
        /// </summary>
        private ICompoundPropertyGateway myCompGateway;
        private IApedDatabase myApedDatabase;
        private IApedDatabank myApedDatabank;
        private bool mybShow = false;
        private IApedMMC myDataManager;

        /// <summary>
        /// Type tag that this node attaches to list changes it makes. Incoming list events must
        /// carry this tag and myNodeName before they count as this node's own changes.
        /// </summary>
        private ApedNodeType myNodeType = ApedNodeType.NODE_PURE_DATATAB;
        /// <summary>
        /// Identity string built in the constructor and compared against ApedGlobal.NodeName. For
        /// example, APED database "Plant" with databank "Main" gives "PlantMainPure".
        /// </summary>
        private string myNodeName = "";
        #endregion

        #region Constructor
        /// <summary>
        /// The databank, APED database, root list and data manager are all dereferenced here or in
        /// AddHandlers, so none of them may be null.
        /// </summary>
        public PureDataNode(SnapinBase snapin, IDatabank databank,
                                               DbankCompoundList rootCompounds,
                                               DbankCompoundList selectedCompounds,
                                               IApedDatabase apedDatabase,
                                               IApedDatabank apedDatabank,
                                               IApedMMC dataManager) : base(snapin)
        {
            this.myDatabank = databank;
            this.myDatabase = myDatabank.Database;

            this.myApedDatabase  = apedDatabase;
            this.myApedDatabank = apedDatabank;

            // Joining the APED database name and the databank name keeps this node's name distinct
            // from the database-level pure node, which uses only the database name plus "Pure".
            this.myNodeName  = myApedDatabase.Name + myDatabank.Name + "Pure";
            this.myDataManager = dataManager;

            this.myDatabanks = myApedDatabase.Databanks;
            this.myRootCompounds = rootCompounds;
            this.mySelectedCompounds = selectedCompounds;
            this.myCompGateway = new CompoundPropertyGateway();
            // The gateway sees a one-element collection, so property lookups through it are
            // confined to this databank.
            this.myCompGateway.Databanks  =  new DatabankCollection(new IDatabank[] {myDatabank});
            // Initialize must run last because AddHandlers subscribes to fields assigned above.
            // Running it earlier would dereference nulls.
            Initialize();
        }

        private void Initialize()
        {
            this.DisplayName = "Pure";
            this.SetImageIndicesForNode();
            this.AddHandlers();
            this.AddMenuItems();
            // The base class creates the result control from this type. UserControl is later cast
            // to ApedPureDataTabCtl everywhere, so the two types must match.
            this.ControlType = typeof (ApedPureDataTabCtl);
        }

        #endregion

        #region MMC Initialization

        internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
        {

        }
        #endregion

        /// <summary>
        /// After the base selection handling, the snap-in is asked to show the toolbar registered
        /// under the PureData id.
        /// </summary>
        public override void OnSelectScope()
        {
            base.OnSelectScope();
            m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.PureData);
        }

        /// <summary>
        /// The same Pure icon is used whether the node is open or closed, and it is marked as a
        /// global image index.
        /// </summary>
        protected override int GetScopeViewImageIndex(bool isClosed,
                                                      out bool isGlobal)
        {
            isGlobal = true;
            return (int)ApedDataManagerSnapIn.IconIndices.Pure;
        }

        /// <summary>
        /// All four image slots use the Pure icon, so the node looks the same in every view state.
        /// </summary>
        private void SetImageIndicesForNode()
        {
            this.ClosedImageIndex =
                (int)ApedDataManagerSnapIn.IconIndices.Pure;
            this.OpenImageIndex =
                (int)ApedDataManagerSnapIn.IconIndices.Pure;
            this.LargeImageIndex =
                (int)ApedDataManagerSnapIn.IconIndices.Pure;
            this.SmallImageIndex =
                (int)ApedDataManagerSnapIn.IconIndices.Pure;
        }

        /// <summary>
        /// Called once from Initialize. These handlers fire even while the node is not displayed,
        /// which is why each one first checks whether the event concerns this node.
        /// </summary>
        private void AddHandlers()
        {
            this.OnToolbarClickEvent +=
                new NodeNotificationHandler(onToolbarClickEvent);

            this.myRootCompounds.CompoundsAdded +=
                new DbankCompoundsEventHandler(
                AddCompoundsToSelectedList);
            this.myRootCompounds.CompoundsRemoved +=
                new DbankCompoundsEventHandler(
                RemoveCompoundsFromSelectedList);

            this.myApedDatabase.DatabaseUpdate +=
                new ApedDatabaseEventHandler(OnUpdateDatabase);

            this.myDataManager.DataManagerUpdate +=
               new ApedMMCEventHandler(OnDataManagerUpdate);
        }

        #region Tool Bar Event Handlers

        private void onToolbarClickEvent(object sender,
                                         NodeEventArgs args)
        {
            int cmd = ((CommandArgs)args).m_command;
            switch (cmd)
            {
                case (int)ApedDataManagerSnapIn.BitmapIndices.AddDBankComps16:
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Context Menu Event Handlers

        private void AddMenuItems()
        {

        }

        #endregion

        #region Selected Compounds Event Handlers

        /// <summary>
        /// A list change counts as this node's own only when both the tag type and the name match.
        /// For example, a NODE_PURE_DATATAB change from another databank's node is ignored unless
        /// this node is the current one. The whole view is then rebuilt from the list, not patched
        /// with the added compounds.
        /// </summary>
        private void AddCompoundsToSelectedList(DbankCompoundList sender,
                                                ArrayList compounds,
                                                ApedNodeType nodeType,
                                                string nodeName)
        {
            if ((nodeType == this.myNodeType && nodeName == myNodeName) ||
                ApedGlobal.NodeName == myNodeName)
            {
                this.ShowCompounds();
            }
        }

        /// <summary>
        /// Uses the same matching rule as for additions. The removed compounds are not used
        /// directly, because ShowCompounds reloads everything left in the list.
        /// </summary>
        private void RemoveCompoundsFromSelectedList(DbankCompoundList sender,
                                                     ArrayList compounds,
                                                     ApedNodeType nodeType,
                                                     string nodeName)
        {
            if ((nodeType == this.myNodeType && nodeName == myNodeName) ||
                ApedGlobal.NodeName == myNodeName)
            {
                this.ShowCompounds();
            }
        }
        #endregion

        #region Other Event Handlers

        private bool DBContainCompound(IDbankCompound dbc,ArrayList dbankcompIDs)
        {
            string compoundIndex;
            foreach (int dbankcompIndex in dbankcompIDs)
            {
                compoundIndex = dbankcompIndex.ToString();
                if (compoundIndex == dbc.CompoundObjectOfId.CompoundIndex)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Handles the control's NewCompoundsAdded event. The payload must be an ArrayList, or the
        /// cast throws. The additions are tagged with this node's type and name, the same pair
        /// AddCompoundsToSelectedList tests.
        /// </summary>
        private void OnCompoundsAdded(object sender,
                                      object compounds)
        {
            ArrayList addcompounds = (ArrayList) compounds;
            this.myRootCompounds.Adds(addcompounds, myNodeType, myNodeName);
        }
        #endregion

        #region Child Nodes

        #endregion

        #region Select Compounds Context Menu Event Handlers

        private void onSelectCompoundsCommand(object obj,
                                              BaseNode node)
        {
            ApedGlobal.bAdvancedSearch = true;
            LaunchSelectCompoundsDlg();
        }

        protected internal void LaunchSelectCompoundsDlg()
        {
            DbankCompoundDialogBox myDbankCompoundDialogBox =
                   new DbankCompoundDialogBox(this);

            if (myDbankCompoundDialogBox.TabDialogControl.OKorCancel == DbankFindTabDialogCloseEventArgs.Close_Type.Cancel)
            {
                if (myDbankCompoundDialogBox != null)
                    myDbankCompoundDialogBox = null;
                return;
            }
            else
            {
                if (myDbankCompoundDialogBox != null)
                    myDbankCompoundDialogBox = null;            
            }
            
        }

        #endregion


        #region BaseNode Members

        /// <summary>
        /// The node reports no children, so the scope tree treats it as a leaf. Every other field
        /// keeps the value the base class filled in.
        /// </summary>
        public override SCOPEDATAITEM GetScopeDataItem(BaseNode parentNode)
        {
            // Always call BaseClass First
            SCOPEDATAITEM temp = base.GetScopeDataItem(parentNode);

            // Start with no expand arrow
            temp.cChildren = 0;

            return temp;
        }

        #endregion

        #region SecondaryWindowNode Members

        public override void OnContextHelp()
        {
            base.OnContextHelp();
            // The help topic is reached by appending an anchor path to the help file location.
            string helpfile = GlobalControl.HelpFile + "#html/Databanks___PureData___View_Sheet.htm";
            ApedApplication.APEDHtmlHelpDisplay(helpfile);
        }
        /// <summary>
        /// Acts only when this node is the current one. It releases the control's Excel resources
        /// and redraws. A GatewayException with an empty message falls back to
        /// ApedGlobal.GatewayError, and a warning is shown only if that text is non-empty. Other
        /// exceptions whose message mentions a disposed object are ignored; all remaining ones are
        /// shown as warnings. ApedGlobal.NodeName is left unchanged.
        /// </summary>
        public override void OnDeselectScope()
        {
            base.OnDeselectScope();
            if (ApedGlobal.NodeName == myNodeName) 
            {
                try 
                {
                    // A null UserControl passes the cast and is skipped by the check below. A
                    // control of another type would throw, and the general catch would handle it.
                    ApedPureDataTabCtl ctl = (ApedPureDataTabCtl)UserControl;
                    if (ctl != null)
                    {
                        ctl.ReleaseExcel();
                        ctl.Refresh();
                    }
                }
                catch (GatewayException ex)
                {
                    if (ex.Message == "")
                    {
                       string s = ApedGlobal.GatewayError();
                        if (s != "")
                        {
                            MessageBox.Show(
                                       s,
                                       "APED",
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Warning
                                       );
                        }
                    }
                    else
                    {
                        MessageBox.Show(
                                       ex.Message,
                                       "APED",
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Warning
                                       );
                    }
                }

                catch (Exception e)
                {
                    if (!e.Message.Contains("Cannot access a disposed object"))
                    {
                        MessageBox.Show(e.Message, "Aped",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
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
            return;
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
        /// Records this node as current before loading, so the list and database handlers recognise
        /// it from then on. The wait cursor is reset in finally on both success and failure. The
        /// method returns true only when ShowCompounds finishes, and any caught error ends in a
        /// false return. Here a GatewayException message is shown even when it is empty.
        /// </summary>
        public override bool OnInitOcx(object objOCX)
        {
            base.OnInitOcx(objOCX);
            m_Snapin.Cursor = Cursors.WaitCursor;
            ApedGlobal.NodeName = myNodeName;
            try
            {
                ShowCompounds();
                return true;
            }
            catch (GatewayException ex)
            {
                MessageBox.Show(ex.Message,
                           "APED",
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Warning
                           );
            }
            catch (Exception e)
            {
                MessageBox.Show("An error occurred initializing " +
                               "pure properties: " + e.Message,
                               "APED",
                               MessageBoxButtons.OK,
                               MessageBoxIcon.Warning
                               );
            }
            finally
            {
                m_Snapin.Cursor = Cursors.Default;
            }
            return false;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Only a RemoveDatabase notice triggers a redraw, and only while this node is current.
        /// Error handling matches OnDeselectScope.
        /// </summary>
        private void OnDataManagerUpdate(object sender,ApedUpdateType updateType,string database)
        {
            if (updateType == ApedUpdateType.RemoveDatabase)
            {
                if (ApedGlobal.NodeName == myNodeName) 
                {
                    try
                    {
                        ShowCompounds();
                    }
                    catch (GatewayException ex)
                    {
                        if (ex.Message == "")
                        {
                            string s = ApedGlobal.GatewayError();
                            if (s != "")
                            {
                                MessageBox.Show(
                                           s,
                                           "APED",
                                           MessageBoxButtons.OK,
                                           MessageBoxIcon.Warning
                                           );
                            }
                        }
                        else
                        {
                            MessageBox.Show(
                                           ex.Message,
                                           "APED",
                                           MessageBoxButtons.OK,
                                           MessageBoxIcon.Warning
                                           );
                        }
                    }
                    catch (Exception e)
                    {
                        if (!e.Message.Contains("Cannot access a disposed object"))
                        {
                            MessageBox.Show(e.Message, "Aped",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        }
                    }
                }
            }
            else if (updateType == ApedUpdateType.ChangeDatabankUOM)
            {
                if (database == myApedDatabase.Name)
                {

                }
            }

        }//private void OnDataManagerUpdate(object sender,ApedUpdateType updateType,string database)


        /// <summary>
        /// Repeats the binding steps of ShowCompounds, but reloads compounds only for
        /// ChangeCompoundsList and does not call Refresh. Any other update type just ensures the
        /// control is bound.
        /// </summary>
        private void OnUpdateDatabase(object sender,
                                       ApedUpdateType updateType)
        {
            if (ApedGlobal.NodeName == myNodeName)
            {
                try
                {
                    ApedPureDataTabCtl ctl =
                        (ApedPureDataTabCtl)UserControl;

                    // Removing the handler before adding it keeps exactly one subscription however
                    // often this runs. Removing a delegate that is not attached does nothing, and
                    // a new delegate for the same method and target compares equal to the attached
                    // one.
                    ctl.NewCompoundsAdded -=
                        new ApedSelectedCompoundsCtlEventHandler(
                        OnCompoundsAdded);
                    ctl.NewCompoundsAdded +=
                        new ApedSelectedCompoundsCtlEventHandler(
                        OnCompoundsAdded);
                    // Each binding is set only while still unset, so repeated calls keep whatever
                    // the control was first given.
                    if (ctl.Database == null)
                        ctl.SetDatabase(myDatabase,myApedDatabase);
                    if (ctl.Databank == null)
                        ctl.SetDatabank(myDatabank);
                    if (ctl.CompoundPropertyGateway == null)
                        ctl.SetGateway(myCompGateway);

                    if (updateType == ApedUpdateType.ChangeCompoundsList)
                    {
                        ShowAllCompounds(ctl);
                    }
                    else
                    {

                    }
                }

                catch (GatewayException ex)
                {
                    if (ex.Message == "")
                    {
                        string s = ApedGlobal.GatewayError();
                        if (s != "")
                        {
                            MessageBox.Show(
                                       s,
                                       "APED",
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Warning
                                       );
                        }
                    }
                    else
                    {
                        MessageBox.Show(
                                       ex.Message,
                                       "APED",
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Warning
                                       );
                    }
                }

                catch (Exception e)
                {
                    if (!e.Message.Contains("Cannot access a disposed object"))
                    {
                        MessageBox.Show(e.Message, "Aped",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    }
                }

            }
        }

        /// <summary>
        /// Does nothing before the control exists, since UserControl is null until then. Once it
        /// exists, the control is wired, bound, loaded and redrawn, in that order.
        /// </summary>
        private void ShowCompounds()
        {
            ApedPureDataTabCtl pureDataTabCtl =
                (ApedPureDataTabCtl)UserControl;
            if (pureDataTabCtl != null)
            {
                pureDataTabCtl.NewCompoundsAdded -=
                    new ApedSelectedCompoundsCtlEventHandler(
                    OnCompoundsAdded);
                pureDataTabCtl.NewCompoundsAdded +=
                    new ApedSelectedCompoundsCtlEventHandler(
                    OnCompoundsAdded);
                if (pureDataTabCtl.Database == null)
                    pureDataTabCtl.SetDatabase(myDatabase,myApedDatabase);
                if (pureDataTabCtl.Databank == null)
                    pureDataTabCtl.SetDatabank(myDatabank);
                if (pureDataTabCtl.CompoundPropertyGateway == null)
                    pureDataTabCtl.SetGateway(myCompGateway);
                ShowAllCompounds(pureDataTabCtl);
                pureDataTabCtl.Refresh();
            }
        }

         /// <summary>
         /// Collects the Compound of every list entry, in list order, and hands them over in one
         /// call. For example, three entries give an ArrayList of three compounds. An empty list
         /// skips SetWorkingCompounds and asks the control to start adding compounds instead.
         /// </summary>
         private void ShowAllCompounds(ApedPureDataTabCtl pureDataTabCtl)
         {
             if (myRootCompounds.Count > 0)
             {
                ArrayList allCompsInfo = new ArrayList();
                foreach (IDbankCompound dbankComp in myRootCompounds)
                {
                    allCompsInfo.Add(dbankComp.Compound);
                }
                pureDataTabCtl.SetWorkingCompounds(allCompsInfo);
            }
             else
            {
//find and show all root compounds
                pureDataTabCtl.ActivateAddCompounds();
            }
         }
#endregion
         #region Public properties

        public bool bShow
        {
            get
            {
                return mybShow;
            }
            set
            {
                mybShow = value;
            }
        }
        #endregion

        #region IFindCompoundLauncher Interface methods

        /// <summary>
        /// Called by the find dialog with its chosen compounds. As in OnCompoundsAdded, the
        /// argument must be an ArrayList and the additions are tagged with this node's type and
        /// name.
        /// </summary>
        public void CompoundsAdded(System.Collections.IList AddedCompounds)
        {
            ArrayList addcompounds = (ArrayList)AddedCompounds;
            myRootCompounds.Adds(addcompounds, myNodeType, myNodeName);
        }
        /// <summary>
        /// Returns true, where PureNode returns false, so this node answers yes to the dialog's
        /// databank-list question.
        /// </summary>
        public bool CanModifyDatabankLists()
        {
           return true;
        }
        public bool CanShowDatabanksTab()
        {
            return true;
        }
        /// <summary>
        /// The selection is a new one-element collection holding this node's databank, or null when
        /// there is none.
        /// </summary>
        public void GetSelectedDatabanks(out IDatabankCollection selectedDbanks)
        {
            if (myDatabank != null)
                selectedDbanks =
                    new DatabankCollection(new IDatabank[] { myDatabank });
            else
            {
                selectedDbanks = null;
            }
        }
        /// <summary>
        /// The dialog's choice is not stored, so GetSelectedDatabanks keeps returning this node's
        /// databank.
        /// </summary>
        public void SetSelectedDatabanks(IDatabankCollection selectedDbanks)
        {
        }
        /// <summary>
        /// Hands back the same collection reference read from the APED database at construction,
        /// not a copy.
        /// </summary>
        public void GetAvailableDatabanks(
                           out IDatabankCollection availableDbanks)
        {
            availableDbanks = myDatabanks;
        }
        public void SetAvailableDatabanks(IDatabankCollection availableDbanks)
        {
        }
        public bool FilterEnabled()
        {
            return true;
        }
        /// <summary>
        /// The dialog opens with the fixed search term "water" already filled in.
        /// </summary>
        public string GetInitialSearchString()
        {
            return "water";
        }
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
