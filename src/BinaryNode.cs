/*
 * Database-wide Binary scope node that shows a shared compound list in an ApedBinaryTabCtl, built
 * from the database alone, without a databank. Its node name is the database name plus "Binary",
 * and it matches list changes by node type only. Like the per-databank node, it writes its name
 * into ApedGlobal.NodeName in OnInitOcx, and most handlers refresh only while that global equals
 * myNodeName. It also handles pending edits when deselected, follows databank switches for its
 * database, and refreshes the database's databanks before showing compounds when the APED database
 * asks for it.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Ironring.Management.MMC;
using SystemInformation;
using BelneLia.APED.Controls;
using BelneLia.APED.ApedGateway;
using BelneLia.Common;
using BelneLia.APED;
using BelneLia.APED.ApedCommon;
using BelneLia.APED.ApedDataProvider;

namespace BelneLia.APED.ApedDataManager
{
	internal class BinaryNode : FormNode, IFindCompoundLauncher
	{
        private IDatabase myDatabase = null;
        private IDatabank myDatabank = null;
        private IDatabankCollection myDatabanks = null;			
        private ICompoundPropertyGateway myCompGateway = null;
        private DbankCompoundList myRootCompounds = null;
        private IApedDatabase myApedDatabase = null;
        private IApedDatabank myApedDatabank = null;
        private string myApedDatabankName = "APEDGLOBALBinary";
        private IApedMMC myDataManager = null;

        private ApedNodeType myNodeType = ApedNodeType.Binary;
		private string myNodeName = "";

        public BinaryNode(SnapinBase snapin, IDatabase database, DbankCompoundList selectedCompounds, IApedDatabase apedDatabase, IApedMMC dataManager)
			: base(snapin)
		{
			myDatabase = database;
            myApedDatabase = apedDatabase;
            // The caller's selected list becomes this node's root list.
            myRootCompounds = selectedCompounds;
            myDataManager = dataManager;
            // For example, database "A" gives "ABinary", distinct from its databank nodes'
            // "A<databank>Binary".
            myNodeName = myApedDatabase.Name + "Binary";
			Initialize();
		}

		private void Initialize()
		{
			// display name
			DisplayName = "Binary";

            SetImageIndicesForNode();

			// association with a control for visual representation
			AddHandlers();
            AddMenuItems();
            // The casts of UserControl to ApedBinaryTabCtl below rely on this control type.
            this.ControlType = typeof (ApedBinaryTabCtl);
        }

		internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
		{


		}

		public override void OnSelectScope()
		{
			base.OnSelectScope();
             
            m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Binary);
		}

		protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
		{
			isGlobal = true;
            return (int)ApedDataManagerSnapIn.IconIndices.Binary;
		}

		private void SetImageIndicesForNode()
		{
            ClosedImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Binary;
            OpenImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Binary;
            LargeImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Binary;
            SmallImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Binary;
		}
		private void AddHandlers()
		{
			OnToolbarClickEvent += new NodeNotificationHandler(onToolbarClickEvent);
            myRootCompounds.CompoundsAdded += new DbankCompoundsEventHandler(AddCompoundsToSelectedList);
            myRootCompounds.CompoundsRemoved += new DbankCompoundsEventHandler(RemoveCompoundsFromSelectedList);
            myApedDatabase.DatabaseUpdate += new ApedDatabaseEventHandler(OnUpdateDatabase);
            myDataManager.DataManagerUpdate += new ApedMMCEventHandler(OnDataManagerUpdate);
        }

		private void onToolbarClickEvent(Object sender, NodeEventArgs args)
		{

			int iCommand = ((CommandArgs)args).m_command;
			switch (iCommand)
			{
				default :
					break;
			}
		}

		
		private void AddMenuItems()
		{
		}


		private void AddCompoundsToSelectedList( DbankCompoundList sender, ArrayList compounds, ApedNodeType nodeType, string nodeName)
		{
			// Matches on node type alone, unlike the data node, which also compares names: any
			// change tagged ApedNodeType.Binary refreshes, whatever node name it carries.
			if (nodeType == myNodeType || ApedGlobal.NodeName == myNodeName)
			{
				ShowCompounds();
			}
		}

		private void RemoveCompoundsFromSelectedList( DbankCompoundList sender, ArrayList compounds, ApedNodeType nodeType, string nodeName)
		{
			if (nodeType == myNodeType || ApedGlobal.NodeName == myNodeName)
			{
				ShowCompounds();
			}
		}

		/// <summary>
		/// Requires an ArrayList from the control; the tag makes the resulting list event pass the
		/// type check above.
		/// </summary>
		private void OnCompoundsAdded(object sender, object compounds)
		{
            ArrayList alCompounds = (ArrayList)compounds;
            myRootCompounds.Adds(alCompounds, myNodeType, myNodeName);
		}

		private void onSelectCompoundsCommand(Object obj, BaseNode node)
		{
            // Global flag set before the dialog is built, so the dialog can read it.
            ApedGlobal.bAdvancedSearch = true;
			LaunchSelectCompoundsDlg();
		}
        
		protected internal void LaunchSelectCompoundsDlg()
		{
			DbankCompoundDialogBox dialog = new DbankCompoundDialogBox(this);

			if (dialog.TabDialogControl.OKorCancel == DbankFindTabDialogCloseEventArgs.Close_Type.OK)
			{
				if (dialog != null)
                    dialog = null;
			}
			else
			{
                if (dialog != null)
                    dialog = null;
			}
		}
		
		public override SCOPEDATAITEM GetScopeDataItem(BaseNode parentNode)
		{
			SCOPEDATAITEM item = base.GetScopeDataItem(parentNode);
			// Zero children makes the node a leaf.
			item.cChildren = 0;
			return item;
		}


		public override void OnContextHelp()
		{
			base.OnContextHelp();
			// Appends this view's help topic anchor to the shared help file path.
			string sHelpFileFolder = GlobalControl.HelpFile + "#html/Properties_and_Parameters___Binary___View_Sheet.htm";

			ApedApplication.APEDHtmlHelpDisplay(sHelpFileFolder);
		}

		public override void OnDeselectScope()
		{
			base.OnDeselectScope();
			if(ApedGlobal.NodeName == myNodeName)
			{
				try
				{
					ApedBinaryTabCtl propertyTabCtl = (ApedBinaryTabCtl)UserControl;
					if (propertyTabCtl != null)
					{						
						// With an edit in progress, the flag is cleared before checking pending
						// changes, so an exception from the check does not leave it set; otherwise
						// only the Excel resources are released.
						if (ApedGlobal.bEdit)
						{
							ApedGlobal.bEdit = false;							
							propertyTabCtl.CheckAnyPendingChanges();
						}
						else
						{
							propertyTabCtl.ReleaseExcel();
						}
						propertyTabCtl.Refresh();
					}

				}
				catch (GatewayException e)
				{
					// An empty gateway message falls back to ApedGlobal.GatewayError(), and
					// nothing is shown if that is also empty.
					if (e.Message == "")
					{
						string str = ApedGlobal.GatewayError();
						if (str != "")
							MessageBox.Show(str,"APED",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					}
					else
						MessageBox.Show(e.Message,"APED",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				}
				catch (Exception e)
				{
                    // Errors mentioning a disposed object are swallowed, e.g. when the control is
                    // torn down as the node is left.
                    if (!e.Message.Contains("Cannot access a disposed object"))
                    {
                        MessageBox.Show(e.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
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

        public override bool OnInitOcx(Object objOCX)
        {
            base.OnInitOcx(objOCX);

            Snapin.Cursor = Cursors.WaitCursor;
            // Set before ShowCompounds, so events raised while populating already see this node as
            // current.
            ApedGlobal.NodeName = myNodeName;

            try
            {
                this.ShowCompounds();
                
                return true;
            }
            catch (GatewayException e)
            {
                MessageBox.Show(e.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception e)
            {
                MessageBox.Show("An error occurred initializing binary properties: " + e.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                Snapin.Cursor = Cursors.Default;
            }
            // Reached only after a catch block has reported the error; the finally block has
            // already restored the cursor.
            return false;
        }
        private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
        {
            if (updateType == ApedUpdateType.ApedUpdateData)
            {
                // Refreshes only when this node is current, and unlike ShowCompounds it does not
                // rewire the control before pushing compounds and calling RefreshAll.
                if (ApedGlobal.NodeName == myNodeName)
                {
                    // update the data
                    try
                    {
                        ApedBinaryTabCtl propertyTabCtl = (ApedBinaryTabCtl)UserControl;
                        if (propertyTabCtl != null)
                        {
                            ShowAllCompounds(propertyTabCtl);
                            propertyTabCtl.RefreshAll();
                        }
                    }
                    catch (GatewayException e)
                    {
                        if (e.Message == "")
                        {
                            string str = ApedGlobal.GatewayError();
                            if (str != "")
                                MessageBox.Show(str, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                            MessageBox.Show(e.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    catch (Exception e)
                    {
                        if (!e.Message.Contains("Cannot access a disposed object"))
                        {
                            MessageBox.Show(e.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
            }
            else if (updateType == ApedUpdateType.ApedSwitchDatabank)
            {
                // Only a switch for this node's own database is applied; the new Database is
                // re-read so that later SetDatabase, GetAllDatabanks and the Database property use
                // it.
                if (database == myApedDatabase.Name)
                {
                    // need = switching databanks
                    // now Properties does not need a reference to its databank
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
                    ApedBinaryTabCtl propertyTabCtl = (ApedBinaryTabCtl)UserControl;
                    if (propertyTabCtl != null)
                    {
                        // Only template updates repopulate the control; other database updates are
                        // ignored here.
                        if (updateType == ApedUpdateType.ApedTemplateUpdate)
                        {
                            ShowAllCompounds(propertyTabCtl);
                            propertyTabCtl.RefreshAll();

                        }
                    }
                }
                catch (GatewayException e)
                {
                    if (e.Message == "")
                    {
                        string str = ApedGlobal.GatewayError();
                        if (str != "")
                            MessageBox.Show(str, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                        MessageBox.Show(e.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                catch (Exception e)
                {
                    if (!e.Message.Contains("Cannot access a disposed object"))
                    {
                        MessageBox.Show(e.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Sets only the database on the control, since this node has no databank or gateway to
        /// hand over.
        /// </summary>
        private void ShowCompounds()
        {
            ApedBinaryTabCtl propertyTabCtl = (ApedBinaryTabCtl)UserControl;
            if (propertyTabCtl != null)
            {
                // Removing before adding keeps exactly one subscription across repeated calls.
                propertyTabCtl.NewCompoundsAdded -= new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                propertyTabCtl.NewCompoundsAdded += new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                if (propertyTabCtl.Database == null)
                    propertyTabCtl.SetDatabase(myDatabase, myApedDatabase);
                ShowAllCompounds(propertyTabCtl);
                propertyTabCtl.Refresh();
            }
        }

        private void ShowAllCompounds(ApedBinaryTabCtl propertyTabCtl)
        {
            //Populate Class Items
            if (myApedDatabase.bDatabanks)
            {
                // Runs before the root list is read, whenever the APED database's bDatabanks flag
                // is set.
                ApedUtils.GetAllDatabanks(myDatabase, myApedDatabase);
            }
            // For example, 3 root entries yield a 3-compound working set; an empty list calls
            // ActivateAddCompounds instead.
            if (myRootCompounds.Count > 0)
			{
				ArrayList compoundsList = new ArrayList();
				foreach (IDbankCompound dbankComp in myRootCompounds)
				{
					compoundsList.Add( dbankComp.Compound );
				}
				propertyTabCtl.SetWorkingCompounds( compoundsList );
			}
			else 
			{
				propertyTabCtl.ActivateAddCompounds();
			}
		}

                #region IFindCompoundScope Members


                /// <summary>
                /// Launcher callback; the list must be an ArrayList or the cast throws, and the
                /// additions are tagged with this node's type and name.
                /// </summary>
                public void CompoundsAdded(System.Collections.IList AddedCompounds)
                {
                    // this is from the new Tab control        
                    ArrayList alCompounds = (ArrayList)AddedCompounds;
                    myRootCompounds.Adds(alCompounds, myNodeType, myNodeName);
                }

                /// <summary>
                /// The dialog gets no databank tab and cannot edit databank lists.
                /// </summary>
                public bool CanModifyDatabankLists() { return false; }
                public bool CanShowDatabanksTab() { return false; }
                /// <summary>
                /// Returns a one-element collection when myDatabank is set, otherwise null.
                /// </summary>
                public void GetSelectedDatabanks(out IDatabankCollection selectedDbanks)
                {
                    if (myDatabank != null)
                        selectedDbanks = new DatabankCollection(new IDatabank[1] { myDatabank });
                    else
                        selectedDbanks = null;
                }
                public void SetSelectedDatabanks(IDatabankCollection selectedDbanks) { }
                /// <summary>
                /// Offers the APED database's current databank as the only available one.
                /// </summary>
                public void GetAvailableDatabanks(out IDatabankCollection availableDbanks)
                {
                    // it cannot be null from this scope!
                    IDatabank databank = myApedDatabase.Databank;
                    availableDbanks = new DatabankCollection(new IDatabank[1] { databank });
                }
                public void SetAvailableDatabanks(IDatabankCollection availableDbanks) { }
                /// <summary>
                /// Filtering is on and the search box starts empty.
                /// </summary>
                public bool FilterEnabled() { return true; }
                public string GetInitialSearchString() { return ""; }
                /// <summary>
                /// Returns the current database, which changes after an ApedSwitchDatabank update
                /// for this database.
                /// </summary>
                public IDatabase Database
                {
                    get { return myDatabase; }
                }
		#endregion
        
    }
}
