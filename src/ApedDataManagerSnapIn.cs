/*
 * Builds the console snap-in that hosts the database manager tree. The first construction loads
 * the icon and bitmap resources, registers each node type's toolbar, hooks app-domain and control
 * events, and builds the databases root node. That node and its database lists are kept in static
 * fields, so later instances reuse them. Help requests are answered through the help-file methods.
 * Destroy releases the license, cleans the open databases and then ends the hosting console
 * process.
 */
using System;
using System.Collections;
using Ironring.Management.MMC;
using BelneLia.APED.Controls;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using ImageList = Ironring.Management.MMC.ImageList;

namespace BelneLia.APED.ApedDataManager
{
    [SnapinInAttribute("Database Manager - Contoso Properties V12.1", "Contoso, Inc.", "39.0.0.1")]
    [ProgId("BelneLia.APED.ApedDataManagerSnapin")]
    [Guid("2E714990-34FF-4ACD-8474-4A7D3A9BBF08")]
    public class ApedDataManagerSnapIn: SnapinBase, ISnapinHelp2
    {
        #region Constructor, Destructor
        /// <summary>
        /// Shared by all instances; filled once by AddAllBitmapsToList and read through
        /// BitmapImages.
        /// </summary>
        private static ImageList m_BitmapImages;
        /// <summary>
        /// Filled through the out parameters of the DatabasesNode constructor and passed to
        /// CleanDatabasesNode in Destroy.
        /// </summary>
        private static SortedList myApedDatabases = null;
        private static DatabasesNode myNodeDatabases = null;
        private static SortedList myNewDatabases = null;
        /// <summary>
        /// Holds the message of any exception thrown during first-time setup; the constructor does
        /// not rethrow it.
        /// </summary>
        private static string error = string.Empty;

        public ApedDataManagerSnapIn()
		{
            // Setup runs only while the static root node is null, so later instances reuse the
            // existing tree. If the finally block clears it, the next construction repeats all of
            // setup, including adding the event handlers again.
            if (myNodeDatabases == null)
            {
                try
                {
                    // Order matters: images must be added before SetNodeIcons copies this.Images
                    // to the node default, and toolbars are registered before the root node is
                    // built.
                    AddAllImagesToSnapIn();
                    AddAllBitmapsToList();
                    SetNodeIcons();
                    InitToolBars();
                    AppDomain objDomain = AppDomain.CurrentDomain;
                    objDomain.AssemblyLoad += new AssemblyLoadEventHandler(objDomain_AssemblyLoad);
                    objDomain.AssemblyResolve += new ResolveEventHandler(objDomain_AssemblyResolve);
                    objDomain.ProcessExit += new EventHandler(objDomain_ProcessExit);
                    GlobalControl.Parent = this;
                    this.Click += new EventHandler(ApedDataManagerSnapIn_Click);
                    myNodeDatabases = new DatabasesNode(this, out myApedDatabases, out myNewDatabases);
                    this.Disposed += new EventHandler(ApedDataManagerSnapIn_Disposed);
                    this.VisibleChanged += new EventHandler(ApedDataManagerSnapIn_VisibleChanged);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                finally
                {
                    // When the root node reports bSLMCheck, the root and its database list are
                    // dropped, so RootNode below becomes null; myNewDatabases is kept.
                    if (myNodeDatabases != null && myNodeDatabases.bSLMCheck)
                    {
                        myNodeDatabases = null;
                        myApedDatabases = null;
                    }
                }
            }
            // Also runs when setup failed, so RootNode is null if setup threw before the node was
            // built.
            RootNode = myNodeDatabases;
		}

        void ApedDataManagerSnapIn_VisibleChanged(object sender, EventArgs e)
        {
        }

        void ApedDataManagerSnapIn_Click(object sender, EventArgs e)
        {
            // Any click on the snap-in control asks the data manager for a logons update with an
            // empty argument.
            ApedGlobal.DataManager.Update(ApedUpdateType.Logons, "");
        }

        protected override void Dispose(bool disposing)
        {
            // Forces a full garbage collection before the base class releases its resources.
            GC.Collect();
            base.Dispose(disposing);
        }

		#endregion


		#region Overridden methods

        /// <summary>
        /// Steps run in order: close help, release the license, clean the databases, then end the
        /// console process.
        /// </summary>
        public override void Destroy()
		{
		    ApedApplication.APEDHtmlHelpClose();
            if (myNodeDatabases != null)
            {
                myNodeDatabases.ReleaseLicense();
            }
            if ((myApedDatabases != null) && (myApedDatabases.Count > 0))
                ApedSharedMethods.CleanDatabasesNode(myApedDatabases);
            // This ends the console process that hosts this snap-in (named "mmc"), not other
            // console windows.
            Process p = Process.GetCurrentProcess();
            // WaitForExit blocks until the killed process has ended.
            if (p.ProcessName.StartsWith("mmc"))
            {
                p.Kill();
                p.WaitForExit();
            }
        }

        #endregion
		

        #region Local members

        /// <summary>
        /// Positions in BitmapFilePaths and in m_BitmapImages, so the members must stay in the
        /// order of that array; for example, AddCompound16 = 3 selects AddCompound16.bmp.
        /// </summary>
        internal enum BitmapIndices : int
        {
            SelectDatabase16 = 0,
            ImportConfiguration16,
            AddDatabank16,
            AddCompound16,
            RemoveDatabase16,
            AddDBankComps16,
            UserOptions16,
            CreateDatabase16,
        }

        internal static readonly string[] BitmapFilePaths = new string[]
		{
            "ApedDataManager.Resources.SelectDatabase16.bmp",
            "ApedDataManager.Resources.ImportConfiguration16.bmp",
            "ApedDataManager.Resources.AddDatabank16.bmp",
            "ApedDataManager.Resources.AddCompound16.bmp",
            "ApedDataManager.Resources.RemoveDatabase16.bmp",
            "ApedDataManager.Resources.AddDBankComps16.bmp",
            "ApedDataManager.Resources.UserOptions16.bmp",
            "ApedDataManager.Resources.CreateDatabase16.bmp",
		};
		
		
		internal const int IconAspen = 0;

		/// <summary>
		/// Index into IconFilePaths and the snap-in image list, whose order must match: Databases =
		/// 0 selects Application.ico, and DatabaseManager = 14 selects the last of the 15 paths.
		/// </summary>
		internal enum IconIndices : int
		{
			Databases = 0,
			Database,
			SelectedCompounds,
			PropertiesAndParameters,
			Databanks,
			AuditLog,
			ChangeControl,
			Compound,
			Pure,
			Binary,
			Pair,
			Reactions,
			Databank,
			Empty,
			DatabaseManager
		}

		
		/// <summary>
		/// Manifest resource names added in this order by AddAllImagesToSnapIn, so an entry's
		/// position is its image index.
		/// </summary>
		internal static readonly string[] IconFilePaths = new string[]
		{
			"ApedDataManager.Resources.Application.ico",
			"ApedDataManager.Resources.GenericDatabase.ico",
			"ApedDataManager.Resources.SelectedCompounds.ico",
			"ApedDataManager.Resources.PropertiesParameters.ico",
			"ApedDataManager.Resources.Databanks.ico",
			"ApedDataManager.Resources.AuditLogs.ico",
			"ApedDataManager.Resources.ChangeControl.ico",
			"ApedDataManager.Resources.Compound.ico",
			"ApedDataManager.Resources.PureData.ico",
			"ApedDataManager.Resources.BinaryData.ico",
			"ApedDataManager.Resources.PairData.ico",
			"ApedDataManager.Resources.Reaction.ico",
			"ApedDataManager.Resources.DatabankInstance.ico",
			"ApedDataManager.Resources.empty.ico",
			"ApedDataManager.Resources.Database_Manager.ico"

		};

		
		internal ImageList BitmapImages
		{
			get {return m_BitmapImages;}
		}


		/// <summary>
		/// Numbering starts at 1, so Databases = 1 and Reactions = 17.
		/// </summary>
		internal enum ToolBarIds : int
		{
			Databases = 1,
			Database,
			Compounds,
			PropertiesAndParameters,
			Databanks,
			AuditLog,
			ChangeControl,
			Pure,
			Binary,
			Pair,
			Ternary,
			Compound,
			Databank,
			PureData,
			BinaryData,
			PairData,
			Reactions
		}


		private void AddAllImagesToSnapIn()
		{
			for ( int i = 0; i < IconFilePaths.Length; i++ )
				{
					AddImage(IconFilePaths[i]);
				}
		}

		
		private void AddAllBitmapsToList()
		{
			// Replaces any previous list. Each bitmap is added with Color.Black in the order of
			// BitmapFilePaths, so list positions match BitmapIndices.
			m_BitmapImages = new ImageList();

			for ( int i = 0; i < BitmapFilePaths.Length; i++)
				{
					m_BitmapImages.Add(BitmapFilePaths[i], Color.Black);
				}
		}
		
		
		private void SetNodeIcons()
		{
            // A static default shared by every BaseNode for its result pane images.
            BaseNode.DefaultResultPaneImages = this.Images;
		}

		
		private void InitToolBars()
		{
			// The component must exist before the node classes register their toolbars against
			// this snap-in.
			if (m_Component == null)
				m_Component = new Component(this);

			DatabasesNode.InitToolBar(this);
            DatabaseNode.InitToolBar(this);
            CompoundsNode.InitToolBar(this);
            PropertiesAndParametersNode.InitToolBar(this);
			DatabanksNode.InitToolBar(this);
			PureNode.InitToolBar(this);
			BinaryNode.InitToolBar(this);
			PairNode.InitToolBar(this);
			TernaryNode.InitToolBar(this);
			CompoundNode.InitToolBar(this);
			DatabankNode.InitToolBar(this);
			PureDataNode.InitToolBar(this);
			BinaryDataNode.InitToolBar(this);
            PairDataNode.InitToolBar(this);
			ReactionsNode.InitToolBar(this);
		}

        private void objDomain_ProcessExit(object sender, EventArgs e)
        {
        }

        private void objDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
        }

        private Assembly objDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Returning null leaves the assembly unresolved by this handler.
            return null;
        }

        private void ApedDataManagerSnapIn_Disposed(object sender, System.EventArgs e)
        {
            // Runs the base teardown first, then this class's Dispose and Destroy, so disposing
            // the control also kills the hosting mmc process.
            base.Dispose(true);
            base.Destroy();
            Dispose(true);
            Destroy();
        }

		#endregion

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            base.OnHelpRequested(hevent);
        }

        protected override void OnContextMenuChanged(EventArgs e)
        {
            base.OnContextMenuChanged(e);
        }

        public override System.Windows.Forms.ContextMenu ContextMenu
        {
            set
            {
                base.ContextMenu = value;
            }
            get
            {
                return base.ContextMenu;
            }
        }

        public int GetLinkedTopics(out IntPtr lpCompiledHelpFiles)
        {
            // Returns 1 (S_FALSE) with a null pointer, reporting no linked help files.
            lpCompiledHelpFiles = IntPtr.Zero;
            return 1;
        }

        public int GetHelpTopic(out IntPtr lpCompiledHelpFile)
        {
            // The string is allocated in COM task memory, which the caller owns and frees;
            // returning 0 (S_OK) reports success.
            lpCompiledHelpFile = Marshal.StringToCoTaskMemUni(GlobalControl.HelpFile);
            return 0;
        }
    }
}
