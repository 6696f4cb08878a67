/*
 * Models change control for one APED database as an MMC scope node whose result pane hosts a
 * ChangeControl. Both constructors build a per-database node name and call Initialize to set the
 * display name, icons and control type. Only the first constructor subscribes to the data
 * manager's update event and sets the result pane image list. OnInitOcx writes the node name to
 * ApedGlobal.NodeName and passes the stored IDatabase to the control. A RefreshDatabase notice may
 * have swapped that IDatabase beforehand.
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
    /// Leaf scope node with no children whose result pane hosts the ChangeControl form.
    /// </summary>
    internal class ChangeControlNode : FormNode 
    {
        #region Member Variables
        /// <summary>
        /// Handed to the control in OnInitOcx; a matching RefreshDatabase notice replaces it.
        /// </summary>
        private IDatabase myDatabase = null;
        /// <summary>
        /// Its Name keys update notices and prefixes myNodeName.
        /// </summary>
        private IApedDatabase myApedDatabase = null;
        private SortedList myApedDatabases;
                private IApedMMC myDataManager = null;

        /// <summary>
        /// Compared with ApedGlobal.NodeName when a RefreshCurrentScreen notice arrives.
        /// </summary>
        private string myNodeName = "";

        #endregion
        #region Constructors
        public ChangeControlNode(SnapinBase snapin, 
                                IDatabase database, 
                                SortedList apedDatabases,
                                IApedMMC dataManager) : base(snapin)
        {
            #region Init Code
            this.OCXGuid = new System.Guid("76AED446-DBE4-4fc1-8EE3-F42171594757");
            this.CreateNew = true;
            #endregion

            myDatabase = database;

            myApedDatabases = apedDatabases;
            myDataManager = dataManager;
            
            // Takes the SortedList value whose Name equals myDatabase.Alias. With duplicates, the
            // last match in index order is kept, and the cast requires every value to be an
            // IApedDatabase.
            for (int i = 0; i < myApedDatabases.Count; ++i)
            {
                IApedDatabase apedDatabase = (IApedDatabase)myApedDatabases.GetByIndex(i);

                if (apedDatabase.Name == myDatabase.Alias)
                    myApedDatabase = apedDatabase;
            }

            // Plain concatenation: "Prod" becomes "ProdChange Control".
            myNodeName = myApedDatabase.Name + "Change Control";

            Initialize();
            // Subscribing after Initialize means the handler only ever sees a fully set-up node.
            AddHandlers();
            // Unlike the second constructor, this one also shares the snap-in's image list with
            // the result pane.
            SetChangeControlNodeResultPaneImages(this.Snapin);
        }

        public ChangeControlNode(SnapinBase snapin,
                        IDatabase database,
                        IApedDatabase apedDatabase) : base(snapin)
        {
            #region Init Code
            this.OCXGuid = new System.Guid("76AED446-DBE4-4fc1-8EE3-F42171594757");
            this.CreateNew = true;
            #endregion

            myDatabase = database;
            myApedDatabase = apedDatabase;

            // This constructor also derives the node name, but it never subscribes to updates.
            myNodeName = myApedDatabase.Name + "Change Control";

            Initialize();
        }
        #endregion
        #region Methods
        public override SCOPEDATAITEM GetScopeDataItem(BaseNode parentNode)
        {
            SCOPEDATAITEM item = base.GetScopeDataItem(parentNode);

            // Zero children makes MMC draw the node without an expand sign.
            item.cChildren = 0;

            // Return the SCOPEDATAITEM structure.  The item will get used by
            // whatever code created this node in the first place.
     
            return item;
        }	
            
        private void Initialize()
        {
            this.DisplayName = "Change Control";
       
            SetImageIndicesForNode();
            
            // Must match the cast in OnInitOcx, which throws if UserControl is another type.
            this.ControlType = typeof(ChangeControl);                          
        }

        private void AddHandlers()
        {
            myDataManager.DataManagerUpdate += new Controls.ApedMMCEventHandler(OnDataManagerUpdate);
        }   

        /// <summary>
        /// Only a RefreshDatabase notice whose database equals myApedDatabase.Name changes state.
        /// It sets myDatabase to that entry's Database, so the control gets the refreshed handle
        /// the next time OnInitOcx runs.
        /// </summary>
        private void OnDataManagerUpdate(object sender, ApedUpdateType updateType,
                                                string database)
        {
            if (updateType == ApedUpdateType.RefreshCurrentScreen)
            {
                if (ApedGlobal.NodeName == myNodeName)
                    return;
            }
            else if (updateType == ApedUpdateType.RefreshChangeControl)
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
            // After base handling, the ChangeControl toolbar set is registered for the current
            // selection.
            base.OnSelectScope();

            //add current toolbars for scope pane menu items
            m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.ChangeControl);
        }

        /// <summary>
        /// The same shared image list index is used whether the node is open or closed.
        /// </summary>
        protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
        {
            isGlobal = true;

            if (isClosed)
            {
                return (int)ApedDataManagerSnapIn.IconIndices.ChangeControl;
            }
            else
            {
                return (int)ApedDataManagerSnapIn.IconIndices.ChangeControl;
            }
        }

        private void SetChangeControlNodeResultPaneImages(SnapinBase snapin)
        {
            this.ResultPaneImages = snapin.Images;
        }

        private void SetImageIndicesForNode()
        {
            // One icon fills every slot, matching what GetScopeViewImageIndex returns.
            this.ClosedImageIndex = (int)ApedDataManagerSnapIn.IconIndices.ChangeControl;
            this.OpenImageIndex = (int)ApedDataManagerSnapIn.IconIndices.ChangeControl;
            this.LargeImageIndex = (int)ApedDataManagerSnapIn.IconIndices.ChangeControl;
            this.SmallImageIndex = (int)ApedDataManagerSnapIn.IconIndices.ChangeControl;
        }

		#region ContextHelp
		public override void OnContextHelp() 
		{
			base.OnContextHelp ();
			// Loads the help file path only when none has been set yet.
			if (GlobalControl.HelpFile == "")
				GlobalControl.SetHelpFile();

			string helpFileName = "html\\" + "Using_the_Aspen_Properties_Enterprise_Database_Manager.htm";
			Help.ShowHelp(GlobalControl.Parent, GlobalControl.HelpFile, HelpNavigator.Topic, helpFileName);
		}
		#endregion
		#endregion
        /// <summary>
        /// These overrides only forward to the base class.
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
            base.OnInitOcx(objOCX);

            this.Snapin.Cursor = Cursors.WaitCursor;

            // Set before the control loads, so the global name points at this node even when
            // loading fails.
            ApedGlobal.NodeName = myNodeName;

            try
            {
                ChangeControl userControl = (ChangeControl)this.UserControl;
                // The control receives whichever IDatabase is current at this moment, possibly one
                // swapped in by an update notice.
                userControl.Initialize(myDatabase);

                return true;
            }
            catch (GatewayException ex)
            {
                MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception ex)
            {
                // A disposed-object message is ignored without showing a box; other failures show
                // a box titled "Aped", and both paths fall through to return false.
                if (!ex.Message.Contains("Cannot access a disposed object"))
                {
                    MessageBox.Show(ex.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            finally
            {
                // The cursor is restored on success and on failure alike.
                this.Snapin.Cursor = Cursors.Default;
            }

            return false;
        }
    }
}
