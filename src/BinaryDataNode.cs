/*
 * Scope node in an MMC snap-in that shows one databank's compound list in an ApedBinaryDataTabCtl.
 * The constructor stores the database, the databank, the shared compound lists and a property
 * gateway limited to this databank, then subscribes to list, database and data-manager events.
 * When the view control is created, OnInitOcx writes myNodeName into ApedGlobal.NodeName, and most
 * handlers refresh only while that global still equals myNodeName. Compounds added in the control
 * come back through OnCompoundsAdded into the root list, whose change events call ShowCompounds
 * again. As IFindCompoundLauncher, the node serves the find-compound dialog.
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
	internal class BinaryDataNode : FormNode, IFindCompoundLauncher
	{
        private IDatabase myDatabase = null;
        private IDatabank myDatabank = null;
        private IDatabankCollection myDatabanks = null;			
        /// <summary>
        /// Shared list whose contents are what the control displays; its add/remove events drive
        /// refreshes.
        /// </summary>
        private DbankCompoundList myRootCompounds = null;
        private DbankCompoundList mySelectedCompounds = null;
        /// <summary>
        /// Gateway restricted to this node's single databank; ShowCompounds hands it to the control
        /// only when the control has none.
        /// </summary>
        private ICompoundPropertyGateway myCompGateway = null;
        private IApedDatabase myApedDatabase = null;
        private IApedDatabank myApedDatabank = null;
        private bool mybShow = false;
        private IApedMMC myDataManager = null;


        /// <summary>
        /// Together with myNodeName, this tags changes this node makes to the root list, so its own
        /// list handlers can recognise them.
        /// </summary>
        private ApedNodeType myNodeType = ApedNodeType.BinaryData;
		/// <summary>
		/// Identity key compared with ApedGlobal.NodeName; built in the constructor from database
		/// and databank names.
		/// </summary>
		private string myNodeName = "";

        public BinaryDataNode(SnapinBase snapin, IDatabank databank, DbankCompoundList rootCompounds, DbankCompoundList selectedCompounds, IApedDatabase apedDatabase, IApedDatabank apedDatabank, IApedMMC dataManager)
			: base(snapin)
		{
            myDatabank = databank;
            // databank must be non-null, because its Database is read at once.
            myDatabase = myDatabank.Database;
            myApedDatabase = apedDatabase;
            myApedDatabank = apedDatabank;
            myDataManager = dataManager;
            myDatabanks = apedDatabase.Databanks;
            myRootCompounds = rootCompounds;
            mySelectedCompounds = selectedCompounds;
            myCompGateway = new CompoundPropertyGateway();
            // A one-element collection, so gateway lookups see only this databank.
            myCompGateway.Databanks = new DatabankCollection(new IDatabank[1] { myDatabank });
            // For example, database "A" and databank "B" give "ABBinary", so data nodes of
            // different databanks get distinct names.
            myNodeName = myApedDatabase.Name + myDatabank.Name + "Binary";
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
            // The casts of UserControl to ApedBinaryDataTabCtl in the handlers below rely on this
            // control type.
            this.ControlType = typeof (ApedBinaryDataTabCtl);
        }

		internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
		{


		}

		public override void OnSelectScope()
		{
			base.OnSelectScope();
             
            m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.BinaryData);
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
            // Both list events run the same name check and, if it passes, a full ShowCompounds.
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
			// Refreshes when the change was tagged with this node's exact type and name, or when
			// this node is the one currently shown. For example, a change tagged by another node
			// still refreshes here if ApedGlobal.NodeName equals "ABBinary".
			if ((nodeType == myNodeType && nodeName == myNodeName) || ApedGlobal.NodeName == myNodeName)
			{
				ShowCompounds();
			}
		}

		private void RemoveCompoundsFromSelectedList( DbankCompoundList sender, ArrayList compounds, ApedNodeType nodeType, string nodeName)
		{
			if ((nodeType == myNodeType && nodeName == myNodeName) || ApedGlobal.NodeName == myNodeName)
			{
				ShowCompounds();
			}
		}

		/// <summary>
		/// Compares each ID's decimal text with the compound's CompoundIndex, so ID 42 matches
		/// "42"; an empty list returns false, and a non-int element makes the foreach cast throw.
		/// </summary>
		private bool DBContainCompound(IDbankCompound dbc, ArrayList dbankcompIDs)
		{
			string sCompIdStr;
			foreach(int compId in dbankcompIDs)
			{   
				sCompIdStr=compId.ToString();
				if(sCompIdStr == dbc.CompoundObjectOfId.CompoundIndex)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Handler for the control's NewCompoundsAdded. The payload must be an ArrayList or the
		/// cast throws; tagging it with this node's type and name makes the resulting
		/// CompoundsAdded event pass the check in AddCompoundsToSelectedList.
		/// </summary>
		private void OnCompoundsAdded(object sender, object compounds)
		{
            // this is from detail view part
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
            // Passes this node as the IFindCompoundLauncher for the dialog.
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
			// Zero children makes the node a leaf in the scope tree.
			item.cChildren = 0;
			return item;
		}


		public override void OnContextHelp()
		{
			base.OnContextHelp();
			// Appends this view's help topic anchor to the shared help file path.
			string sHelpFileFolder = GlobalControl.HelpFile + "#html/Databanks___BinaryData___View_Sheet.htm";

			ApedApplication.APEDHtmlHelpDisplay(sHelpFileFolder);
		}

		public override void OnDeselectScope()
		{
			base.OnDeselectScope();
			// Leaves the control alone unless this node was the one shown.
			if(ApedGlobal.NodeName== myNodeName)
			{
				try
				{
					ApedBinaryDataTabCtl binaryDataTabCtl = (ApedBinaryDataTabCtl)UserControl;
					if (binaryDataTabCtl != null)
					{						
							binaryDataTabCtl.ReleaseExcel();						
						binaryDataTabCtl.Refresh();
					}

				}
				catch (GatewayException e)
				{
					// A gateway error with an empty message falls back to
					// ApedGlobal.GatewayError(), and nothing is shown if that is also empty.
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
                    // already gone as the node is left.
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
            // Set before ShowCompounds, so list or update events raised while populating already
            // treat this node as current.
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
                // Runs on success and on failure, so the wait cursor never stays on.
                Snapin.Cursor = Cursors.Default;
            }
            // Reached only after one of the catch blocks has shown its message.
            return false;
        }
		#region IFindCompoundScope Members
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

        /// <summary>
        /// Launcher callback from the find dialog; like OnCompoundsAdded, it requires an ArrayList
        /// and tags the additions with this node.
        /// </summary>
        public void CompoundsAdded(System.Collections.IList AddedCompounds)
        {
            // this is from all compounds node
            ArrayList alCompounds = (ArrayList)AddedCompounds;
            myRootCompounds.Adds(alCompounds, myNodeType, myNodeName);
        }

        /// <summary>
        /// The dialog gets no databank tab and cannot edit databank lists; the lists below are
        /// fixed to this scope.
        /// </summary>
        public bool CanModifyDatabankLists() { return false; }
        public bool CanShowDatabanksTab() { return false; }
        /// <summary>
        /// Returns a one-element collection holding this databank, or null when none is held.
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
        /// Takes the databank from the APED database object, not from myDatabank.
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
        public IDatabase Database
        {
            get { return myDatabase; }
        }
		#endregion

        #region private

        /// <summary>
        /// Only ApedUpdateData is handled here, and the database argument is not checked, so any
        /// data update refreshes this node while it is current.
        /// </summary>
        private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
        {
            if (updateType == ApedUpdateType.ApedUpdateData)
            {
                    if(ApedGlobal.NodeName == myNodeName)
                    {
                        // update the data
                        try
                        {
                            ShowCompounds();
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
        }
        /// <summary>
        /// Wires the control the same way ShowCompounds does, but pushes compounds only for
        /// ApedTemplateUpdate and does not call Refresh.
        /// </summary>
        private void OnUpdateDatabase(object sender, ApedUpdateType updateType)
        {
            if(ApedGlobal.NodeName == myNodeName)
            {
                try
                {
                    ApedBinaryDataTabCtl binaryDataTabCtl = (ApedBinaryDataTabCtl)UserControl;
                    binaryDataTabCtl.NewCompoundsAdded -= new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                    binaryDataTabCtl.NewCompoundsAdded += new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                    if (binaryDataTabCtl.Database == null)
                        binaryDataTabCtl.SetDatabase(myDatabase, myApedDatabase);
                    if (binaryDataTabCtl.Databank == null)
                        binaryDataTabCtl.SetDatabank(myDatabank);
                    if (binaryDataTabCtl.CompoundPropertyGateway == null)
                        binaryDataTabCtl.SetGateway(myCompGateway);
                    if(updateType == ApedUpdateType.ApedTemplateUpdate)
                    {
                        ShowAllCompounds(binaryDataTabCtl);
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
        /// The control exists only after the view is created, so a null UserControl makes this a
        /// no-op. Database, databank and gateway are set only when missing, which keeps values the
        /// control already has.
        /// </summary>
        private void ShowCompounds()
        {
            ApedBinaryDataTabCtl binaryDataTabCtl = (ApedBinaryDataTabCtl)UserControl;
            if (binaryDataTabCtl != null)
            {
                // Removing before adding leaves exactly one subscription, however often this runs;
                // a plain += would add a duplicate handler on every refresh.
                binaryDataTabCtl.NewCompoundsAdded -= new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                binaryDataTabCtl.NewCompoundsAdded += new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                if (binaryDataTabCtl.Database == null)
                    binaryDataTabCtl.SetDatabase(myDatabase, myApedDatabase);
                if (binaryDataTabCtl.Databank == null)
                    binaryDataTabCtl.SetDatabank(myDatabank);
                if (binaryDataTabCtl.CompoundPropertyGateway == null)
                    binaryDataTabCtl.SetGateway(myCompGateway);
                ShowAllCompounds(binaryDataTabCtl);
                binaryDataTabCtl.Refresh();
            }
        }

		/// <summary>
		/// Maps each IDbankCompound to its Compound; for example, a root list of 3 entries yields a
		/// 3-element working set. An empty list calls ActivateAddCompounds instead of passing an
		/// empty set.
		/// </summary>
		private void ShowAllCompounds(ApedBinaryDataTabCtl binaryDataTabCtl)
		{
			if (myRootCompounds.Count > 0)
			{
				ArrayList compoundsList = new ArrayList();
				foreach (IDbankCompound dbankComp in myRootCompounds)
				{
					compoundsList.Add( dbankComp.Compound );
				}
				binaryDataTabCtl.SetWorkingCompounds( compoundsList );
			}
			else 
			{
				binaryDataTabCtl.ActivateAddCompounds();
			}
		}

		#endregion



    }
}
