/*
 * Builds and manages the "Properties and Parameters" node of a management snap-in tree for one
 * database. Each constructor stores the database handles, the root compound list and a data
 * manager. Each then flags a local database when the data source string holds "pipe", "tsql" and
 * "query", and calls Initialize to set the icons, event subscriptions and menu items. Expanding
 * the node adds child nodes for pure, binary, ternary, pair and reaction data, chosen by flags on
 * the APED database. When the result pane opens, it claims ApedGlobal.NodeName, so later update
 * events refresh this node's tab control only while that global still holds this node's name. Menu
 * commands open modal dialogs to manage properties and to view or submit pending changes.
 */
using System;
using System.Windows.Forms;
using BelneLia.APED.Controls;
using Microsoft.Win32;

namespace BelneLia.APED.ApedDataManager
{
	internal class PropertiesAndParametersNode : Ironring.Management.MMC.FormNode
	{
		/// <summary>
		/// Passed to every child node and dialog. OnDataManagerUpdate replaces it with
		/// myApedDatabase.Database when unique IDs are switched on for this database.
		/// </summary>
		private IDatabase					myDatabase;
		/// <summary>
		/// Set only by the second constructor, and only when apedDatabase.Databanks is not null;
		/// otherwise it stays null.
		/// </summary>
		private IDatabank					myDatabank;
		/// <summary>
		/// Returned by SelectedDatabanks; null for nodes built with the first constructor.
		/// </summary>
		private IDatabankCollection			myDatabanks;
		/// <summary>
		/// Source of DatabaseUpdated events and handed on to each child node.
		/// </summary>
		private DbankCompoundList           myRootCompounds;

        private IApedDatabase               myApedDatabase;
		/// <summary>
		/// Child nodes stay null unless updateChildNodes finds their category enabled and
		/// myApedDatabase.bView set.
		/// </summary>
		private PureNode					myPureNode						= null;
		private BinaryNode					myBinaryNode					= null;
		private TernaryNode					myTernaryNode					= null;
        private PairNode                    myPairNode                      = null;
		private ReactionsNode				myReactionsNode					= null;

		/// <summary>
		/// Set to true in updateChildNodes whenever the matching category exists, even when bView
		/// stops the child node from being created.
		/// </summary>
		private bool						bPure							= false;
		private bool						bBinary							= false;
		private bool						bTernary						= false;
		private bool						bPair							= false;
		private bool						bReactions						= false;

        private System.Collections.SortedList myApedDatabases               = null;
		/// <summary>
		/// Always refers to this instance; OnSelectScope reads the menu item list through it.
		/// </summary>
		private PropertiesAndParametersNode myNode                          = null;
		/// <summary>
		/// Becomes true on the first expansion. After that, OnDatabaseUpdated rebuilds the
		/// children; before it, that handler does nothing.
		/// </summary>
		private bool						mybExpand						= false;
        private IApedMMC                    myDataManager                   = null;
		private bool						mybLocalDB;

        /// <summary>
        /// Compared with ApedGlobal.NodeName to decide whether this node's view should refresh. For
        /// a database named "X" the value is "XProperties and Parameters".
        /// </summary>
        private string myNodeName                               = "";
        /// <summary>
        /// Both roles keep -1 until a constructor copies them from the APED database.
        /// </summary>
        private int myServerRole                                = -1;
        private int myDatabaseRole                              = -1;

        public PropertiesAndParametersNode(Ironring.Management.MMC.SnapinBase snapin, IDatabase database, 
                                           IApedDatabase apedDatabase, DbankCompoundList rootCompounds, 
                                           System.Collections.SortedList apedDatabases, 
                                           IApedMMC dataManager) : base (snapin)
		{
			/////////////////////////////////////////////////////////////////////
			// Constructor for Database, Databank, Component Class and Component 
			// Collection level Parameters... in Pure, Binary, Ternary, Pair and 
			// Reactions nodes.
			/////////////////////////////////////////////////////////////////////
			myDatabase = database;
			myApedDatabase = apedDatabase;

            // apedDatabase is dereferenced here, so the constructor needs it non-null.
            myServerRole = myApedDatabase.ServerRole;
            myDatabaseRole = myApedDatabase.DatabaseRole;

            myApedDatabases = apedDatabases;
			myRootCompounds = rootCompounds;
            myDataManager = dataManager;

            // All three substrings must appear, and the match is case-sensitive. A data source
            // holding "pipe" and "query" but not "tsql" leaves mybLocalDB false.
            if (((myDatabase != null) &&
                (myDatabase.DataSource.IndexOf("pipe") > -1) &&
                (myDatabase.DataSource.IndexOf("tsql") > -1) &&
                (myDatabase.DataSource.IndexOf("query") > -1)))
            {
                mybLocalDB = true;
            }
		
			myNode = this;

            myNodeName = myApedDatabase.Name + "Properties and Parameters";

			// Initialize subscribes to events on myRootCompounds, myApedDatabase and
			// myDataManager, so those fields must be assigned before this call.
			Initialize();
		    SetPropertiesAndParametersNodeResultPaneImages(this.Snapin);
		}
		
		/// <summary>
		/// This constructor takes the data manager from ApedGlobal, which AddHandlers subscribes to.
		/// </summary>
		public PropertiesAndParametersNode(Ironring.Management.MMC.SnapinBase snapin, IDatabase database, 
                                           DbankCompoundList rootCompounds, IApedDatabase apedDatabase) : base (snapin)
		{
			//////////////////////////////////////////////////////////////////////
			// Constructor for Parameters in the tree
			//////////////////////////////////////////////////////////////////////
			myDatabase = database;
            myApedDatabase = apedDatabase;
            myServerRole = myApedDatabase.ServerRole;
            myDatabaseRole = myApedDatabase.DatabaseRole;
            myRootCompounds = rootCompounds;
            myDataManager = ApedGlobal.DataManager;

            // The databank fields are filled only when a collection exists; SelectedDatabanks
            // returns null otherwise.
            if (apedDatabase.Databanks != null)
            {
                myDatabank = apedDatabase.Databank;
                myDatabanks = apedDatabase.Databanks;
            }

            // Same local-database test as the first constructor: all three substrings are
            // required.
            if (((myDatabase != null) &&
                (myDatabase.DataSource.IndexOf("pipe") > -1) &&
                (myDatabase.DataSource.IndexOf("tsql") > -1) &&
                (myDatabase.DataSource.IndexOf("query") > -1)))
            {
                mybLocalDB = true;
            }

			myNode = this;
            myNodeName = myApedDatabase.Name + "Properties and Parameters";

			Initialize();
			SetPropertiesAndParametersNodeResultPaneImages(this.Snapin);
		}

		private void Initialize()
		{
			// The tree shows this fixed text, while myNodeName adds the database name and is used
			// only for matching update events.
			this.DisplayName					= "Properties and Parameters";

			SetImageIndicesForNode();
			// Handlers are attached here, so the node receives update events from construction
			// onward, even before it is expanded.
			AddHandlers();
			AddMenuItems();
		
			// OnInitOcx and the update handlers cast UserControl to this type, so both must stay
			// in step.
			this.ControlType					= typeof(ApedPropertiesAndParametersTabCtl);
		}
		
		private void AddHandlers()
		{
			base.OnToolbarClickEvent			+= new Ironring.Management.MMC.NodeNotificationHandler(this.onToolbarClickEventHandler);
            myRootCompounds.DatabaseUpdated     += new DatabaseUpdatedEventHandler(this.OnDatabaseUpdated);
            myApedDatabase.DatabaseUpdate       += new ApedDatabaseEventHandler(this.OnUpdateDatabase);
            // The first constructor receives this manager from its caller, and the second takes
            // ApedGlobal.DataManager.
            myDataManager.DataManagerUpdate     += new ApedMMCEventHandler(this.OnDataManagerUpdate);
        }
		
		private void AddMenuItems()
		{
            // With neither flag set the node gets no menu commands at all.
            if (GlobalControl.localDBServer || GlobalControl.runAdmin)
            {
                Ironring.Management.MMC.MenuCommandHandler cmdHandler = new Ironring.Management.MMC.MenuCommandHandler(OnManagePropertiesAndParametersCommand);
			    // OnSelectScope hides items by these exact names, so renaming a menu text here
			    // must be matched there.
			    Ironring.Management.MMC.MenuItem mi = new Ironring.Management.MMC.MenuItem("&Properties and Parameters...", "Add, View, and Edit Properties and Parameters in Database", cmdHandler);
			    base.AddTopMenuItem(mi);

                cmdHandler = new Ironring.Management.MMC.MenuCommandHandler(OnViewChangesCommand);
				mi = new Ironring.Management.MMC.MenuItem("&View Pending Changes...", "View Changes to Database", cmdHandler);
                base.AddTaskMenuItem(mi);

                cmdHandler = new Ironring.Management.MMC.MenuCommandHandler(OnSubmitChangesCommand);
                mi = new Ironring.Management.MMC.MenuItem("&Submit Pending Changes...", "Submit Changes to Database", cmdHandler);
                base.AddTaskMenuItem(mi);
            }
		}

		internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
		{
		}

		private void onToolbarClickEventHandler(object sender, Ironring.Management.MMC.NodeEventArgs args)
		{
			// The cast assumes the toolbar always sends CommandArgs; any other argument type
			// throws InvalidCastException.
			int arg = ((Ironring.Management.MMC.CommandArgs)args).m_command;

			switch (arg)
			{
				// Only the AddDatabank16 command is handled. Every other command id is ignored.
				case (int)ApedDataManagerSnapIn.BitmapIndices.AddDatabank16:
					MessageBox.Show("Toolbar AddDatabank16 " + arg);
					break;
			}
		}
		

		public override void OnSelectScope()
		{
			base.OnSelectScope();

			// Registers the toolbar set for this node each time its scope item is selected.
			m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.PropertiesAndParameters);
            // For any database role other than 1, the three menu commands are hidden by name. This
            // method only hides them and never makes them visible again.
            if (myApedDatabase.DatabaseRole != 1)
            {
                System.Collections.ArrayList items = myNode.m_MenuItems;
                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        Ironring.Management.MMC.MenuItem item = (Ironring.Management.MMC.MenuItem)items[i];
                        if (item.Name == "&Properties and Parameters..." || item.Name == "&View Pending Changes..." ||
                            item.Name == "&Submit Pending Changes...")
                        {
                            item.Visible = false;
                        }
                    }
                }
            }
		}
		
		/// <summary>
		/// The icon is global and the same whether the node is open or closed.
		/// </summary>
		protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
		{
			isGlobal = true;
			return (int)ApedDataManagerSnapIn.IconIndices.PropertiesAndParameters;
		}

		/// <summary>
		/// All four indices use one icon, so the node looks the same expanded and collapsed.
		/// </summary>
		private void SetImageIndicesForNode()	
		{
			this.ClosedImageIndex	= (int)ApedDataManagerSnapIn.IconIndices.PropertiesAndParameters;
			this.OpenImageIndex		= (int)ApedDataManagerSnapIn.IconIndices.PropertiesAndParameters;
			this.LargeImageIndex	= (int)ApedDataManagerSnapIn.IconIndices.PropertiesAndParameters;
			this.SmallImageIndex	= (int)ApedDataManagerSnapIn.IconIndices.PropertiesAndParameters;
		}
		
		private void SetPropertiesAndParametersNodeResultPaneImages(Ironring.Management.MMC.SnapinBase snapin)
		{
			this.ResultPaneImages	= snapin.Images;
		}		

		private void OnManagePropertiesAndParametersCommand(object obj, Ironring.Management.MMC.BaseNode node)
        {
            LaunchPropertiesAndParametersManagerDlg();
            // Runs after the modal dialog closes. The empty database name is not checked for
            // Properties updates: OnDataManagerUpdate refreshes whichever node's name matches
            // ApedGlobal.NodeName.
            ApedGlobal.DataManager.Update(ApedUpdateType.Properties, "");

        }

        private void OnViewChangesCommand(object obj, Ironring.Management.MMC.BaseNode node)
        {
            LaunchViewChangesForm();
        }

        private void OnSubmitChangesCommand(object obj, Ironring.Management.MMC.BaseNode node)
        {
            LaunchSubmitChangesForm();
        }

        public override void OnContextHelp()
        {
            base.OnContextHelp();

            // The help anchor always points to the pure sheet page, whichever tab is showing.
            string htmlContextFile = GlobalControl.HelpFile + "#html/Properties_and_Parameters___Pure_Sheet.htm";

            ApedApplication.APEDHtmlHelpDisplay(htmlContextFile);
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
			base.OnClick ();
		}
		
		public override void OnSelectResult()
		{
			base.OnSelectResult();
		}
		
		public override void OnViewChangeScope(Ironring.Management.MMC.BaseNode node)
		{
			base.OnViewChangeScope(node);
		}

		public override void OnExpand()
		{
			base.OnExpand();

			m_Snapin.Cursor = Cursors.WaitCursor;

			// Set before the children are built, so later DatabaseUpdated events trigger a rebuild
			// even if this first build throws.
			mybExpand = true;
			try
			{
                updateChildNodes();    
			}
			catch (GatewayException ex)
			{
				MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				
				// Children inserted before the exception stay in place, and the error node is
				// added beside them.
				ErrorNode generalNode = new ErrorNode(this.Snapin);
				generalNode.Insert(this);
			}
			catch (Exception ex)
			{
				MessageBox.Show("An error occurred initializing the list of databases: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				ErrorNode generalNode = new ErrorNode(this.Snapin);
				generalNode.Insert(this);
			}
			finally
			{
				// The wait cursor is reset on every path, including failures.
				m_Snapin.Cursor = Cursors.Default;
			}
		}

		public override bool OnInitOcx(object objOCX)
		{
			base.OnInitOcx(objOCX);

			m_Snapin.Cursor = Cursors.WaitCursor;

            // Claims the global node name so update handlers on this node act and nodes with other
            // names ignore the update.
            ApedGlobal.NodeName = myNodeName;

			try
			{
				// If UserControl is not this tab control type, the cast throws; the general catch
				// reports it and the method returns false.
				ApedPropertiesAndParametersTabCtl properties = (ApedPropertiesAndParametersTabCtl)this.UserControl;

                ShowPropertiesAndParameters(properties);

                return true;
			}
			catch (GatewayException ex)
			{
                MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch (Exception ex)
			{
				MessageBox.Show("An error occurred initializing Compound Table: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				m_Snapin.Cursor = Cursors.Default;
			}
			// Reached only after one of the catch blocks has shown a message.
			return false;
		}

		private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
		{
            // Properties updates refresh the view only when this node owns ApedGlobal.NodeName;
            // the database argument is not checked for them.
            if (updateType == ApedUpdateType.Properties)
            {
                if (ApedGlobal.NodeName == myNodeName)
                {
                    try
                    {
                        ApedPropertiesAndParametersTabCtl properties = (ApedPropertiesAndParametersTabCtl)this.UserControl;

                        ShowPropertiesAndParameters(properties);
                    }
                    catch (GatewayException ex)
                    {
                        // An empty gateway message falls back to ApedGlobal.GatewayError(); if
                        // that is also empty, nothing is shown.
                        if (ex.Message == "")
                        {
                            string localError = ApedGlobal.GatewayError();
                            if (localError != "")
                            {
                                MessageBox.Show(localError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                        else
                        {
                            MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Errors about a disposed object are swallowed, which covers an update
                        // arriving after the tab control has been disposed.
                        if (!ex.Message.Contains("Cannot access a disposed object"))
                        {
                            MessageBox.Show(ex.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    finally
                    {
                    }
                }
            }
            else if (updateType == ApedUpdateType.OpenDB && database == myApedDatabase.Name) 
            {
            }
            else if (updateType == ApedUpdateType.UseUniqueIDsForDatabase)
            {
                // Only the handle is swapped; the view is not refreshed here, but later calls use
                // the new database object.
                if (database == myApedDatabase.Name)
                {
                    myDatabase = myApedDatabase.Database;
                }
            }
		}

        private void OnDatabaseUpdated(object sender, string databaseName)
        {		
            // This handler has no try/catch, so exceptions from the rebuild reach whoever raised
            // the event.
            if (databaseName == myDatabase.Alias)	
            {
				if (mybExpand)
				{
					// Calls base.Remove(true) and then rebuilds the child nodes from the current
					// database flags.
					base.Remove(true);
					updateChildNodes();
				}
			}
		}

        private void OnUpdateDatabase(object sender, ApedUpdateType updateType)
        {
            if (ApedGlobal.NodeName == myNodeName)
            {
                try
                {
                    ApedPropertiesAndParametersTabCtl properties = (ApedPropertiesAndParametersTabCtl)this.UserControl;
                    // Only CloseDB refreshes the view; every other update type does nothing here.
                    if (updateType == ApedUpdateType.CloseDB)
                    {
                        ShowPropertiesAndParameters(properties);
                    }
                    else
                    {
                    }
                }
                catch (GatewayException ex)
                {
                    if (ex.Message == "")
                    {
                        string localError = ApedGlobal.GatewayError();
                        if (localError != "")
                        {
                            MessageBox.Show(localError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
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

        private void ShowPropertiesAndParameters(ApedPropertiesAndParametersTabCtl propertiesAndParametersTabCtl)
        {
            // A null control is skipped silently.
            if (propertiesAndParametersTabCtl != null)
            {
                // Properties are reloaded before the control is bound, so the tabs show current
                // data.
                if (myApedDatabase.bProperties)
                {
                    ApedUtils.GetAllProperties(myDatabase, myApedDatabase);
                }
                propertiesAndParametersTabCtl.SetDatabase(myDatabase, myApedDatabase);
                // Shows only the tabs whose categories the APED database enables.
                propertiesAndParametersTabCtl.SetTabPages(myApedDatabase.bUnaryProperties, myApedDatabase.bBinaryParameters,
                    myApedDatabase.bTernaryParameters, myApedDatabase.bPairParameters);
                propertiesAndParametersTabCtl.Refresh();
            }
        }

        private void updateChildNodes()
        {
			// The same reload as ShowPropertiesAndParameters, so children are built from current
			// properties.
			if (myApedDatabase.bProperties)
			{
				ApedUtils.GetAllProperties(myDatabase, myApedDatabase);
			}
            // Each category is handled on its own. For example, bBinaryParameters true with bView
            // false sets bBinary but inserts no BinaryNode.
            if (myApedDatabase.bUnaryProperties)
            {
                bPure = true;
                if (myApedDatabase.bView)
                {
                    myPureNode = new PureNode(this.Snapin, myDatabase, myRootCompounds, myApedDatabase, myDataManager);
                    myPureNode.Insert(this);
                }
            }
			
			if (myApedDatabase.bBinaryParameters)
			{
				bBinary	= true;
                if (myApedDatabase.bView)
                {
                    myBinaryNode = new BinaryNode(this.Snapin, myDatabase, myRootCompounds, myApedDatabase, myDataManager);
                    myBinaryNode.Insert(this);
                }
			}
			
            if (myApedDatabase.bTernaryParameters)
			{
				bTernary = true;
                if (myApedDatabase.bView)
                {
                    myTernaryNode = new TernaryNode(this.Snapin, myDatabase, myRootCompounds, myApedDatabase, myDataManager);
                    myTernaryNode.Insert(this);
                }
			}

            if (myApedDatabase.bPairParameters)
            {
                bPair = true;
                if (myApedDatabase.bView)
                {
                    myPairNode = new PairNode(this.Snapin, myDatabase, myRootCompounds, myApedDatabase, myDataManager);
                    myPairNode.Insert(this);
                }
            }

			// Reactions depend on the database version, not on a flag. Any version other than 2006
			// gets a reactions node, and 2006 gets none.
			if (myDatabase.DatabaseVersion != 2006)
			{
				bReactions = true;
                if (myApedDatabase.bView)
                {
                    myReactionsNode = new ReactionsNode(this.Snapin, myDatabase, myRootCompounds, myApedDatabase, myDataManager);
                    myReactionsNode.Insert(this);
                }
			}

        }

		/// <summary>
		/// Null unless the second constructor found a databank collection.
		/// </summary>
		internal IDatabankCollection SelectedDatabanks
		{
			get {return this.myDatabanks;}
		}

		internal void LaunchPropertiesAndParametersManagerDlg()
		{
			ApedPropertiesAndParametersManagerForm	dlg	= new ApedPropertiesAndParametersManagerForm();
            if (dlg != null)
            {
                dlg.apedPropertiesAndParametersManagerTabCtl1.SetDatabase(myDatabase, myApedDatabase);
            }
			// ShowDialog blocks until the user closes the form, and the form is disposed
			// afterwards.
			dlg.ShowDialog();
			dlg.Dispose();

		}

        internal void LaunchViewChangesForm()
        {
            // Pending property changes are checked first, then pending reaction changes; either
            // non-empty list opens the same form. Null lists count as empty.
            if (myApedDatabase.AllChangedProperties != null && myApedDatabase.AllChangedProperties.Count > 0)
            {
                ApedViewChangesForm viewChangesDlg = new ApedViewChangesForm(myDatabase, myApedDatabase);
                viewChangesDlg.ShowDialog();
                viewChangesDlg.Dispose();
            }
			else if (myApedDatabase.AllChangedReactions != null && myApedDatabase.AllChangedReactions.Count > 0)
			{
				ApedViewChangesForm viewChangesDlg = new ApedViewChangesForm(myDatabase, myApedDatabase);
                viewChangesDlg.ShowDialog();
                viewChangesDlg.Dispose();
			}
            else
            {
                // Shown only when both change lists are null or empty.
                MessageBox.Show("Currently there are no pending changes", "Clear Changes");
            }
        }

        internal void LaunchSubmitChangesForm()
        {
            // Uses the same test as LaunchViewChangesForm: either non-empty change list opens the
            // submit form, and null lists count as empty.
            if (myApedDatabase.AllChangedProperties != null && myApedDatabase.AllChangedProperties.Count > 0)
            {
                ApedSubmitForm submitChangesDlg = new ApedSubmitForm(myDatabase, myApedDatabase);
                submitChangesDlg.ShowDialog();
                submitChangesDlg.Dispose();
            }
			else if (myApedDatabase.AllChangedReactions != null && myApedDatabase.AllChangedReactions.Count > 0)
			{
				ApedSubmitForm submitChangesDlg = new ApedSubmitForm(myDatabase, myApedDatabase);
                submitChangesDlg.ShowDialog();
                submitChangesDlg.Dispose();
			}
            else
            {
                // Shown only when neither properties nor reactions have pending changes.
                MessageBox.Show("Currently there are no pending changes", "Clear Changes");
            }
        }

    }
}
