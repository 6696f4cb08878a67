using System;
using Ironring.Management.MMC;
using BelneLia.APED.Controls;
namespace BelneLia.APED.ApedDataManager
{

	/// <summary>
	///		Node showing the pair data of a databank.
	/// </summary>
	/// 

	internal class PairDataNode : Ironring.Management.MMC.FormNode,IFindCompoundLauncher
	{
		// Pair Data Node Data

		private IDatabase myDatabase;
		private IDatabank myDatabank;
		private IDatabankCollection myDatabanks;
		private DbankCompoundList myRootCompounds;
		private DbankCompoundList mySelectedCompounds;
		private ICompoundPropertyGateway myCompGateway;
		
		private BelneLia.APED.Controls.IApedDatabase myApedDatabase;
		private BelneLia.APED.Controls.IApedDatabank myApedDatabank;
		private bool mybShow;
		private BelneLia.APED.Controls.ApedNodeType myNodeType = ApedNodeType.Pair;
		private string myNodeName = "";
		private BelneLia.APED.Controls.IApedMMC myDataManager;

		public PairDataNode(Ironring.Management.MMC.SnapinBase snapin,											
			IDatabank databank,			
			DbankCompoundList rootCompounds,
			DbankCompoundList selectedCompounds,
			BelneLia.APED.Controls.IApedDatabase apedDatabase,	
			BelneLia.APED.Controls.IApedDatabank apedDatabank,
			BelneLia.APED.Controls.IApedMMC dataManager)
			: base(snapin)
		{
			myDatabank = databank;
			// The databank must not be null, because its Database is read right away.
			myDatabase = myDatabank.Database;
		
			myApedDatabase = apedDatabase;
			myApedDatabank = apedDatabank;
			myDataManager = dataManager;
			myDatabanks = apedDatabase.Databanks;
			myRootCompounds = rootCompounds;
			mySelectedCompounds = selectedCompounds;
			myCompGateway = new CompoundPropertyGateway();
			// The gateway is restricted to this node's own databank.
			myCompGateway.Databanks = new DatabankCollection(new IDatabank[] {myDatabank});
			// This name identifies the node in ApedGlobal.NodeName and in list events, so it must
			// stay unique per database and databank pair.
			myNodeName = myApedDatabase.Name + myDatabank.Name + "Pair";

			Initialize();



		}

		/// <summary>
		/// Initializes the node
		/// </summary>
		private void Initialize()
		{
			DisplayName = "Pair";
			SetImageIndicesForNode();
			
			AddHandlers();
			AddMenuItems();
			ControlType = typeof(ApedPairDataTabCtl);
		}

		internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
		{
           
		}

		public override void OnSelectScope()
		{
			base.OnSelectScope ();

			// set toolbar
			m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.PairData);
		}

		/// <summary>
		/// Return a particular image based on whether we are open or closed as well as whether we are a global property or not.
		/// </summary>
		/// <param name="isClosed">Whether we are a closed node or not.</param>
		/// <param name="isGlobal">Whether we are a global property or not.</param>
		/// <returns>Index into image list.</returns>
		protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
		{
			// return image index of global property
			isGlobal = true;
			return (int)ApedDataManagerSnapIn.IconIndices.Pair;
		}

		/// <summary>
		/// Sets the image indices for the node
		/// </summary>
		private void SetImageIndicesForNode()
		{
			ClosedImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Pair;
			OpenImageIndex   = (int)ApedDataManagerSnapIn.IconIndices.Pair;
			LargeImageIndex  = (int)ApedDataManagerSnapIn.IconIndices.Pair;
			SmallImageIndex  = (int)ApedDataManagerSnapIn.IconIndices.Pair;

		}

		/// <summary>
		/// Adds handlers to the node
		/// </summary>
		private void AddHandlers()
		{
			OnToolbarClickEvent += new NodeNotificationHandler(onToolbarClickEvent);
			// databasecompound added to root change list
			// update list of selected databasecompounds
			myRootCompounds.CompoundsAdded += new DbankCompoundsEventHandler(AddCompoundsToSelectedList);
			// These subscriptions are never removed here, so the root list keeps this node alive
			// for as long as the list lives.
			myRootCompounds.CompoundsRemoved += new DbankCompoundsEventHandler(RemoveCompoundsFromSelectedList);

			myApedDatabase.DatabaseUpdate += new ApedDatabaseEventHandler(OnUpdateDatabase);
			myDataManager.DataManagerUpdate += new ApedMMCEventHandler(OnDataManagerUpdate);
		 }		
		


		private void onToolbarClickEvent(object sender, NodeEventArgs args)
		{
			int toolbarClickID = ((CommandArgs)args).m_command;
			switch (toolbarClickID)
			{
					// Do nothing for now since there are no toolbar items.
				default:
					break;

			}
		}

		/// <summary>
		/// Adds menu items to the node.
		/// </summary>
		private void AddMenuItems()
		{
		}



		
		private void AddCompoundsToSelectedList(DbankCompoundList sender, System.Collections.ArrayList compounds, ApedNodeType nodeType, string nodeName)
		{
			// The view refreshes either for events tagged with this node's type and name, or
			// whenever this node is the current one, whichever node raised the event.
			if ((nodeType == myNodeType && nodeName == myNodeName) || (ApedGlobal.NodeName == myNodeName))
				ShowCompounds();
		}

		
		private void RemoveCompoundsFromSelectedList(DbankCompoundList sender, System.Collections.ArrayList compounds, ApedNodeType nodeType, string nodeName)
		{
			if ((nodeType == myNodeType && nodeName == myNodeName) || (ApedGlobal.NodeName == myNodeName))
				ShowCompounds();
		}

		private bool DBContainCompound(IDbankCompound dbc, System.Collections.ArrayList dbankcompIDs)
		{
			string compoundIndex;
			foreach(int i in dbankcompIDs)
			{
				compoundIndex = i.ToString();
				// The int ids are compared as strings against CompoundIndex, so any leading zeros
				// or other formatting in CompoundIndex prevent a match.
				if (compoundIndex == dbc.CompoundObjectOfId.CompoundIndex)
				{
					return true;
				}
			}
			return false;
		}
	
		/// <summary>
		/// Fired when compounds are added to the appropriate data tab control.
		/// </summary>
		/// <param name="sender">Calling control.</param>
		/// <param name="compounds">List of compounds added.</param>
		private void OnCompoundsAdded(object sender, object compounds)
		{			
			System.Collections.ArrayList dbankCompounds = (System.Collections.ArrayList)compounds;
			// Compounds picked in the control go into the shared root list tagged with this node,
			// and its CompoundsAdded event then triggers ShowCompounds.
			myRootCompounds.Adds(dbankCompounds,this.myNodeType,this.myNodeName);
		}


		/// <summary>
		/// Command handler for selecting compounds for the pair data.
		/// </summary>
		/// <param name="obj">Calling control.</param>
		/// <param name="node">Property definition node.</param>
		private void onSelectCompoundsCommand(object obj, BaseNode node)
		{
			ApedGlobal.bAdvancedSearch  = true;
			LaunchSelectCompoundsDlg();
		}

		
		// Select Compound Section STARTS HERE

		protected internal void LaunchSelectCompoundsDlg()
		{
			// Constructor
			BelneLia.APED.Controls.DbankCompoundDialogBox m_dbankCompDlgBox = new BelneLia.APED.Controls.DbankCompoundDialogBox(this);

			if( m_dbankCompDlgBox.TabDialogControl.OKorCancel ==  BelneLia.APED.Controls.DbankFindTabDialogCloseEventArgs.Close_Type.Cancel)
			{
				if( null != m_dbankCompDlgBox)
				{
					m_dbankCompDlgBox = null;
				}
				return;
			}

			if( null != m_dbankCompDlgBox)
			{
				m_dbankCompDlgBox = null;
			}						

		}

		// Select Compound Section ENDS HERE



		/// <summary>
		/// Sets the scope data item insertion from the node.
		/// Assume not expandible.
		/// </summary>
		/// <remarks>
		/// This is overridable by design -- but call the base function is you are not specifying GetFolderViewDataItem()
		/// with either direct construction of the data items or child creation through node creation and CreateChildScopeItem.
		/// </remarks>
		/// <param name="parentNode">Parent node of item we are adding.</param>
		/// <returns>Scope item to be added.</returns>

		public override Ironring.Management.MMC.SCOPEDATAITEM GetScopeDataItem(Ironring.Management.MMC.BaseNode parentNode)
		{
			//  Override this item to provide your own SCOPEDATAITEM.
			//  Controls such things as icon, state, children and display name.
			SCOPEDATAITEM scopeDataItem = base.GetScopeDataItem(parentNode);
			
			scopeDataItem.cChildren = 0;            // no children
			return scopeDataItem;

		}
		
		

		/// <summary>
		/// Sets context help values for the UI item this node represents.
		/// </summary>
		public override void OnContextHelp()
		{
			base.OnContextHelp();

			// Get the help file name
			string	m_strHelpFile;
			m_strHelpFile = GlobalControl.HelpFile +  @"#html/Databanks___PairData___View_Sheet.htm";

			ApedApplication.APEDHtmlHelpDisplay(m_strHelpFile);
		}

		/// <summary>
		/// Called when this ResultNode loses focus
		/// Releases the data tab control's resources.
		/// </summary>
		public override void OnDeselectScope()
		{
			base.OnDeselectScope ();
			

			// Excel is released only when this node is still the globally current one.
			if (ApedGlobal.NodeName == myNodeName)
			{
				try		//COM- component which might not regenerate on release
				{ 
                    ApedPairDataTabCtl pairDataTabCtl = (ApedPairDataTabCtl)(this.UserControl);
					if (pairDataTabCtl != null)
					{
						pairDataTabCtl.ReleaseExcel();
                        // bug#109910, force control to refresh for ability to close session from
                        // other tab dialogs.
                        pairDataTabCtl.Refresh();
					}
				}
				catch (GatewayException gateWayexc)
				{
					// An empty gateway message means the detailed text must be fetched from
					// ApedGlobal.GatewayError. If that text is also empty, nothing is shown.
					if(gateWayexc.Message == "")
					{
						string errMsg = ApedGlobal.GatewayError();
						if(errMsg != "")
							System.Windows.Forms.MessageBox.Show(errMsg, "APED", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
					}
					else
						System.Windows.Forms.MessageBox.Show(gateWayexc.Message, "APED", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);

				}
				catch(Exception oex)
				{
					// Errors from an already disposed control are expected during teardown and are
					// not shown to the user.
					if (oex.Message.Contains("Cannot access a disposed object") == false)
						System.Windows.Forms.MessageBox.Show(oex.Message, "Aped", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				}
			}

		}

		/// <summary>
		/// Called when this node recived the focus or lost it.
		/// </summary>
		/// <param name="bActivate">true if the node received the focus, false if it lost it.</param>
		/// <remarks>
		/// Generally you will not need to ovveride this function, but it is safe to call the 
		/// base class version of this function.
		/// </remarks>
		public override void OnActivate(bool bActivate)
		{
			base.OnActivate(bActivate);
		}

		/// <summary>
		/// Called when the node is single-clicked.
		/// </summary>
		/// <remarks>
		/// Generally you will not need to ovveride this function, but it is safe to call the 
		/// base class version of this function.
		/// </remarks>
		public override void OnClick()
		{
			base.OnClick();
		}

		/// <summary>
		/// Called when the user selects a child within the node.
		/// </summary>
		/// <remarks>
		/// Generally you will not need to ovveride this function, but it is safe to call the 
		/// base class version of this function.
		/// </remarks>
		public override void OnSelectResult()
		{
			base.OnSelectResult();
		}

		/// <summary>
		/// Called when the node has just become the active node, and the ChangeView has been called.
		/// </summary>
		/// <remarks>
		/// Generally you will not need to ovveride this function, but it is safe to call the 
		/// base class version of this function.
		/// </remarks>
		public override void OnViewChangeScope(BaseNode node)
		{
			base.OnViewChangeScope(node);
		}

		/// <summary>
		/// Called when the OCX is setup and initialized for the node.
		/// </summary>
		/// <param name="objOCX">The OCX object.</param>
		/// <remarks>
		/// This function must be overridden.
		/// </remarks>

		public override bool OnInitOcx(object objOCX)
		{

			base.OnInitOcx(objOCX);			
			Snapin.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			// The global node name is set before loading, because event handlers use it to decide
			// whether this node is the active one.
			ApedGlobal.NodeName = myNodeName;			
			try
			{	
		        // On success the method returns true. After any caught exception it returns false,
		        // once the finally block has reset the cursor.
		        ShowCompounds();
				return true;
			}
			catch(GatewayException gex)
			{
				System.Windows.Forms.MessageBox.Show(gex.Message, "APED", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
			}
			catch(Exception oex)
			{
				System.Windows.Forms.MessageBox.Show("An error occurred initializing pair properties: "  + oex.Message, "APED", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
			}
			finally
			{
				Snapin.Cursor = System.Windows.Forms.Cursors.Default;
			}
			return false;
		}

		// Handle Data Manager events
		private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
		{ 
			if(updateType == ApedUpdateType.Save)
			{
				if (ApedGlobal.NodeName == myNodeName)
				{
					try
					{	
						ShowCompounds();
					}
					catch(GatewayException gex)
					{
						if(gex.Message == "")
						{
							string errMsg = ApedGlobal.GatewayError();
							if(errMsg != "")
								System.Windows.Forms.MessageBox.Show(errMsg, "APED", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
						}
						else
							System.Windows.Forms.MessageBox.Show(gex.Message, "APED", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
					}
					catch(Exception oex)
					{
						if (oex.Message.Contains("Cannot access a disposed object") == false)
							System.Windows.Forms.MessageBox.Show(oex.Message, "Aped", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
					}

				}
			}
			if(updateType == ApedUpdateType.Import)
			{
				if (database == myApedDatabase.Name)
				{
				}
			}
		}


		// handle DatabaseUpdate events
		private void OnUpdateDatabase(object sender, ApedUpdateType updateType)
		{
			if (ApedGlobal.NodeName == myNodeName)
			{
				try		//COM- component which might not regenerate on release
				{
                    ApedPairDataTabCtl pairDataTabCtl = (ApedPairDataTabCtl)(this.UserControl);
                    pairDataTabCtl.NewCompoundsAdded -= new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                    pairDataTabCtl.NewCompoundsAdded += new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);

					// Database, databank and gateway are assigned only when they are still unset,
					// so an existing control keeps its earlier values.
					if (pairDataTabCtl.Database == null)
						pairDataTabCtl.SetDatabase(myDatabase, myApedDatabase);
					if (pairDataTabCtl.Databank == null)
						pairDataTabCtl.SetDatabank(myDatabank);
					if (pairDataTabCtl.CompoundPropertyGateway == null)
						pairDataTabCtl.SetGateway(myCompGateway);
						
					// Only a change in the number of compounds repopulates the list. Other update
					// types only ensure the control is set up.
					if(updateType == ApedUpdateType.NumComp)
					{
						//If the number of components in the databank has changed
						//(or databasecompound has just been removed from the databanklist)
						//Refresh the control
						ShowAllCompounds(pairDataTabCtl);
					}
				}
				catch (GatewayException gateWayexc)
				{
					if(gateWayexc.Message == "")
					{
						string errMsg = ApedGlobal.GatewayError();
						if(errMsg != "")
							System.Windows.Forms.MessageBox.Show(errMsg, "APED", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
					}
					else
						System.Windows.Forms.MessageBox.Show(gateWayexc.Message, "APED", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);

				}
				catch(Exception oex)
				{
					if (oex.Message.Contains("Cannot access a disposed object") == false)
						System.Windows.Forms.MessageBox.Show(oex.Message, "Aped", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				}
			}
		}


		/// <summary>
		/// Shows the compound data.
		/// </summary>
		private void ShowCompounds()
		{						
            ApedPairDataTabCtl pairDataTabCtl = (ApedPairDataTabCtl)(this.UserControl);
			if (pairDataTabCtl != null)
			{
                pairDataTabCtl.NewCompoundsAdded -= new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
                pairDataTabCtl.NewCompoundsAdded += new ApedSelectedCompoundsCtlEventHandler(OnCompoundsAdded);
				if (pairDataTabCtl.Database == null)
					pairDataTabCtl.SetDatabase(myDatabase, myApedDatabase);
				if (pairDataTabCtl.Databank == null)
					pairDataTabCtl.SetDatabank(myDatabank);
				if (pairDataTabCtl.CompoundPropertyGateway == null)
					pairDataTabCtl.SetGateway(myCompGateway);
                    // The control is refreshed after the working set is loaded, so the grid
                    // reflects the current root list.
                    ShowAllCompounds(pairDataTabCtl);
                pairDataTabCtl.Refresh();
			}
		}
		
			
			
		/// <summary>
		/// Populate compounds control with all of the compounds in selected databanks.
		/// </summary>
		/// <param name="pairDataTabCtl">Data tab control containing compound selection UI.</param>
		private void ShowAllCompounds(ApedPairDataTabCtl pairDataTabCtl )
		{
			if (myRootCompounds.Count > 0 )
			{
				// Make an ArrayList of the Selected Compounds
				System.Collections.ArrayList compounds = new System.Collections.ArrayList();
				foreach (IDbankCompound dbComp in myRootCompounds)
				{
					// The control receives the underlying Compound objects, not the IDbankCompound
					// wrappers.
					compounds.Add(dbComp.Compound);
				}

				pairDataTabCtl.SetWorkingCompounds(compounds);
			}
			else
			{
                //Need to send to the control the Add Compound button has been pushed so the all functionality appears
                //There were no compounds added but the Add Compounds button still has to be controlled.
                pairDataTabCtl.ActivateAddCompounds();
            }
		}

		#region IFindCompoundLauncher Members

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


		public void CompoundsAdded(System.Collections.IList AddedCompounds)
		{
			// add selected databasecompounds to exist pdata compounds list
			System.Collections.ArrayList dbankCompounds = (System.Collections.ArrayList)AddedCompounds;
			// The cast requires the dialog to pass an ArrayList, and any other IList
			// implementation throws InvalidCastException.
			myRootCompounds.Adds(dbankCompounds,this.myNodeType,this.myNodeName);
		}

		public bool CanModifyDatabankLists()
		{
			// The find dialog opened from this node may neither edit the databank lists nor show
			// the databanks tab.
			return false;
		}


		public bool CanShowDatabanksTab()
		{
			return false;
	    }


		public void GetSelectedDatabanks(out IDatabankCollection selectedDbanks)
		{
			// Only this node's databank is offered as the selection, and the out value is null
			// when there is none.
			if( myDatabank != null)
				selectedDbanks = new DatabankCollection(new IDatabank[] {myDatabank});
			else
				selectedDbanks = null;
		}

		public void SetSelectedDatabanks(IDatabankCollection selectedDbanks)
		{
		}

		public void GetAvailableDatabanks(out IDatabankCollection availableDbanks)
		{
			// The database's own Databank is offered as available, which can differ from
			// myDatabank.
			IDatabank databank = myApedDatabase.Databank;
			availableDbanks = new DatabankCollection(new IDatabank[] {databank});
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
