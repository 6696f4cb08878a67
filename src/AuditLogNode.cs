/*
 * Models the audit log of one APED database as an MMC scope node whose result pane hosts an
 * AuditLogControl. A constructor stores the IDatabase, finds or receives the matching
 * IApedDatabase, and calls Initialize to set the display name, icons and control type. The first
 * constructor also subscribes to the data manager's update event. When the base class asks for the
 * hosted control to be set up, OnInitOcx publishes this node's name in ApedGlobal.NodeName and
 * hands the current IDatabase to the control. A RefreshDatabase notice can replace that IDatabase,
 * so a later OnInitOcx uses the newer one.
 */
using System;
using System.Runtime.InteropServices;
using Ironring.Management.MMC;
using BelneLia.APED.Controls;
using System.Windows.Forms;
using System.Collections;

namespace BelneLia.APED.ApedDataManager
{
    /// <summary>
    /// Leaf scope node: it has no child items, and its result pane shows a hosted control instead
    /// of a list.
    /// </summary>
    internal class AuditLogNode : FormNode 
    {
        #region Member Variables
        /// <summary>
        /// Passed to the control in OnInitOcx, and replaced when a RefreshDatabase notice names
        /// this node's database.
        /// </summary>
        private IDatabase myDatabase = null;
        /// <summary>
        /// Entry whose Name equals myDatabase.Alias; its Name is the key for update notices and the
        /// prefix of myNodeName.
        /// </summary>
        private IApedDatabase myApedDatabase = null;
        private SortedList myApedDatabases;
        private IApedMMC myDataManager = null;

        /// <summary>
        /// Per-database key written to ApedGlobal.NodeName in OnInitOcx. Only the first constructor
        /// sets it, so a node built with the second one keeps the empty string.
        /// </summary>
        private string myNodeName = "";
        #endregion
        #region Constructors
        public AuditLogNode(SnapinBase snapin, 
                                IDatabase database, 
                                SortedList apedDatabases, 
                                IApedMMC dataManager) : base(snapin)
        {
            // Both constructors set this same GUID and CreateNew before anything else.
            this.OCXGuid = new System.Guid("76AED446-DBE4-4fc1-8EE3-F42171594757");
            this.CreateNew = true;

            myDatabase = database;

            myApedDatabases = apedDatabases;
            myDataManager = dataManager;

            // Scans the SortedList values in index order and keeps the entry whose Name equals the
            // database Alias; if several match, the last one wins. Every value must be an
            // IApedDatabase, or the cast throws.
            for (int i = 0; i < myApedDatabases.Count; ++i)
            {
                IApedDatabase apedDatabase = (IApedDatabase)myApedDatabases.GetByIndex(i);

                if (apedDatabase.Name == myDatabase.Alias)
                   myApedDatabase = apedDatabase;                   
            }

            // No separator is inserted: a database named "Prod" gives "ProdAudit Log".
            myNodeName = myApedDatabase.Name + "Audit Log";

            Initialize();
            // Only this constructor subscribes, so a node made with the other constructor never
            // sees update notices.
            AddHandlers();
        }

        public AuditLogNode(SnapinBase snapin,
                                IDatabase dbase,
                                IApedDatabase apedDatabase)
            : base(snapin)
        {
            this.OCXGuid = new System.Guid("76AED446-DBE4-4fc1-8EE3-F42171594757");
            this.CreateNew = true;

            myDatabase = dbase;
            myApedDatabase = apedDatabase;

            Initialize();
            // Only this constructor points ResultPaneImages at the snap-in's shared image list.
            SetAuditLogNodeResultPaneImages(this.Snapin);
        }
        #endregion
        #region Methods

        private void Initialize()
        {
            // The display name is fixed; the per-database text lives in myNodeName instead.
            this.DisplayName = "Audit Log";
       
            SetImageIndicesForNode();
            
            // OnInitOcx casts UserControl back to this type, so the two must stay in step.
            this.ControlType = typeof(AuditLogControl);                          
        }

        private void AddHandlers()
        {
            myDataManager.DataManagerUpdate += new Controls.ApedMMCEventHandler(OnDataManagerUpdate);
        }   

        /// <summary>
        /// Notices are matched by name; for example, database "Prod" is compared with
        /// myApedDatabase.Name. Only a matching RefreshDatabase notice changes state: myDatabase
        /// becomes that entry's current Database, which the next OnInitOcx hands to the control.
        /// </summary>
        private void OnDataManagerUpdate(object sender, ApedUpdateType updateType, 
                                                string database)
        {
            if (updateType == ApedUpdateType.RefreshCurrentScreen)
            {
                if (ApedGlobal.NodeName == myNodeName)
                    return;
            }
            else if (updateType == ApedUpdateType.RefreshAuditLog)
            {
                if (database == myApedDatabase.Name)
                   return;
            }
            else if (updateType == ApedUpdateType.RefreshDatabase)
            {
                if (database == myApedDatabase.Name)
                {
                   myDatabase = myApedDatabase.Database;
                }
            }
        }	

        internal static void InitToolBar(ApedDataManagerSnapIn mySnapin)
        {
        }

        public override void OnSelectScope()
        {
            // Base handling runs first, then the toolbar set identified by ToolBarIds.AuditLog is
            // registered for this selection.
            base.OnSelectScope();

            //add current toolbars for scope pane menu items
            m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.AuditLog);
        }

        /// <summary>
        /// isGlobal is true, so the index is into the snap-in's shared image list. The same index
        /// is used open or closed.
        /// </summary>
        protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
        {
            isGlobal = true;

            if (isClosed)
            {
                return (int)ApedDataManagerSnapIn.IconIndices.AuditLog;
            }
            else
            {
                return (int)ApedDataManagerSnapIn.IconIndices.AuditLog;
            }
        }

        private void SetAuditLogNodeResultPaneImages(SnapinBase snapin)
        {
            this.ResultPaneImages = snapin.Images;
        }

        private void SetImageIndicesForNode()
        {
            // All four slots use one icon, so the node looks the same open, closed, large or
            // small.
            this.ClosedImageIndex = (int)ApedDataManagerSnapIn.IconIndices.AuditLog;
            this.OpenImageIndex = (int)ApedDataManagerSnapIn.IconIndices.AuditLog;
            this.LargeImageIndex = (int)ApedDataManagerSnapIn.IconIndices.AuditLog;
            this.SmallImageIndex = (int)ApedDataManagerSnapIn.IconIndices.AuditLog;
        }

        public override SCOPEDATAITEM GetScopeDataItem(BaseNode parentNode)
        {
            SCOPEDATAITEM item = base.GetScopeDataItem(parentNode);

            // A child count of zero tells MMC the node cannot be expanded, so no expand sign is
            // drawn for it.
            item.cChildren = 0;

            // Return the SCOPEDATAITEM structure.  The item will get used by
            // whatever code created this node in the first place.
     
            return item;
        }	

        #endregion
		#region ContextHelp
		public override void OnContextHelp() 
		{
			base.OnContextHelp ();
			// The help file path is resolved lazily, the first time help is asked for while
			// HelpFile is still empty.
			if (GlobalControl.HelpFile == "")
				GlobalControl.SetHelpFile();

			string helpFileName = "html\\" + "Using_the_Aspen_Properties_Enterprise_Database_Manager.htm";
			Help.ShowHelp(GlobalControl.Parent, GlobalControl.HelpFile, HelpNavigator.Topic, helpFileName);
		}
		#endregion
        /// <summary>
        /// This and the following overrides only forward to the base class and add no behaviour.
        /// </summary>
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

        public override bool OnInitOcx(object objOCX)
        {
            // The base result is ignored; this method's own return reports whether the control was
            // set up.
            base.OnInitOcx(objOCX);

            this.Snapin.Cursor = Cursors.WaitCursor;

            // The name is recorded before initialising, so it is set even if initialisation then
            // fails.
            ApedGlobal.NodeName = myNodeName;

            try
            {
                AuditLogControl userControl = (AuditLogControl)this.UserControl;
                userControl.Initialize(myDatabase);

                return true;
            }
            catch (GatewayException ex)
            {
                MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception ex)
            {
                // Errors whose message mentions a disposed object are dropped without a message
                // box; any other error is shown. In every caught case the method returns false.
                if (!ex.Message.Contains("Cannot access a disposed object"))
                {
                    MessageBox.Show(ex.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            finally
            {
                // This also runs on success, so the wait cursor is reset before true reaches the
                // caller.
                this.Snapin.Cursor = Cursors.Default;
            }

            return false;
        }
    }
}
