/*
 * Displays pure-component properties for a whole APED database in a management-console scope node,
 * using an ApedPureTabCtl as the result view. The events are wired as in the databank-level pure
 * node, with three differences. Any list change tagged NODE_PURE refreshes this node, whatever
 * name it carries. ShowCompounds rebinds the control whenever its database differs from the cached
 * one, which a ChangeDatabase notice replaces. ShowAllCompounds first calls
 * ApedUtils.GetAllDatabanks when the APED database's bDatabanks flag is set. On deselection,
 * pending edits are checked while ApedGlobal.bEdit is set.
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
    /// As the find-dialog launcher, this node refuses databank-list editing and the databanks tab,
    /// offers only the APED database's own databank, and starts with an empty search.
    /// </summary>
    internal class PureNode : FormNode, IFindCompoundLauncher
    {
        #region Data Member Declaration
        /// <summary>
        /// Cached database that the control is bound to. A ChangeDatabase notice for this APED
        /// database replaces it, and ShowCompounds then rebinds.
        /// </summary>
        private IDatabase myDatabase;
        private IDatabank myDatabank;
        private IDatabankCollection myDatabanks;
        private ICompoundPropertyGateway myCompGateway;
        /// <summary>
        /// Compound list received as selectedCompounds. It is watched for changes and receives the
        /// compounds this node adds.
        /// </summary>
        private DbankCompoundList myRootCompounds;
        private IApedDatabase myApedDatabase;
        private IApedDatabank myApedDatabank;
        private IApedMMC myDataManager;

        private string myApedDatabankName = "APEDGLOBALPure";
        /// <summary>
        /// Tag attached to this node's list changes. Any incoming change carrying it refreshes the
        /// node, whatever name it carries.
        /// </summary>
        private ApedNodeType myNodeType = ApedNodeType.NODE_PURE;
        /// <summary>
        /// Set in the constructor to the APED database name plus "Pure". For example, "Plant" gives
        /// "PlantPure", distinct from a databank node's "PlantMainPure".
        /// </summary>
        private string myNodeName = "";
        #endregion

        #region Constructor
        /// <summary>
        /// No databank is passed in. The node works at the database level, and apedDatabase,
        /// selectedCompounds and dataManager must be non-null because they are dereferenced.
        /// </summary>
        public PureNode(SnapinBase snapin, IDatabase database,
                                               DbankCompoundList selectedCompounds,
                                               IApedDatabase apedDatabase, IApedMMC dataManager)
                                     : base(snapin)
        {
            this.myDatabase = database;

            this.myApedDatabase  = apedDatabase;
            this.myRootCompounds = selectedCompounds;
            this.myDataManager = dataManager;

            this.myNodeName = myApedDatabase.Name + "Pure";
            // Initialize runs after the fields are set because AddHandlers subscribes to events on
            // them.
            Initialize();
        }

        private void Initialize()
        {
            this.DisplayName = "Pure";
            this.SetImageIndicesForNode();
            this.AddHandlers();
            this.AddMenuItems();
            // UserControl is cast to ApedPureTabCtl throughout, so this type must match.
            this.ControlType = typeof (ApedPureTabCtl);
        }

        #endregion

        #region MMC Initialization

        internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
        {

        }
        #endregion

        /// <summary>
        /// After the base selection handling, the snap-in shows the toolbar registered under the
        /// Pure id.
        /// </summary>
        public override void OnSelectScope()
        {
            base.OnSelectScope();
            m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Pure);
        }

        /// <summary>
        /// Returns the Pure icon for both open and closed states, marked as a global index.
        /// </summary>
        protected override int GetScopeViewImageIndex(bool isClosed,
                                                      out bool isGlobal)
        {
            isGlobal = true;
            return (int)ApedDataManagerSnapIn.IconIndices.Pure;
        }

        /// <summary>
        /// The same Pure icon fills all four image slots.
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
        /// Runs once from Initialize. Because the handlers fire while the node is hidden, each one
        /// checks relevance before acting.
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

        private void AddCompoundsToSelectedList(DbankCompoundList sender,
                                                ArrayList compounds,
                                                ApedNodeType nodeType,
                                                string nodeName)
        {
            // Any NODE_PURE change refreshes this node, whichever database raised it, and so
            // does being the currently shown node.
            if (nodeType == this.myNodeType ||
                ApedGlobal.NodeName == myNodeName)
            {
                this.ShowCompounds();
            }
        }

        /// <summary>
        /// Uses the same test as for additions, so a NODE_PURE removal from any database refreshes
        /// this node. The view is rebuilt from the whole list.
        /// </summary>
        private void RemoveCompoundsFromSelectedList(DbankCompoundList sender,
                                                     ArrayList compounds,
                                                     ApedNodeType nodeType,
                                                     string nodeName)
        {
            if (nodeType == this.myNodeType ||
                ApedGlobal.NodeName == myNodeName)
            {
                this.ShowCompounds();
            }
        }
        #endregion

        #region Other Event Handlers

        /// <summary>
        /// Handles the control's NewCompoundsAdded event. The payload must be an ArrayList, and it
        /// is added to the shared list under this node's type and name.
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

        /// <summary>
        /// Opens the help file at the Pure view-sheet topic by appending an anchor to the help
        /// path.
        /// </summary>
        public override void OnContextHelp()
        {
            base.OnContextHelp();
            string helpfile = GlobalControl.HelpFile + "#html/Properties_and_Parameters___Pure___View_Sheet.htm";
            ApedApplication.APEDHtmlHelpDisplay(helpfile);
        }
        /// <summary>
        /// Acts only when this node is current. With an edit in progress, ApedGlobal.bEdit is
        /// cleared before CheckAnyPendingChanges runs, so the flag stays cleared even if that check
        /// throws. Otherwise the control's Excel resources are released. Both paths redraw. Errors
        /// are handled as in the other handlers: empty gateway messages fall back to
        /// ApedGlobal.GatewayError, and disposed-object messages are ignored.
        /// </summary>
        public override void OnDeselectScope()
        {
            base.OnDeselectScope();
            if (ApedGlobal.NodeName == myNodeName) 
            {
                try 
                {
                    ApedPureTabCtl ctl = (ApedPureTabCtl)UserControl;
                    if (ctl != null)
                    {
                        if (ApedGlobal.bEdit)
                        {
                            ApedGlobal.bEdit = false;
                            ctl.CheckAnyPendingChanges();

                        }                        
                        else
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
        /// Marks this node as current before loading, so later events are recognised as its own.
        /// The cursor is restored in finally. The method returns true only if ShowCompounds
        /// completes without throwing.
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
        /// Dispatches on the update type. RemoveDatabase reloads and fully redraws the control
        /// while this node is current. ChangeDatabase swaps the cached database when the name
        /// matches this APED database.
        /// </summary>
        private void OnDataManagerUpdate(object sender,ApedUpdateType updateType,string database)
        {
            if (updateType == ApedUpdateType.RemoveDatabase)
            {
                if (ApedGlobal.NodeName == myNodeName)
                {
                    try
                    {
                        ApedPureTabCtl ctl =
                            (ApedPureTabCtl)UserControl;

                        if (ctl != null)
                        {
                            // Reloads from the list and calls RefreshAll without rewiring events
                            // or rebinding the database. Those steps happen only in ShowCompounds.
                            ShowAllCompounds(ctl);
                            ctl.RefreshAll();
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
            else if (updateType == ApedUpdateType.AddDatabase)
            {
                if (database == myApedDatabase.Name)
                {

                }
            }
            else if (updateType == ApedUpdateType.ChangeDatabase)
            {
                if (database == myApedDatabase.Name)
                {
                    // After a ChangeDatabase notice for this node's database, the cached database
                    // reference is replaced. ShowCompounds binds the control to it when the node
                    // is shown again.
                    myDatabase = myApedDatabase.Database;
                }
            }


        }//private void OnDataManagerUpdate(object sender,ApedUpdateType updateType,string database)

        /// <summary>
        /// Acts only while this node is current and only for ChangeCompoundsList, reloading the
        /// compounds and fully redrawing. Other update types reach an empty branch.
        /// </summary>
        private void OnUpdateDatabase(object sender,
                                       ApedUpdateType updateType)
        {
            if (ApedGlobal.NodeName == myNodeName)
            {
                try
                {
                    ApedPureTabCtl ctl =
                        (ApedPureTabCtl)UserControl;

                    if (ctl != null)
                    {
                        if (updateType == ApedUpdateType.ChangeCompoundsList)
                        {
                            ShowAllCompounds(ctl);
                            ctl.RefreshAll();
                        }
                        else
                        {

                        }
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
        /// Does nothing until the control exists. The remove-then-add pair keeps a single
        /// NewCompoundsAdded subscription, because removing an unattached delegate has no effect.
        /// </summary>
        private void ShowCompounds()
        {
            ApedPureTabCtl pureTabCtl =
                (ApedPureTabCtl)UserControl;
            if (pureTabCtl != null)
            {
                pureTabCtl.NewCompoundsAdded -=
                    new ApedSelectedCompoundsCtlEventHandler(
                    OnCompoundsAdded);
                pureTabCtl.NewCompoundsAdded +=
                    new ApedSelectedCompoundsCtlEventHandler(
                    OnCompoundsAdded);
                // Interface references compare by identity, so the control is rebound whenever
                // ChangeDatabase has replaced myDatabase, even if it was bound earlier.
                if (pureTabCtl.Database != myDatabase)
                    pureTabCtl.SetDatabase(myDatabase, myApedDatabase);

                ShowAllCompounds(pureTabCtl);
                pureTabCtl.Refresh();
            }
        }

         /// <summary>
         /// When the APED database's bDatabanks flag is set, ApedUtils.GetAllDatabanks is called on
         /// every show, before the compounds are read. The list's compounds are then passed on in
         /// order, or, when the list is empty, the control is asked to add compounds.
         /// </summary>
         private void ShowAllCompounds(ApedPureTabCtl pureTabCtl)
         {
                if (myApedDatabase.bDatabanks)
                    ApedUtils.GetAllDatabanks(myDatabase, myApedDatabase);

                if (myRootCompounds.Count > 0)
                {
                    ArrayList allCompsInfo = new ArrayList();
                    foreach (IDbankCompound dbankComp in myRootCompounds)
                    {
                        allCompsInfo.Add(dbankComp.Compound);
                    }
                    pureTabCtl.SetWorkingCompounds(allCompsInfo);
                }
                else
                {
//find and show all root compounds
                    pureTabCtl.ActivateAddCompounds();
                }
         }
#endregion

        #region IFindCompoundLauncher Interface methods

        /// <summary>
        /// Receives the find dialog's chosen compounds. The argument must be an ArrayList, and the
        /// compounds are added under this node's type and name.
        /// </summary>
        public void CompoundsAdded(System.Collections.IList AddedCompounds)
        {
            ArrayList addcompounds = (ArrayList) AddedCompounds;
            myRootCompounds.Adds(addcompounds, myNodeType, myNodeName);
        }
        /// <summary>
        /// Returns false, where PureDataNode returns true for the same question.
        /// </summary>
        public bool CanModifyDatabankLists()
        {
            return false;
        }
        public bool CanShowDatabanksTab()
        {
            return false;
        }

        public void GetSelectedDatabanks(
                out IDatabankCollection selectedDbanks)
        {
            if (myDatabank != null)
                selectedDbanks =
                    new DatabankCollection(new IDatabank[] { myDatabank });
            else
            {
                selectedDbanks = null;
            }
        }
        public void SetSelectedDatabanks(IDatabankCollection selectedDbanks)
        {
            
        }
        public void GetAvailableDatabanks(
                            out IDatabankCollection availableDbanks)
        {
            // The dialog is offered only the APED database's own
            // databank, in a one-element collection.
            IDatabank databank = myApedDatabase.Databank;
            availableDbanks =
                new DatabankCollection(new IDatabank[] { databank });
            return;
        }
        public void SetAvailableDatabanks(IDatabankCollection availableDbanks)
        {
            return;
        }
        public bool FilterEnabled()
        {
            return true;
        }

        public string GetInitialSearchString()
        {
            return "";
        }
        /// <summary>
        /// Returns the current cached database, which may be a replacement set by a ChangeDatabase
        /// notice.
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
