using System;
using System.Collections;
using System.Windows.Forms;
using Ironring.Management.MMC;
using BelneLia.APED.Controls;
using BelneLia.APED.ApedDataProvider;
using MenuItem = Ironring.Management.MMC.MenuItem;


namespace BelneLia.APED.ApedDataManager
{
	///<summary>
	/// Summary description for DatabanksNode.
	///</summary>
	internal class DatabanksNode : FormNode, IApedDatabases
	{
		// Local Variables ....
		private string      myApedDatabankName = "APEDGLOBALDatabanks";
		private ApedNodeType    myNodeType         = ApedNodeType.Databanks;
		private string      myNodeName         = "";
		private IDatabase   myDatabase = null;
		private IDatabank   myDatabank = null;
		private IDatabankCollection myDatabanks = null;
		private DbankCompoundList 	myRootCompounds = null;
		private IApedDatabase       myApedDatabase = null;
		private IApedDatabank       myApedDatabank = null;
		private int myServerRole = -1;
		private int myDatabaseRole = -1;
		private SortedList          myApedDatabases = null;
		private IApedMMC            myDataManager = null;
		private bool mybExpand  = false;
		private DatabanksNode myNode = null;
		private IDatabank myMergeToDbank = null;
		private bool mybLocalDB = false;

		///<summary>
		/// Constructor
		///</summary>
		///<param name="snapin"></param>
		///<param name="database"></param>
		///<param name="apedDatabase"></param>
		///<param name="rootCompounds"></param>
		///<param name="apedDatabases"></param>
		///<param name="dataManager"></param>
		public DatabanksNode(
			SnapinBase snapin,
			IDatabase database,
			IApedDatabase apedDatabase,
			DbankCompoundList  rootCompounds,
			SortedList apedDatabases,
			IApedMMC dataManager) : base(snapin)
		{
			myDatabase = database;
			myApedDatabase = apedDatabase;
			myServerRole = myApedDatabase.ServerRole;
			myDatabaseRole = myApedDatabase.DatabaseRole;
			myApedDatabases = apedDatabases;
			myRootCompounds = rootCompounds;
			myDataManager = dataManager;
			// This name identifies this node in ApedGlobal.NodeName, so the refresh handlers can
			// tell whether this node's view is the one on screen.
			myNodeName = myApedDatabase.Name + "Databanks";
			myNode = this;

			if (myDatabase != null)
			{
				// A data source counts as local only when its string contains all three of "pipe",
				// "tsql" and "query"; any other data source leaves the node treated as non-local.
				if (myDatabase.DataSource.Contains("pipe") && myDatabase.DataSource.Contains("tsql") && myDatabase.DataSource.Contains("query"))
				{
					mybLocalDB = true;
				}
			}

			Initialize();
			SetDatabanksNodeResultPaneImages(Snapin);
		}


		///<summary>
		/// Constructor
		///</summary>
		///<param name="snapin"></param>
		///<param name="database"></param>
		///<param name="rootCompounds"></param>
		///<param name="apedDatabase"></param>
		public DatabanksNode(SnapinBase snapin, IDatabase database, DbankCompoundList rootCompounds, 
			 IApedDatabase apedDatabase) : base (snapin)
		{
			myDatabase = database;
			myApedDatabase = apedDatabase;
			myServerRole = myApedDatabase.ServerRole;
			myDatabaseRole = myApedDatabase.DatabaseRole;
			myRootCompounds = rootCompounds;
			myDataManager = ApedGlobal.DataManager;
			myNodeName = myApedDatabase.Name + "Databanks";
			myNode = this;

			if (apedDatabase.Databanks != null) 
			{
				myDatabanks = apedDatabase.Databanks;

				// If several entries share the name, the last one is kept; if none match,
				// myApedDatabank stays null.
				ArrayList apedDatabanks = myApedDatabase.ApedDatabanks;
				foreach (IApedDatabank iApedDatabank in apedDatabanks) 
				{
					if (iApedDatabank.Name == myApedDatabankName) 
					{
						myApedDatabank = iApedDatabank;
					}
				}
			}

			if (myDatabase != null)
			{
				// The same local data source test as in the other constructor, so both ways of
				// building the node agree.
				if (myDatabase.DataSource.Contains("pipe") && myDatabase.DataSource.Contains("tsql") && myDatabase.DataSource.Contains("query"))
				{
					mybLocalDB = true;
				}
			}

			Initialize();
			SetDatabanksNodeResultPaneImages(Snapin);
		}


		
		///<summary>
		/// Method Initialize
		///</summary>
		void Initialize() 
		{
			// Set My Display Name.
			DisplayName = "Databanks";

			SetImageIndicesForNode();
			AddHandlers();
			AddMenuItems();

			ControlType = typeof(ApedDatabanksCtl);
		}


		///<summary>
		///  Add Local Event Handler
		///</summary>
		private void AddHandlers()
		{
			this.OnToolbarClickEvent += new NodeNotificationHandler(onToolbarClickEventHandler);
			// These subscriptions tie the node to the lifetime of the shared compound list,
			// database and data manager, which keep it alive while they raise events.
			myRootCompounds.DatabaseUpdated += new DatabaseUpdatedEventHandler(OnDatabaseUpdated);
			myApedDatabase.DatabaseUpdate += new ApedDatabaseEventHandler(OnUpdateDatabase);
			myDataManager.DataManagerUpdate += new ApedMMCEventHandler(OnDataManagerUpdate);
		}

		///<summary>
		/// Method AddMenuItems
		///</summary>
		///<remarks></remarks>
		private void AddMenuItems()
		{
			// The create command is added only when running against a local database server or as
			// admin. Otherwise the node has no top menu item.
			if (GlobalControl.localDBServer || GlobalControl.runAdmin) 
			{
				// Databank specific commands.
				MenuCommandHandler onCreateNewDatabanks = new MenuCommandHandler(onCreateNewDatabanksCommand);

				MenuItem createNewDatabanksMI = new MenuItem("&Create New Databanks...",
					"Create New Databanks in Database", onCreateNewDatabanks);

				AddTopMenuItem(createNewDatabanksMI);
			}
		}


		///<summary>
		///  Method InitToolBar
		/// </summary>
		///<param name="mySnapin"></param>
		internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
		{
		}


		///<summary>
		/// Toolbar click event handler
		///</summary>
		///<param name="sender"></param>
		///<param name="args"></param>
		void onToolbarClickEventHandler(object sender, NodeEventArgs args)
		{
			int toolbarIndex;

			// The notification args are always treated as CommandArgs here; the command id is
			// compared against the toolbar bitmap indices.
			toolbarIndex = ((CommandArgs) args).m_command;

			if (toolbarIndex == (int)ApedDataManagerSnapIn.BitmapIndices.AddDatabank16)
			{
				MessageBox.Show("Toolbar AddDatabank16 " + toolbarIndex);
			}
		}

		///<summary>
		/// OnSelectScope
		///</summary>
		public override void OnSelectScope()
		{
			base.OnSelectScope ();
			m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Databanks);

			// A DatabaseRole of 1 is treated as the master database; for any other role the create
			// command is hidden each time the scope is selected.
			if (myApedDatabase.DatabaseRole != 1)
			{ //not the master database, remove the "Create New Databanks..." menu 
				ArrayList menuItems = myNode.m_MenuItems;
				if (menuItems != null)
				{
					foreach (MenuItem menuItem in menuItems)
					{
						// Items are matched by their display text, so this string must match the
						// text used in AddMenuItems exactly.
						if (menuItem.Name == "&Create New Databanks...")
						{
							menuItem.Visible = false;
						}
					}
				}
			}
		}

		///<summary>
		/// Method GetScopeViewImageIndex
		///</summary>
		///<param name="isClosed"></param>
		///<param name="isGlobal"></param>
		///<returns></returns>
		protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
		{
			isGlobal = true;
			return (int)ApedDataManagerSnapIn.IconIndices.Databanks;
		}


		///<summary>
		/// Set Images Indices
		///</summary>
		private void SetImageIndicesForNode()
		{
			// The left-pane tree node view will be subscripted with these images 
			// based on the current node state via logic in GetScopeViewImageIndex.
			ClosedImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Databanks;
			OpenImageIndex   = (int)ApedDataManagerSnapIn.IconIndices.Databanks;

			// The right-pane result view will be subscripted with these images
			// dependent on the current display type and display mode.
			LargeImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Databanks;
			SmallImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Databanks;
		}

		///<summary>
		///  Get Image List, only needs to be called once.
		///</summary>
		///<param name="snapin"></param>
		private void SetDatabanksNodeResultPaneImages(SnapinBase snapin)
		{
			ResultPaneImages = snapin.Images;
		}

		///<summary>
		///  Select Databanks command
		///</summary>
		void onSelectDatabanksToViewCommand(object obj, BaseNode node)
		{
			SelectDatabanks();
		}

		///
		///<summary>
		/// Create new databank command
		///</summary>
		void onCreateNewDatabankCommand(object obj, BaseNode node)
		{
			LauchCreateDatabankDlg();
		}

		///<summary>
		/// Method  onCreateNew Databank Command
		///</summary>
		///<param name="obj"></param>
		///<param name="node"></param>
		void onCreateNewDatabanksCommand(object obj, BaseNode node)
		{
			ArrayList RadioButtonsToEnableList = new ArrayList();

			RadioButtonsToEnableList.Add((int) ManageAPEDState.CreateDBStructure);

			RadioButtonsToEnableList.Add((int) ManageAPEDState.AddAndChangeDatabanks); 

			// Migrate from Legacy files is always enabled
			RadioButtonsToEnableList.Add((int) ManageAPEDState.MigrateFromLegacyFiles);

			// The merge target is cleared so this wizard does not merge into a databank chosen
			// earlier.
			myMergeToDbank = null;
			LaunchManageDatabanksWizard(RadioButtonsToEnableList);
			// The tree refresh runs after the wizard has closed, whatever the outcome.
			ApedGlobal.DataManager.Update(ApedUpdateType.RefreshTree, "");

		}

		///
		/// <summary>
		/// Method  onCreateLegacyFilesCommand
		///</summary>
		///<param name="obj"></param>
		///<param name="node"></param>
		void onCreateLegacyFilesCommand(object obj, BaseNode node)
		{
			LaunchCreateLegacyFilesWizard();
			ApedGlobal.DataManager.Update(ApedUpdateType.RefreshTree, "");
		}

		public override void OnContextHelp()
		{
			base.OnContextHelp ();
			String helpFile;
			helpFile = GlobalControl.HelpFile + @"#html/Databanks___Databanks_Sheet.htm";
			ApedApplication.APEDHtmlHelpDisplay(helpFile);
		}

		public override void OnDeselectScope()
		{
			base.OnDeselectScope();
		}

		///<summary>
		/// OnActivate
		///</summary>
		///<param name="bActivate"></param>
		public override void OnActivate(bool bActivate)
		{
			base.OnActivate(bActivate);
		}

		///<summary>
		/// OnClick
		///</summary>
		public override void OnClick()
		{
			base.OnClick ();
		}

		///<summary>
		/// OnSelectResult
		///</summary>
		public override void OnSelectResult()
		{
			base.OnSelectResult ();
		}

		///<summary>
		/// OnViewChangeScope
		///</summary>
		///<param name="node"></param>
		public override void OnViewChangeScope(BaseNode node)
		{
			base.OnViewChangeScope (node);
		}

		public override void OnExpand()
		{
			base.OnExpand();

			Snapin.Cursor = Cursors.WaitCursor;
			// This flag marks that child nodes exist, so later database-change events rebuild
			// them; before the first expand those events are ignored.
			mybExpand = true;

			try 
			{
				updateChildNodes();
			} 
			catch (GatewayException en) 
			{
				MessageBox.Show(en.Message, "APED", MessageBoxButtons.OK,MessageBoxIcon.Warning);
				BaseNode node = new BaseNode(Snapin);
				node.DisplayName = "(Error)";
				node.Insert(this);
			} 
			catch (Exception e) 
			{
				MessageBox.Show("An error occurred initializing the list of databanks: " + e.Message, 
					"APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				BaseNode node = new BaseNode(Snapin);
				node.DisplayName = "(Error)";
				node.Insert(this);
			} 
			finally 
			{
				Snapin.Cursor = Cursors.Default;
			}

		}

		///<summary>
		/// OnInitOCX
		///</summary>
		///<param name="objOCX"></param>
		///<returns></returns>
		public override bool OnInitOcx(object objOCX)
		{
			base.OnInitOcx (objOCX);

			Snapin.Cursor = Cursors.WaitCursor;
			// Recording this node as the current view makes later RefreshTree and RefreshDatabanks
			// notifications redraw this control and not one that is hidden.
			ApedGlobal.NodeName = myNodeName;

			try 
			{
				ShowGeneralInfo();
				return true;
			} 
			catch (Exception e) 
			{
				MessageBox.Show("An error occurred initializing the databanks information: " + e.Message, 
					"APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			} 
			finally 
			{
				Snapin.Cursor = Cursors.Default;
			}
			return false;

		}
	
		///<summary>
		/// Method OnDataManagerUpdate
		///</summary>
		private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
		{
			switch (updateType)
			{
				case ApedUpdateType.RefreshTree:

					if (ApedGlobal.NodeName == myNodeName)
					{
						try
						{
							ShowGeneralInfo();
						}
					
						catch (GatewayException en) 
						{
							// An empty gateway message means the detail is held globally, so it is
							// fetched from GatewayError and shown only if that is not empty.
							if (en.Message == "") 
							{
								string errorMessage = ApedGlobal.GatewayError();
								if (errorMessage != "") 
								{
									MessageBox.Show(errorMessage, "APED", 
										MessageBoxButtons.OK, MessageBoxIcon.Warning);
								}
							} 
							else 
							{
								MessageBox.Show(en.Message,"APED",MessageBoxButtons.OK,MessageBoxIcon.Warning);
							}
						} 
						catch (Exception e) 
						{
							// Errors whose text mentions a disposed object are dropped silently;
							// every other error is shown.
							if (!e.Message.Contains("Cannot access a disposed object"))
							{
								MessageBox.Show(e.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
						}
					}
					break;

				case ApedUpdateType.DatabanksChange:
					// Only notifications for this database's name are acted on, and only once the
					// node has been expanded.
					if (database == myApedDatabase.Name)
					{
						if (mybExpand)
						{
							try
							{
								// The cached collection is cleared and the children are removed
								// before rebuilding, so databanks that have been deleted do not
								// stay in the tree.
								myDatabanks = null;
								Remove(true);
								updateChildNodes();
							} 
							catch (GatewayException en) 
							{
								if (en.Message == "") 
								{
									string errorMessage = ApedGlobal.GatewayError();
									if (errorMessage != "") 
									{
										MessageBox.Show(errorMessage, "APED", 
											MessageBoxButtons.OK, MessageBoxIcon.Warning);
									}
								} 
								else 
								{
									MessageBox.Show(en.Message,"APED",MessageBoxButtons.OK,MessageBoxIcon.Warning);
								}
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
					break;

				case ApedUpdateType.DatabaseNameChange:
					if (database == myApedDatabase.Name) 
					{
						// After a rename, the database object is taken again from the APED
						// database so later calls use the current one.
						myDatabase = myApedDatabase.Database;
					}
					break;
			}

		}


		///<summary>
		///  Method OnDatabaseUpdated
		///</summary>
		///<param name="sender"></param>
		///<param name="databaseName"></param>
		private void OnDatabaseUpdated(object sender, string databaseName)
		{
			// Matching is on the database alias, not on the APED database name used by the data
			// manager notifications.
			if (databaseName == myDatabase.Alias) 
			{
				if (mybExpand)
				{
					myDatabanks = null;
					Remove(true);
					updateChildNodes();

					// if the current view is this node, refresh
					if (ApedGlobal.NodeName == myNodeName)
					{
						ShowGeneralInfo();
					}
				}
			}
		}


		///<summary>
		///  Method OnUpdateDatabase
		///</summary>
		///<param name="sender"></param>
		///<param name="updateType"></param>
		private void OnUpdateDatabase(object sender, ApedUpdateType updateType)
		{
			if (ApedGlobal.NodeName == myNodeName)
			{
				try
				{
					switch (updateType)
					{
						case ApedUpdateType.RefreshDatabanks:
							myDatabanks = null;
							Remove(true);
							updateChildNodes();
							ShowGeneralInfo();
							break;

						default:
							break;
					}
				}

				catch (GatewayException en) 
				{
					if (en.Message == "") 
					{
						string errorMessage = ApedGlobal.GatewayError();
						if (errorMessage != "") 
						{
							MessageBox.Show(errorMessage, "APED", 
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					} 
					else 
					{
						MessageBox.Show(en.Message,"APED",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					}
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



		///<summary>
		/// Method updateChildNodes
		///</summary>
		private void updateChildNodes()
		{
			// Databanks are loaded on demand the first time they are needed; after that the cached
			// list is reused.
			if (myApedDatabase.ApedDatabanks == null)
			{
				ApedSharedMethods.GetAllDatabanks(myApedDatabase);
			}
		
			myDatabanks = myApedDatabase.Databanks;

			if (myDatabanks != null)
			{
				// The SortedList orders the nodes by databank name. A duplicate name makes Add
				// throw, which ends the rebuild before any node is inserted.
				SortedList dbankList = new SortedList();
				foreach (IDatabank databank in myDatabanks) 
				{
					dbankList.Add(databank.Name, databank);
				}

				foreach (IDatabank databank in dbankList.Values) 
				{
					try 
					{
						// A databank whose node fails to build is skipped, so the others are still
						// shown.
						addDatabankNode(databank);
					} 
					catch (Exception) 
					{
					}
				}
			}
		}


		///<summary>
		/// Add databank node
		///</summary>
		///<param name="databank"></param>
		private void addDatabankNode(IDatabank databank) 
		{
			DatabankNode databankNode = new DatabankNode(Snapin, this, databank, 
				myRootCompounds, myDatabase, myApedDatabase, myApedDatabases, myDataManager);

			// Any child with the same display name is removed first, so a rebuild never shows a
			// databank twice.
			foreach (BaseNode existingNode in Children) 
			{
				if (existingNode.DisplayName == databank.Name) 
				{
					existingNode.Remove(false);
				}
			}

			databankNode.Insert(this);
		}

		///<summary>
		/// Property NodeName
		///</summary>
		public string NodeName
		{
			get { return myNodeName;}
		}

		///<summary>
		/// Method ShowGeneralInfo
		///</summary>
		private void ShowGeneralInfo()
		{
			ApedDatabanksCtl dbCtrl = (ApedDatabanksCtl) UserControl;
			if (dbCtrl != null)
			{
				// The summary control is always shown read-only on this node.
				dbCtrl.IsReadOnly = true;
				dbCtrl.SetApedDatabase(myApedDatabase);
				dbCtrl.Refresh();
			}
		}

		internal IDatabankCollection SelectedDatabanks
		{
			get
			{
				return myDatabanks;
			}
		}

		///<summary>
		/// Method SelectDatabanks
		///</summary>
		private void SelectDatabanks()
		{
			ApedStringSelectionForm selectForm = new ApedStringSelectionForm();
			selectForm.Text = "Select Databanks to View";

			IDatabankCollection allDatabanks = null;
			// The list of all databanks comes from the database itself, not from the cached
			// collection.
			myDatabase.EnumerateDatabanks(ref allDatabanks);

			foreach (IDatabank databank in allDatabanks)
			{
				selectForm.AddAvailableString(databank.Name);
			}

			foreach (BaseNode node in m_ChildNodes)
			{
				selectForm.AddSelectedString(node.DisplayName);
			}

			if (selectForm.ShowDialog() == DialogResult.OK)
			{
				ArrayList selectedDbanks = selectForm.SelectedStrings;
				foreach (string dbankName in selectedDbanks)
				{
					foreach (IDatabank databank in allDatabanks)
					{
						if (databank.Name == dbankName)
						{
							AddDatabankToSelectedList(databank);
							break;
						}
					}
				}

				ArrayList unSelectedDbanks = selectForm.UnSelectedStrings;
				foreach (string Name in unSelectedDbanks)
				{
					// Hiding a databank removes its node through the node itself, which calls
					// RemoveDatabank to update the collection.
					foreach (BaseNode node in m_ChildNodes)
					{
						if (node.DisplayName == Name)
						{
							((DatabankNode)node).RemoveThisNode();
						}
					}
				}
			}
		}

		///<summary>
		///  Method AddDatabankToSelectedList
		///</summary>
		///<param name="iDbankToAdd"></param>
		///<returns></returns>
		internal bool AddDatabankToSelectedList(IDatabank iDbankToAdd)
		{
			// Returns true without adding anything when a databank of the same name is already
			// listed. Returns false when the databank belongs to another database.
			foreach (IDatabank databank in myDatabanks)
			{
				if (databank.Name == iDbankToAdd.Name)
				{
					return true;
				}
			}

			if (!myDatabase.Equals(iDbankToAdd.Database))
			{
				return false;
			}
		
			myDatabanks.Add(iDbankToAdd);

			DatabankNode  databankNode = new DatabankNode(Snapin, this, iDbankToAdd, myRootCompounds, myApedDatabase);
			databankNode.Insert(this);

			return true;
		}

		///<param name="nodeToRemove"></param>
		protected internal void RemoveDatabank(DatabankNode nodeToRemove)
		{
			// The databank is removed from both the collection and the children, so the two stay
			// in step.
			myDatabanks.Remove(nodeToRemove.NodeDatabank);
			Children.Remove(nodeToRemove);
		}

		///<summary>
		/// Method LaunchCreateDatabankForm
		///</summary>
		internal void LauchCreateDatabankDlg()
		{
			ApedAddNewDatabankForm createNewDatabankForm = new ApedAddNewDatabankForm();
			createNewDatabankForm.SetDatabase(myDatabase);

			// Nothing is added if the dialog is cancelled or no databank was created.
			if (createNewDatabankForm.ShowDialog() == DialogResult.OK &&
				createNewDatabankForm.NewDatabank != null)
			{
				AddDatabankToSelectedList(createNewDatabankForm.NewDatabank);
			}
		}


		///<param name="obj"></param>
		///<param name="node"></param>
		private void OnViewChangesCommand(object obj, BaseNode node)
		{
			LaunchViewChangesForm();
		}

		///<param name="obj"></param>
		///<param name="node"></param>
		private void OnSubmitChangesCommand(object obj, BaseNode node)
		{
			LaunchSubmitChangesForm();
		}

		///<summary>
		///  Method LaunchViewChangesForm
		/// </summary>
		internal void LaunchViewChangesForm()
		{
			// A null AllChangedProperties or a count of zero means there are no pending changes.
			if (myApedDatabase.AllChangedProperties != null && myApedDatabase.AllChangedProperties.Count > 0)
			{
				ApedViewChangesForm viewChangesForm = new ApedViewChangesForm(myDatabase, myApedDatabase);
				viewChangesForm.ShowDialog();
			}
			else 
			{
				MessageBox.Show("Currently there are no pending changes", "Clear Changes");
			}
		}

		///<summary>
		/// Method LaunchSubmitChangesForm
		///</summary>
		internal void LaunchSubmitChangesForm()
		{
			if (myApedDatabase.AllChangedProperties != null && myApedDatabase.AllChangedProperties.Count > 0)
			{
				ApedSubmitForm submitForm = new ApedSubmitForm(myDatabase, myApedDatabase);
				submitForm.ShowDialog();
			}
			else 
			{
				MessageBox.Show("Currently there are no pending changes", "Clear Changes");
			}
		}

		///<summary>
		///  Method LaunchManageDatabanksWizard
		///</summary>
		internal void LaunchManageDatabanksWizard(ArrayList RadioButtonsToEnableList)
		{
			// The database, master and global numbers are loaded only when setup has not been done
			// yet; bSetup is reset after the wizard either way.
			if (!myApedDatabase.bSetup)
			{
				// get database, master, primar_global numbers
				ApedUtils.GetAllInformation(myDatabase,myApedDatabase);
			}

			// The wizard sets this global flag when aborted, so it must be cleared before showing
			// the wizard, or an earlier abort would be taken for this one.
			ApedGlobal.bAbort = false; // the wizard is clicked from the main application is not aborted

			IDatabankCollection dbankList = null;
			myDatabase.EnumerateDatabanks(ref dbankList);


			//init and show
			ApedDatabanksWizardForm createDatabankWizard = new ApedDatabanksWizardForm(myDatabase, myApedDatabases);

			// set the databank to merge to
			createDatabankWizard.SetDatabankToMergeData(myMergeToDbank);

			createDatabankWizard.EnableRadioButtons(RadioButtonsToEnableList);
			createDatabankWizard.FinishClicked += new ApedClickEventHandler(OnFinishClicked);

			// when the user's privilige level is at least DBADMIN or master database
			// password for this user is known
			string userPassword;
			GetUserPassword(myDatabase, out userPassword);
			// The password is passed to the wizard only when it is neither null nor empty.
			if (userPassword != null && userPassword != "")
			{
				createDatabankWizard.UserPassword = userPassword;
			}

			DialogResult result = createDatabankWizard.ShowDialog();

			// When aborted, compound and databank refreshes are skipped; a ReSync reloads the
			// previous local state instead.
			if (ApedGlobal.bAbort)
			{
				// operation aborted - reset all flags
				myApedDatabase.bSetup = false;

				// read old local DB back
				ApedGlobal.DataManager.Update(ApedUpdateType.ReSync, "");
				return;
			}

			// Compound changes are flagged and broadcast before the databank refresh.
			if (createDatabankWizard.bCompoundsChanged)
			{
				myApedDatabase.bNewCompounds = true;
				ApedGlobal.DataManager.Update(ApedUpdateType.CompoundChange, myApedDatabase.Name);
			}
				
			myApedDatabase.bSetup = false;

			// The databanks are reloaded and the shared entry is replaced before DatabanksChange
			// is broadcast, so the nodes that handle it rebuild from the new list.
			ApedSharedMethods.GetAllDatabanks(myApedDatabase);
			myApedDatabases[myApedDatabase.Name] = myApedDatabase;

			ApedGlobal.DataManager.Update(ApedUpdateType.DatabanksChange, myApedDatabase.Name);
		}

		///<summary>
		/// Method LaunchCreateLegacyFilesWizard
		///</summary>
		internal void LaunchCreateLegacyFilesWizard()
		{
		}

		///<summary>
		///  Method ContainThisDatabank
		///</summary>
		///<param name="databanks"></param>
		///<param name="thisDatabank"></param>
		///<returns></returns>
		private bool ContainThisDatabank(IDatabankCollection databanks, IDatabank thisDatabank)
		{
			foreach (IDatabank databank in databanks)
			{
				if (databank.Name == thisDatabank.Name)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Captures the Manage Databanks Wizard Finish event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="changedPropertyList"></param>
		private void OnFinishClicked(object sender, object changedPropertyList)
		{
		}

		///<summary>
		/// Set Databank to merge to
		///</summary>
		///<param name="MergeToThisDbank"></param>
		public void SetDatabankToMergeData(IDatabank MergeToThisDbank)
		{
			myMergeToDbank = MergeToThisDbank;
		}

		#region IApedDatabases Members


		/// <summary>
		/// Return a list of all servers on network registered to this "type" of database.
		/// </summary>
		/// <param name="databaseType"></param>
		/// <param name="localServerNames"></param>
		public void GetLocalServerNames(string databaseType, out System.Collections.ICollection localServerNames)
		{
			localServerNames = null;
		}

		/// <summary>
		/// Get Password fo rthis existing database.
		/// </summary>
		/// <param name="database"></param>
		/// <param name="userPassword"></param>
		public void GetUserPassword(IDatabase database, out string userPassword)
		{
			userPassword = null;
		}

		/// <summary>
		/// Return true if specific database, user and password is valid on this server.
		/// </summary>
		/// <param name="databaseType"></param>
		/// <param name="serverName"></param>
		/// <param name="userName"></param>
		/// <param name="userPassword"></param>
		/// <param name="databaseName"></param>
		/// <returns></returns>
		public bool ValidateDatabaseName(string databaseType, string serverName, string userName, string userPassword, string databaseName)
		{
			return false;
		}

		/// <summary>
		/// Return true if specific user on the server exists.
		/// </summary>
		/// <param name="databaseType"></param>
		/// <param name="serverName"></param>
		/// <param name="userName"></param>
		/// <returns></returns>
		public bool ValidateUserName(string databaseType, string serverName, string userName)
		{
			return false;
		}

		/// <summary>
		/// Return true if specific server name exists.
		/// </summary>
		/// <param name="databaseType"></param>
		/// <param name="serverName"></param>
		/// <returns></returns>
		public bool ValidateServerName(string databaseType, string serverName)
		{
			return false;
		}

		/// <summary>
		/// Return true if user has privilege level to create database.
		/// </summary>
		/// <param name="databaseType"></param>
		/// <param name="serverName"></param>
		/// <param name="userName"></param>
		/// <param name="userPassword"></param>
		/// <returns></returns>
		public bool ValidateUser(string databaseType, string serverName, string userName, string userPassword)
		{
			return false;
		}

		/// <summary>
		/// Method  ApplyDatabaseSecurity.
		/// </summary>
		/// <param name="database"></param>
		/// <param name="afwSecurityOptions"></param>
		public bool SetDatabaseSecurityOptions(IDatabase database, object afwSecurityOptions)
		{
			return false;
		}

		/// <summary>
		/// Create new database.
		/// </summary>
		/// <param name="databaseType"></param>
		/// <param name="serverName"></param>
		/// <param name="databaseName"></param>
		/// <param name="userName"></param>
		/// <param name="userPassword"></param>
		/// <param name="creator_Pwd"></param>
		/// <param name="database"></param>
		public void CreateNewDatabase(string databaseType, string serverName, string databaseName, 
			string userName, string userPassword, string creator_Pwd, out IDatabase database)
		{
			// database stays null if creation fails or the type is not supported, because errors
			// are shown here and not rethrown.
			database = null;
			try
			{
				// CompareTo is case-sensitive, so only the exact text "SQL Server" creates a
				// database; every other type only shows a message.
				if (databaseType.CompareTo("SQL Server") == 0)
				{
					SqlServerDatabase sqlDatabase = new SqlServerDatabase();
					string sqlFile = "";
					string apedSeed = "";
					// The creator password is passed through as the master value for the new
					// database; the SQL file and seed are passed empty.
					string apedMaster = creator_Pwd;
					sqlDatabase.CreateNew(databaseName, serverName, userName, userPassword, databaseName, sqlFile, apedSeed, apedMaster);
					database = sqlDatabase;
				}
				else
				{
					MessageBox.Show("This function is not supported for Oracle databases", "APED",
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch(GatewayException e) 
			{
				MessageBox.Show(e.Message, "APED", MessageBoxButtons.OK,MessageBoxIcon.Warning);
			} 
			catch (Exception e) 
			{
				MessageBox.Show("An error occurred creating the database: " + e.Message, "APED", 
					MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Method: RegisterDatabase
		/// This API is used to create an alias used by the connection class
		/// </summary>
		/// <param name="databaseType"></param>
		/// <param name="databaseAlias"></param>
		/// <param name="serverName"></param>
		/// <param name="databaseName"></param>
		/// <param name="userName"></param>
		/// <param name="userPassword"></param>
		/// <param name="database"></param>
		public void RegisterDatabase(string databaseType, string databaseAlias, string serverName, 
			string databaseName, string userName, string userPassword, out IDatabase database)
		{
			database = null;
		}

		///<summary>
		/// Delete database
		///</summary>
		///<param name="database"></param>
		public void DeleteDatabase(IDatabase database)
		{
		}

		///<summary>
		/// Method BackupDatabase
		///</summary>
		///<param name="databaseType"></param>
		///<param name="serverName"></param>
		///<param name="databaseName"></param>
		///<param name="userName"></param>
		///<param name="userPassword"></param>
		///<param name="backupToFileName"></param>
		///<returns></returns>
		public bool BackupDatabase(DatabaseProviderType databaseType, string serverName, string databaseName, 
			string userName, string userPassword, string backupToFileName)
		{
			return false;
		}

		///<summary>
		/// Method RestoreDatabase
		///</summary>
		///<param name="databaseType"></param>
		///<param name="serverName"></param>
		///<param name="databaseName"></param>
		///<param name="userName"></param>
		///<param name="userPassword"></param>
		///<param name="restoreFromFileName"></param>
		///<returns></returns>
		public bool RestoreDatabase(DatabaseProviderType databaseType, string serverName, string databaseName, string userName,
			string userPassword, string restoreFromFileName)
		{
			return false;
		}

		///<summary>
		///  Method CopyCompleteDatabase
		///</summary>
		///<param name="databaseType"></param>
		///<param name="sourceServerName"></param>
		///<param name="sourceDatabaseName"></param>
		///<param name="sourceUserName"></param>
		///<param name="sourceUserPassword"></param>
		///<param name="destServerName"></param>
		///<param name="destDatabaseName"></param>
		///<param name="destUserName"></param>
		///<param name="destUserPassword"></param>
		///<returns></returns>
		public bool CopyCompleteDatabase(DatabaseProviderType databaseType, string sourceServerName, string sourceDatabaseName, string sourceUserName, 
			string sourceUserPassword, string destServerName, string destDatabaseName, string destUserName, string destUserPassword)
		{
			return false;
		}
		#endregion
	}
}
