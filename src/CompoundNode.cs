/*
 * Represents one compound as an MMC scope node and shows its properties in a tab control. Each
 * constructor records the database and databank context it is given, builds a
 * CompoundPropertyGateway over just the node's databank, and then calls an Initialize overload.
 * Initialize sets the display name, icons, event handlers and task menu, and picks the tab control
 * type according to the node type (Global, Pure or Interaction). When the control is created,
 * OnInitOcx writes this node's name into ApedGlobal.NodeName. Later database and data-manager
 * update events refresh the control only while ApedGlobal.NodeName still equals this node's name.
 * The Delete task removes the compound through the database's compound manager, detaches the node
 * from its parent and then broadcasts a global update.
 */
using System;
using System.Collections;
using BelneLia.APED.Controls;
using Ironring.UI;
using Ironring.Management.MMC;
using System.Collections.Generic;
using System.Windows.Forms;
using Ironring.Management.UI;
using ApedGateway;
using MenuItem = Ironring.Management.MMC.MenuItem;

namespace BelneLia.APED.ApedDataManager
{
	/// <summary>
	/// Leaf scope node for a single compound; every constructor must set myApedDatabase before
	/// Initialize runs, because Initialize subscribes to its DatabaseUpdate event.
	/// </summary>
	internal class CompoundNode : FormNode
	{
		// Member variables
		private bool mybReadOnly = true;

		private string myCompoundName;
		IApedDatabase myApedDatabase;
		private IApedNode myApedNode;
		private IApedDatabank myApedDatabank;
		/// <summary>
		/// Sorted list of APED databases; the constructor that has no APED database parameter
		/// searches it for the entry whose Name equals the database alias.
		/// </summary>
		private SortedList myApedDatabases;

		private ICompoundObject myCompound;
		/// <summary>
		/// Entry of the selected-compounds list that matches this node's compound name;
		/// ShowCompoundGlobalProperties and the Delete task both read it.
		/// </summary>
		private Controls.IDbankCompound myDBCompound;

		/// <summary>
		/// Chooses the menu and control set up in Initialize: Pure gets an unconditional Delete
		/// item and ApedPureCompoundTabCtl, Global registers an ApedNode and gets
		/// ApedCompoundTabCtl, and Interaction gets the permission-checked Delete item with
		/// ApedPureCompoundTabCtl.
		/// </summary>
		private CompoundNodeType myCompoundNodeType;

		private DatabaseNode myNodeDatabase;
		private CompoundsNode myNodeCompounds;
		private DatabankNode myNodeDatabank;

		private IDatabase myDatabase;
		private IDatabank myDatabank;
		private IDatabankCollection myDatabanks;
		private DbankCompoundList mySelectedCompounds;
		/// <summary>
		/// Built per node over a DatabankCollection that holds only myDatabank, and handed to the
		/// tab control in OnInitOcx.
		/// </summary>
		ICompoundPropertyGateway myCompGateway;

		/// <summary>
		/// Always refers to this node; OnSelectScope reads the menu item list through it.
		/// </summary>
		CompoundNode myNode;
		IApedMMC myDataManager;

		/// <summary>
		/// Set only by the first two constructors, and only when the data source string contains
		/// all three of "pipe", "tsql" and "query".
		/// </summary>
		private bool mybLocalDB = false;

		/// <summary>
		/// APED database name followed by the compound name, for example "DB1" and "WATER" give
		/// "DB1WATER"; compared with ApedGlobal.NodeName to decide whether this node owns the
		/// control on screen.
		/// </summary>
		private string myNodeName = "";
        /// <summary>
        /// Both roles stay -1 until a constructor copies them from the APED database.
        /// </summary>
        private int myServerRole = -1;
        private int myDatabaseRole = -1;

        /// <summary>
        /// Builds a Global node from a compound name and looks up the matching selected compound by
        /// AspenName.
        /// </summary>
        public CompoundNode(SnapinBase snapin,
                            CompoundsNode parentNode,
                            string compoundName,
                            IDatabank databank,
                            DbankCompoundList selectedCompounds,
                            IDatabase database,
                            IApedDatabase apedDatabase,
                            SortedList apedDatabases,
                            IApedMMC dataManager)
            : base(snapin)
        {
			myCompoundName = compoundName;
			myDatabank = databank;
			myDatabase = database;
			myApedDatabase = apedDatabase;
            myServerRole = myApedDatabase.ServerRole;
            myDatabaseRole = myApedDatabase.DatabaseRole;
			myApedDatabases = apedDatabases;
			myDataManager = dataManager;

			myCompoundNodeType = CompoundNodeType.Global; 

			myNodeDatabase = (DatabaseNode)parentNode.ParentNode;
			myNodeCompounds = parentNode;
			myNodeDatabank = null; 

			mySelectedCompounds = selectedCompounds; 
			// The loop does not stop at the first hit, so with duplicate AspenNames the last
			// matching entry is kept; with no match myDBCompound stays null.
			foreach( Controls.IDbankCompound oDbCompound in mySelectedCompounds)
			{
				if (myCompoundName == oDbCompound.AspenName)
				{
					myDBCompound = oDbCompound;
				}
			}

			myCompGateway = new CompoundPropertyGateway();
			IDatabank[] DatabankArray = new IDatabank[] { myDatabank };
			myCompGateway.Databanks = new DatabankCollection(DatabankArray);

			// Only myDatabase is checked for null; DataSource itself must be non-null for the
			// Contains calls.
			if (myDatabase != null && myDatabase.DataSource.Contains("pipe") && myDatabase.DataSource.Contains("tsql") && myDatabase.DataSource.Contains("query"))
			{
				mybLocalDB = true;
			}

			myNode = this;
			myNodeName = myApedDatabase.Name + compoundName;

			// Must follow all field assignments, because Initialize reads the node type and
			// subscribes to events on myApedDatabase and myDataManager.
			this.Initialize(parentNode, compoundName);

			this.SetCompoundNodeResultPaneImages(snapin);
        }

        /// <summary>
        /// Builds a Global node from a compound object; the display name and the data manager are
        /// filled in later by the one-argument Initialize.
        /// </summary>
        public CompoundNode(SnapinBase snapin, 
                            CompoundsNode parentNode, 
                            ICompoundObject compound, 
                            IDatabank databank, 
                            DbankCompoundList selectedCompounds,
                            IDatabase database, 
                            IApedDatabase apedDatabase, 
                            SortedList apedDatabases) : base(snapin)
        {
            myCompound = compound;
			myDatabank = databank;
			myDatabase = database;
			mySelectedCompounds = selectedCompounds;
			myApedDatabase = apedDatabase;
            myServerRole = myApedDatabase.ServerRole;
            myDatabaseRole = myApedDatabase.DatabaseRole;
			myApedDatabases = apedDatabases;

			myCompoundNodeType = CompoundNodeType.Global; 

			myNodeDatabase = (DatabaseNode)parentNode.ParentNode;
			myNodeDatabank = null;
			if (myDatabase != null && myDatabase.DataSource.Contains("pipe") && myDatabase.DataSource.Contains("tsql") && myDatabase.DataSource.Contains("query"))
			{
				mybLocalDB = true;
			}

			myCompGateway = new CompoundPropertyGateway();
			IDatabank[] DatabankArray = new IDatabank[] { myDatabank };
			myCompGateway.Databanks = new DatabankCollection(DatabankArray);

			this.Initialize(parentNode);

			this.SetCompoundNodeResultPaneImages(snapin);
		}

		/// <summary>
		/// Sets up a node whose name is already known; it is shared logic with the one-argument
		/// overload below, except for how the name is obtained.
		/// </summary>
		private void Initialize(BaseNode parentNode, string compoundName)
		{
            // Initialize the child data members.
            this.DisplayName = compoundName;

			SetImageIndicesForNode();

			// Call to set-up handlers for updating the UI.
			AddHandlers();
			if (myCompoundNodeType == CompoundNodeType.Pure)
			{
				this.AddMenuItems();
				ControlType = typeof(ApedPureCompoundTabCtl);
			}
			else if (myCompoundNodeType == CompoundNodeType.Global)
			{
				// A new ApedNode is made on every call, but it is added only when its name key is
				// absent; otherwise the list keeps the existing entry until
				// ShowCompoundGlobalProperties overwrites it with this one.
				myApedNode = new ApedNode();
				myApedNode.Name = compoundName;
				SortedList apedNodes;
				// When the database has no list yet, a new one is created here and published back
				// to the database after the branch.
				if (myApedDatabase.ApedNodes == null)
				{
					apedNodes = new SortedList();
					apedNodes.Add(myApedNode.Name, myApedNode);
				}
				else
				{
					apedNodes = myApedDatabase.ApedNodes;
					if (!apedNodes.Contains(myApedNode.Name))
					{
						apedNodes.Add(myApedNode.Name, myApedNode);
					}
				}	
				myApedDatabase.ApedNodes = apedNodes;
				this.AddGlobalMenuItems();
				ControlType = typeof(ApedCompoundTabCtl);
			}
			else if (myCompoundNodeType == CompoundNodeType.Interaction)
			{
				this.AddGlobalMenuItems();
				ControlType = typeof(ApedPureCompoundTabCtl);
			}
		}

		/// <summary>
		/// Derives the node's name from the compound: Compound1Name is used, or, when that is null
		/// or empty, the index, so an index of 42 gives "42". The cast requires myCompound to be a
		/// CompoundObject.
		/// </summary>
		private void Initialize(BaseNode parentNode)
		{
			// Initialize the child data members.
			string sCompoundIdentifierType = myNodeDatabase.UserOptions.CompoundIdentifierType;
			string sCompoundID = ((CompoundObject)myCompound).Compound1Name;
			if (sCompoundID == null || sCompoundID == "")
				sCompoundID = myCompound.CompoundIndex.ToString();
			this.DisplayName = sCompoundID;
			// As the compound-name constructor does: the name, the node name, the selected
			// compound of that name, the node itself and the data manager.
			myCompoundName = sCompoundID;
			myNodeName = myApedDatabase.Name + sCompoundID;
			// Looks up the selected compound under the derived name, just as the name constructor
			// does with AspenName.
			mySelectedCompounds.GetCompound(sCompoundID, out myDBCompound);
			myNode = this;
			// These constructors receive no data manager, so the global one is used; it must be
			// set before AddHandlers subscribes to it.
			myDataManager = ApedGlobal.DataManager;

			SetImageIndicesForNode();

			// Call to set-up handlers for updating the UI.
			AddHandlers();
			if (myCompoundNodeType == CompoundNodeType.Pure)
			{
				this.AddMenuItems();
				ControlType = typeof(ApedPureCompoundTabCtl);
			}
			else if (myCompoundNodeType == CompoundNodeType.Global)
			{
				myApedNode = new ApedNode();
				myApedNode.Name = sCompoundID;
				SortedList apedNodes;
				if (myApedDatabase.ApedNodes == null)
				{
					apedNodes = new SortedList();
					apedNodes.Add(myApedNode.Name, myApedNode);
				}
				else
				{
					apedNodes = myApedDatabase.ApedNodes;
					if (!apedNodes.Contains(myApedNode.Name))
					{
						apedNodes.Add(myApedNode.Name, myApedNode);
					}
				}	
				myApedDatabase.ApedNodes = apedNodes;
				this.AddGlobalMenuItems();
				ControlType = typeof(ApedCompoundTabCtl);
			}
			else if (myCompoundNodeType == CompoundNodeType.Interaction)
			{
				this.AddGlobalMenuItems();
				ControlType = typeof(ApedPureCompoundTabCtl);
			}
		}

		/// <summary>
		/// Every constructed node subscribes to the shared APED database and data manager events,
		/// which is why the handlers filter on ApedGlobal.NodeName.
		/// </summary>
		private void AddHandlers()
		{
			base.OnToolbarClickEvent += new NodeNotificationHandler(onToolbarClickEvent);
			// add handler to update database identifiers
			this.myApedDatabase.DatabaseUpdate += new ApedDatabaseEventHandler(OnUpdateDatabase);
			this.myDataManager.DataManagerUpdate += new ApedMMCEventHandler(OnDataManagerUpdate);
		}

		//Adding custom menu items for the node...
		private void AddGlobalMenuItems()
		{
			// Global and Interaction nodes offer Delete only on a local database server or in
			// admin mode.
			if (GlobalControl.localDBServer || GlobalControl.runAdmin)
			{
				MenuCommandHandler deleteCompound = new MenuCommandHandler(this.OnDeleteThisCompound);
				MenuItem deleteCompoundItem = new MenuItem("&Delete...", "Permanently delete this compound from the database", deleteCompound);
				this.AddTaskMenuItem(deleteCompoundItem);
			}
		}

		/// <summary>
		/// Asks for confirmation and then removes the compound through the database's
		/// CompoundManager. After a Yes the node is detached even when the database has no compound
		/// manager or the removal threw. The AllProperties update is broadcast whether the answer
		/// was Yes or No.
		/// </summary>
		private void OnDeleteThisCompound(object obj, BaseNode node)
		{
			DialogResult result = MessageBox.Show("Are you sure you want to permamnently delete Compound " + myCompoundName + " in Database " + myDatabase.Alias + "? ", "APED Warning",MessageBoxButtons.YesNo,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
			if (result == DialogResult.Yes)
			{				
				ICompoundManager compoundManager = null;
				ISupportsCompounds compoundSupport = myDatabase as ISupportsCompounds;
				if (compoundSupport != null)
				{
					compoundManager = compoundSupport.CompoundManager;
				}
				if (compoundManager != null)
				{
					// Relies on myDBCompound having been matched at construction.
					ICompound comp = myDBCompound.Compound;
					if (comp != null)
					{
                        bool bDeleted = true;
                        try
                        {
                            compoundManager.RemoveCompound(comp);
                        }
                        catch (GatewayException Gex)
                        {
                            // An empty gateway message means the text is fetched from
                            // ApedGlobal.GatewayError, and nothing is shown if that is empty as
                            // well.
                            if (Gex.Message == "")
                            {
                                string myErr = ApedGlobal.GatewayError();
                                if (myErr != "")
                                {
                                    MessageBox.Show(myErr, "APED", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                            else
                            {
                                MessageBox.Show(Gex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors mentioning disposed objects or AxHost are swallowed without a
                            // message; this same filter recurs in each handler below.
                            if ((!ex.Message.Contains("Cannot access a disposed object")) && (!ex.Message.Contains("AxHost")))
                            {
                                MessageBox.Show(ex.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                        if (bDeleted)
                        {
                            myApedDatabase.bSetup = false;
                        }
					}
				}
				// Detaches this node from the tree before the global update below is sent.
				this.RemoveThisNode();
			}
			// The database argument is empty; OnDataManagerUpdate ignores it and only checks the
			// update type.
			ApedGlobal.DataManager.Update(ApedUpdateType.AllProperties, ""); 
		}

		/// <summary>
		/// The parent must be a CompoundsNode for the cast; the node is first unregistered from the
		/// parent's compound bookkeeping and then removed from its Children.
		/// </summary>
		protected internal void RemoveThisNode()
		{
			((CompoundsNode)this.ParentNode).RemoveCompound(this);
			this.ParentNode.Children.Remove(this);	
		}

		public override void OnContextHelp()
		{
			base.OnContextHelp();
			// Appends a topic fragment to the help file path so the viewer opens that page.
			string ApedHelpFile = GlobalControl.HelpFile + "#html/Selected_Compounds___View_Sheet.htm";
            ApedApplication.APEDHtmlHelpDisplay(ApedHelpFile);
		}

		public override void OnDeselectScope()
		{
			base.OnDeselectScope();

			// Only the node that owns the displayed control, and only while editing, checks for
			// pending changes; the edit flag is cleared before the check, so it stays cleared even
			// if the check throws.
			if (ApedGlobal.NodeName == myNodeName && ApedGlobal.bEdit)
			{
				try
				{
					ApedCompoundTabCtl compoundCtl = (ApedCompoundTabCtl)UserControl;
					if (compoundCtl != null)
					{
						ApedGlobal.bEdit = false;
						compoundCtl.CheckAnyPendingChanges();
						compoundCtl.Refresh();
					}
				}
				catch (GatewayException Gex)
				{
					if (Gex.Message == "")
					{
						string myErr = ApedGlobal.GatewayError();
						if (myErr != "")
						{
							MessageBox.Show(myErr, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
					else
					{
						MessageBox.Show(Gex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				catch (Exception ex)
				{
					if ((!ex.Message.Contains("Cannot access a disposed object")) && (!ex.Message.Contains("AxHost")))
					{
						MessageBox.Show(ex.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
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

		/// <summary>
		/// Null for nodes built by the compound-name constructor.
		/// </summary>
		public ICompoundObject CompoundObjectOfNode
		{
			get { return myCompound; }
		}

		/// <summary>
		/// Database Compound Object
		/// </summary>
		public Controls.IDbankCompound Compound
		{
			get
			{
				return myDBCompound;
			}
		}

		public bool ReadOnly
		{
			get { return mybReadOnly; }
			set { mybReadOnly = value; }
		}

		/// <summary>
		/// Sets up the tab control when MMC creates it. ApedGlobal.NodeName is set first, so update
		/// events from now on route to this node. The cast expects ApedCompoundTabCtl, which only
		/// Global nodes set as ControlType. Returns true on success or with no control, and false
		/// after any caught exception; the finally block always restores the cursor.
		/// </summary>
		public override bool OnInitOcx(object objOCX)
		{
			base.OnInitOcx(objOCX);

			Snapin.Cursor = Cursors.WaitCursor;

			ApedGlobal.NodeName = myNodeName;

			try
			{
				ApedCompoundTabCtl compoundTabCtl = (ApedCompoundTabCtl)UserControl;
				if (compoundTabCtl != null)
				{
					compoundTabCtl.Enter += new EventHandler(OnEnter);
					compoundTabCtl.Leave += new EventHandler(OnLeave);

					compoundTabCtl.SetDatabase(myDatabase, myApedDatabase);
					compoundTabCtl.SetGateway(myCompGateway);
					this.ShowCompoundGlobalProperties(compoundTabCtl);
					compoundTabCtl.Refresh();
				}
				return true;
			}
			catch (GatewayException Gex)
			{
				MessageBox.Show(Gex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch (Exception ex)
			{
				if ((!ex.Message.Contains("Cannot access a disposed object")) && (!ex.Message.Contains("AxHost")))
				{
					MessageBox.Show(ex.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			finally
			{
				Snapin.Cursor = Cursors.Default;
			}
			return false;
		}

		/// <summary>
		/// Reacts only to AllProperties updates and only on the node currently shown; the database
		/// argument is not consulted.
		/// </summary>
		private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
		{
			if (updateType == ApedUpdateType.AllProperties)
			{
				if (ApedGlobal.NodeName == myNodeName)
				{
					try
					{
						ApedCompoundTabCtl compoundTabCtl = (ApedCompoundTabCtl)UserControl;
						if (compoundTabCtl != null)
						{
							this.ShowCompoundGlobalProperties(compoundTabCtl); 
							compoundTabCtl.Refresh();
						}
					}
					catch (GatewayException Gex)
					{
						if (Gex.Message == "")
						{
							string myErr = ApedGlobal.GatewayError();
							if (myErr != "")
							{
								MessageBox.Show(myErr, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
						}
						else
						{
							MessageBox.Show(Gex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
					catch (Exception ex)
					{
						if ((!ex.Message.Contains("Cannot access a disposed object")) && (!ex.Message.Contains("AxHost")))
						{
							MessageBox.Show(ex.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reacts only to Identifier updates; it uses RefreshAll rather than Refresh.
		/// </summary>
		private void OnUpdateDatabase(object sender, ApedUpdateType updateType)
		{
			if (ApedGlobal.NodeName == myNodeName)
			{
				try
				{
					ApedCompoundTabCtl compoundTabCtl = (ApedCompoundTabCtl)UserControl;
					if (compoundTabCtl != null)
					{
						if (updateType == ApedUpdateType.Identifier)
						{
							this.ShowCompoundGlobalProperties(compoundTabCtl); 
							compoundTabCtl.RefreshAll();
						}
					}
				}
				catch (GatewayException Gex)
				{
					if (Gex.Message == "")
					{
						string myErr = ApedGlobal.GatewayError();
						if (myErr != "")
						{
							MessageBox.Show(myErr, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
					else
					{
						MessageBox.Show(Gex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				catch (Exception ex)
				{
					if ((!ex.Message.Contains("Cannot access a disposed object")) && (!ex.Message.Contains("AxHost")))
					{
						MessageBox.Show(ex.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}
		
		/// <summary>
		/// Reloads the database-wide identifiers and properties when none are cached or bGlobals is
		/// set. Both caches are cleared first, identifiers are loaded before properties, and the
		/// bGlobals and bProperties flags are reset afterwards. The method then cleans the node
		/// state, fills the control from myDBCompound, and records this node in ApedNodes.
		/// </summary>
		private void ShowCompoundGlobalProperties(ApedCompoundTabCtl compoundTabCtl)
		{
			if ((myApedDatabase.GlobalProperties == null) || myApedDatabase.bGlobals)
			{
				myApedDatabase.GlobalProperties = null;
				myApedDatabase.PropertiesAndParameters = null;

				ApedUtils.GetAllIdentifiers(myDatabase, myApedDatabase);
				ApedUtils.GetAllProperties(myDatabase, myApedDatabase);
				
				myApedDatabase.bGlobals = false;
				myApedDatabase.bProperties = false;
			}
			ApedSharedMethods.CleanCompoundNode(myApedDatabase);
			// myDBCompound is the selected compound whose AspenName matches the node's name.
			compoundTabCtl.PopulateGlobalPropertiesFromCompound(myDBCompound);

			// myApedNode is created only in the Global branch of Initialize; a match marks it as
			// global and stores the control on it.
			if (myDBCompound.AspenName == myApedNode.Name)
			{
				myApedNode.bGlobalCompound = true;
				myApedNode.CompoundTabCtl = compoundTabCtl;
				SortedList apedNodes = myApedDatabase.ApedNodes;
				string apedNodeName = myDBCompound.AspenName;
				// The key was registered by Initialize under this name; if it has since been
				// removed, IndexOfKey returns -1 and SetByIndex throws
				// ArgumentOutOfRangeException.
				int nIndex = apedNodes.IndexOfKey(apedNodeName);
				apedNodes.SetByIndex(nIndex, myApedNode);
				myApedDatabase.ApedNodes = apedNodes;
			}
		}

		private void OnEnter(Object sender, EventArgs e)
		{
		}

		private void OnLeave(Object sender, EventArgs e)
		{
		}

		internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
		{}

		/// <summary>
		/// Finds its APED database by matching Name against the database alias; the loop does not
		/// break, so the last match wins. A match must exist, because Databanks is read from it
		/// below.
		/// </summary>
		public CompoundNode(SnapinBase snapin, 
							CompoundsNode parentNode, 
							ICompoundObject compound, 
							IDatabank databank, 
							DbankCompoundList selectedCompounds, 
							IDatabase database, 
							SortedList apedDatabases,
							IApedDatabank apedDatabank) : base(snapin)
		{
			myDatabase = database;
			myApedDatabases = apedDatabases;
			for (int i=0; i < myApedDatabases.Count; i++)
			{
				IApedDatabase apedDatabase = (IApedDatabase)myApedDatabases.GetByIndex(i);
				if (apedDatabase.Name == myDatabase.Alias)
				{
					myApedDatabase = apedDatabase;
                    myServerRole = myApedDatabase.ServerRole;
                    myDatabaseRole = myApedDatabase.DatabaseRole;
				}
			}
			myCompound = compound;
			myCompoundNodeType = CompoundNodeType.Global; 

			myNodeDatabase = (DatabaseNode)parentNode.ParentNode;
			myNodeDatabank = null;

			myDatabank = databank;
			myApedDatabank = apedDatabank;
			myDatabanks = myApedDatabase.Databanks;
			mySelectedCompounds = selectedCompounds; 
			myCompGateway = new CompoundPropertyGateway();
			IDatabank[] DatabankArray = new IDatabank[] { myDatabank };
			myCompGateway.Databanks = new DatabankCollection(DatabankArray);

			this.Initialize(parentNode);
			this.SetCompoundNodeResultPaneImages(snapin);
		}
		/// <summary>
		/// The IDatabase is taken from the APED database instead of being passed in.
		/// </summary>
		public CompoundNode(SnapinBase snapin, 
							CompoundsNode parentNode, 
							ICompoundObject compound, 
							IDatabank databank, 
							DbankCompoundList selectedCompounds, 
							IApedDatabase apedDatabase,
							IApedDatabank apedDatabank) : base(snapin)
		{

			myCompound = compound;
			myCompoundNodeType = CompoundNodeType.Global; 

			myNodeDatabase = (DatabaseNode)parentNode.ParentNode;
			myNodeDatabank = null;

			myDatabank = databank;
			myApedDatabase = apedDatabase;
            myServerRole = myApedDatabase.ServerRole;
            myDatabaseRole = myApedDatabase.DatabaseRole;
			myApedDatabank = apedDatabank;
			myDatabase = myApedDatabase.Database;
			myDatabanks = apedDatabase.Databanks;
			mySelectedCompounds = selectedCompounds; 
			myCompGateway = new CompoundPropertyGateway();
			IDatabank[] DatabankArray = new IDatabank[] { myDatabank };
			myCompGateway.Databanks = new DatabankCollection(DatabankArray);

			this.Initialize(parentNode);
			this.SetCompoundNodeResultPaneImages(snapin);
		}
		
		/// <summary>
		/// Pure node under a PureDataNode: the databank node is two levels up and the database node
		/// four levels up from the parent.
		/// </summary>
		public CompoundNode(SnapinBase snapin, 
							PureDataNode parentNode, 
							ICompoundObject compound, 
							IDatabank databank, 
							DbankCompoundList selectedCompounds,
							IApedDatabase apedDatabase,
							IApedDatabank apedDatabank) : base(snapin)
		{
			myCompound = compound;
			myCompoundNodeType = CompoundNodeType.Pure; 

			myNodeDatabase = (DatabaseNode)parentNode.ParentNode.ParentNode.ParentNode;
			myNodeDatabank = (DatabankNode)parentNode.ParentNode;

			myDatabank = databank;

			myApedDatabase = apedDatabase;
            myServerRole = myApedDatabase.ServerRole;
            myDatabaseRole = myApedDatabase.DatabaseRole;
			myApedDatabank = apedDatabank;
			myDatabase = myApedDatabase.Database;
			myDatabanks = apedDatabase.Databanks;
			mySelectedCompounds = selectedCompounds; 
			myCompGateway = new CompoundPropertyGateway();
			IDatabank[] DatabankArray = new IDatabank[] { myDatabank };
			myCompGateway.Databanks = new DatabankCollection(DatabankArray);

			this.Initialize(parentNode);
			this.SetCompoundNodeResultPaneImages(snapin);
		}

		
		
		
		
		/// <summary>
		/// Interaction node under a DatabankNode, with the database node two levels above that
		/// parent.
		/// </summary>
		public CompoundNode(SnapinBase snapin, 
							DatabankNode parentNode, 
							ICompoundObject compound, 
							IDatabank databank, 
							DbankCompoundList selectedCompounds, 
							IApedDatabase apedDatabase,
							IApedDatabank apedDatabank) : base(snapin)
		{
			myCompound = compound;
			myCompoundNodeType = CompoundNodeType.Interaction; 

			myNodeDatabase = (DatabaseNode)parentNode.ParentNode.ParentNode;
			myNodeDatabank = parentNode;

			myDatabank = databank;

			myApedDatabase = apedDatabase;
            myServerRole = myApedDatabase.ServerRole;
            myDatabaseRole = myApedDatabase.DatabaseRole;

			myApedDatabank = apedDatabank;
			myDatabase = myApedDatabase.Database;
			myDatabanks = apedDatabase.Databanks;
			mySelectedCompounds = selectedCompounds; 
			myCompGateway = new CompoundPropertyGateway();
			IDatabank[] DatabankArray = new IDatabank[] { myDatabank };
			myCompGateway.Databanks = new DatabankCollection(DatabankArray);

			this.Initialize(parentNode);
			this.SetCompoundNodeResultPaneImages(snapin);
		}
		/// <summary>
		/// Unlike AddGlobalMenuItems, Delete is added here without any permission check.
		/// </summary>
		private void AddMenuItems()
		{
			MenuCommandHandler deleteCompound = new MenuCommandHandler(this.OnDeleteThisCompound);
			MenuItem deleteCompoundItem = new MenuItem("&Delete...", "Permanently delete this compound from the database", deleteCompound);
			this.AddTaskMenuItem(deleteCompoundItem);
		}
		
		
		/// <summary>
		/// The arguments must be CommandArgs; only the AddDatabank16 button id produces a message.
		/// </summary>
		private void onToolbarClickEvent(object sender, NodeEventArgs args)
		{
			//This structure bears the toolbar button id
			int buttonId = ((CommandArgs)args).m_command;

			if(buttonId == (int)ApedDataManagerSnapIn.BitmapIndices.AddDatabank16)
				MessageBox.Show("Toolbar AddDatabank16 " + buttonId);
		}
		

		public override void OnSelectScope() 
		{ 
			base.OnSelectScope();

			m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Compounds);

			// Reads the live DatabaseRole rather than the cached copy. Delete is hidden by
			// matching the exact label "&Delete...", so that text must stay identical to the one
			// used in the menu-building methods. Visible is never set back to true here.
			if (myApedDatabase.DatabaseRole != 1)
			{
				ArrayList MyMenuItems = myNode.m_MenuItems;
				if (MyMenuItems != null)
				{
					foreach (MenuItem item in MyMenuItems)
					{
						if (item.Name == "&Delete...")
						{
							item.Visible = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Every compound node uses the same Compound icon and reports it as global.
		/// </summary>
		protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
		{
			isGlobal = true;
			return (int)ApedDataManagerSnapIn.IconIndices.Compound;
		}
		private void SetCompoundNodeResultPaneImages(SnapinBase snapin)
		{
			// set the images 
			ResultPaneImages = snapin.Images;
		}
		
		/// <summary>
		/// Open, closed, large and small views all use the single Compound icon.
		/// </summary>
		private void SetImageIndicesForNode()
		{
			ClosedImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Compound;
			OpenImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Compound;
			LargeImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Compound;
			SmallImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Compound;
		}
		
		/// <summary>
		/// Zero children keeps MMC from showing an expand marker, so compound nodes appear as
		/// leaves.
		/// </summary>
		public override SCOPEDATAITEM GetScopeDataItem(BaseNode parentNode)
		{
			SCOPEDATAITEM scopeDataItem = base.GetScopeDataItem(parentNode);
			scopeDataItem.cChildren = 0;
			return scopeDataItem;
		}

		/// <summary>
		/// Only the cast can fail here, and a failure shows a generic message.
		/// </summary>
		private void ShowCompoundProperties()
		{
			try
			{
				ApedPureCompoundTabCtl control = (ApedPureCompoundTabCtl)this.UserControl;
			}
			catch
			{
				MessageBox.Show("An error occurred on updating compound properties");
			}
		}
		
		private void OnEditCompound(object obj, BaseNode node)
		{
		}

		private void OnViewCompoundInDatabanks(object obj, BaseNode node)
		{
		}
	}
}
