#region Using directives

using System;
using Ironring.Management.MMC;
using System.IO;
using System.Collections;
using MMC = Ironring.Management.MMC;
using MenuItem = Ironring.Management.MMC.MenuItem;
using BelneLia.APED.Controls;

using BelneLia.APED.ApedDataProvider;

using System.Windows.Forms;
using SQLDMO;

#endregion

namespace BelneLia.APED.ApedDataManager
{
	/// <summary>
	/// Scope node representing one registered database.
	/// </summary>
	internal class DatabaseNode : FormNode, IApedDatabases
	{
		#region Private Member Variables

		private IDatabase     myDatabase = null;
		private IDatabank     myDatabank = null;
		private IDatabankCollection myDatabanks = null;
		
		private CompoundsNode  myCompoundsNode     = null;
		private PropertiesAndParametersNode myPropertiesAndParametersNode = null;

		
		private DatabasesNode  myNodeDatabases = null;
		private DatabanksNode  myDatabanksNode = null;

		private UserOptionsClass myDatabaseUserOptions = new UserOptionsClass();
		private IApedDatabase myApedDatabase = null;
		private SortedList myApedDatabases = null;
		private	DbankCompoundList myCompounds = null;

		private ICompoundManager myCompoundManager = null;
		private IPropertyManager myPropertyManager = null;
		

		private DatabaseNode myNode = null;
		private IApedMMC myDataManager = null;
		
		private const string DBTYPE_ORACLE = "Oracle";
		private const string DBTYPE_SQLSERVER = "SQL Server";
		

		private bool    bEdit=false;		/* If we can edit the database */
		private bool    bDelete=false;		/* If we can delete it from the server */

		/* These are the eight system nodes under this node. They cannot be renamed, to preserve proper working.*/ 
	    private string[] m_nodes = {"APEDGLOBALCompounds", 
			                        "APEDGLOBALPropertiesAndParameters", 
			                        "APEDGLOBALPure", 
			                        "APEDGLOBALBinary", 
			                        "APEDGLOBALTernary", 
			                        "APEDGLOBALPair", 
			                        "APEDGLOBALDatabanks",
			                        "APEDGLOBALAuditLog",
			                        "APEDGLOBALChangeControl"
		                           };
		private string  myNodeName = "";
		private string  myServerName = "";
		private Int32   sqlVersion = -1;
		private Int32	myServerRole = -1;			/* The user's role on the server. */
		private Int32   myDatabaseRole = -1;		/* The user's role in the database. */
		private bool    mybLocalDB = false;
		#endregion

		/*=====================================================================
		 '  Constructor of DatabaseNode Class.
		 ' 
		 '  Called from DatabasesNode.Constructor.
		 '====================================================================*/
		public DatabaseNode(SnapinBase snapin, DatabasesNode parentNode, IDatabase database, SortedList apedDatabases
							  , IApedMMC dataManager) : base(snapin)
		{
			myDatabase = database;
			myApedDatabases = apedDatabases;
			myDataManager = dataManager;

			/*--------------------------------------------------------------- 
			 ' Update myApedDatabase whenever database is changed.
			 ' Need to check this later whether it causes flickering or not.
			 '
			 ' Since Server Explorer (the Tree view) updates itself when something is deleted
			 ' (But not when something is added or the connection string), we can
			 ' can afford to call this every time to ensure we have the right
			 ' myApedDatabase and see the right databases.
			 '--------------------------------------------------------------*/
			for (int i=0;i< myApedDatabases.Count;i++)
			{
				IApedDatabase TempApedDb = (IApedDatabase) myApedDatabases.GetByIndex (i);

				if (TempApedDb.Name == myDatabase.Alias)
				{
					myApedDatabase = TempApedDb;
				}
			}

            // This null check comes after myDatabase.Alias has already been read in the loop
            // above, so a null database fails before it is reached.
            if (myDatabase != null)
            {
                if (myDatabase.DataSource.Contains("pipe") && myDatabase.DataSource.Contains("tsql") && myDatabase.DataSource.Contains("query"))
                {
                    mybLocalDB = true;
                }
            }

            myNodeName = myDatabase.Alias; 

			myNode = this;
			myNodeDatabases = parentNode;
			// Roles must be known before SetEditMode and SetDeleteMode run. Those two must run
			// before Initialize, because AddMenuItems reads bEdit and bDelete and the menus are
			// built only once.
			GetRolesForThisDB();

			/* Determine whether this database can be edited or deleted by the user. */
			bEdit = SetEditMode();
			bDelete = SetDeleteMode();

			Initialize();
			SetDatabaseNodeResultPaneImages(m_Snapin);
			
		}


		/*=====================================================================
		 '  Constructor of DatabaseNode Class.
		 ' 
		 '  Called from GlobalControl.CloseDatabase and 
		 '              GlobalControl.InitializeDatabaseNode.
		 '====================================================================*/
		public DatabaseNode(SnapinBase snapin, IDatabase database, IApedDatabase apedDatabase) : base(snapin)
		{
			myDatabase = database;
			myApedDatabase = apedDatabase;
			myDataManager = ApedGlobal.DataManager;
			myNodeName = myDatabase.Alias;
			myNode = this;

			// EnumerateDatabanks fills this by ref. If it stays null, apedDatabase.Databanks is
			// left unchanged.
			IDatabankCollection dbanks;
			dbanks = null; 
			if (myCompoundManager == null)
			{
				ISupportsCompounds supportsCompounds = myDatabase as ISupportsCompounds;
				if (supportsCompounds != null)
				{
					myCompoundManager = supportsCompounds.CompoundManager;
				}
			}

			if (myPropertyManager == null)
			{
				ISupportsProperties supportsProperties = myDatabase as ISupportsProperties;
				if (supportsProperties != null)
				{
					myPropertyManager = supportsProperties.PropertyManager;
				}
			}

			database.EnumerateDatabanks(ref dbanks);
			if (dbanks != null)
			{
				apedDatabase.Databanks = dbanks;

				ArrayList pureDatabases = new ArrayList();
                ArrayList iDatabases = new ArrayList();

				// Each databank is checked twice in the sundry data, once under its pure entry
				// name and once under its own name. A databank can land in both lists, but never
				// twice in the same list.
				foreach (IDatabank databank in dbanks)
				{
					string sPureName = PureDatabankInfoObject.GetSundryDataTableEntryName(databank.Name);

                    // This cast throws if the database does not implement ISupportsSundryData.
                    IDatabaseObject ido1 = ((ISupportsSundryData)database).SundryDataManager.GetItem(sPureName);

                    PureDatabankInfoObject pureDBInfo = ido1 as PureDatabankInfoObject;

                    if (pureDBInfo != null && !pureDatabases.Contains(databank))
                    {
                        pureDatabases.Add(databank);
                    }

                    IDatabaseObject ido2 = ((ISupportsSundryData)database).SundryDataManager.GetItem(databank.Name);

                    InteractionParameterDatabankInformationObject ipDBInfo = ido2 as InteractionParameterDatabankInformationObject;

                    if (ipDBInfo != null && !iDatabases.Contains(databank))
                    {
                        iDatabases.Add(databank);
                    }
                }
			}

            if (myDatabase != null)
            {
                if (myDatabase.DataSource.Contains("pipe") && myDatabase.DataSource.Contains("tsql") && myDatabase.DataSource.Contains("query"))
                {
                    mybLocalDB = true;
                }
            }

			GetRolesForThisDB();


			/* Determine whether this database can be edited or deleted by the user. */
			bEdit = SetEditMode();
			bDelete = SetDeleteMode();

			Initialize();
			SetDatabaseNodeResultPaneImages(m_Snapin);
		}

		/*=====================================================================
		 '  This function does the following:
		 '
		 '  1. Set Node's name;
		 '  2. Set the node's image indices;
		 '  3. Add handler for the node's events;
		 '  4. Add necessary Menu items and create their handlers.
		 '
		 '  Called from the two constructors.
		 '====================================================================*/
		private void Initialize()
		{
			// The alias is used as the display name. myNodeName holds the same value and is
			// matched against ApedGlobal.NodeName by the update handlers.
			DisplayName = myDatabase.Alias; 	// Doesn't change since Database Alias is unmodified.

			SetImageIndicesForNode();

			AddHandlers();
		     
			AddMenuItems();

		    ControlType = typeof(ApedDatabaseCtl);
		}


		/*=====================================================================
		 '  This function does the following
		 '
		 '  1. Add OnToolbarClickEvent to this node;
		 '  2. Add DatabaseUpdate to myApedDatabase;
		 '  3. Add DataManagerUpdate to myDataManager.
		 '
		 '  Called from Initialize().
		 '====================================================================*/
		private void AddHandlers() 
		{
			OnToolbarClickEvent += new NodeNotificationHandler(onToolbarClickEventHandler);
			// Both subscriptions hold this node alive through those objects' events, and nothing
			// removes them.
			myApedDatabase.DatabaseUpdate += new ApedDatabaseEventHandler(OnUpdateDatabase);
			myDataManager.DataManagerUpdate += new ApedMMCEventHandler(OnDataManagerUpdate);
		}

		/*=====================================================================
		 '  This function does the following
		 '
		 '  1. Add necessary Menu items to this node;
		 '  2. Create their handlers.
		 '
		 '  Called from Initialize().
		 '====================================================================*/
		private void AddMenuItems() 
		{
			MenuCommandHandler menuCmdHandler ;
			MenuItem menuItem;

			menuCmdHandler = new MenuCommandHandler(onEditRegistrationCommand);
			menuItem = new MenuItem("Database &Registration Properties...", "View the database registration properties", menuCmdHandler);
			AddTopMenuItem(menuItem);
			
			menuCmdHandler = new MenuCommandHandler(onDeleteRegistrationCommand);
			menuItem = new MenuItem("&Delete Database Registration...", "Remove the database from APED Data Manager", menuCmdHandler);
			AddTopMenuItem(menuItem);
			
			// Delete and the change-related items are added only when the flags computed in the
			// constructor allow them. Later role changes never rebuild these menus.
			if (bDelete)
			{
				menuCmdHandler = new MenuCommandHandler(OnDeleteDatabase);
				menuItem = new MenuItem("&Delete...", "Permanently delete this database", menuCmdHandler);
				AddTaskMenuItem(menuItem);
			}

			if (bEdit)
			{
				menuCmdHandler = new MenuCommandHandler(OnViewChangesCommand);
				menuItem = new MenuItem("&View Pending Changes...", "View Changes to Database", menuCmdHandler);
				AddTaskMenuItem(menuItem);
			
				menuCmdHandler = new MenuCommandHandler(OnSubmitChangesCommand);
				menuItem = new MenuItem("&Submit Pending Changes...", "Submit Changes to Database", menuCmdHandler);
				AddTaskMenuItem(menuItem);

				menuCmdHandler = new MenuCommandHandler(OnChangeDescription);
				menuItem = new MenuItem("&Change Database Description...", "Change Database Description", menuCmdHandler);
				AddTaskMenuItem(menuItem);
			}

			// The import item appears only when GlobalControl.iSkip is greater than 4.
			if (GlobalControl.iSkip > 4)		//hardcoded for pilot plant users.
			{
				menuCmdHandler = new MenuCommandHandler(OnImportInputFile);
				menuItem = new MenuItem("&Import Input File...", "Import Input File", menuCmdHandler);
				AddTaskMenuItem(menuItem);
			}
		}

		/// <summary>
		/// Maintains all the toolbar items which need an Scope(console node) on main frame.
		/// </summary>
		/// <param name="mySnapin"></param>
		internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
		{
		}


		/*=====================================================================
		 '  Response on the toolbar click.
		 '====================================================================*/
		 
		private void onToolbarClickEventHandler(object sender, NodeEventArgs args) 
		{
			// Command numbers are matched against the toolbar button ids. Any other number is
			// ignored.
			switch (args.m_command)
			{
				case (int)ApedDataManagerSnapIn.BitmapIndices.RemoveDatabase16: //Remove Database
					RemoveThisNode();
					break;
	
				case (int)ApedDataManagerSnapIn.BitmapIndices.AddCompound16:
					ApedGlobal.bAdvancedSearch = true;
					LaunchSelectCompoundsDlg();
					break;
	
				case (int)ApedDataManagerSnapIn.BitmapIndices.UserOptions16:
					ShowUserOptionsDialog();
					break;
	
				default:
					//Undefined user action
					break;
			}
		}


		/*=====================================================================
		 '  Overrides OnSelectScope in FormNode.
		 '
		 '  If a node is selected, display tool bar.
		 '====================================================================*/
		public override void OnSelectScope()
		{
			base.OnSelectScope();

			SetVerbState(MMC.MMC_CONSOLE_VERB.MMC_VERB_REFRESH, MMC.MMC_BUTTON_STATE.ENABLED, true);
			m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Database);
		}

		private bool bHideItem()
		{
			string dataSource = myDatabase.DataSource.ToUpperInvariant();
			bool bHide = true;

			// The comparison is case-insensitive. A data source naming this machine or containing
			// SQLEXPRESS is not hidden.
			if (dataSource.Contains(System.Environment.MachineName.ToUpperInvariant()) || dataSource.Contains("SQLEXPRESS"))
			{
				bHide = false;
			}
			return bHide;
		}
		/*=====================================================================
		 '  Overrides GetScopeViewImageIndex in FormNode.
		 '====================================================================*/
		 
		protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal) 
		{
			isGlobal = true; 
			return (int)ApedDataManagerSnapIn.IconIndices.Database;
		}


		/*=====================================================================
		 '  Set Images for result panes.
		 '
		 '  Called from the 2 constructors.
		 '====================================================================*/		 
		private void SetDatabaseNodeResultPaneImages(SnapinBase snapin) 
		{
			ResultPaneImages = snapin.Images; 
		}

		/*=====================================================================
		 '  Set Image indices for this node's users view, only 2 images.
		 '
		 '  Called from Initialize().
		 '====================================================================*/
		private void SetImageIndicesForNode() 
		{
			ClosedImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Database; //Globe open and closed icon
			OpenImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Database;   //Globe open and closed icon
			LargeImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Database;  //3 cube look
			SmallImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Database;  //3 cube look - almost same as parent/globe icon
		}

		/*=====================================================================
		 '  Handler of Pick User Options Command.
		 '====================================================================*/
		private void onPickUserOptionsCommand(object obj, BaseNode node) 
		{
			ShowUserOptionsDialog();
		}

		/*=====================================================================
		 '  Delete this database (actually it is its local database) from DB server
		 '  because this database is a LocalDb, so it can't be dropped by 
		 '  SQL Server Management Studio.
		 '====================================================================*/
		public string DropDBWithLocalDB()
		{
			string sErrMsg = string.Empty;

			try
			{
				//Then Remove This Node from the Database and Available Database Lists
				RemoveThisNode();

				sErrMsg = APEDSMOGlobal.DropDatabase(myDatabase.DataSource, "", "", myDatabase.Alias);
			}
			catch (Exception ex)
			{
				sErrMsg = ex.Message;
			}

			return sErrMsg;
		}

		/*=====================================================================
		 '  Delete this database from DB server.
		 '====================================================================*/

		private void OnDeleteDatabase(object obj, BaseNode node)
		{
			DialogResult result = MessageBox.Show("Are you sure you want to permanently delete Database " + 
												  myDatabase.Alias + "? ", "APED Warning", MessageBoxButtons.YesNo, 
												  MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			if (result == DialogResult.Yes)
			{
				string sError = string.Empty;  
				/* Bug6378: check whether the current user has CONTROL DATABASE permission. If not, show an error message. */
				bool bCanDropDatabase = false;

				// With no stored password, empty credentials are passed, so the check runs as the
				// current Windows identity.
				if (string.IsNullOrEmpty(myApedDatabase.Password))
				{
					bCanDropDatabase = APEDSMOGlobal.CanTheCurrentUserDropDatabase(myDatabase.DataSource, "", "");
				}
				else
				{
					bCanDropDatabase = APEDSMOGlobal.CanTheCurrentUserDropDatabase(myDatabase.DataSource, 
																	  myApedDatabase.UserName, myApedDatabase.Password);
				}
				// Returns before anything is removed when the permission check fails, so the node
				// stays.
				if (!bCanDropDatabase)
				{
					sError = "Failed to delete Database " + myDatabase.Alias + " permanently from the server "
											 + myDatabase.DataSource + ". You don't have permission to drop this database from the server.";
					MessageBox.Show(sError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
	
				//Then Remove This Node from the Database and Available Database Lists
				RemoveThisNode();
	
				//Re-open the existing database with 'administrative' rights and needed privileges
				if (string.IsNullOrEmpty(myApedDatabase.Password))
				{
					sError = APEDSMOGlobal.DropDatabase(myDatabase.DataSource, "", "", myDatabase.Alias);
				}
				else
				{
					sError = APEDSMOGlobal.DropDatabase(myDatabase.DataSource, myApedDatabase.UserName, myApedDatabase.Password, 
																				myDatabase.Alias);
				}

				// Any error text from DropDatabase is replaced with the same permission message.
				if (!string.IsNullOrEmpty(sError)) //Dropping database failed
				{
					sError = "Failed to delete Database " + myDatabase.Alias + " permanently from the server "
											 + myDatabase.DataSource + ". You don't have permission to drop this database from the server.";
					MessageBox.Show(sError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					// Only when no registered databases remain is the configuration file path
					// checked. The result of that check is never shown.
					if (myApedDatabases.Count == 0)
					{
						string databaseFilesPath = string.Empty;
						ApedApplication.GetConfigurationFilePath(ref databaseFilesPath);
						sError = ApedApplication.CanTheFileBeDeleted(databaseFilesPath);
					}
				}

				ApedGlobal.DataManager.Update(ApedUpdateType.DatabaseRefresh, "");
			}
		}

		/// <summary>
		/// Import legacy input file having data in RTF
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="node"></param>
		private void OnImportInputFile(object obj, BaseNode node)
		{
			ImportInputFile importLegacyInput = new ImportInputFile(myDatabase);
			importLegacyInput.ShowDialog();
		}

		/*=====================================================================
		 '  Delete this database with SQL Server method DropDatabase from DB server.
		 '   
		 '  Called from DeleteDatabase
		 '====================================================================*/
		private string DeleteDBWithSQLMode(IDatabase database)
		{
			string sErrMsg = string.Empty;

			try
			{
				((BelneLia.APED.ApedDataProvider.SqlServerDatabase)(database)).Delete1();
			}
			catch (Exception ex)
			{
				// The innermost exception's message is preferred. It falls back to the inner
				// exception, then to the outer one, when that message is empty.
				if (ex.GetBaseException() != null && !string.IsNullOrEmpty(ex.GetBaseException().Message))
				{
					sErrMsg = ex.GetBaseException().Message;
				}
				else
				{
					sErrMsg = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
				}
			}
			return sErrMsg;
		}

		/*=====================================================================
		 '  Delete this database with windows mode method drop database from DB server.
		 '   
		 '  Called from DeleteDatabase
		 '====================================================================*/
		private  string DeleteDBWithWindowsMode(IDatabase database)
		{
			string sErrMsg = string.Empty;

			try
			{
				((BelneLia.APED.ApedDataProvider.SqlServerDatabase)(database)).Delete();
			}
			catch (Exception ex)
			{
				if (ex.GetBaseException() != null && !string.IsNullOrEmpty(ex.GetBaseException().Message))
				{
					sErrMsg = ex.GetBaseException().Message;
				}
				else
				{
					sErrMsg = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
				}
			}

			return sErrMsg;
		}

		/*=====================================================================
		 '  Change the description of myApedDatabase.
		 '====================================================================*/
		private void OnChangeDescription(object obj, BaseNode node)
		{
			ApedDatabaseCtl databaseCtl = (ApedDatabaseCtl)UserControl;
			databaseCtl.ToggleDescription(true);

			ApedGlobal.DataManager.Update(ApedUpdateType.DatabaseRefresh, "");
		}


		/*=====================================================================
		 '  Handler of View Changes Command.
		 '====================================================================*/
		private void OnViewChangesCommand(object obj, BaseNode node)
		{
			LaunchViewChangesForm();
		}

		/*=====================================================================
		 '  Handler of Submit Changes Command.
		 '====================================================================*/
		private void OnSubmitChangesCommand(object obj, BaseNode node)
		{
			LaunchSubmitChangesForm();
		}

		/*=====================================================================
		 '  Instantiate, and show ApedViewChangesForm Form.
		 '
		 '  Called from OnViewChangesCommand().
		 '====================================================================*/
		internal void LaunchViewChangesForm()
		{
			// Either non-empty property changes or non-empty reaction changes open the same form.
			// Null or empty collections fall through to the message.
			if (myApedDatabase.AllChangedProperties != null && myApedDatabase.AllChangedProperties.Count > 0)
			{
				ApedViewChangesForm viewChangesForm = new ApedViewChangesForm(myDatabase, myApedDatabase);
				viewChangesForm.ShowDialog();
				viewChangesForm.Dispose();
			}
			else if(myApedDatabase.AllChangedReactions != null && myApedDatabase.AllChangedReactions.Count > 0)
			{
				ApedViewChangesForm viewChangesForm = new ApedViewChangesForm(myDatabase, myApedDatabase);
				viewChangesForm.ShowDialog();
				viewChangesForm.Dispose();
			}
			else
			{
				MessageBox.Show("Currently there are no pending changes", "Clear Changes");
			}
		}

		/*=====================================================================
		 '  Instantiate, and show ApedSubmitForm Form.
		 '
		 '  Called from OnSubmitChangesCommand().
		 '====================================================================*/
		internal void LaunchSubmitChangesForm()
		{
			if (myApedDatabase.AllChangedProperties != null && myApedDatabase.AllChangedProperties.Count > 0)
			{
				ApedSubmitForm submitForm = new ApedSubmitForm(myDatabase, myApedDatabase);
				submitForm.ShowDialog();
				submitForm.Dispose();
			}
			else if(myApedDatabase.AllChangedReactions != null && myApedDatabase.AllChangedReactions.Count > 0)
			{
				ApedSubmitForm submitForm = new ApedSubmitForm(myDatabase, myApedDatabase);
				submitForm.ShowDialog();
				submitForm.Dispose();
			}
			else
			{
				MessageBox.Show("Currently there are no pending changes", "Clear Changes");
			}
		}

		/*=====================================================================
		 '  Update a database when its structure is changed.
		 '====================================================================*/
		private void onUpdateDatabaseCommand(object obj, BaseNode node)
		{
			LaunchUpdateDatabaseWizard();
			ApedGlobal.DataManager.Update(ApedUpdateType.DatabaseRefresh, "");
		}

		/*=====================================================================
		 '  Show 3-step wizard dialogs to Select Compounds.
		 '====================================================================*/
		private void onSelectDatabanksAndCompoundsCommand(object obj, BaseNode node)
		{
			ApedGlobal.bAdvancedSearch = true;
			myCompoundsNode.LaunchSelectCompoundsDlg();
			ApedGlobal.DataManager.Update(ApedUpdateType.DatabaseRefresh, "");
		}

		/*=====================================================================
		 '  Show CompoundManager wizard dialogs to create new Compounds.
		 '
		 '  Called from Context menu Command.
		 '====================================================================*/
		private void OnCreateNewCompoundsCommand(object obj, BaseNode node)
		{
			myCompoundsNode.LaunchManageCompoundsWizard();
			ApedGlobal.DataManager.Update(ApedUpdateType.DatabaseRefresh, "");
		}
		/*=====================================================================
		 '  Show Databank wizard dialogs to create new Databanks.
		 '
		 '  Called from Context menu Command.
		 '====================================================================*/
		private void onCreateNewDatabanksCommand(object obj, BaseNode node)
		{
			ArrayList enabledDatabankTypes = new ArrayList();
			enabledDatabankTypes.Add(0);
			enabledDatabankTypes.Add(1);
			enabledDatabankTypes.Add(2);

			myDatabanksNode.LaunchManageDatabanksWizard(enabledDatabankTypes);
			ApedGlobal.DataManager.Update(ApedUpdateType.DatabaseRefresh, "");
		}

		/*=====================================================================
		 '  Show Identifiers And Properties dialog to manage . 
		 '
		 '  Called from Context menu Command.
		 '====================================================================*/
		private void OnManageIdentifiersAndGlobalPropertiesCommand(object obj, BaseNode node)
		{
			myCompoundsNode.LaunchIdentifiersAndGlobalPropertiesManagerDlg();
			ApedGlobal.DataManager.Update(ApedUpdateType.DatabaseRefresh, "");
		}

		/*=====================================================================
		 '  Show PropertiesAndParameters dialog to manage . 
		 '
		 '  Called from Context menu Command.
		 '====================================================================*/
		private void OnManagePropertiesAndParametersCommand(object obj, BaseNode node)
		{
			myPropertiesAndParametersNode.LaunchPropertiesAndParametersManagerDlg();
			ApedGlobal.DataManager.Update(ApedUpdateType.DatabaseRefresh, "");
		}

		/*=====================================================================
		 '  Display this database.
		 '====================================================================*/
		private void onRemoveDatabaseFromViewCommand(object obj, BaseNode node)
		{
			MessageBox.Show("This command not yet implemented");
		}

		/*=====================================================================
		 '  Display Database Registration Properties Form.
		 '
		 '  Called from Context menu Command.
		 '====================================================================*/
		private void onEditRegistrationCommand(object obj, BaseNode node)
		{
			int dbVer = myDatabase.Version;
			// Version 0 opens the editable registration form. Any other version opens the
			// read-only properties form and returns without the refresh below.
			if (dbVer == 0)//system version
			{
				RegisteredDatabaseForm.DatabaseTypes databaseType;

				// Anything that is not a SqlServerDatabase is treated as Oracle for the type
				// comparison.
				if (myDatabase is BelneLia.APED.ApedDataProvider.SqlServerDatabase)
					databaseType = RegisteredDatabaseForm.DatabaseTypes.SqlServer;
				else
					databaseType = RegisteredDatabaseForm.DatabaseTypes.Oracle;

				RegisteredDatabaseForm databaseForm = new RegisteredDatabaseForm(myApedDatabases, myDatabase);
				databaseForm.Text = "Database Registration Properties";
				databaseForm.AliasIsReadOnly = true;
				databaseForm.DatabaseAlias.Add(myDatabase.Alias);
				databaseForm.ServerName = myDatabase.DataSource;
				databaseForm.Username = myDatabase.UserName;
				databaseForm.bEdit = true;
				
				if (myDatabase is SqlServerDatabase)
				{
					databaseForm.InitialCatalog.Add((myDatabase as SqlServerDatabase).InitialCatalog);
				}
				if (databaseForm.ShowDialog() == DialogResult.OK)
				{
					// Null is passed when the password was not changed. This is distinct from an
					// empty password typed by the user.
					string newPwd = null;

					if (databaseForm.PasswordChanged)
					{
						newPwd = databaseForm.Password;
					}

					IDatabase newDatabase = null;
					if ((databaseForm.DatabaseType == databaseType))
					{
						newDatabase = myDatabase;
					}
					else
					{
						// If the type changed to anything but SqlServer, newDatabase stays null.
						// It is still assigned to myDatabase.
						if ((databaseForm.DatabaseType == RegisteredDatabaseForm.DatabaseTypes.SqlServer))
						{
							newDatabase = new BelneLia.APED.ApedDataProvider.SqlServerDatabase();
						}
					}
					databaseForm.Cursor = Cursors.WaitCursor;

					try
					{
						if (newDatabase is SqlServerDatabase)
						{
							(newDatabase as SqlServerDatabase).Connect(databaseForm.DatabaseAlias[0].ToString(), databaseForm.ServerName, databaseForm.Username, newPwd, databaseForm.InitialCatalog[0].ToString());
						}

						myDatabase = newDatabase;
						// The child nodes are removed before re-expanding, so they are rebuilt
						// against the new connection.
						Remove(true);

						OnExpand();
					}
					catch (GatewayException ee)
					{
						MessageBox.Show(ee.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					catch (Exception ex)
					{
						MessageBox.Show("An error occurred updating the database registration properties: " + ex.Message,
										 "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					finally
					{
						databaseForm.Cursor = Cursors.Default;
					}
				}
				databaseForm.Dispose();
			}
			else
			{
				DatabasePropertiesForm databaseForm = new DatabasePropertiesForm(myDatabase, myApedDatabase);
				databaseForm.ShowDialog();
				databaseForm.Dispose();
				return;
			}
			ApedGlobal.DataManager.Update(ApedUpdateType.DatabaseRefresh, "");
		}

		/*=====================================================================
		 '  Upgrade a APED database to a new version.
		 '
		 '  Called from Context menu Command.
		 '====================================================================*/
		private void onUpgradeDatabaseCommand(object obj, BaseNode node)
		{
			DialogResult result = MessageBox.Show("Based on the size of your database it may take several hours to upgrade it. " +
				"Are you sure you want to upgrade your database from Version 2006 to Version 2006.5 ? ",
				"APED Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

			if (result == DialogResult.Yes)
			{
				try
				{
					LaunchUpgradeDatabaseWizard();
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
			// The UpgradeDatabase update is sent even when the user answers No.
			ApedGlobal.DataManager.Update(ApedUpdateType.UpgradeDatabase, "");
		}

		/*=====================================================================
		 '  Delete the database registration.
		 '
		 '  Called from Context menu Command.
		 '====================================================================*/
		private void onDeleteRegistrationCommand(object obj, BaseNode node)
		{
			DialogResult result = MessageBox.Show("Are you sure you want to delete registration for " + myDatabase.Alias + "? ",
							 								"APED Warning", MessageBoxButtons.YesNo, 
															MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);

			if (result == DialogResult.Yes)
			{
				// iSwitch is cleared before removal so that RemoveThisNode also removes the
				// database from the parent's selection.
				if (GlobalControl.iSwitch)
				{
					GlobalControl.iSwitch = false;
				}
				RemoveThisNode();
			}
			ApedGlobal.DataManager.Update(ApedUpdateType.DatabaseRefresh, "");
		}

		public override void OnContextHelp()
		{
			base.OnContextHelp();
			/* Passing "Using_the_Aspen_Properties_Enterprise_Database_Manager" to this function because it is the node being selected. */
			string fileActionName = GlobalControl.HelpFile + "#html/Using_the_Aspen_Properties_Enterprise_Database_Manager.htm";
			ApedApplication.APEDHtmlHelpDisplay(fileActionName);
		}


		#region Overrides OnDeselectScope
		public override void OnDeselectScope() 
		{
			base.OnDeselectScope();
		}

		#endregion Overrides OnDeselectScope

		#region Overrides OnActivate
		public override void OnActivate(bool bActivate)
		{
			base.OnActivate(bActivate);
		}

		#endregion Overrides OnActivate

		#region Overrides OnClick
		public override void OnClick() 
		{
			base.OnClick();
		}

		#endregion Overrides OnClick

		#region Overrides OnSelectResult
		public override void OnSelectResult() 
		{
			base.OnSelectResult();
		}

		#endregion Overrides OnSelectResult

		#region Overrides OnViewChangeScope
		public override void OnViewChangeScope(BaseNode node) 
		{
			base.OnViewChangeScope(node);
		}

		#endregion Overrides OnViewChangeScope


		/*=====================================================================
		 '  Overrides OnExpand in FormNode.
		 '
		 '  Called before OnInitOcx().
		 '====================================================================*/
		public override void OnExpand()
		{
			base.OnExpand();
			m_Snapin.Cursor = Cursors.WaitCursor;

			// The MW and TB flags are worked out once per IApedDatabase, and bMWTB then stops this
			// from running again. For listed AP names, TB is true unless the name is also in
			// APNoTBNames.
			if (!myApedDatabase.bMWTB)
			{
				/* 
				 ' If database is a APxx+1 use GetMWTBNames, could be a percentage greater.
				 ' Else if s APxx use default MW,TB
				 ' Else GetMWTBNamesWithItems
				 */
				if (GlobalControl.APNames.Contains(myApedDatabase.Name.ToUpperInvariant()))
				{
					myApedDatabase.bMW = true;
					if (GlobalControl.APNoTBNames.Contains(myApedDatabase.Name.ToUpperInvariant()))
					{
						myApedDatabase.bTB = false;
					}
					else
					{
						myApedDatabase.bTB = true;
					}
				}
				else
				{
					ApedUtils.GetAllWithDatabase(myDatabase, myApedDatabase);
				}
				myApedDatabase.bMWTB = true;

			}
						
			try
			{
				// Roles are fetched again only while the server role is still -1. Local file
				// databases are skipped.
				if (myServerRole == -1)
				{
					if (!mybLocalDB)
					{
						GetRolesForThisDB();
					}
				}
				
				updateChildNodes();
			}
			catch (GatewayException ee)
			{
				MessageBox.Show(ee.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				
				//show the error node so the user understands something happened.
				ErrorNode errorNode = new ErrorNode(m_Snapin);
				// On failure an error node is inserted in place of the child nodes, so the node
				// still shows something.
				errorNode.Insert(this);
			}
			catch (Exception ex)
			{
				MessageBox.Show("An error occurred initializing the list of databases: " +
					ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);

				//show the error node so the user understands something happened.
				ErrorNode errorNode = new ErrorNode(m_Snapin);
				errorNode.Insert(this);
			}
			finally
			{
				m_Snapin.Cursor = Cursors.Default;
			}			 
		}

		/*=====================================================================
		 '  Overrides OnInitOcx in FormNode.
		 '====================================================================*/
		public override bool OnInitOcx(object objOCX) 
		{
			base.OnInitOcx(objOCX);
			m_Snapin.Cursor = Cursors.WaitCursor;

			// Explicitly update Global's node name.  Other objects don't use OnInitOcx
			ApedGlobal.NodeName = myNodeName;
			try
			{
				if (myServerRole == -1)//Not initialized yet.
				{
					if (!mybLocalDB)
					{
						GetRolesForThisDB();
					}

				}
				ShowGeneral();
								
				return true;
			} 
			catch (Exception ex)
			{
				MessageBox.Show("An error occurred initializing the database information: " + ex.Message, 
								"APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				m_Snapin.Cursor = Cursors.Default;
			}

			return false;
	   }
		
		/*=====================================================================
		 '  Update global data manager.
		 '
		 '  Called from the DataManagerUpdate event handler of myDataManager object.
		 '====================================================================*/
		private void OnDataManagerUpdate(object sender,ApedUpdateType updateType,string database)
		{
			if (updateType == ApedUpdateType.DatabaseRefresh)
			{
				// Only the node whose name matches the current ApedGlobal.NodeName redraws on a
				// refresh. Other database nodes ignore it.
				if (ApedGlobal.NodeName == myNodeName)
				{
					try
					{
						ShowGeneral();
					}
					catch (GatewayException ee)
					{
						if (ee.Message == "")
						{
							string str = ApedGlobal.GatewayError();
							if (str != "")
							{
								MessageBox.Show(str, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
						}
						else
						{
							MessageBox.Show(ee.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
					catch (Exception ex)
					{
						// Errors whose message contains "Cannot access a disposed object" are
						// swallowed, because the control may already be gone when the event
						// arrives.
						if (!ex.Message.Contains("Cannot access a disposed object"))
						{
							MessageBox.Show(ex.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
				}
			}
			else if (updateType != ApedUpdateType.NewDatabaseConnection)
			{
				// SetDatabase swaps in the connection only for the database whose name matches.
				// NewDatabaseConnection and other types are ignored.
				if (updateType == ApedUpdateType.SetDatabase)
				{
					if (database == myApedDatabase.Name)
					{
						myDatabase = myApedDatabase.Database;
					}
				}
			}
		}

		/*=====================================================================
		 '  Show databanks in ApedDataManagerMMCsnapin main window.
		 '
		 '  Called from OnInitOcx() and OnDataManagerUpdate().
		 '====================================================================*/
		private void ShowGeneral()
		{

			if (myApedDatabase.Database != null)
			{
				// The warning does not stop the control from being filled below.
				if (! myApedDatabase.Database.DataManagerAccess)
				{
					MessageBox.Show("You do not have permission to view databank contents in this database using Database Manager.", 
									"APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

			ApedDatabaseCtl databaseCtl = (ApedDatabaseCtl)UserControl;
			if (databaseCtl != null)
			{
				databaseCtl.IsReadOnly = true;//We don't support editing properties at the databank level yet.
				databaseCtl.SetApedDatabase(myApedDatabase);
				databaseCtl.Refresh();
			}
		}

		/*=====================================================================
		 '  Update myApedDatabase.
		 '
		 '  Called from the DatabaseUpdate event handler of myApedDatabase object.
		 '====================================================================*/
		private void OnUpdateDatabase(object sender, ApedUpdateType updateType)
		{
			if (ApedGlobal.NodeName == myNodeName)
			{
				try
				{
					ApedDatabaseCtl databaseCtl = (ApedDatabaseCtl)UserControl;
					databaseCtl.IsReadOnly = true;//We don't support editing properties at the databank level yet.
					// Only DatabanksAdded reloads the control's data. Other update types just
					// reset IsReadOnly.
					if (updateType == ApedUpdateType.DatabanksAdded)
					{
						databaseCtl.SetApedDatabase(myApedDatabase);
					}
				}
				catch (GatewayException ee)
				{
					if (ee.Message == "")
					{
						string str = ApedGlobal.GatewayError();
						if (str != "")
						{
							MessageBox.Show(str, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
					else
					{
						MessageBox.Show(ee.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				catch (Exception ex)
				{
					if (!ex.Message.Contains("Cannot access a disposed object"))
					{
						MessageBox.Show(ex.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}

		/*=====================================================================
		 '  Create 3 child nodes of Database node.
		 '====================================================================*/
		private void updateChildNodes()
		{

			myCompoundsNode    = new CompoundsNode(m_Snapin, myDatabase, myApedDatabase,    myApedDatabases, myDataManager);
			myCompoundsNode.OnClickEvent +=new NodeNotificationHandler(myCompoundsNode_OnClickEvent);
			myCompoundsNode.Insert(this);
			
			// Both later children share the compound node's SelectedCompounds. The compounds node
			// must therefore be created first.
			myPropertiesAndParametersNode = new PropertiesAndParametersNode(m_Snapin, myDatabase, myApedDatabase, myCompoundsNode.SelectedCompounds,
																			myApedDatabases, myDataManager);
			myPropertiesAndParametersNode.Insert(this);

			myDatabanksNode = new DatabanksNode(m_Snapin, myDatabase, myApedDatabase, myCompoundsNode.SelectedCompounds, 
																	 myApedDatabases, myDataManager);
			myDatabanksNode.Insert(this);
		}

		/*=====================================================================
		 '  Refresh myApedDatabase.
		 '
		 '  Called by Right Click -> Refresh.
		 '  Called from ApedDatabaseCtl.cs OnGatewayRefreshEvent method.
		 '====================================================================*/
		public override void OnRefresh()
		{
			// lets remove the child nodes so they can be re-enumerated.
			Remove(true);
		
			OnExpand();
		
			base.OnRefresh();
		}

	#region Protected internal Properties

		/*=====================================================================
		 '  Return this node's one property.
		 '====================================================================*/
		protected internal UserOptionsClass UserOptions
		{
			get { return myDatabaseUserOptions; }
		}

	#endregion Protected internal Properties

	#region Protected internal Methods

		/*=====================================================================
		 '  Return this node's three child nodes.
		 '====================================================================*/
		protected internal CompoundsNode CompoundListNode
		{
			get { return myCompoundsNode; }
		}

		/*=====================================================================
		 '  Return this node's three child nodes.
		 '====================================================================*/		
		protected internal DatabanksNode DatabankListNode
		{
			get { return myDatabanksNode; }
		}
	#endregion Protected internal Methods

	#region Public Methods

		/*=====================================================================
		 '  Return this node's member variable.
		 '====================================================================*/
		public IDatabase NodeDatabase
		{
			get {return myDatabase;}
		}

		/*=====================================================================
		 '  Set this node's member variable.
		 '====================================================================*/
		public IApedDatabase ApedDatabase
		{
			set {myApedDatabase = value ;}
		}

		/*=====================================================================
		 '  One of the 3 functions to remove this node.
		 '
		 '  Remove this node ( = this database) from its parent node.
		 '====================================================================*/
		public void RemoveThisNode()
		{
			// While iSwitch is set, the database stays in the parent's selection and only the tree
			// node is removed.
			if (!GlobalControl.iSwitch) 
			{
				((DatabasesNode)ParentNode).RemoveDatabaseFromSelection(myDatabase);
			} 
			ParentNode.Children.Remove(this);
			Remove(false);
		}

		/*=====================================================================
		 '  One of the 3 functions to remove this node.
		 '
		 '  Remove this node ( = this database) from its parent node.
		 '====================================================================*/
		public void RemoveThisNode(IDatabase database)
		{
			if (!GlobalControl.iSwitch)
			{
				((DatabasesNode)ParentNode).RemoveDatabaseFromSelection(database);
			}
			ParentNode.Children.Remove(this);
			Remove(false);
		}

		/*=====================================================================
		 '  Not in use.
		 '
		 '  Try to add this node (= this database) to its parent node.
		 '====================================================================*/
		private void RestoreThisNode()
		{
			((DatabasesNode)ParentNode).RestoreDatabaseFromSelection(myDatabase);
		}
		
		/*=====================================================================
		 '  Show 3-step wizard dialogs to Select Compounds.
		 '
		 '  This is the response to left click DB Select Compounds icon.
		 '====================================================================*/
		private void LaunchSelectCompoundsDlg()
		{
			myCompoundsNode.LaunchSelectCompoundsDlg();
		}

		/*=====================================================================
		 '  Create and then Show ApedUserOptionsForm.
		 '
		 '  Called from onToolbarClickEventHandler and onPickUserOptionsCommand.
		 '====================================================================*/
		private void ShowUserOptionsDialog()
		{
			ApedUserOptionsForm userOptionsForm = new ApedUserOptionsForm();
			userOptionsForm.MyUserOptionsCtl.SetDatabaseAndUserOptionsClass(myDatabaseUserOptions, myDatabase);
			userOptionsForm.ShowDialog();
		}

		/*=====================================================================
		 '  Create and then Show ApedUpgradeDatabaseForm.
		 '
		 '  Called from onUpgradeDatabaseCommand.
		 '====================================================================*/
		internal void LaunchUpgradeDatabaseWizard()
		{
			ApedUpgradeDatabaseForm upgradeDatabaseForm = new ApedUpgradeDatabaseForm(myDatabase, myApedDatabase);

			string databaseType = DBTYPE_SQLSERVER;
			ICollection localServerNames;
			GetLocalServerNames(databaseType,out localServerNames);
			if (localServerNames != null)
			{
				upgradeDatabaseForm.LocalServerNames = localServerNames;
			}


			upgradeDatabaseForm.ShowDialog();
		}

		/*=====================================================================
		 '  Create and then Show ApedUpdateDatabaseForm.
		 '
		 '  Called from onUpdateDatabaseCommand only.
		 '====================================================================*/
		internal void LaunchUpdateDatabaseWizard()
		{
			// bAbort is reset before the wizard opens, because the wizard may set it. If it is
			// set, this node is removed using the connection held before the wizard ran.
			ApedGlobal.bAbort = false;
			
			IDatabase oldDatabase = myDatabase;

			IDatabankCollection dbanks;
			dbanks = null; 
			// The databank list filled here is not used afterwards.
			myDatabase.EnumerateDatabanks(ref dbanks);

			//Update a database when its structure is changed.

			ApedUpdateDatabaseForm updateDatabaseForm = new ApedUpdateDatabaseForm(myDatabase, myApedDatabase);

			string databaseType = DBTYPE_SQLSERVER;
			ICollection localServerNames;
			GetLocalServerNames(databaseType,out localServerNames);
			if (localServerNames != null)
			{
				updateDatabaseForm.LocalServerNames = localServerNames;
			}

			updateDatabaseForm.ShowDialog();
			if (!ApedGlobal.bAbort)
			{
				if (updateDatabaseForm.bDatabaseChanged)
				{
					myApedDatabase.bSetup = false;
					
					IDatabase updateDatabase=null;

					UpdateDatabase(myApedDatabase.Name, myApedDatabase.UserName, myApedDatabase.Password, 
								              myApedDatabase.ServerType, myApedDatabase.ServerName, out updateDatabase);

					
					// If the reconnect fails, updateDatabase is null. The old connection stays,
					// but the upgrade update is still sent.
					if (updateDatabase != null)
					{
                        myDatabase = updateDatabase;
						myApedDatabase.Database = myDatabase;

                        ((SqlServerDatabase)myDatabase).ConfirmApplicationPwd(ApedGlobal.APEDreadersPassword);
                        ApedSharedMethods.GetAllDatabanks(myApedDatabase);
                        // The sorted list entry is replaced only if the name is already a key. No
                        // new key is added.
                        if (myApedDatabases.ContainsKey(myApedDatabase.Name))
                        {
                            myApedDatabases[myApedDatabase.Name] = myApedDatabase;
                        }
                    }
					ApedGlobal.DataManager.Update(ApedUpdateType.UpgradeDatabase, "");
				}
			}
			else
            {
				RemoveThisNode(oldDatabase);
			}
		}

		/*=====================================================================
		 '  Create an instance updateDatabase according to databasetype, dbname, servername, etc.
		 '
		 '  Called from LaunchUpdateDatabaseWizard only.
		 '====================================================================*/
		private void UpdateDatabase(string databaseName, string userName, string userPassword, 
									string databaseType, string serverName, out IDatabase updateDatabase)
		{
			updateDatabase = null;

			// Only SQL Server is handled. Any other type leaves updateDatabase null. The database
			// name is also used as the initial catalog.
			if (databaseType == DBTYPE_SQLSERVER)
			{
				SqlServerDatabase newSQLServerDatabase = new SqlServerDatabase();
				if (newSQLServerDatabase.Connect(databaseName, serverName, userName, userPassword, databaseName))
				{
					updateDatabase = newSQLServerDatabase;
				}
			}
		}

		/*=====================================================================
		 '  Check to see whether a databank exists in a database.
		 '====================================================================*/
		private bool ContainThisDatabank(IDatabankCollection databanks, IDatabank thisDatabank)
		{
			foreach (IDatabank databank in databanks)
			{
				// Names are compared with ordinal equality, so a difference in case counts as a
				// different databank.
				if (databank.Name == thisDatabank.Name)
				{
					return true;
				}
			}
			return false;
		} 

#endregion Public Methods

	#region Private Member

        private void myCompoundsNode_OnClickEvent(object sender, NodeEventArgs args)
        {

        }
        
		public void DeleteDatabaseIfNotInUse(IDatabase database, out string message) 
		{
			message = "";

			try
			{
				((SqlServerDatabase)database).DeleteDatabaseIfNotInUse();
			}
			catch (Exception ex)
			{
				message = ex.Message;
			}
		}


		/// <summary>
		/// True only when the database role equals DatabaseAdmin. AddMenuItems uses this to decide
		/// whether the change and description items appear.
		/// </summary>
		public bool SetEditMode()
		{
			if (myDatabaseRole == (int)ApedSecurityOptionFlags.DatabaseAdmin)
			{
				return true;
			}
	
			return false;
		}

		/// <summary>
		/// Must run after GetRolesForThisDB, because it reads myServerName and myServerRole, which
		/// that method sets.
		/// </summary>
		public bool SetDeleteMode()
		{
			//First of all, if this is a .mdf DB, then regardless of server role the user
			//should have access to delete
			if (myServerName.Contains("pipe") && myServerName.Contains("tsql") && myServerName.Contains("query"))
			{
				return true;
			}

			//We can only check local registry for SQL roles, so we can only deal with local server.
			if (!ApedApplication.IsLocalServerInstance(myServerName))
			{
				return false;
			}

			if (myServerRole == (int)GlobalControl.ServerRoles.Admin)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Resets both roles to 3 on every call, so a role left over from an earlier call never
		/// survives. If myDatabase is null it returns before writing anything to myApedDatabase.
		/// </summary>
		public void GetRolesForThisDB()
		{
			myServerRole = (int)GlobalControl.ServerRoles.Viewer;
			myDatabaseRole = 3; //default: viewer
			
			if (myDatabase == null)
			{
				return;
			}

			myServerName = myDatabase.DataSource;
            // A data source holding "pipe", "tsql" and "query" is treated as a local file
            // database. It gets server role 0 and database role 1 with no login check.
            if (myServerName.Contains("pipe") && myServerName.Contains("tsql") && myServerName.Contains("query"))
            {
                myServerRole = (int)GlobalControl.ServerRoles.Admin;
                myDatabaseRole = 1;
            }
            else
            {
                // Outside runAdmin, a non-local database keeps server role 3 here and is only
                // changed by the checks that follow.
                if (GlobalControl.runAdmin) // If it is APEDAdminUser .exe, we treat any user as an Admin user.
                {
                    string pwd = "";
                    Int32 loginRole = (Int32)GlobalControl.ServerRoles.Viewer;

                    pwd = APEDSMOGlobal.CheckLogin(myServerName, GlobalControl.currentLogin, ref loginRole);
                    // An Admin login result is taken as it stands. Otherwise, with a stored
                    // password, the lower of the two role numbers is kept. For example, loginRole 2
                    // and storedUserRole 1 give a server role of 1.
                    if (loginRole == (Int32)GlobalControl.ServerRoles.Admin)
                    {
                        myServerRole = loginRole;
                    }
                    else if (!string.IsNullOrEmpty(myApedDatabase.Password))
                    {
                        Int32 storedUserRole = (Int32)GlobalControl.ServerRoles.Viewer;
                        Int32 iRole = 0;

                        pwd = APEDSMOGlobal.GetDatabaseRole(myServerName, myApedDatabase.Name, myApedDatabase.UserName,
                                                myApedDatabase.Password, ref storedUserRole, ref myDatabaseRole, ref iRole);
                        if (storedUserRole < loginRole)
                        {
                            myServerRole = storedUserRole;
                        }
                        else
                        {
                            myServerRole = loginRole;
                        }
                    }
                }
            }
			// Listed AP databases with GlobalControl.LocalDB at 5 or less, and databases whose
			// bView is false, are always forced to database role 3. This overrides the branches
			// above.
			if ((GlobalControl.APNames.Contains(myApedDatabase.Name.ToUpperInvariant())&& (GlobalControl.LocalDB <=5)) || !myApedDatabase.bView)
			{
				myDatabaseRole = 3;
			}
			else
			{
				// Any server role of 0 or 1 raises the database role to 1, unless the database
				// role is already 1.
				if (myDatabaseRole != 1)
				{
					if (myServerRole <= 1)
					{
						myDatabaseRole = 1;
					}
				}
			}
			// Written back to myApedDatabase so other holders of the same IApedDatabase see the
			// roles this node computed.
			myApedDatabase.ServerRole = myServerRole;
			myApedDatabase.DatabaseRole = myDatabaseRole;

		}

		public void GetServerRoleForThisDB()
		{
			myServerRole = (int)GlobalControl.ServerRoles.Viewer;
			if (myDatabase == null)
			{
				return;
			}

			if (!GlobalControl.runAdmin)
			{
				return;
			}

			Int32 loginRole = (Int32)GlobalControl.ServerRoles.Viewer;
			string pwd = "";


			pwd = APEDSMOGlobal.CheckLogin(myServerName, GlobalControl.currentLogin, ref loginRole);
			// Stored credentials are checked only when the login role is above 0 and a password is
			// stored. The lower number wins.
			if ((loginRole > 0) && (!string.IsNullOrEmpty(myApedDatabase.Password)))
			{
				Int32 storedUserRole = (Int32)GlobalControl.ServerRoles.Viewer;

				pwd = APEDSMOGlobal.CheckLogin(myServerName, myApedDatabase.UserName, myApedDatabase.Password, ref storedUserRole);
				if (storedUserRole < loginRole)
				{
					myServerRole = storedUserRole;
				}
				else
				{
					myServerRole = loginRole;
				}
			}
			else
			{
				myServerRole = loginRole;
			}
			myApedDatabase.ServerRole = myServerRole;
		}

		public void GetLocalServerNames(string databaseType, out ICollection localServerNames)
		{
			localServerNames = null;
			try 
			{
				SQLDMO.SQLServer2Class sqlSrv = new SQLDMO.SQLServer2Class();

				// Any failure while listing instances is swallowed and leaves localServerNames
				// null, which callers check for. An empty result gives an empty list, not null.
				NameList names = sqlSrv.ListInstalledInstances("(local)");

				ArrayList listNames = new ArrayList();

				if (names != null)
				{
					if (names.Count > 0)
					{
						for (int i = 0; i < names.Count; ++i)
						{
							listNames.Add(names.Item(i).ToString());
						}
					}
				}

				localServerNames = listNames;
			}
			catch (Exception)
			{
				
			}
		}

		public void GetUserPassword(IDatabase database ,out string userPassword)
		{
			userPassword = null;
		}

		public bool ValidateDatabaseName(string databaseType, string serverName, string userName, string userPassword, string databaseName)
		{
            return false;
		}

		public bool ValidateUserName(string databaseType, string serverName, string userName)
		{
            return false;
		}

		public bool ValidateServerName(string databaseType, string serverName)
		{
			return false;
		}

		public bool ValidateUser(string databaseType, string serverName, string userName, string userPassword)
		{
            return false;
		}

		public bool SetDatabaseSecurityOptions(IDatabase database, object afwSecurityOptions)
		{
            return false;
		}

        public void CreateNewDatabase(string databaseType, string serverName, string databaseName,
                                        string userName, string userPassword, string creator_Pwd, out IDatabase database)
        {
            database = null;
            try
            {
                // CompareTo is culture-sensitive. Only the exact SQL Server type string creates a
                // database. Every other type shows the Oracle message.
                if (databaseType.CompareTo(DBTYPE_SQLSERVER) == 0)
                {
                    SqlServerDatabase sqlServerDatabase = new SqlServerDatabase();
                    string filePath = "";
                    string log = "";

                    sqlServerDatabase.CreateNew(databaseName, serverName, userName, userPassword, databaseName, filePath, log, creator_Pwd);
                    database = sqlServerDatabase;
                }
                else
                {
                    MessageBox.Show("This function is not supported for Oracle databases", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (GatewayException ee)
            {
                MessageBox.Show(ee.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            catch (Exception ex)
            {
                MessageBox.Show("An error occurred creating the database: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

		public void RegisterDatabase(string databaseType, string databaseAlias, string serverName, string databaseName,
														string userName, string userPassword, out IDatabase database)
		{
			database = null;
		}

		public void DeleteDatabase(IDatabase database)
		{
			string databaseName = database.Alias;

			string sErrMsg = string.Empty;

			// Delete1 is tried first. Delete is tried only if it fails, and the message is shown
			// only when both fail.
			sErrMsg = DeleteDBWithSQLMode(database); //First, use SQL Server method DropDatabase because Server Mode is criterion.

			if (string.IsNullOrEmpty(sErrMsg))
			{
				return;
			}

			sErrMsg = DeleteDBWithWindowsMode(database);//Second, use  windows method drop database because user may not have CONTROL permission on database.

			if (string.IsNullOrEmpty(sErrMsg))
			{
				return;
			}

			string message = "Failed to delete Database " + databaseName + " permanently from the server "
							 + database.DataSource + ". You don't have permission to drop this database.";
			MessageBox.Show(message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public bool BackupDatabase(DatabaseProviderType databaseType, 
								   string serverName, string databaseName, string userName, string userPassword, string backupToFileName)
		{
			return false;
		}

		public bool RestoreDatabase(DatabaseProviderType databaseType, 
									string serverName, string databaseName, string userName, string userPassword, string restoreFromFileName)
		{
			return false;
		}

		public bool CopyCompleteDatabase(DatabaseProviderType databaseType, 
										 string sourceServerName, string sourceDatabaseName, string sourceUserName, string sourceUserPassword, 
										 string destServerName, string destDatabaseName, string destUserName, string destUserPassword)
		{
			return false;
		}
		
		#endregion Private Member

	}
}
