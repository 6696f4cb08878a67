/*
 * Puts one databank into the management console's scope tree as a node, and shows its properties
 * and parameters in an ApedDatabankTabCtl user control. Both constructors pair the gateway
 * databank with the APED databank wrapper of the same name. Then Initialize sets the display name,
 * icons, event handlers, task menu items and control type. Expanding the node reads the databank's
 * content data types and adds pure, binary, pair and reaction child nodes. OnInitOcx stores this
 * node's name in ApedGlobal.NodeName, and the update handlers compare against it so that only the
 * node last shown refreshes its control. The node also serves the find-compound dialog through
 * IFindCompoundLauncher, adding chosen compounds to the shared root compound list.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using Ironring.Management.MMC;
using BelneLia.APED.Controls;
using BelneLia.APED.ApedDataProvider;
using System.Collections.Generic;
using MenuItem = Ironring.Management.MMC.MenuItem;

namespace BelneLia.APED.ApedDataManager
{
	/// <summary>
	/// A console node for a single databank. FormNode creates the user control named by
	/// ControlType, and every later cast of UserControl to ApedDatabankTabCtl depends on the type
	/// set in Initialize.
	/// </summary>
	internal class DatabankNode : FormNode, IFindCompoundLauncher
    {

        #region Databank Node Members

        //Gateway variables

        private IDatabase myDatabase;
        /// <summary>
        /// The gateway databank behind this node. Its Name selects the matching APED databank and
        /// forms the second half of myNodeName.
        /// </summary>
        private IDatabank myDatabank;
        private IDatabankCollection myDatabanks;

        //Aped variables
        private ApedNodeType myNodeType = ApedNodeType.ApedDatabank;
        /// <summary>
        /// Holds the APED database name followed directly by the databank name, for example "Main"
        /// + "Pure" gives "MainPure". Handlers compare it with ApedGlobal.NodeName to decide
        /// whether this node's view is the current one.
        /// </summary>
        private string myNodeName = "";
        /// <summary>
        /// The parent databanks node. OnAddData uses it to set the merge target and launch the
        /// databanks wizard.
        /// </summary>
        private DatabanksNode myNodeDatabanks;
        /// <summary>
        /// Child nodes created by updateChildNodes. Each stays null until its data type is found
        /// and the database allows viewing.
        /// </summary>
        private PureDataNode myPureDataNode = null;
        private BinaryDataNode myBinaryDataNode = null;
        private PairDataNode myPairDataNode = null;
        private ReactionsDataNode myReactionsDataNode = null;
        /// <summary>
        /// The compound list passed in by the owner. Compounds from the find dialog are appended to
        /// it, and its DatabaseUpdated event triggers a rebuild of the children.
        /// </summary>
        private DbankCompoundList myRootCompounds;
        /// <summary>
        /// Each node creates its own list. The list is passed to every child node it creates and is
        /// exposed through SelectedCompounds, and NewCompound appends to it only when the compound
        /// index is new.
        /// </summary>
        private DbankCompoundList mySelectedCompounds;
        /// <summary>
        /// Set only while LaunchSelectCompoundDlg runs. The method resets it to null before
        /// returning.
        /// </summary>
        private DbankCompoundDialogBox dlgSelectCompounds = null;
        IApedDatabase myApedDatabase;
        IApedDatabank myApedDatabank;
        SortedList myApedDatabases;
        ICollection myDataTypes;
        /// <summary>
        /// These flags record which child nodes updateChildNodes has already handled.
        /// OnDatabaseUpdated clears the pure, binary, pair and reaction flags so the children can
        /// be created again.
        /// </summary>
        bool mybPureData = false;
        bool mybBinaryData = false;
        bool mybTernaryData = false;
        bool mybPairData = false;
        bool mybReactionData = false;
        /// <summary>
        /// Recomputed from the APED databank's flags on each ShowPropertiesAndParameters call and
        /// then handed to the tab control.
        /// </summary>
        bool bPure = false;
        bool bBinary = false;
        bool bTernary = false;
        bool bPair = false;
        bool bReaction = false;
        /// <summary>
        /// Both roles start at -1 and are copied from the APED database at construction.
        /// OnSelectScope reads DatabaseRole directly from myApedDatabase instead of these copies.
        /// </summary>
        int myServerRole = -1;
        int myDatabaseRole = -1;

        /// <summary>
        /// Refers to this same instance. OnSelectScope uses it to reach the node's menu item list.
        /// </summary>
        DatabankNode myNode;
        IApedMMC myDataManager;
        /// <summary>
        /// Set to true only when the database's DataSource string contains all three substrings
        /// checked in the constructors.
        /// </summary>
        bool mybLocalDB;
        /// <summary>
        /// Becomes true on the first expand and stays true. Until then OnDatabaseUpdated does not
        /// rebuild children that were never built.
        /// </summary>
        bool mybExpand = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor that is used to create a new databank node when a new databank is added to the database
        /// </summary>
        /// <param name="snapin">Snapin owner</param>
        /// <param name="databank">References the databank node will be based on</param>
        public DatabankNode(SnapinBase snapin, DatabanksNode parentNode, IDatabank databank, DbankCompoundList rootCompounds,
            IDatabase database, IApedDatabase apedDatabase, SortedList apedDatabases, IApedMMC dataManager) : base(snapin)
        {
            myDatabank = databank;
            myRootCompounds = rootCompounds;
            // Each node starts with an empty selection list of its own.
            mySelectedCompounds = new DbankCompoundList();
            myDatabase = database;
            myApedDatabase = apedDatabase;
            // The role values are copied once here. Later role changes on the APED database are
            // not reflected in these fields.
            myServerRole = myApedDatabase.ServerRole;
            myDatabaseRole = myApedDatabase.DatabaseRole;
            myApedDatabases = apedDatabases;
            // This constructor receives the data manager explicitly, while the console-file
            // constructor takes it from ApedGlobal.DataManager.
            myDataManager = dataManager;

            // If no entry has a matching name, myApedDatabank stays null, and later code that
            // reads its flags would throw.
            ArrayList arrList = myApedDatabase.ApedDatabanks;
            if (arrList != null)
            {
                foreach (IApedDatabank apedDatabank in arrList)
                {
                    // The names must match exactly (ordinal string equality), and the first match
                    // ends the search.
                    if (apedDatabank.Name == myDatabank.Name)
                    {
                        myApedDatabank = apedDatabank;
                        break;
                    }
                }
            }

            if (myDatabase != null)
            {
                // All three substrings must appear, and string.Contains is case-sensitive here. A
                // DataSource containing only "pipe" and "query" leaves mybLocalDB false.
                if (myDatabase.DataSource.Contains("pipe") && myDatabase.DataSource.Contains("tsql") && myDatabase.DataSource.Contains("query"))
                    mybLocalDB = true;
            }

            myNode = this;
            myNodeDatabanks = parentNode;
            // Both names are concatenated without a separator to build the key compared with
            // ApedGlobal.NodeName.
            myNodeName = myApedDatabase.Name + myDatabank.Name;
            // Initialize must run last. AddHandlers subscribes to myRootCompounds, myApedDatabase
            // and myDataManager, so those fields have to be assigned first.
            Initialize();
        }

        /// <summary>
        /// Constructor to recreate databank node from the data that has been saved in the console file (aped.msc)
        /// </summary>
        /// <param name="snapin">Snapin owner</param>
        /// <param name="databank">References the databank node will be based on</param>
        public DatabankNode(SnapinBase snapin, DatabanksNode parentNode, IDatabank databank, DbankCompoundList rootCompounds, IApedDatabase apedDatabase) : base(snapin)
        {
            myDatabank = databank;
            // Here the gateway database is taken from the databank itself instead of being passed
            // in.
            myDatabase = myDatabank.Database;
            myApedDatabase = apedDatabase;
            myServerRole = myApedDatabase.ServerRole;
            myDatabaseRole = myApedDatabase.DatabaseRole;
            myDatabanks = myApedDatabase.Databanks;
            myRootCompounds = rootCompounds;
            mySelectedCompounds = new DbankCompoundList();
            // Nodes rebuilt from the console file subscribe to the global data manager.
            myDataManager = ApedGlobal.DataManager;

            ArrayList arrList = myApedDatabase.ApedDatabanks;
            // The first APED databank whose Name equals the gateway databank name becomes
            // myApedDatabank.
            foreach (IApedDatabank apedDatabank in arrList)
            {
                if (apedDatabank.Name == myDatabank.Name)
                {
                    myApedDatabank = apedDatabank;
                    break;
                }
            }

            if (myDatabase != null)
            {
                if (myDatabase.DataSource.Contains("pipe") && myDatabase.DataSource.Contains("tsql") && myDatabase.DataSource.Contains("query"))
                    mybLocalDB = true;
            }

            myNode = this;
            myNodeDatabanks = parentNode;
            myNodeName = myApedDatabase.Name + myDatabank.Name;
            Initialize();
        }

        /// <summary>
        /// Method to initialize the node
        /// </summary>
        private void Initialize()
        {
            // The tree shows the databank name alone, while myNodeName also carries the database
            // name.
            DisplayName = myDatabank.Name;
            SetImageIndicesForNode();
            SetResultPaneImages();
            AddHandlers();
            AddMenuItems();
            // Tells FormNode which user control to create for the result pane. The casts in the
            // selection and update handlers assume this type.
            ControlType = typeof(ApedDatabankTabCtl);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Deletes the node from the console
        /// </summary>
        protected internal void RemoveThisNode()
        {
            ((DatabanksNode)this.ParentNode).RemoveDatabank(this);
            // The parent's own record of the databank has already been removed. The node is then
            // detached from the parent's Children collection, and Remove(false) is called on the
            // node itself.
            this.ParentNode.Children.Remove(this);
            this.Remove(false);
        }

        /// <summary>
        /// Method to add handlers for node events
        /// </summary>
        private void AddHandlers()
        {            
            // add handler for the help link in the tool bar
            OnToolbarClickEvent += new NodeNotificationHandler(onToolbarClickEvent);
            // These subscriptions are never removed. A node that has been taken
            // out of the tree still receives events from the shared compound list, database and
            // data manager.
            myRootCompounds.DatabaseUpdated += new DatabaseUpdatedEventHandler(OnDatabaseUpdated);
            // Both handlers check ApedGlobal.NodeName before touching the tab control, so when the
            // database or data manager fires, only the node whose view was last initialized
            // reloads.
            myApedDatabase.DatabaseUpdate += new ApedDatabaseEventHandler(OnUpdateDatabase);
            myDataManager.DataManagerUpdate += new ApedMMCEventHandler(OnDataManagerUpdate);
        }

        /// <summary>
        /// Method to add menu items for the node
        /// </summary>
        private void AddMenuItems()
        {
            // The four task items are added only when the local database server or admin flag is
            // set. OnSelectScope hides three of them by exact Name, so these strings must stay
            // identical to the ones compared there.
            if (GlobalControl.localDBServer || GlobalControl.runAdmin)
            {
                MenuCommandHandler mch = new MenuCommandHandler(OnAddData);
                MenuItem mit = new MenuItem("&Add Data Using Script File...", "Add data to this databank using aprdts script file", mch);
                AddTaskMenuItem(mit);

                mch = new MenuCommandHandler(OnCreateScript);
                mit = new MenuItem("&Create Databank Script File...", "Create aprdts script file from this databank", mch);
                AddTaskMenuItem(mit);


                mch = new MenuCommandHandler(OnChangeDescription);
                mit = new MenuItem("&Change Databank Description...", "Change Databank Description", mch);
                AddTaskMenuItem(mit);

                mch = new MenuCommandHandler(OnDeleteDatabank);
                mit = new MenuItem("&Delete...", "Permanently delete this databank from the database", mch);
                AddTaskMenuItem(mit);
            }
        }

        internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
        {
        }

        /// <summary>
        /// Event notification from toolbar clicks
        /// </summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="args">Node event arguments</param>
        private void onToolbarClickEvent(object sender, NodeEventArgs args)
        {
            // The cast assumes the toolbar raises CommandArgs. Other NodeEventArgs types would
            // throw InvalidCastException.
            int iCommand = ((CommandArgs)args).m_command;
            // Only the AddDatabank16 command is handled, and it just shows a message box with the
            // command number.
            if (iCommand == (int)ApedDataManagerSnapIn.BitmapIndices.AddDatabank16)
            {
                MessageBox.Show("Toolbar AddDatabank16 " + iCommand);
            }
        }

        /// <summary>
        /// Allows for the change in the scope pane view
        /// </summary>
        public override void OnSelectScope()
        {
            base.OnSelectScope();
            // set menu options
            base.Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Databanks);

            //disable menus if role not databank writer
            if (myApedDatabase.DatabaseRole != 1)
            {
                // When DatabaseRole is anything other than 1 (for example 0 or -1), Delete, Add
                // Data and Change Description are hidden by exact name match. Create Script stays
                // visible.
                ArrayList arrList = myNode.m_MenuItems;
                if (arrList != null)
                {
                    foreach (MenuItem mi in arrList)
                    {
                        if (mi.Name == "&Delete...")
                            mi.Visible = false;
                        if (mi.Name == "&Add Data Using Script File...")
                            mi.Visible = false;
                        if (mi.Name == "&Change Databank Description...")
                            mi.Visible = false;
                    }
                }
            }
        }

        protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
        {
            // The index is into the shared global image list, the same index set in
            // SetImageIndicesForNode.
            isGlobal = true;
            return (int)ApedDataManagerSnapIn.IconIndices.Databank;
        }

        /// <summary>
        /// Sets the icons for the node
        /// </summary>
        private void SetImageIndicesForNode()
        {
            // All four indices use the same icon, so the node looks the same whether it is open or
            // closed and in any view size.
            ClosedImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Databank;
            OpenImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Databank;
            LargeImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Databank;
            SmallImageIndex = (int)ApedDataManagerSnapIn.IconIndices.Databank;
        }

        /// <summary>
        /// Sets the icons for the result pane(right hand side pane)
        /// </summary>
        private void SetResultPaneImages()
        {
            //just have the result pane images the same as the scope pane images
            ResultPaneImages = Snapin.Images;
        }


        /// <summary>
        /// Method to remove the databank node from the scope tree
        /// and the aped console file
        /// </summary>	
        /// <param name="obj">Snapin owner</param>
        /// <param name="node">References node that opened the wizard</param>
        private void OnRemoveDatabankFromView(object obj, BaseNode node)
        {
            // Uses the same removal steps as a successful delete, without touching the database.
            RemoveThisNode();
        }

        /// <summary>
        /// Launches manage compounds wizard form
        /// </summary>
        /// <param name="obj">Snapin owner</param>
        /// <param name="node">References node that opened the wizard</param>
        private void OnCreateNewCompoundsCommand(object obj, BaseNode node)
        {
            // The wizard is modal, so the Databank update below is sent only after it closes.
            LaunchManageCompoundsWizard();
            // The update must be at this level since it check the node name
            ApedGlobal.DataManager.Update(ApedUpdateType.Databank, "");
        }

        private void OnAddData(object obj, BaseNode node)
        {
            // The parent must know the target databank before its wizard is launched. The
            // launch-state list tells the wizard it was started from a databank node for a
            // merge-add.
            myNodeDatabanks.SetDatabankToMergeData(myDatabank);
            ArrayList calledByDatabankNode = new ArrayList();
            calledByDatabankNode.Add(ApedGlobal.DMWizardLaunchState.DBANK_NODE_MERGE_ADD);
            myNodeDatabanks.LaunchManageDatabanksWizard(calledByDatabankNode);
            // The update must be at this level since it check the node name
            ApedGlobal.DataManager.Update(ApedUpdateType.Databank, "");
        }

        private void OnChangeDescription(object obj, BaseNode node)
        {
            // The cast requires the user control to have been created. After ToggleDescription,
            // the Databank update makes OnDataManagerUpdate reload this node's control if it is
            // the current node.
            ApedDatabankTabCtl apedDatabankTabCtl = (ApedDatabankTabCtl)UserControl;
            apedDatabankTabCtl.ToggleDescription(true);
            ApedGlobal.DataManager.Update(ApedUpdateType.Databank, "");

        }

        private void OnCreateScript(object obj, BaseNode node)
        {
            // Declared outside the try block so that the finally block can flush and close the
            // writer after success or an exception.
            StreamWriter textWriter = null;
            try
            {
                string configDirPath = "";
                // The path is filled in by ref. An empty result means no configuration path was
                // found, so the method warns and returns before any file is touched.
                ApedApplication.GetConfigurationFilePath(ref configDirPath);
                if (String.IsNullOrEmpty(configDirPath))
                {
                    MessageBox.Show("Configuration file path was not found where the script file can be stored.", "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (myDatabank == null)
                {
                    MessageBox.Show("Databank was not set correctly. Pleae try again.", "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // The path is cut just after the last directory separator, leaving only the
                // directory. For example, "C:\cfg\aped.ini" becomes "C:\cfg\".
                int i = configDirPath.LastIndexOf(Path.DirectorySeparatorChar);
                // If the path holds no separator, LastIndexOf returns -1 and Substring(0, 0)
                // yields an empty string. In that case the script path is just the bare file name,
                // resolved against the current directory.
                configDirPath = configDirPath.Substring(0, i + 1);
                // The file name is the database alias, a hyphen and the databank name. For
                // example, alias "LOCAL" with databank "PURE" gives "LOCAL-PURE.aprdts" in the
                // configuration directory.
                string scriptFilePath = configDirPath + myDatabank.Database.Alias + "-" + myDatabank.Name + ".aprdts";
                FileInfo scriptFileInfo = new FileInfo(scriptFilePath);

                bool bCreateScript = true;
                // Answering No leaves the existing file untouched and skips writing without any
                // further message.
                if (scriptFileInfo.Exists)
                {
                    DialogResult dr = MessageBox.Show("A data transfer script file for this databank already exists.  Do you want to overwrite it?", "APED Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    if (dr == DialogResult.No)
                    {
                        bCreateScript = false;
                    }
                }

                if (bCreateScript)
                {
                    IDatabase Database = myDatabank.Database;
                    // set up script file
                    textWriter = scriptFileInfo.CreateText();
                    textWriter.WriteLine("; Aspen Properties Data Transfer Script File for " + myDatabank.Database.Alias + "-" + myDatabank.Name);
                    // WriteLine appends its own line terminator after the two embedded newlines,
                    // which leaves blank lines between sections.
                    textWriter.WriteLine("\n\n");
                    textWriter.WriteLine("; Options to specify data transfer rules and destination databank information\n");
                    // The options section names this databank's own name and description as the
                    // destination and turns off overwriting of existing data.
                    textWriter.WriteLine("<options>");
                    textWriter.WriteLine("overwrite-data=no");
                    textWriter.WriteLine("new-databank-name=" + myDatabank.Name);
                    textWriter.WriteLine("new-databank-description=" + myDatabank.Description);
                    textWriter.WriteLine("</options>");
                    textWriter.WriteLine("\n\n");
                    textWriter.WriteLine("; Source databases and databanks listed in the order of preference\n");
                    textWriter.WriteLine("<database.databanks>");
                    // The only source is written as alias.name of this databank.
                    textWriter.WriteLine(myDatabank.Database.Alias + "." + myDatabank.Name);
                    textWriter.WriteLine("</database.databanks>");
                    textWriter.WriteLine("\n\n");
                    textWriter.WriteLine("; Property names for which to transfer property values\n");
                    textWriter.WriteLine("<properties>");

                    // all properties 
                    ICollection AllProperties = null;
                    // The database must implement ISupportsProperties. GetAllProperties fills
                    // AllProperties by ref, and every property name is written on its own line.
                    IPropertyManager propMgr = ((ISupportsProperties)Database).PropertyManager;
                    propMgr.GetAllProperties(myDatabank, true, ref AllProperties);
                    foreach (IProperty Property in AllProperties)
                    {
                        textWriter.WriteLine(Property.Name);
                    }

                    textWriter.WriteLine("</properties>");
                    textWriter.WriteLine("\n\n");
                    textWriter.WriteLine("; Compound identifier used in this script file to define compounds\n");
                    textWriter.WriteLine("<identifier>");
                    // ALIAS is declared as the identifier, which matches the AspenAlias values
                    // written in the compounds section below.
                    textWriter.WriteLine("ALIAS");
                    textWriter.WriteLine("</identifier>");
                    textWriter.WriteLine("\n\n");
                    textWriter.WriteLine("; Compounds for which to transfer property values\n");
                    textWriter.WriteLine("<compounds>");

                    // get list of compounds
                    if (myApedDatabank.Compounds == null)
                    {
                        ICompoundManager compoundMgr = ((ISupportsCompounds)Database).CompoundManager;
                        ApedUtils.GetAllCompounds(myDatabank, myApedDatabank, compoundMgr);
                    }
                    SortedList dbankCompounds = myApedDatabank.Compounds;
                    // SortedList yields its values in key order, so the aliases appear in the file
                    // sorted by their list keys.
                    foreach (DbankCompound Compound in dbankCompounds.Values)
                    {
                        textWriter.WriteLine(Compound.AspenAlias);
                    }

                    textWriter.WriteLine("</compounds>");
                    textWriter.WriteLine("\n\n");
                    textWriter.WriteLine("; Option to specify whether or not to transfer reaction data\n");
                    textWriter.WriteLine("<reactions>");
                    // Reaction transfer is always written as yes, whatever data types the databank
                    // holds.
                    textWriter.WriteLine("transfer-reaction-data=yes");
                    textWriter.WriteLine("</reactions>");
                    textWriter.WriteLine("\n");

                    MessageBox.Show("Aspen Properties data transfer script file : " + myDatabank.Database.Alias + "-" + myDatabank.Name + ".aprdts for this databank has been successfully created in folder : " + configDirPath,
                    "APED", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

            }
            catch (Exception exp)
            {
                // Any failure inside the try block, including the casts to the property or
                // compound manager interfaces, ends up here as a warning box.
                MessageBox.Show(exp.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // The writer is non-null only once CreateText has run. The early returns and the
                // No answer therefore skip the flush and close.
                if (textWriter != null)
                {
                    textWriter.Flush();
                    textWriter.Close();
                }
            }
        }

        /// <summary>
        /// Method to delete the databank from the database
        /// when the node is being deleted from the database tree
        /// </summary>
        /// <param name="obj">Snapin owner</param>
        /// <param name="node">References node that opened this method</param>
        private void OnDeleteDatabank(object obj, BaseNode node)
        {
            // The Yes button is the default, and any answer other than Yes skips the delete but
            // still sends the final Databank update.
            DialogResult dr = MessageBox.Show("Are you sure you want to permamnently delete Databank " + myDatabank.Name + " in Database " + myDatabase.Alias + "? ", "APED Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button1);
            if (dr == DialogResult.Yes)
            {
                bool bSuccess = true;
                try
                {
                    ((Database)myDatabank.Database).DeleteDatabank(myDatabank);
                }
                catch (GatewayException e)
                {
                    bSuccess = false;
                    // A GatewayException with an empty message takes its text from
                    // ApedGlobal.GatewayError. If that text is also empty, nothing is shown.
                    if (e.Message == "")
                    {
                        String sError = ApedGlobal.GatewayError();
                        if (sError != "")
                        {
                            MessageBox.Show(sError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                    }
                    else
                    {
                        MessageBox.Show(e.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                                                
                }
                catch (Exception exp)
                {
                    bSuccess = false;
                    // Exceptions whose message mentions a disposed object are swallowed without a
                    // message, but the delete is still counted as failed.
                    if (!exp.Message.Contains("Cannot access a disposed object"))
                        MessageBox.Show(exp.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                if (bSuccess)
                {
                    // The node is removed from the console only once the database delete succeeded.
                    this.RemoveThisNode();
                    // After the delete, the APED database's databank list is reloaded and its
                    // setup flag cleared. A Database update is then broadcast for this database's
                    // name so other nodes rebuild.
                    ApedSharedMethods.GetAllDatabanks(myApedDatabase);
                    myApedDatabase.bSetup = false;
                    ApedGlobal.DataManager.Update(ApedUpdateType.Database, myApedDatabase.Name);
                }
            }
            // The update must be at this level since it check the node name
            ApedGlobal.DataManager.Update(ApedUpdateType.Databank, "");
        }

        /// <summary>
        /// Method to select and add compounds from the root node
        /// </summary>
        /// <param name="obj">Snapin owner</param>
        /// <param name="node">References node that opened this method</param>
        private void OnSelectCompounds(object obj, BaseNode node)
        {
            // The global advanced-search flag is set before the dialog is created.
            ApedGlobal.bAdvancedSearch = true;
            LaunchSelectCompoundDlg();
        }
        
        /// <summary>
        /// Method to launch the select compound dialog box
        /// </summary>
        private void LaunchSelectCompoundDlg()
        {
            // A dialog is created only when none is held. Both branches reset the field to null,
            // so every call starts with a new dialog.
            if (dlgSelectCompounds == null)
            {
                dlgSelectCompounds = new DbankCompoundDialogBox(this);
                if (dlgSelectCompounds.TabDialogControl.OKorCancel == DbankFindTabDialogCloseEventArgs.Close_Type.eALTClose)
                {
                    if (dlgSelectCompounds != null)
                        dlgSelectCompounds = null;

                    return;
                }

                if (dlgSelectCompounds != null)
                    dlgSelectCompounds = null;
            }
        }

        /// <summary>
        /// Adds a compound to the selected list of the find compound control
        /// </summary>
        /// <param name="sender">Object which sent this event</param>
        /// <param name="dbc">Databank compound to add</param>
        private void AddCompoundToSelectedList(DbankCompoundList sender, IDbankCompound dbc)
        {
        }

        /// <summary>
        /// Method to handle the compounds added event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Event arguments</param>
        private void dlgSelectCompounds_CompoundsAdded(object sender, FindCompoundChangeEventArgs e)
        {
            IList selectedCompounds;
            // The find control returns its selection through an out parameter. A null list means
            // nothing is added.
            dlgSelectCompounds.TabDialogControl.FindCompoundControl.GetSelectedCompounds(out selectedCompounds);
            if (selectedCompounds != null)
            {
                foreach (IDbankCompound dbc in selectedCompounds)
                {
                    // Every selected compound is appended as given. Unlike NewCompound, this path
                    // does not check for duplicates.
                    myRootCompounds.Add(dbc);
                }
            }
        }

        /// <summary>
        /// Method to display the html help file
        /// </summary>
        public override void OnContextHelp()
        {
            base.OnContextHelp();

            string htmlFile = GlobalControl.HelpFile;
            // The topic anchor is appended to the configured help file path before it is passed to
            // the help viewer.
            htmlFile += "#html/Databanks___General_Sheet.htm";
            ApedApplication.APEDHtmlHelpDisplay(htmlFile);
        }


        /// <summary>
        /// Method to deselect this node
        /// </summary>
        public override void OnDeselectScope()
        {
            base.OnDeselectScope();
            // Only the node whose name was recorded by OnInitOcx calls ReleaseExcel and Refresh on
            // its control. Deselecting any other databank node does nothing more than the base
            // call.
            if (ApedGlobal.NodeName == myNodeName)
            {
                try
                {
                    ApedDatabankTabCtl databankTabCtl = (ApedDatabankTabCtl)UserControl;
                    if (databankTabCtl != null)
                    {
                        databankTabCtl.ReleaseExcel();
                        databankTabCtl.Refresh();
                    }
                }
                catch (GatewayException e)
                {
                    // Gateway errors are reported the same way as in OnDeleteDatabank: the
                    // exception message if present, otherwise the text from
                    // ApedGlobal.GatewayError.
                    if (e.Message == "")
                    {
                        String sError = ApedGlobal.GatewayError();
                        if (sError != "")
                        {
                            MessageBox.Show(sError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        MessageBox.Show(e.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                catch (Exception exp)
                {
                    if (!exp.Message.Contains("Cannot access a disposed object"))
                        MessageBox.Show(exp.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Method to activate the node
        /// </summary>

        public override void OnActivate(bool bActivate)
        {
            base.OnActivate(bActivate);
        }

        /// <summary>
        /// OnClick
        /// </summary>
        public override void OnClick()
        {
            base.OnClick();
        }

        /// <summary>
        /// OnSelectResult
        /// </summary>
        public override void OnSelectResult()
        {
            base.OnSelectResult();
        }

        /// <summary>
        /// OnViewChangeScope
        /// </summary>

        public override void OnViewChangeScope(BaseNode node)
        {
            base.OnViewChangeScope(node);
        }

        /// <summary>
        /// Method to handle the OnExpand event called by the framework
        /// </summary>
        public override void OnExpand()
        {
            base.OnExpand();
            // The wait cursor is restored in finally, so it resets even if building the children
            // fails.
            Snapin.Cursor = Cursors.WaitCursor;
            // The flag is set before the children are built, so a failed expand still lets
            // OnDatabaseUpdated rebuild later.
            mybExpand = true;
            try
            {
                updateChildNodes();
            }
            catch (GatewayException e)
            {
                MessageBox.Show(e.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // On failure an ErrorNode is inserted under this databank in place of the data
                // child nodes.
                ErrorNode enode = new ErrorNode(Snapin);
                enode.Insert(this);
            }
            catch (Exception exp)
            {
                MessageBox.Show("An error occurred initializing the list of databases: " + exp.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ErrorNode enode = new ErrorNode(Snapin);
                enode.Insert(this);
            }
            finally
            {
                Snapin.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Method that the framework uses to initialize the 
        /// OCX(scope pane(up) part of the display)
        /// The default implementation returns false.  
        /// Derived classes should override to provide the custom logic needed to initialize the ocx contained by the associated user control if needed.
        /// </summary>
        /// <returns>Indication of whether the ocx has been initialized properly</returns>
        public override bool OnInitOcx(object objOCX)
        {
            base.OnInitOcx(objOCX);
            Snapin.Cursor = Cursors.WaitCursor;
            // The name is recorded before the control is filled, so update handlers treat this
            // node as current even if filling fails.
            ApedGlobal.NodeName = myNodeName;

            try
            {
                ApedDatabankTabCtl databankTabCtl = (ApedDatabankTabCtl)UserControl;
                if (databankTabCtl != null)
                {
                    ShowPropertiesAndParameters(databankTabCtl);
                    databankTabCtl.Refresh();
                }

                // Returns true only when no exception escaped. Caught exceptions fall through to
                // the false return after the cursor is reset.
                return true;
            }
            catch (GatewayException e)
            {
                MessageBox.Show(e.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception exp)
            {
                MessageBox.Show("An error occurred initializing databank information: " + exp.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                Snapin.Cursor = Cursors.Default;
            }
            return false;
        }

        /// <summary>
        /// Launches the manage compounds wizard and propagates its changes
        /// </summary>
        internal void LaunchManageCompoundsWizard()
        {
            // The wizard works on this APED databank and gateway database and receives the full
            // sorted list of APED databases.
            ApedCompoundsWizardForm compoundsWizard = new ApedCompoundsWizardForm(myApedDatabank, myDatabase, myApedDatabases);
            compoundsWizard.FinishClicked += new ApedClickEventHandler(OnFinishClicked);
            // ShowDialog blocks, so the change flags below are read only after the wizard closes.
            compoundsWizard.ShowDialog();
            // Changed compounds mark the APED database as having new compounds, and a Compound
            // update is broadcast for its name.
            if (compoundsWizard.bCompoundsChanged)
            {
                myApedDatabase.bNewCompounds = true;
                ApedGlobal.DataManager.Update(ApedUpdateType.Compound, myApedDatabase.Name);
            }
            // On a database change the databank list is reloaded and both setup flags cleared, so
            // the next display reloads. DatabaseChanged is broadcast before Database.
            if (compoundsWizard.bDatabaseChanged)
            {
                ApedSharedMethods.GetAllDatabanks(myApedDatabase);
                myApedDatabase.bSetup = false;
                myApedDatabank.bSetup = false;
                ApedGlobal.DataManager.Update(ApedUpdateType.DatabaseChanged, myApedDatabase.Name);
                ApedGlobal.DataManager.Update(ApedUpdateType.Database, myApedDatabase.Name);
            }
        }

        private void OnFinishClicked(object sender, object changedPropertyList)
        {
        }

        #endregion

        #region Event Methods

        /// <summary>
        /// Handles the data manager update event
        /// </summary>
        private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, string database)
        {
            // Databank updates reach every node, but only the current node reloads. Clearing
            // bSetup forces ShowPropertiesAndParameters to fetch the data again through
            // GetAllWithDatabank.
            if (updateType == ApedUpdateType.Databank)
            {
                if (ApedGlobal.NodeName == myNodeName)
                {
                    try
                    {
                        myApedDatabank.bSetup = false;
                        ApedDatabankTabCtl databankTabCtl = (ApedDatabankTabCtl)UserControl;
                        if (databankTabCtl != null)
                        {
                            ShowPropertiesAndParameters(databankTabCtl);
                            databankTabCtl.Refresh();
                        }
                    }
                    catch (GatewayException e)
                    {
                        if (e.Message == "")
                        {
                            String sError = ApedGlobal.GatewayError();
                            if (sError != "")
                            {
                                MessageBox.Show(sError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                        else
                            MessageBox.Show(e.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    catch (Exception exp)
                    {
                        if (!exp.Message.Contains("Cannot access a disposed object"))
                            MessageBox.Show(exp.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            else if (updateType == ApedUpdateType.DatabaseNew)
            {
                // When a new gateway database is announced under this APED database's name, the
                // node switches to it. The Database property then returns the new object.
                if (database == myApedDatabase.Name)
                {
                    myDatabase = myApedDatabase.Database;
                }
            }
        }

        /// <summary>
        /// Handle database update event
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="databaseName">Database alias</param>
        private void OnDatabaseUpdated(object sender, string databaseName)
        {
            // The rebuild happens only when the event names this node's database alias and the
            // node has been expanded. For example, an update for "LOCAL" on a node under "LOCAL"
            // that was never expanded does nothing.
            if (databaseName == myDatabase.Alias && mybExpand)
            {
                // Existing children are removed and the per-type creation flags cleared, so
                // updateChildNodes adds the pure, binary, pair and reaction nodes again.
                this.Remove(true);
                mybPureData = mybBinaryData = mybPairData = mybReactionData = false;
                updateChildNodes();
            }
        }

        /// <summary>
        /// Handles the ApedUpdate event
        /// </summary>
        private void OnUpdateDatabase(object sender, ApedUpdateType updateType)
        {
            // Only the current node reacts, and only a Parameters update reloads the control.
            // Other update types just perform the cast.
            if (ApedGlobal.NodeName == myNodeName)
            {
                try
                {
                    ApedDatabankTabCtl databankTabCtl = (ApedDatabankTabCtl)UserControl;
                    
                    if (updateType == ApedUpdateType.Parameters)
                    {
                        ShowPropertiesAndParameters(databankTabCtl);
                    }
                }
                catch (GatewayException e)
                {
                    if (e.Message == "")
                    {
                        String sError = ApedGlobal.GatewayError();
                        if (sError != "")
                        {
                            MessageBox.Show(sError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        MessageBox.Show(e.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                catch (Exception exp)
                {
                    if (!exp.Message.Contains("Cannot access a disposed object"))
                        MessageBox.Show(exp.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Method to update the child nodes
        /// </summary>
        private void updateChildNodes()
        {
            // GetContentDataTypes fills myDataTypes by ref. A null result leaves every type flag
            // false, so no child nodes are created.
            myDatabank.GetContentDataTypes(ref myDataTypes);
            // The APED flags are cleared first so they reflect only the types found now. The
            // gateway PureDatabank and BinaryDatabank flags are only ever set to true here.
            myApedDatabank.bUnary = false;
            myApedDatabank.bBinary = false;
            myApedDatabank.bTernary = false;
            myApedDatabank.bPair = false;
            myApedDatabank.bReaction = false;
            if (myDataTypes != null)
            {
                // For example, types {PURE, REACTION} set bUnary and bReaction and mark the
                // gateway databank as pure. The pure and reactions child nodes follow. TERNARY
                // only sets a flag and has no child node.
                foreach (ContentDataType contentDataType in myDataTypes)
                {
                    switch (contentDataType)
                    {
                        case ContentDataType.PURE:
                            myApedDatabank.bUnary = true;
                            myDatabank.PureDatabank = true;
                            break;
                        case ContentDataType.BINARY:
                            myApedDatabank.bBinary = true;
                            myDatabank.BinaryDatabank = true;
                            break;
                        case ContentDataType.TERNARY:
                            myApedDatabank.bTernary = true;
                            break;
                        case ContentDataType.PAIR:
                            myApedDatabank.bPair = true;
                            break;
                        case ContentDataType.REACTION:
                            myApedDatabank.bReaction = true;
                            break;
                    }
                }
            }

            // Each child node is created at most once until the children are rebuilt. If bView is
            // false, the flag is still set, so no node for that type is added before then.
            if (myApedDatabank.bUnary && !mybPureData)
            {
                if (myApedDatabase.bView)
                {
                    // Every child node receives the same snapin, databank, shared compound lists,
                    // APED objects and data manager as this node.
                    myPureDataNode = new PureDataNode(Snapin, myDatabank, myRootCompounds, mySelectedCompounds, myApedDatabase, myApedDatabank, myDataManager);
                    myPureDataNode.Insert(this);
                }
                mybPureData = true;
            }

            if (myApedDatabank.bBinary && !mybBinaryData)
            {
                if (myApedDatabase.bView)
                {
                    myBinaryDataNode = new BinaryDataNode(Snapin, myDatabank, myRootCompounds, mySelectedCompounds, myApedDatabase, myApedDatabank, myDataManager);
                    myBinaryDataNode.Insert(this);
                }
                mybBinaryData = true;
            }

            if (myApedDatabank.bPair && !mybPairData)
            {
                if (myApedDatabase.bView)
                {
                    myPairDataNode = new PairDataNode(Snapin, myDatabank, myRootCompounds, mySelectedCompounds, myApedDatabase, myApedDatabank, myDataManager);
                    myPairDataNode.Insert(this);
                }
                mybPairData = true;
            }

            if (myApedDatabank.bReaction && !mybReactionData)
            {
                if (myApedDatabase.bView)
                {
                    myReactionsDataNode = new ReactionsDataNode(Snapin, myDatabank, myRootCompounds, mySelectedCompounds, myApedDatabase, myApedDatabank, myDataManager);
                    myReactionsDataNode.Insert(this);
                }
                mybReactionData = true;
            }
        }

        /// <summary>
        /// Method to obtain the properties and their parameters associated with the databank only
        /// </summary>
        /// <param name="databankTabCtl">The databank tab user control container for this databank</param>
        private void ShowPropertiesAndParameters(ApedDatabankTabCtl databankTabCtl)
        {
            // The properties and parameters are fetched again only when the APED databank is not
            // set up or is marked as changed. Otherwise the cached data is shown.
            if (!myApedDatabank.bSetup || myApedDatabank.bChange)
            {
                ApedUtils.GetAllWithDatabank(myDatabank, myApedDatabank);
            }

            // The flags follow the databank's current types, so a type that disappears loses its tab.
            bPure = bBinary = bTernary = bPair = bReaction = false;
            if (myApedDatabank.bUnary)
                bPure = true;
            if (myApedDatabank.bBinary)
                bBinary = true;
            if (myApedDatabank.bTernary)
                bTernary = true;
            if (myApedDatabank.bPair)
                bPair = true;
            if (myApedDatabank.bReaction)
                bReaction = true;

            // The databank is handed to the control before the tab pages are chosen from the type
            // flags.
            databankTabCtl.SetDatabank(myDatabank, myApedDatabank);
            databankTabCtl.SetTabPages(bPure, bBinary, bTernary, bPair);
        }

        #endregion

        #region IFindCompoundLauncher Members

        /// <summary>
        /// The same list that is passed to every child node.
        /// </summary>
        public DbankCompoundList SelectedCompounds
        {
            get { return mySelectedCompounds; }
        }

        public IDatabank NodeDatabank
        {
            get { return myDatabank; }
        }

        /// <summary>
        /// Appends each added compound to the shared root list without checking for duplicates. A
        /// null list is ignored.
        /// </summary>
        public void CompoundsAdded(IList AddedCompounds)
        {
            if (AddedCompounds != null)
            {
                foreach (IDbankCompound dbc in AddedCompounds)
                {
                    myRootCompounds.Add(dbc);
                }
            }
        }

        /// <summary>
        /// Returning false stops the find dialog from changing databank lists. The next member
        /// likewise hides its databanks tab.
        /// </summary>
        public bool CanModifyDatabankLists()
        {
            return false;
        }

        public bool CanShowDatabanksTab()
        {
            return false;
        }

        /// <summary>
        /// The selection is always a one-entry collection holding this node's databank.
        /// </summary>
        public void GetSelectedDatabanks(out IDatabankCollection selectedDbanks)
        {
            selectedDbanks = new DatabankCollection(new IDatabank[] { myDatabank });
        }

        public void SetSelectedDatabanks(IDatabankCollection selectedDbanks)
        {
        }

        /// <summary>
        /// The available list holds only the databank reported by the APED database's Databank
        /// property.
        /// </summary>
        public void GetAvailableDatabanks(out IDatabankCollection availableDbanks)
        {
            IDatabank databank = myApedDatabase.Databank;
            availableDbanks = new DatabankCollection(new IDatabank[] { databank });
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

        /// <summary>
        /// Returns the current gateway database, which OnDataManagerUpdate may replace after a
        /// DatabaseNew update.
        /// </summary>
        public IDatabase Database
        {
            get { return myDatabase; }
        }

        #endregion

        #region Private Helper Methods

        private bool DBContainCompound(IDbankCompound dbc, ArrayList dbankcompIDs)
        {
            string dbNum;
            // Each element is unboxed to int, so a list holding anything else throws
            // InvalidCastException.
            foreach (int num in dbankcompIDs)
            {
                dbNum = num.ToString();
                // The comparison is by string: ID 42 becomes "42" and matches a CompoundIndex of
                // "42", but not "042".
                if (dbNum == dbc.CompoundObjectOfId.CompoundIndex)
                {
                    return true;
                }
            }
            return false;
        }

        private bool NewCompound(IDbankCompound dbc)
        {
            // Linear scan by CompoundIndex. A duplicate returns false without adding; otherwise
            // the compound is appended and true is returned.
            foreach (IDbankCompound currentDbc in mySelectedCompounds)
            {
                if (dbc.CompoundObjectOfId.CompoundIndex == currentDbc.CompoundObjectOfId.CompoundIndex)
                { return false; }
            }
            mySelectedCompounds.Add(dbc);
            return true;
        }
        #endregion
    }
}
