/*
 * Runs the root scope node of an MMC snap-in that keeps the list of registered SQL Server
 * databases and carries out the commands to register, create, restore, synchronize or move them.
 * Construction checks the configuration file, gets a license through a dialog and a COM license
 * server, and loads the collection from the default configuration. It also builds a wrapper record
 * per database; expanding the node then turns each collection entry into a child DatabaseNode.
 * Three lookups take part: myDatabases, the alias-keyed wrappers in myApedDatabases and the child
 * nodes in myDatabaseNodeCollection. Many commands end by raising a DatabaseUpdate on the shared
 * data manager, which OnDataManagerUpdate turns into a result-pane refresh while this node is
 * current.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Ironring.Management.MMC;
using BelneLia.APED.Controls;
using BelneLia.APED.Gateway.Sql;
using BelneLia.APED.ApedDataProvider;
using BelneLia.APED.Controls.SaveSecurity;
using SQLDMO;
using System.Diagnostics;
using System.Globalization;
using BelneLia.APED.AspenProperties;
using System.IO;
using System.Threading;
using Interop.SECSERVEROBJECTLib;
using Interop.AppInitLib;
using MenuItem = Ironring.Management.MMC.MenuItem;

namespace BelneLia.APED.ApedDataManager
{
	/// <summary>
	/// Summary description for ApedDatabasesNode.
	/// </summary>
	internal class DatabasesNode : FormNode, IApedDatabases
	{
		/// <summary>
		/// Passed to every ConfirmApplicationPwd call and to both configuration-file loads in this
		/// class, so one value governs registration, import, the server switch and startup alike.
		/// </summary>
		private const string ApplicationPassword = "<application-password>";
		/// <summary>
		/// Compared with GlobalControl.AspenDB. When equal, GetServerName does not fill the SQL
		/// instance list, and AddMenuItems stops after the two top items unless local configuration
		/// is on. A RestoreRemoteServer result in the switch command shows its remote-server
		/// message only with this setting.
		/// </summary>
		private const int LocalDBAspenDB = 2;
		private const int DataManagerImageIndex = (int)ApedDataManagerSnapIn.IconIndices.DatabaseManager;
		/// <summary>
		/// Schema versions are compared with IDatabase.Version. Registration accepts 22 through 39
		/// inclusive, and with FIPS mode on anything below 34 is refused at startup, at
		/// registration and after a restore. The V-prefixed values are matched exactly when a
		/// restored backup file name contains APLDB.
		/// </summary>
		private const int BetaSchemaVersion = 22;
		private const int CurrentSchemaVersion = 39;
		private const int FipsSchemaVersion = 34;
		private const int V72SchemaVersion = 27;
		private const int V84SchemaVersion = 32;
		private const int V88SchemaVersion = 34;
		private const int V12SchemaVersion = 38;

		/// <summary>
		/// Result codes of RestoreDatabasesByDBManager in onSwitchToSQLCommand. Zero is success,
		/// codes of 3 and above go through the message chain for the named codes, and 1 and 2 pick
		/// the administrator and instance texts.
		/// </summary>
		private const int RestoreNoAdministrator = 1;
		private const int RestoreNoInstanceExist = 2;
		private const int RestoreNoBackupFiles = 5;
		private const int RestoreNoPermission = 10;
		private const int RestoreNoSQLServer = 15;
		private const int RestoreRemoteServer = 22;

		/// <summary>
		/// Wrapper records keyed by alias. The same instance goes to the caller through the
		/// constructor's out parameter, to every DatabaseNode and to the wizard and registration
		/// forms. It is only ever changed in place (added to, cleared), never reassigned, so all
		/// holders keep seeing one list.
		/// </summary>
		private SortedList myApedDatabases = new SortedList();
		private SortedList myNewDatabases = new SortedList();
		/// <summary>
		/// Gateway collection of registered databases. It is null until the first
		/// default-configuration load, which is why several methods test it for null.
		/// InitializeDatabasesFromDefaultConfig and the switch to SQL Server replace it with a new
		/// instance. The collection taken from the installer gets no change handlers.
		/// </summary>
		private IDatabaseCollection myDatabases;
		/// <summary>
		/// Child DatabaseNode objects by alias, read by both DeleteCurrentDatabases overloads. An
		/// alias keeps the first node stored for it; later nodes built for the same alias are not
		/// stored.
		/// </summary>
		private SortedList myDatabaseNodeCollection = new SortedList();
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private IApedDatabaseObject myDatabasesWizard = null;
		private IApedDatabaseObject myDownloadDatabase = null;
		private IApedDatabaseObject myBackupDatabaseWizard = null;
		private IApedDatabaseObject myRestoreDatabaseWizard = null;
		/// <summary>
		/// Set once the node has been expanded. AddDatabase builds a child node only when this is
		/// true; before expansion, updateChildNodes builds every child from myDatabases in one
		/// pass.
		/// </summary>
		private bool mybExpand = false;
		/// <summary>
		/// True while no license is held. OnExpand and OnInitOcx do nothing while it is set. In
		/// OnSelectScope it shows the license item and hides the rest before the per-caption rules
		/// for the SQL configuration and switch items are applied.
		/// </summary>
		private bool mybSLMCheck = true;
		private SecServer secServer;
		private IAppDataInitObject appinit;
		/// <summary>
		/// License handles from the license server, with zero meaning none held. ReleaseLicense
		/// releases each non-zero handle and zeroes it; the bypass path in SLMCheckoutLicense
		/// leaves cookie at zero.
		/// </summary>
		private int cookie;
		private int cookieProfile;
		/// <summary>
		/// Always this node; OnSelectScope reads the menu list through it.
		/// </summary>
		private DatabasesNode myNode;
		private bool mybOK;
		private bool myDBRestore;
		private NumberFormatInfo myNumInfo;
		/// <summary>
		/// Static, so all instances of this node share one wait dialog, and RunUpdateDatabases on
		/// the worker thread reaches the dialog only through this field.
		/// </summary>
		private static WaitForDialog _waitForDialog;
		/// <summary>
		/// Written to ApedGlobal.NodeName in OnInitOcx and compared in OnDataManagerUpdate, so a
		/// DatabaseUpdate refreshes this pane only while this node was the last one to initialise
		/// its control.
		/// </summary>
		string myNodeName = "Database Manager - Aspen Properties V12.1";
		string result = String.Empty;
		/// <summary>
		/// mybShowMessage decides whether SLMCheckoutLicense shows its checkout dialog. Once the
		/// dialog clears it, later checkouts skip the dialog and behave as if OK was chosen.
		/// mybCancel holds the dialog's cancel choice, which lets the constructor and
		/// onSLMLicenseCommand tell a cancel (quiet) from a failed checkout (license message).
		/// </summary>
		bool mybShowMessage = true;
		bool mybCancel = true;

		/// <summary>
		/// Published as ApedGlobal.DataManager in the constructor and subscribed to in AddHandlers.
		/// This node therefore hears the Update calls that commands make on that global only while
		/// the global still refers to this instance.
		/// </summary>
		BelneLia.APED.Controls.IApedMMC myDataManager = new BelneLia.APED.Controls.ApedMMC();
		private string licenseErr = "No Aspen product license is available to launch Database Manager - Aspen Properties V12.1";

		#region Constructor
		public DatabasesNode(SnapinBase snapin, out SortedList apedDatabases, out SortedList newDatabases) : base(snapin)
		{
			// The caller receives the node's own lists, not copies, so every later change to them
			// is visible to it.
			apedDatabases = myApedDatabases;
			newDatabases = myNewDatabases;

			this.DisplayName = "Database Manager - Aspen Properties V12.1";
			myNode = this;

			// Global flags tell shared code it runs inside the data manager and hand it this
			// node's update hub before anything else is built.
			GlobalControl.bDataManager = true;
			ApedGlobal.DataManager = myDataManager;

			if (myNumInfo == null)
			{
				// The currency separators of the current culture are stored globally so that
				// shared formatting code uses the same ones.
				myNumInfo = NumberFormatInfo.CurrentInfo;
				GlobalControl.decimalSeparator = myNumInfo.CurrencyDecimalSeparator;
				GlobalControl.groupSeparator = myNumInfo.CurrencyGroupSeparator;
			}

			GlobalControl.isAPlusRun = false;

			string configfilepath = "";
			// A null or empty result means the file is missing or registers no database. A message
			// is shown only for text other than "OK".
			string fileReadOnly = ConfigFileCheck(out configfilepath);
			if (String.IsNullOrEmpty(fileReadOnly))
				myDBRestore = true;
			else
			{
				if (fileReadOnly.CompareTo("OK") != 0)
					MessageBox.Show(configfilepath + fileReadOnly, "APED", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}

			// In local database server mode on a first run, the user may start the tester program;
			// either way the snap-in is destroyed and construction stops before Initialize, so no
			// images, handlers or menus are set up.
			if (GlobalControl.localDBServer && GlobalControl.bMMCFirst)
			{
				string strError = "Aspen system databases are not restored with SQLLocalDB yet. Click OK to restore the databases. Click Cancel to quit.";

				DialogResult formResult = MessageBox.Show(strError, "Database Manager not available", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
				if (formResult == DialogResult.OK)
					StartDatabaseTester();

				m_Snapin.Destroy();
				return;
			}

			// Images, handlers and menus are set up before the license check.
			Initialize();

			// On success the node is unlocked and the collection is loaded from the default
			// configuration. After a system restore the load happens only when restoredDatabases
			// equals sysDatabases; otherwise myDatabases stays null and UpdateAllDatabases does
			// nothing. The server name and wrapper records follow.
			if (SLMCheckoutLicense())
			{
				mybSLMCheck = false;
				if (GlobalControl.sysRestored)
				{
					if (GlobalControl.restoredDatabases.CompareTo(GlobalControl.sysDatabases) == 0)
					{
						InitializeDatabasesFromDefaultConfig();
						GlobalControl.sysRestored = false;
					}
				}
				else
				{
					InitializeDatabasesFromDefaultConfig();
				}

				GetServerName();
				UpdateAllDatabases();

                // check the existing config file
                string errorFileCheckMessage = ApedApplication.ConfigFileSecurityCheck();
                // A problem reported by the configuration-file security check is only shown;
                // startup carries on with what was loaded.
                if (!string.IsNullOrEmpty(errorFileCheckMessage))
                {
                    MessageBox.Show(errorFileCheckMessage, ApedApplication.NetManagerName("APED"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                return;
			}

            // A failed checkout: a cancel destroys the snap-in without a message, any other
            // failure shows the license message first and then destroys it.
            if (mybCancel)
            {
                m_Snapin.Destroy();
                return;
            }

			if (!mybCancel)
			{
				MessageBox.Show(licenseErr, "Database Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				m_Snapin.Destroy();
				return;
			}
			mybSLMCheck = true;
		}
		#endregion

		#region Launch Apps
		/// <summary>
		/// Process.Start returns at once, so the caller goes on while the helper program runs; the
		/// program path is GlobalControl.apedtop plus the file name.
		/// </summary>
		private void StartDatabaseTester()
		{
			string strPath = GlobalControl.apedtop + "\\dbTesterAdv.exe";
			ProcessStartInfo si = new ProcessStartInfo();
			si.FileName = strPath;
			si.CreateNoWindow = true;
			si.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
			Process.Start(si);
		}
		/// <summary>
		/// Same launch pattern for the selector program; onDatabaseSelectorCommand raises a
		/// DatabaseUpdate right after starting it, without waiting for the program to finish.
		/// </summary>
		private void StartDatabaseSelector()
		{
			string strPath = GlobalControl.apedtop + "\\setaped.exe";
			ProcessStartInfo si = new ProcessStartInfo();
			si.FileName = strPath;
			si.CreateNoWindow = true;
			si.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
			Process.Start(si);
		}
		/// <summary>
		/// Same launch pattern for the silent restore program; onRestoreDatabasesCommand destroys
		/// the snap-in right after starting it.
		/// </summary>
		private void StartDBRestore()
		{
			string strPath = GlobalControl.apedtop + "\\dbRestore.exe";
			ProcessStartInfo si = new ProcessStartInfo();
			si.FileName = strPath;
			si.CreateNoWindow = true;
			si.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
			Process.Start(si);
		}
		#endregion

		#region UpdateAllDatabases
		/// <summary>
		/// With FIPS mode on, drops databases whose schema is below 34, then makes sure each
		/// remaining database has a wrapper built with its registry credentials. Example: with FIPS
		/// on and versions 30 and 36 loaded, 30 is removed and only 36 gets a wrapper.
		/// </summary>
		private void UpdateAllDatabases()
		{
			if (myDatabases != null && myDatabases.Count > 0)
			{
				// Removals are collected first and done after the loop, because removing from
				// myDatabases inside the foreach would change the collection being enumerated.
				ArrayList al1 = new ArrayList();
				foreach (IDatabase db in myDatabases)
				{
					int databaseVersion = db.DatabaseVersion; //Operating System Version
					int version = db.Version; //Schema Version

					if (GlobalControl.bFIPS && version < FipsSchemaVersion)
					{ 
						al1.Add(db);
					}
				}

				if (al1.Count > 0)
				{
					foreach (IDatabase db in al1)
					{
						myDatabases.Remove(db);
					}
				}

				// AddApedDatabase creates and stores the wrapper when the alias is new, or returns
				// the existing one, so an alias never gets two wrappers.
				foreach (IDatabase db in myDatabases)
				{
					IApedDatabase apedDatabase1;
					AddApedDatabase(db, db.UserNameByReg, db.PasswordByReg, out apedDatabase1);
					if (apedDatabase1 != null)
					{
						if (!myApedDatabases.Contains(apedDatabase1.Name))
							myApedDatabases.Add(apedDatabase1.Name, apedDatabase1);
					}
				}
			}
		}
		#endregion

		#region GetServerName
		/// <summary>
		/// Runs only while no server name is set. It records the upper-case machine name, fills the
		/// instance list when it is missing and the local-DB setting is off, then takes the
		/// instance picked by GetSelectedSQLServerInstance.
		/// </summary>
		private void GetServerName()
		{
			if (String.IsNullOrEmpty(GlobalControl.serverName))
			{
				//Get machine name for OS authentication
				GlobalControl.machineName = System.Environment.MachineName.ToUpperInvariant();

                //need this for registered databases to work
                if ((GlobalControl.listOfSQLInstances == null) && (GlobalControl.AspenDB != LocalDBAspenDB))
                    ApedApplication.GetAllSQLInstances();
				if (GlobalControl.listOfSQLInstances != null && GlobalControl.listOfSQLInstances.Count > 0)
				{
					string sqlInstanceName = string.Empty;
					GetSelectedSQLServerInstance(out sqlInstanceName);
					// The selected instance's seventh field is the sysadmin flag.
					string val = GlobalControl.listOfSQLInstances[sqlInstanceName].ToString();
					// The entry is semicolon-separated and must have at least seven fields; fewer
					// throws IndexOutOfRangeException and a non-numeric seventh field throws
					// FormatException.
					string[] keyValues = val.Split(';');
					GlobalControl.isSysAdminH = Convert.ToInt32(keyValues[6]);
					GlobalControl.serverName = APEDSMOGlobal.GetServerName(sqlInstanceName);
				}
				else
				{
					// This prompt text is non-empty, so later calls see a server name and do not
					// repeat the lookup.
					GlobalControl.serverName = "Enter SQL Server Instance";
				}
			}
		}
		/// <summary>
		/// Returns an empty name when the instance list is null or empty. Example: A with sixth
		/// field 3 and B with 7 gives B; starting iCheck at int.MinValue lets any first entry win
		/// the first comparison.
		/// </summary>
		private void GetSelectedSQLServerInstance(out string sqlInstanceName)
		{
			sqlInstanceName = string.Empty;
			int iCheck = int.MinValue;
			if (GlobalControl.listOfSQLInstances != null && GlobalControl.listOfSQLInstances.Count > 0)
			{
				foreach (string key in GlobalControl.listOfSQLInstances.Keys)
				{
					string val = GlobalControl.listOfSQLInstances[key].ToString();
					string[] keyValues = val.Split(';');
					// The instance with the largest sixth field wins. Ties keep the first one
					// found.
					if (Convert.ToInt32(keyValues[5]) > iCheck)
					{
						sqlInstanceName = key;
						iCheck = Convert.ToInt32(keyValues[5]);
					}
				}
			}
		}
		private bool CheckLocalSQL(string serverName)
		{
			bool bStatus = false;

			bStatus = ApedApplication.LinkingToSQLServer(serverName, "", "");
			return bStatus;
		}
		#endregion

		#region SLM License Checkout
		/// <summary>
		/// Returns true when a license is held. A positive GlobalControl.iSkip bypasses everything
		/// with a fixed company string. Otherwise the dialog choice decides first, the app-data
		/// init is attempted, and the COM license server is created once and kept. The products in
		/// GlobalControl.AspenLicensedProducts are then tried in order until one yields a non-zero
		/// cookie.
		/// </summary>
		private bool SLMCheckoutLicense()
		{
			if (GlobalControl.iSkip > 0)
			{
				GlobalControl.bCompanyLicMgrStr = true;
				GlobalControl.CompanyLicMgrStr = "BELNELIA";
				cookie = 0;
				return true;
			}

            if (mybShowMessage)
            {
                ApedSLMCheckout form = new ApedSLMCheckout();
                DialogResult result1 = form.ShowDialog();
                mybShowMessage = form.bShowMessage;
                mybCancel = form.bCancel;
                mybOK = form.bOK;
            }
            else
            {
                mybOK = true;
                mybCancel = false;
            }

			if (mybCancel)
				return false;

			if (!mybOK)
				return false;
			
			// Exceptions from the app-data init are caught and discarded, so the license server
			// checkout below runs whether or not it worked.
			try
			{
				AppInitCheckout();
			}
			catch (Exception ex)
			{
				string myerr = ex.Message;
			}

			// The server object is created only when missing and kept in the field, so later
			// checkouts reuse it until ReleaseLicense drops it.
			if (secServer == null)
			{
				try
				{
					secServer = (SecServer)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("1460FDB4-752B-11D4-B067-0090271CF383")));
				}
				catch (Exception ex)
				{
					string err = "SLM License server is not available";
					// A message mentioning a disposed object or AxHost is replaced by a period;
					// any other exception text is appended after a colon.
					if (!ex.Message.Contains("Cannot access a disposed object") && !ex.Message.Contains("AxHost"))
						err += ": " + ex.Message;
					else
						err += ".";
                    MessageBox.Show(err, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}

			ISecCallback secCB = null;
			if (secServer != null)
			{
				LicenseImportance_enum licpri = LicenseImportance_enum.liCritical;
				// The first product that yields a non-zero cookie wins, and each failed attempt's
				// cookie is overwritten by the next. With an empty product list the loop does not
				// run and the method returns false.
				for (int i = 0; i < (GlobalControl.AspenLicensedProducts.Count); i++)
				{
					string licpro = GlobalControl.AspenLicensedProducts[i].ToString();
					result = secServer.CheckoutLicense(licpro, "", out cookie, secCB, licpri);
                    if (cookie != 0)
					{
						// The profile checkout runs only on a success while no company string is
						// flagged or stored. bCompanyLicMgrStr is set even when the profile cookie
						// comes back zero, so it is not retried; a non-zero profile cookie stays
						// held until ReleaseLicense.
						if (!GlobalControl.bCompanyLicMgrStr)
						{
							if (String.IsNullOrEmpty(GlobalControl.CompanyLicMgrStr))
							{
								result = secServer.CheckoutLicense("SLM_LicenseProfile", "", out cookieProfile, secCB, licpri);
								GlobalControl.bCompanyLicMgrStr = true;
								if (cookieProfile != 0)
								{
									int nID = -1;
									string strProfile = secServer.InfoString(cookieProfile, out nID);
									if (!String.IsNullOrEmpty(strProfile))
										GlobalControl.CompanyLicMgrStr = strProfile.Substring(36);
								}
							}
						}

						return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Creates the COM init object once and keeps it, then calls appdatainit for each licensed
		/// product until one reports bCO true; the returned error text is not examined.
		/// </summary>
		private void AppInitCheckout()
		{
			if (appinit == null)
			{
				appinit = (AppDataInitObject)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("6B68DC8F-4D15-4A9C-A3B9-97B8EB54D1BA")));
			}

			if (appinit != null)
			{
				bool bCO = false;
				string strErr = "";
				for (int i = 0; i < (GlobalControl.AspenLicensedProducts.Count); i++)
				{
					string licpro = GlobalControl.AspenLicensedProducts[i].ToString();
					appinit.appdatainit(licpro, out bCO, out strErr);
					
					if (bCO)
						break;
				}
			}
		}

		/// <summary>
		/// Read-only view of the locked flag for code outside this class.
		/// </summary>
		public bool bSLMCheck
		{
			get
			{
				return mybSLMCheck;
			}
		}

		/// <summary>
		/// Releases both cookies through the held server object and zeroes them, then drops both
		/// COM references so that the next SLMCheckoutLicense creates fresh ones. A second call
		/// finds the cookies already zero and releases nothing.
		/// </summary>
		public void ReleaseLicense()
		{
			if (cookie != 0)
			{
				secServer.ReleaseLicense(cookie);
				cookie = 0;
			}
			if (cookieProfile != 0)
			{
				secServer.ReleaseLicense(cookieProfile);
				cookieProfile = 0;
			}
			if (secServer != null)
			{
				secServer = null;
			}
			if (appinit != null)
			{
				appinit = null;
			}
		}
		#endregion

		#region Initialize
		/// <summary>
		/// Sets the node images, wires the toolbar and data-manager handlers, adds the menus and
		/// names the result-pane control type, which ShowGeneral later casts UserControl to.
		/// </summary>
		private void Initialize()
		{
			SetImageIndicesForNode();
			SetDatabasesNodeResultPaneImages(m_Snapin);
			AddHandlers();
			AddMenuItems();
			this.ControlType = typeof(ApedDatabasesCtl);
		}
		#endregion

		#region AddHandlers
		/// <summary>
		/// The handlers are added and never removed in this class; myDataManager keeps a reference
		/// to this node through its handler.
		/// </summary>
		private void AddHandlers()
		{
			this.OnToolbarClickEvent += new NodeNotificationHandler(onToolbarClickEventHandler);
			myDataManager.DataManagerUpdate += new ApedMMCEventHandler(OnDataManagerUpdate);
		}
		#endregion
		
		#region AddMenuItems
		/// <summary>
		/// The top menu always gets the license and registration items. Create, backup and restore
		/// need local database server mode, or admin rights with at least one SQL instance;
		/// configure needs admin, and switch also needs local mode and an instance. OnSelectScope
		/// matches these captions literally, so a renamed caption must change there too.
		/// </summary>
		private void AddMenuItems()
		{
			MenuCommandHandler mch = null;
			MenuItem mi = null;

			#region Top Menu Items

			mch = new MenuCommandHandler(onSLMLicenseCommand);
			mi = new MenuItem("&Check out a license...", "Check out Aspen Properties or Aspen product license for Database Manager", mch);				
			this.AddTopMenuItem(mi);

			mch = new MenuCommandHandler(onNewRegistrationCommand);
			mi = new MenuItem("&Register Databases...", "Register databases with Data Manager", mch);
			this.AddTopMenuItem(mi);

			// With the local-DB setting and local configuration off, only the two top items exist.
			if (GlobalControl.AspenDB == LocalDBAspenDB && GlobalControl.bConfigLocal == false)
			{
				return;
			}

			//Create a new database
			if (GlobalControl.localDBServer ||
				(!GlobalControl.localDBServer && GlobalControl.runAdmin &&
				GlobalControl.listOfSQLInstances != null && GlobalControl.listOfSQLInstances.Count > 0))
			{
				mch = new MenuCommandHandler(onCreateNewDatabaseCommand);
				mi = new MenuItem("&Create a New Database...", "Create a new database", mch);
				this.AddTopMenuItem(mi);

				//Backup Database
				mch = new MenuCommandHandler(onBackupDatabaseCommand);
				mi = new MenuItem("&Backup Database...", "Backup a database to a file", mch);
				this.AddTaskMenuItem(mi);

				mch = new MenuCommandHandler(onRestoreDatabaseCommand);
				mi = new MenuItem("R&estore Database...", "Restore a database from a file", mch);
				this.AddTaskMenuItem(mi);
			}

			if (GlobalControl.runAdmin)
			{
				mch = new MenuCommandHandler(onConfigureSQLCommand);
				mi = new MenuItem("&Configure SQL Server...", "Configure Server and Database Roles", mch);
				this.AddTaskMenuItem(mi);

				if (GlobalControl.localDBServer && GlobalControl.listOfSQLInstances != null && GlobalControl.listOfSQLInstances.Count > 0)
				{
					mch = new MenuCommandHandler(onSwitchToSQLCommand);
					mi = new MenuItem("&Switch from SQLLocalDB to SQL Server...", "Switch from SQLLocalDB to SQL Server", mch);
					this.AddTaskMenuItem(mi);
				}
			}
			#endregion Top Menu Items

			this.AddTaskMenuItem(new MenuItem(null, null, null));
			this.AddTaskMenuItem(new MenuItem(null, null, null));
			mch = new MenuCommandHandler(OnShowSecurityStringCommand);
			mi = new MenuItem("&View Database Security String...", "View string required to secure database access", mch);
			this.AddTaskMenuItem(mi);

			this.AddTaskMenuItem(new MenuItem(null, null, null));
			//Select User Authentication Method...
			mch = new MenuCommandHandler(OnSelectSQLAuthenticationCommand);
			mi = new MenuItem("&Select User Authentication Method...", "Select SQL server authentication mode between SQL (mixed) or Windows.", mch);
			this.AddTaskMenuItem(mi);
		}
		#endregion

        #region Click Events
		public static void InitToolBar(ApedDataManagerSnapIn mySnapin)
		{
		}		
		/// <summary>
		/// Toolbar command 1 merges databases from a chosen configuration file, command 7 shows a
		/// placeholder message, and any other command id is ignored.
		/// </summary>
		private void onToolbarClickEventHandler(object sender, NodeEventArgs args)
		{
			switch (args.m_command)
			{
				case 1:
					InitializeDatabasesFromAnyConfig();
					break;
				case 7:
					MessageBox.Show("This command not yet implemented");
					break;
				default:
					break;
			}
		}
		#endregion

		#region OnSelectScope
		/// <summary>
		/// Recomputes menu visibility on each scope selection. The license rule runs first: while
		/// locked only the checkout item shows; once licensed every other item shows and the
		/// checkout item hides. The caption checks below then override that rule for specific
		/// items, whatever the license state; items not named keep the license rule. Comparisons
		/// are exact, including the ampersand.
		/// </summary>
		public override void OnSelectScope()
		{
			base.OnSelectScope();
			SetVerbState(MMC_CONSOLE_VERB.MMC_VERB_REFRESH, MMC_BUTTON_STATE.ENABLED, true);
			m_Snapin.AddCurrentToolbarsInfo((int)ApedDataManagerSnapIn.ToolBarIds.Databases);

			ArrayList myMenuItems = myNode.m_MenuItems;
			
			if (myMenuItems != null)
			{
				foreach (MenuItem menuItem in myMenuItems)
				{
					string name = menuItem.Name;
					if (name == "&Check out a license...")
					{
						if (mybSLMCheck)
						{
							menuItem.Visible = true;
						}
						else
						{
							menuItem.Visible = false;
						}
                    }
					else
					{
						if (mybSLMCheck)
						{
							menuItem.Visible = false;
						}
						else
						{
							menuItem.Visible = true;
						}
					}
					// Visible whenever ApedApplication.AnySQLForConfiguration returns true, even
					// while the node is still locked.
					if (name == "&Configure SQL Server...")
					{
						if (ApedApplication.AnySQLForConfiguration())
							menuItem.Visible = true;
						else
							menuItem.Visible = false;
					}

					if (name == "&Update Aspen system databases...")
					{
						// The update-system-databases item shows only in local database server
						// mode until UpdateDatabasesWithConfigFile sets localDBUpdate.
						if (GlobalControl.localDBServer && !GlobalControl.localDBUpdate)
							menuItem.Visible = true;
						else
							menuItem.Visible = false;
					}

					if (name == "&Switch from SQLLocalDB to SQL Server...")
					{
						// Needs every condition together: AnySQLForConfiguration true, admin
						// rights, local database server mode, GlobalControl.isWinPC, at least one
						// loaded database and iSwitch still false.
						if (ApedApplication.AnySQLForConfiguration() && GlobalControl.runAdmin && GlobalControl.localDBServer && GlobalControl.isWinPC && myDatabases != null && myDatabases.Count > 0 && !GlobalControl.iSwitch)
						{
							menuItem.Visible = true;
						}
						else
						{
							menuItem.Visible = false;
						}
					}

					if (name == "&Switch from SQL Server to SQLLocalDB...")
					{
						if (GlobalControl.iSwitch && GlobalControl.runAdmin && GlobalControl.isWinPC)
							menuItem.Visible = true;
						else
							menuItem.Visible = false;
					}
				}
			}
		}
		#endregion

		#region Node Images
		protected override int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
		{
			isGlobal = true;
			return DataManagerImageIndex;
		}

		private void SetImageIndicesForNode()
		{
			this.ClosedImageIndex = DataManagerImageIndex;
			this.OpenImageIndex = DataManagerImageIndex;
			this.LargeImageIndex = DataManagerImageIndex;
			this.SmallImageIndex = DataManagerImageIndex;
		}

		private void SetDatabasesNodeResultPaneImages(SnapinBase snapin)
		{
			this.ResultPaneImages = snapin.Images;
		}
		#endregion

		#region onSLMLicenseCommand
		/// <summary>
		/// Menu retry of the license check. Success unlocks the node, reloads the default
		/// configuration and expands it. A cancel leaves the node locked and still raises the
		/// update. Any other failure shows the license message and destroys the snap-in without
		/// raising the update.
		/// </summary>
		private void onSLMLicenseCommand(object obj, BaseNode node)
		{
			if (SLMCheckoutLicense())
			{
				mybSLMCheck = false;
				InitializeDatabasesFromDefaultConfig();
				OnExpand();
			}
			else
			{
				if (!mybCancel)
				{
					MessageBox.Show(licenseErr, "Database Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					m_Snapin.Destroy();
					return;
				}
				mybSLMCheck = true;
			}
			ApedGlobal.DataManager.Update(BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate, "");
		}
		#endregion

		#region OnSelectSQLAuthenticationCommand
		/// <summary>
		/// Shows the preference form modelessly with Show, so this handler returns at once;
		/// exceptions from creating or showing the form are ignored.
		/// </summary>
		private void OnSelectSQLAuthenticationCommand(object obj, BaseNode node)
		{
			try
			{
				ApedSQLAuthPreferenceForm pref = new ApedSQLAuthPreferenceForm();
				pref.Show();
			}
			catch (Exception)
			{
			}
		}
		#endregion
		#region OnShowSecurityStringCommand
		/// <summary>
		/// Shows the company security string. If none has been flagged as fetched, it checks out
		/// the profile on a separately created server object. It reads the info text, releases that
		/// cookie at once and marks the string as fetched; otherwise it shows CompanyLicMgrStr as
		/// stored.
		/// </summary>
		private void OnShowSecurityStringCommand(object obj, BaseNode node)
		{
			string strProfile1 = "";
			if (!GlobalControl.bCompanyLicMgrStr)
			{
				int cookieProfile1 = -1;
				int nID = -1;
				string result1 = "";
				try
				{
					SecServer profileServer = (SecServer)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("1460FDB4-752B-11D4-B067-0090271CF383")));
					if (profileServer != null)
					{
						ISecCallback secCB = null;
						LicenseImportance_enum licpri = LicenseImportance_enum.liCritical;
						result1 = profileServer.CheckoutLicense("SLM_LicenseProfile", "", out cookieProfile1, secCB, licpri);
						if (cookieProfile1 != 0)
						{
							strProfile1 = profileServer.InfoString(cookieProfile1, out nID);
							profileServer.ReleaseLicense(cookieProfile1);
						}
					}
					GlobalControl.bCompanyLicMgrStr = true;
					if (!String.IsNullOrEmpty(strProfile1))
					{
						// The same 36-character prefix is skipped as in SLMCheckoutLicense, and
						// the trimmed text is only shown, not stored.
						strProfile1 = strProfile1.Substring(36);
						MessageBox.Show("Database security string for your company is: \n\n" + strProfile1, "Database security string", MessageBoxButtons.OK, MessageBoxIcon.None);
					}
					else
					{
						MessageBox.Show("An error occurred while retrieving database security string.", "Database security string", MessageBoxButtons.OK, MessageBoxIcon.None);
					}
				}
				catch
				{
					MessageBox.Show("An error occurred while retrieving database security string.", "Database security string", MessageBoxButtons.OK, MessageBoxIcon.None);
				}
			}
			else
			{
				strProfile1 = GlobalControl.CompanyLicMgrStr;
				MessageBox.Show("Database security string for your company is: \n\n" + strProfile1, "Database security string", MessageBoxButtons.OK, MessageBoxIcon.None);
			}
		}
		#endregion

		#region onDatabaseTesterCommand
		/// <summary>
		/// Starting the tester closes this snap-in, so the user must choose OK; Cancel changes
		/// nothing.
		/// </summary>
		private void onDatabaseTesterCommand(object obj, BaseNode node)
		{
			DialogResult dialresult1 = MessageBox.Show("      Click OK to launch Database Tester.\n      This will close Database Manager - Aspen Properties V12.1. " +
                        "Click Cancel to stay.", "Database Manager - Aspen Properties V12.1", MessageBoxButtons.OKCancel, MessageBoxIcon.None);
			if (dialresult1 == DialogResult.OK)
			{
				StartDatabaseTester();
				this.m_Snapin.Destroy();
			}
		}
		#endregion

		#region onDatabaseSelectorCommand
		private void onDatabaseSelectorCommand(object obj, BaseNode node)
		{
			StartDatabaseSelector();
			ApedGlobal.DataManager.Update(BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate, "");
		}
		#endregion
		#region onRestoreDatabasesCommand
		private void onRestoreDatabasesCommand(object obj, BaseNode node)
		{
			DialogResult dialresult1 = MessageBox.Show("      Click OK to restore all databases from available backup files silently.\n      This will close Database Manager - Aspen Properties V12.1. Click Cancel to stay.", "Database Manager - Aspen Properties V12.1", MessageBoxButtons.OKCancel, MessageBoxIcon.None);
			if (dialresult1 == DialogResult.OK)
			{
				StartDBRestore();
				this.m_Snapin.Destroy();
			}
		}
		#endregion

		#region APEDDatabase
		/// <summary>
		/// Returns a connected SqlServerDatabase, or null if Connect throws. The exception text
		/// goes to a local that is not shown, so null is the only failure signal to the caller.
		/// </summary>
		private IDatabase APEDDatabase(string dbName, string serverName, string userName, string userPassword, string initialCatalog)
		{
			IDatabase database = null;
			string sqlOption = string.Empty;
			try
			{
				SqlServerDatabase sqldatabase = new SqlServerDatabase();
				sqldatabase.Connect(dbName, serverName, userName, userPassword, initialCatalog);
				database = sqldatabase;
			}
			catch (GatewayException ex)
			{
				sqlOption = ex.Message;
			}
			catch (Exception ex)
			{
				sqlOption = ex.Message;
			}
			return database;
		}
		#endregion

		#region onNewRegistrationCommand
		/// <summary>
		/// Registers databases picked in RegisteredDatabaseForm, which is prefilled with the data
		/// source and user of the last database in myDatabases. Each picked alias is looked up in
		/// the form's IDatabaseList and screened by schema version. Versions 22 to 39 are
		/// registered unless FIPS mode rejects them; versions outside that range are skipped
		/// without a message.
		/// </summary>
		private void onNewRegistrationCommand(object obj, BaseNode node)
		{
			string serverName = myDatabases != null && myDatabases.Count > 0 ? myDatabases[myDatabases.Count - 1].DataSource : "";
			string userName = myDatabases != null && myDatabases.Count > 0 ? myDatabases[myDatabases.Count - 1].UserName : "";
				
			using (RegisteredDatabaseForm form = new RegisteredDatabaseForm(myApedDatabases, serverName, userName))
			{
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				form.Cursor = Cursors.WaitCursor;

				try
				{
					// The overwrite question covers the whole selection. One existing alias,
					// compared case-insensitively, is enough to ask, and No cancels every database
					// in the selection.
					if (DoesDatabaseNameExist(form.DatabaseAlias))
					{
						if (MessageBox.Show("One or more of the selected database names already exists.  Would you like to overwrite?", "APED", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
						{
							return;
						}
					}

					string userNameString = null;
					string userPasswordString = null;

					// An empty form user name leaves both credentials null. AddDatabase passes
					// them to the wrapper only when the node is already expanded.
					if (form.Username != "")
					{
						userNameString = form.Username;
						userPasswordString = form.Password;
					}

					IDatabase database = null;
					
					ArrayList alNotApproved1 = new ArrayList();
					ArrayList alApproved1 = new ArrayList();
					ArrayList alNotPSDB = new ArrayList();
					ArrayList alPreFIPSAPLDB = new ArrayList();

					int chkFIPS = 0;
					string strError = string.Empty;

					for (int iCount = 0; iCount < form.DatabaseAlias.Count; iCount++)
					{
						if (form.IDatabaseList.Contains(form.DatabaseAlias[iCount].ToString()))
						{
							database = form.IDatabaseList[form.DatabaseAlias[iCount].ToString()] as IDatabase;
						}
						else
						{
							database = null;
						}

						if (database != null)
						{
							int databaseVersion = database.DatabaseVersion;
							int version = database.Version;

							// Example with FIPS on: version 30 lies in 22 to 39 but below 34, so
							// it is counted in chkFIPS and sorted; version 36 is registered;
							// version 40 is skipped.
							if (version >= BetaSchemaVersion)
							{
								if (version <= CurrentSchemaVersion)
								{
									if (GlobalControl.bFIPS && version < FipsSchemaVersion)
									{
										//Don't create the databases if they were created with non-FIPS libraries.
										//Get the appropriate databases to match the selected...
										chkFIPS++;
										// The name returned by APDBUpgrade decides the list. A
										// name containing APLDB goes to alPreFIPSAPLDB. Any other
										// non-empty name records the alias as not approved and the
										// returned name once in alApproved1. An empty result puts
										// the alias in alNotPSDB.
										string matchDB = ApedApplication.APDBUpgrade(database.Alias);
										if (!String.IsNullOrEmpty(matchDB))
										{
											if (matchDB.Contains("APLDB"))
											{
												alPreFIPSAPLDB.Add(matchDB);
											}
											else
											{
												alNotApproved1.Add(database.Alias);
												if (!alApproved1.Contains(matchDB))
													alApproved1.Add(matchDB);
											}
										}
										else
											alNotPSDB.Add(database.Alias);
									}
									else
										AddDatabase(database, userNameString, userPasswordString);
								}
							}
						}
					}

					// With exactly one rejection, exactly one of the three lists holds one entry,
					// and that list picks the single-database message.
					if (chkFIPS == 1)
					{
						if (alNotPSDB.Count == 1)
						{
							strError = alNotPSDB[0].ToString() + " was created with non-FIPS validated cryptographic algorithms and cannot be registered when FIPS-compliant is enabled. You can either disable FIPS-compliant or re-create the database. Please see Database Manager Help for FIPS-compliant and how to create user database.";
						}
						else if (alNotApproved1.Count == 1)
						{
							string matchDB = alApproved1[0].ToString();
							strError = alNotApproved1[0].ToString() + " was created with non-FIPS validated cryptographic algorithms and cannot be registered when FIPS-compliant is enabled. Please use " + matchDB + " from the current release instead.";
						}
						else if (alPreFIPSAPLDB.Count == 1)
						{
							strError = "This version of APLDB was created with non-FIPS validated cryptographic algorithms and cannot be registered when FIPS-compliant is enabled. Please use the version of APLDB that is FIPS-compliant. See the online help topic: \"Maintaining Access to Retired Databanks\".";
						}
					}
					else if (chkFIPS > 1)
					{
						// With two or more rejections, each list is joined with commas and no
						// spaces, for example A and B give "A,B". CreateDBString returns the
						// combined text s and fills s1, s2 and s3. Below, s1 is paired with the
						// disable-or-re-create advice, and s2 with the advice to use s3 instead.
						int iBox = 0;
						int iBoxNotPSDB = 0;
						string strNFIPSAPLDB = string.Empty;
						string strFIPSAPLDB = string.Empty;
						string strNotPSDB = string.Empty;
						string strAPLDB = string.Empty;
						string s, s1, s2, s3;
						for (int iCounter = 0; iCounter < alNotApproved1.Count; iCounter++)
						{
							iBox++;
							s = alNotApproved1[iCounter].ToString();
							if (iBox > 1)
								strNFIPSAPLDB += "," + s;
							else
								strNFIPSAPLDB += s;
						}
						iBox = 0;
						for (int iCounter = 0; iCounter < alApproved1.Count; iCounter++)
						{
							iBox++;
							s = alApproved1[iCounter].ToString();
							if (iBox > 1)
								strFIPSAPLDB += "," + s;
							else
								strFIPSAPLDB += s;
						}
						for (int iCounter = 0; iCounter < alNotPSDB.Count; iCounter++)
						{
							iBoxNotPSDB++;
							s = alNotPSDB[iCounter].ToString();
							if (iBoxNotPSDB > 1)
								strNotPSDB += "," + s;
							else
								strNotPSDB += s;
						}
						// Only a single pre-FIPS APLDB name is reported; with two or more,
						// strAPLDB stays empty and no APLDB paragraph is added.
						if (alPreFIPSAPLDB.Count == 1)
							strAPLDB = alPreFIPSAPLDB[0].ToString();

						s1 = string.Empty;
						s2 = string.Empty;
						s3 = string.Empty;
						s = ApedApplication.CreateDBString(strNotPSDB, strNFIPSAPLDB, strFIPSAPLDB, strAPLDB, ref s1, ref s2, ref s3);
						strError = "The databases ";
						// Empty s1 gives the replacement advice, and empty s2 gives the
						// disable-or-re-create advice. Both non-empty gives both paragraphs, and a
						// set strAPLDB adds its own paragraph in every case.
						if (String.IsNullOrEmpty(s1))
						{
							if (String.IsNullOrEmpty(strAPLDB))
							{
								strError += s2 + " were created with non-FIPS validated cryptographic algorithms and cannot be registered when FIPS-compliant is enabled.";
								strError += " Please use " + s3 + " from the current release instead.";
							}
							else
							{
								strError += s + " were created with non-FIPS validated cryptographic algorithms and cannot be registered when FIPS-compliant is enabled. \n \n";
								strError += "For " + strAPLDB + ", please use the version that is FIPS-compliant. See the online help topic: \"Maintaining Access to Retired Databanks\". \n \n";
								strError += "For " + s2 + ", please use " + s3 + " from the current release instead.";
							}
						}
						else if (String.IsNullOrEmpty(s2))
						{
							if (String.IsNullOrEmpty(strAPLDB))
							{
								strError += s1 + " were created with non-FIPS validated cryptographic algorithms and cannot be registered when FIPS-compliant is enabled.";
								strError += " You can either disable FIPS-compliant or re-create the database. Please see Database Manager Help for FIPS-compliant and how to create user database.";
							}
							else
							{
								strError += s + " were created with non-FIPS validated cryptographic algorithms and cannot be registered when FIPS-compliant is enabled. \n \n";
								strError += "For " + strAPLDB + ", please use the version that is FIPS-compliant. See the online help topic: \"Maintaining Access to Retired Databanks\". \n \n";
								strError += "For " + s1 + ", you can either disable FIPS-compliant or re-create the database. Please see Database Manager Help for FIPS-compliant and how to create user database.";
							}
						}
						else if (String.IsNullOrEmpty(strAPLDB))
						{
							strError += s + " were created with non-FIPS validated cryptographic algorithms and cannot be registered when FIPS-compliant is enabled. \n \n";
							strError += "For " + s2 + ", please use " + s3 + " from the current release instead. \n \n";
							strError += "For " + s1 + ", you can either disable FIPS-compliant or re-create the database. Please see Database Manager Help for FIPS-compliant and how to create user database.";
						}
						else
						{
							strError += s + " were created with non-FIPS validated cryptographic algorithms and cannot be registered when FIPS-compliant is enabled. \n \n";
							strError += "For " + strAPLDB + ", please use the version that is FIPS-compliant. See the online help topic: \"Maintaining Access to Retired Databanks\". \n \n";
							strError += "For " + s2 + ", please use " + s3 + " from the current release instead. \n \n";
							strError += "For " + s1 + ", you can either disable FIPS-compliant or re-create the database. Please see Database Manager Help for FIPS-compliant and how to create user database.";
						}
					}

					// Databases that passed were already added inside the loop, so this warning
					// speaks only of the rejected ones.
					if (!String.IsNullOrEmpty(strError))
					{
						MessageBox.Show(strError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				catch(GatewayException ex)
				{
					// An error stops the loop early; databases added before the failing one stay
					// registered.
					MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				catch(Exception ex)
				{
					MessageBox.Show("An error occurred registering the database: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				finally
				{
					form.Cursor = Cursors.Default;
				}
			}

			// Reached only when the form was confirmed and the overwrite question was not answered
			// No; those early returns leave the method without a refresh.
			ApedGlobal.DataManager.Update(BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate, "");
		}
		#endregion

		#region onCreateNewDatabaseCommand
		/// <summary>
		/// The wizard runs modally, so the refresh follows only after it closes.
		/// </summary>
		private void onCreateNewDatabaseCommand(object obj, BaseNode node)
		{
			LaunchManageDatabaseWizard();
			ApedGlobal.DataManager.Update(BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate, "");
		}

		#endregion
		
		#region onDownLoadDatabaseCommand
		private void onDownLoadDatabaseCommand(object obj, BaseNode node)
		{
			LaunchDownloadDatabaseWizard();
			ApedGlobal.DataManager.Update(BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate, "");
		}

		#endregion
		
		#region onUpdateDatabaseCommand
		/// <summary>
		/// After confirmation the order is delete, restore, reload. The current databases and nodes
		/// go first, then the delivered ones are restored behind a wait dialog, and finally the
		/// collection is rebuilt from the default configuration and the children are redrawn.
		/// </summary>
		private void onUpdateDatabaseCommand(object obj, BaseNode node)
		{
			DialogResult formResult = MessageBox.Show("This will update Aspen system databases to the latest delivered version. \n" +
													"The existing system databases will be deleted and latest ones are \n" +
													"restored. You will need to register any user databases manually. \n" +
													"Click OK to continue.", "Update Aspen system databases", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				
			if (formResult == DialogResult.OK)
			{
				DeleteCurrentDatabases();
				RestoreNewDatabases();
				UpdateDatabasesWithConfigFile();
			}
			ApedGlobal.DataManager.Update(BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate, "");
		}

		/// <summary>
		/// Removes the child node of each database that has one stored. The database is also
		/// dropped on the server through that node only when its data source contains np:, pipe and
		/// tsql.
		/// </summary>
		private void DeleteCurrentDatabases()
		{
			ArrayList alNodes = new ArrayList();
			string configfilepath = string.Empty;

			if (myDatabases != null && myDatabases.Count > 0)
			{
				//First: copy the databases into an ArrayList
				foreach (IDatabase db in myDatabases)
				{
					alNodes.Add(db);
				}
				//Then delete each node based on the databases in the array
				foreach (IDatabase db in alNodes)
				{
					if (myDatabaseNodeCollection.ContainsKey(db.Alias))
					{
						DatabaseNode dbNode = (DatabaseNode)myDatabaseNodeCollection[db.Alias];
						dbNode.RemoveThisNode();
						if (db.DataSource.Contains("np:") && db.DataSource.Contains("pipe") && db.DataSource.Contains("tsql"))
							dbNode.DeleteDatabase(db);
					}
				}
			}

			configfilepath = string.Empty;
			// The configuration file, when present, and then its folder are handed to the
			// ApedApplication delete helpers.
			ApedApplication.GetConfigurationFilePath(ref configfilepath);
			if (File.Exists(configfilepath))
			{
				string strErr = ApedApplication.CanTheFileBeDeleted(configfilepath);
				strErr = System.IO.Path.GetDirectoryName(configfilepath);
				strErr = ApedApplication.CanTheDirectoryBeDeleted(strErr);
			}
		}

		/// <summary>
		/// Variant used by the switch to SQL Server. It calls DropDBWithLocalDB on the stored node
		/// of each database but does not remove the nodes, then handles the given configuration
		/// path the same way.
		/// </summary>
		private void DeleteCurrentDatabases(string configfilepath)
		{
			string sqlErrorString = string.Empty;
			ArrayList alNodes = new ArrayList();

			if (myDatabases != null && myDatabases.Count > 0)
			{
				//First: copy the databases into an ArrayList
				foreach (IDatabase db in myDatabases)
				{
					alNodes.Add(db);
				}
				//Then delete each node based on the databases in the array
				foreach (IDatabase db in alNodes)
				{
					if (myDatabaseNodeCollection.ContainsKey(db.Alias))
					{
						DatabaseNode dbNode = (DatabaseNode)myDatabaseNodeCollection[db.Alias];
						sqlErrorString = dbNode.DropDBWithLocalDB();
					}
				}
			}

			if (File.Exists(configfilepath))
			{
				sqlErrorString = ApedApplication.CanTheFileBeDeleted(configfilepath);
				sqlErrorString = System.IO.Path.GetDirectoryName(configfilepath);
				sqlErrorString = ApedApplication.CanTheDirectoryBeDeleted(sqlErrorString);
			}
		}

		/// <summary>
		/// Reloads from the default configuration and rebuilds wrappers. Only when something was
		/// loaded does it set localDBUpdate, which hides the update item in OnSelectScope, and
		/// redraw the children.
		/// </summary>
		private void UpdateDatabasesWithConfigFile()
		{
			InitializeDatabasesFromDefaultConfig();
			UpdateAllDatabases();

			if (myDatabases != null && myDatabases.Count > 0)
			{
				GlobalControl.localDBUpdate = true;
				updateChildNodes();
			}
		}

		private void RestoreNewDatabases()
		{
			// The restore runs on a background thread so the modal wait dialog can keep pumping
			// messages. The thread is a background thread, so it does not keep the process alive
			// if the snap-in closes.
			// The dialog is assigned before the thread starts, so RunUpdateDatabases closes this
			// run's dialog however quickly the restore ends.
			_waitForDialog = new WaitForDialog();
			Thread thread1 = new Thread(new ThreadStart(RunUpdateDatabases));
			thread1.IsBackground = true;
			thread1.Start();

			_waitForDialog.title = "Aspen Properties Database Configuration";
			_waitForDialog.line1 = "Please wait while Aspen system databases are being updated.";
			_waitForDialog.line2 = "This is a one-time process and may take a few minutes.";
			_waitForDialog.line3 = "Please stay with this window until the process is complete.";
            // ShowDialog blocks until the wait dialog closes, so the caller's next step runs after
            // that.
            _waitForDialog.ShowDialog();
		}

		/// <summary>
		/// Runs on the background thread and touches the dialog only through its bClose flag.
		/// </summary>
		public void RunUpdateDatabases()
		{
			ApedApplication.RestoreSystemDatabases();
			_waitForDialog.bClose = true;
		}
		#endregion
		
		#region onBackupDatabaseCommand
		private void onBackupDatabaseCommand(object obj, BaseNode node)
		{
			LaunchBackupDatabaseWizard();
			ApedGlobal.DataManager.Update(BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate, "");
		}

		#endregion

		#region onRestoreDatabaseCommand
		/// <summary>
		/// GlobalControl.iSkip values 2, 3 and 4 replace the wizard with test actions and skip the
		/// refresh; any other value runs the restore wizard and then refreshes.
		/// </summary>
		private void onRestoreDatabaseCommand(object obj, BaseNode node)
		{
			if (GlobalControl.iSkip == 2)
			{
				//For test: restore the system databases and install the configuration file
				TestRestoreDatabase();
				return;
			}
			else if (GlobalControl.iSkip == 3)
			{
				//For test: update the login on the system databases
				UpdateLogin();
				return;
			}
			else if (GlobalControl.iSkip == 4)
			{
				//For test: update the login of GlobalControl.serverName
				UpdateLogin(GlobalControl.serverName, GlobalControl.userName, GlobalControl.password);
				return;
			}
			else
			{
				LaunchRestoreDatabaseWizard();
				ApedGlobal.DataManager.Update(BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate, "");
			}
		}

		#endregion

		#region onConfigureSQLCommand
		private void onConfigureSQLCommand(object obj, BaseNode node)
		{
			LaunchConfigureSQLManagerDlg();
		}
		#endregion

		#region onSwitchToSQLCommand
		/// <summary>
		/// Moves from local database server mode to a full SQL Server instance. The configuration
		/// path is read before the installer switches anything and is passed to
		/// DeleteCurrentDatabases afterwards. A cancelled chooser dialog ends here, as does an
		/// empty instance name or sqlCMDPath.
		/// </summary>
		private void onSwitchToSQLCommand(object obj, BaseNode node)
		{
			string configfilepath = string.Empty;
			ApedApplication.GetConfigurationFilePath(ref configfilepath);

			//get all databases that is recognizable 
			ApedApplication.GetAllBackupFiles();

            BelneLia.APED.AspenProperties.ApRestoreDB rs = new BelneLia.APED.AspenProperties.ApRestoreDB();
            rs.SetSwitch();
            rs.ShowDialog();

            if (rs.IsCancel())
            {
                return;
            }

            string sqlInstanceName = rs.sqlInstanceName;
            string sqlCMDPath = rs.sqlCMDPath;

            // A zero result drops the old databases, clears local mode and points sharedFilePath
            // at the default configuration folder. It takes the installer's collection and
            // rebuilds the nodes. Any other result restores local mode, clears iSwitch and shows
            // the message for its code.
            if (!string.IsNullOrEmpty(sqlInstanceName) && !string.IsNullOrEmpty(sqlCMDPath))
            {
                IConfigFileInstaller configFileInstaller = new CConfigFileInstaller();
                configFileInstaller.Switch();

                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                int iDBRestore = configFileInstaller.RestoreDatabasesByDBManager(sqlInstanceName, sqlCMDPath);
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                if (iDBRestore == 0)
                {
                    DeleteCurrentDatabases(configfilepath);

                    GlobalControl.localDBServer = false;

                    GlobalControl.sharedFilePath = System.IO.Path.GetDirectoryName(GlobalControl.defaultConfigurationFilePath);

                    myDatabases = configFileInstaller.GetDatabaseCollection();
                    // The moved databases are confirmed as at start; their old entries are dropped.
                    foreach (IDatabase db in myDatabases)
                        if (db.Version > 0)
                            db.ConfirmApplicationPwd(ApplicationPassword);
                    // updateChildNodes then recreates a wrapper for each database in the new
                    // collection as it adds its node.
                    myApedDatabases.Clear();

                    updateChildNodes();
                    ApedGlobal.DataManager.Update(BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate, "");
                    return;
                }

                GlobalControl.localDBServer = true;
                GlobalControl.iSwitch = false;
                // Codes 3 and up show the message for a known code; RestoreRemoteServer shows only
                // with the local-DB setting, and unknown codes show nothing. Codes below 3 other
                // than 1 and 2 leave the text empty.
                if (iDBRestore >= 3)
                {
                    if (iDBRestore == RestoreNoBackupFiles)
                    {
                        string strError = "No backup files are available for restoring.";
                        MessageBox.Show(strError, "Database Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    if (iDBRestore == RestoreNoPermission)
                    {
                        string strError = "You do not have permission to restore database.";
                        MessageBox.Show(strError, "Database Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    if (iDBRestore == RestoreNoSQLServer)
                    {
                        if (GlobalControl.isWinPC)
                        {
                            string strError = "You cannot restore databases because you do not have SQLLocalDB or SQL server installed.";
                            MessageBox.Show(strError, "Database Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            string strError = "You cannot restore databases because you do not have SQL server installed.";
                            MessageBox.Show(strError, "Database Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    if (iDBRestore == RestoreRemoteServer && GlobalControl.AspenDB == LocalDBAspenDB)
                    {
                        string strError = "You set the registry to access Aspen Properties Enterprise Database via a remote SQL server. Therefore, no databases can be restored to your local machine. Please launch Database Manager to register databases from the remote SQL server.";
                        MessageBox.Show(strError, "Database Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                else
                {
                    string strError = string.Empty;
                    if (iDBRestore == RestoreNoAdministrator)
                    {
                        if (GlobalControl.isWinPC)
                        {
                            strError = "You must run this as administrator to restore Aspen Properties databases.";
                        }
                        else
                        {
                            strError = "You must have administrative privilege to restore Aspen Properties databases.";
                        }
                    }
                    else if (iDBRestore == RestoreNoInstanceExist)
                    {
                        strError = "No SQL server instance existed. Install Miscrosoft SQL Server 2012 Express SP4 or later first.";
                    }
                    MessageBox.Show(strError, "Database Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
		}
		#endregion

        #region onSwitchToLocalDBCommand
        private void onSwitchToLocalDBCommand(object obj, BaseNode node)
		{
		}

		/// <summary>
		/// Opens the SQL configuration form modally; nothing is reloaded or refreshed after it
		/// closes.
		/// </summary>
		internal void LaunchConfigureSQLManagerDlg()
		{
            ApedConfigureSQLForm2 form = new ApedConfigureSQLForm2();
			DialogResult formResult = form.ShowDialog();
		}

		/// <summary>
		/// Any other server name is ignored without a message. The confirmation appears only when
		/// iSkip is 4.
		/// </summary>
		private void UpdateLogin(string serverName, string login, string password)
		{
			if (serverName.Contains("pipe") && serverName.Contains("tsql") && serverName.Contains("query"))
			{
				APEDSMOGlobal.UpdateLogin(serverName, login, password);
				if (GlobalControl.iSkip == 4)
				{
					MessageBox.Show("Update login completed.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void UpdateLogin()
		{
			// All three markers must be absent, so this test-only login update is skipped for any
			// server name containing "pipe", "tsql" or "query". The three-argument overload above
			// requires all three to be present.
			if (!GlobalControl.serverName.Contains("pipe") && !GlobalControl.serverName.Contains("tsql") && !GlobalControl.serverName.Contains("query"))
			{
				APEDSMOGlobal.UpdateLogin(GlobalControl.serverName, GlobalControl.userName, GlobalControl.password, GlobalControl.sysDatabases);
				MessageBox.Show("Update login completed.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Each step runs only if the previous one succeeded: security login check, restore of the
		/// system databases, then installing the configuration file. A failure at any step ends
		/// quietly, and only full success shows a message.
		/// </summary>
		private void TestRestoreDatabase()
		{
			BelneLia.APED.AspenProperties.CConfigFileInstaller cFileInstaller = new BelneLia.APED.AspenProperties.CConfigFileInstaller();
			string sqlInstance = ApedApplication.GetSQLInstanceFromDataSource(GlobalControl.serverName);
            if (String.IsNullOrEmpty(sqlInstance))
				return;

			bool bSuccess = cFileInstaller.CheckAPEDSecurityLogin(System.Environment.MachineName, sqlInstance, GlobalControl.userName, GlobalControl.password);
			if (bSuccess)
			{
				bSuccess = cFileInstaller.RestoreDatabases(GlobalControl.sysDatabases, System.Environment.MachineName, sqlInstance, GlobalControl.userName, GlobalControl.password);
				if (bSuccess)
				{
					bSuccess = cFileInstaller.InstallConfigurationFile(GlobalControl.sysDatabases, sqlInstance, GlobalControl.userName, System.Environment.MachineName, sqlInstance);
					if (bSuccess)
					{
						MessageBox.Show("Restore databases completed.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}

		/// <summary>
		/// Wraps the merge in error handling and refreshes the pane whether the import worked,
		/// failed or was cancelled.
		/// </summary>
		private void onImportConfigurationCommand(object obj, BaseNode node)
		{
			try
			{
				InitializeDatabasesFromAnyConfig();
			}
			catch(GatewayException ex)
			{
				MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch(Exception ex)
			{
				MessageBox.Show("An error occurred while importing the configuration file: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			ApedGlobal.DataManager.Update(BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate, "");
		}

		/// <summary>
		/// Writes the current collection to the chosen .aem file; FileMode.Create replaces an
		/// existing file of that name. The refresh runs even when the dialog is cancelled.
		/// </summary>
		private void onExportConfigurationCommand(object obj, BaseNode node)
		{
			saveFileDialog1 = new SaveFileDialog();
			saveFileDialog1.DefaultExt = "aem";
			saveFileDialog1.Filter = "APED Configuration Files (*.aem)|*.aem";
			saveFileDialog1.InitialDirectory = "C:\\";
			if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK) 
			{
				try
				{
					using (System.IO.Stream stream = new System.IO.FileStream(saveFileDialog1.FileName, System.IO.FileMode.Create))
					{
						myDatabases.ExportConfigurationFile(stream);
						stream.Close();
					}
				}
				catch(GatewayException ex)
				{
					MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				catch(Exception ex)
				{
					MessageBox.Show("An error occured while exporting the configuration file: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}

			ApedGlobal.DataManager.Update(BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate, "");
		}

		/// <summary>
		/// The clicked alias is listed ahead of the rest. After the form closes, source and target
		/// are looked up by alias; a target not in the collection falls back to the form's
		/// AddedDatabase. CreateAndSynchronize replaces any selected target with a newly created
		/// one, while the other types require two SqlServerDatabase objects.
		/// </summary>
		private void onDatabaseSynchronizationCommand(object obj, BaseNode node)
		{
			try
			{
				ArrayList listNames = new ArrayList();
				IDatabase sourceDatabase = null;
				IDatabase targetDatabase = null;
				int switchType = 0;

				// ensure clicked node displays in source box
				foreach (IDatabase db in myDatabases)
				{
					if (db.Alias == node.DisplayName)
						listNames.Add(db.Alias);
				}

				foreach (IDatabase db in myDatabases)
				{
					if (db.Alias != node.DisplayName)
						listNames.Add(db.Alias);
				}

				SynchronizationSelectionForm selectionForm = new SynchronizationSelectionForm();
				selectionForm.Databases = listNames;

				if (selectionForm.ShowDialog() == DialogResult.OK)
				{
					switchType = selectionForm.SynchronizationType;
					foreach (IDatabase db in myDatabases)
					{
						if (db.Alias == selectionForm.SourceDatabase)
						{
							sourceDatabase = db;
						}

						if (db.Alias == selectionForm.TargetDatabase)
						{
							targetDatabase = db;
						}
					}
				}
				else
				{
					return;
				}

				// Only the OK path reaches here, because Cancel returned above.
				if (targetDatabase == null)
				{
					targetDatabase = selectionForm.AddedDatabase;
				}

				// The new target comes from CreateSynchronizationTarget, which leaves it null on
				// cancel or failure; SyncChecks then reports an undefined target.
				if (switchType == (int)SynchronizeType.CreateAndSynchronize) // asp DB
				{
                    CreateSynchronizationTarget(out targetDatabase);
				}
				else
				{
					if (!CheckDatabaseTypes(sourceDatabase, targetDatabase))
					{
						return;
					}
				}

				if (!SyncChecks(sourceDatabase, targetDatabase))
				{
					return;
				}

				// The casts throw InvalidCastException when a database lacks the interface, and
				// the general catch below reports it.
				IDatabaseSynchronizationSource source = (IDatabaseSynchronizationSource)sourceDatabase;
				IDatabaseSynchronizationTarget target = (IDatabaseSynchronizationTarget)targetDatabase;

				switch (switchType)
				{
					case (int)SynchronizeType.FullSynchronization:
						SynchronizeFully(sourceDatabase, targetDatabase, source, target);
						break;
					case (int)SynchronizeType.PartialSynchronization:
						SynchronizeChanges(sourceDatabase, targetDatabase, source, target);
						break;
					case (int)SynchronizeType.CreateAndSynchronize: // asp DB
						SynchronizeNewDatabase(sourceDatabase, targetDatabase, source, target);
						break;
					default:
						break;
				}
			}
			catch(GatewayException ex)
			{
				MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			catch(Exception ex)
			{
				MessageBox.Show("An error occurred while synchronizing the databases: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void onNewDatabaseCommand(object obj, BaseNode node)
		{
			MessageBox.Show("This command not yet implemented");
		}

		private void onSelectDatabasesToViewCommand(object obj, BaseNode node)
		{
			MessageBox.Show("This command not yet implemented");
		}
		#endregion

		#region OnContextHelp
		/// <summary>
		/// Opens the welcome page inside the help file named by GlobalControl.HelpFile.
		/// </summary>
		public override void OnContextHelp()
		{
			base.OnContextHelp();

			string strPath = GlobalControl.HelpFile + "#html/Welcome.htm";
			ApedApplication.APEDHtmlHelpDisplay(strPath);
		}
		#endregion

		#region OnDeselectScope
		public override void OnDeselectScope()
		{
			base.OnDeselectScope();
		}
		#endregion

		#region OnActivate
		public override void OnActivate(bool bActivate)
		{
			base.OnActivate (bActivate);
		}
		#endregion

		#region OnClick
		public override void OnClick()
		{		
			base.OnClick();
		}
		#endregion

		#region OnSelectResult
		public override void OnSelectResult()
		{
			base.OnSelectResult ();
		}
		#endregion

		#region OnViewChangeScope
		public override void OnViewChangeScope(BaseNode node)
		{
			base.OnViewChangeScope (node);
		}
		#endregion

		#region OnExpand
		/// <summary>
		/// Does nothing while unlicensed. Otherwise it sets mybExpand, so later AddDatabase calls
		/// build nodes at once, and rebuilds every child. An error shows a message and inserts an
		/// ErrorNode under this node.
		/// </summary>
		public override void OnExpand()
		{
			if (!mybSLMCheck)
			{
				base.OnExpand();
				m_Snapin.Cursor = Cursors.WaitCursor;
				mybExpand = true;
				try
				{
					updateChildNodes();
				}
				catch(GatewayException ex)
				{
					MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					ErrorNode myerror = new ErrorNode(m_Snapin);
					myerror.Insert(this);
				}
				catch(Exception ex)
				{
					MessageBox.Show("An error occurred initializing the list of databases: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					ErrorNode myerror = new ErrorNode(m_Snapin);
					myerror.Insert(this);
				}
				finally
				{
					m_Snapin.Cursor = Cursors.Default;
				}
			}
		}
		#endregion

		#region OnInitOcx
		/// <summary>
		/// Only when licensed: records this node as current in ApedGlobal.NodeName, which
		/// OnDataManagerUpdate checks, and fills the control. It returns true only when ShowGeneral
		/// completes.
		/// </summary>
		public override bool OnInitOcx(object objOCX) 
		{
			if (!mybSLMCheck)
			{
				base.OnInitOcx(objOCX);
				m_Snapin.Cursor = Cursors.WaitCursor;
				ApedGlobal.NodeName = myNodeName;
				try
				{
					ShowGeneral("");
					return true;
				}
				catch(Exception ex)
				{
					MessageBox.Show("An error occurred initializing the database information: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				finally
				{
					m_Snapin.Cursor = Cursors.Default;
				}
				return false;
			}
			return false;
		}
		#endregion
		
		#region OnDataManagerUpdate
		/// <summary>
		/// DatabaseUpdate refreshes the pane only while this node is current. ConfigurationUpdate
		/// rebuilds myDatabases from the wrappers' Database objects in the key order of the sorted
		/// list, then redraws the children; with no wrappers it does nothing.
		/// </summary>
		private void OnDataManagerUpdate(object sender, BelneLia.APED.Controls.ApedUpdateType updateType, string database)
		{
			if (updateType == BelneLia.APED.Controls.ApedUpdateType.DatabaseUpdate)
			{
				if (ApedGlobal.NodeName == myNodeName)
				{
					try
					{
						ShowGeneral(database);
					}
					catch(GatewayException ex)
					{
						// A gateway error with an empty message falls back to
						// ApedGlobal.GatewayError, which is shown only when it is non-empty.
						if (ex.Message == "")
						{
							string strErr = ApedGlobal.GatewayError();
							if (strErr != "")
								MessageBox.Show(strErr, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						else
							MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					catch(Exception ex)
					{
						MessageBox.Show(ex.Message, "Aped", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
			else if (updateType == BelneLia.APED.Controls.ApedUpdateType.ConfigurationUpdate)
			{
				if (myApedDatabases.Count > 0)
				{
					myDatabases.Clear();
					foreach (IApedDatabase db in myApedDatabases.Values)
					{
						IDatabase myDatabase = db.Database;
						myDatabases.Add(myDatabase);
					}

					updateChildNodes();
				}
			}
		}
		#endregion

		#region updateChildNodes
		/// <summary>
		/// Each addDatabaseNode also removes any child already showing that alias, so one alias is
		/// shown once, in collection order.
		/// </summary>
		private void updateChildNodes()
		{
			Remove(true);

			foreach (IDatabase database in myDatabases)
			{
				addDatabaseNode(database); 
			}
		}
		#endregion

		#region ShowGeneral
		/// <summary>
		/// Display general database information
		/// </summary>
		/// <param name="db"></param>
		private void ShowGeneral(string db)
		{
			// When no wrappers exist yet, they are built from myDatabases with registry
			// credentials. The control is made read-only and given the wrappers and the db
			// argument only when at least one exists, and it is refreshed in every case.
			ApedDatabasesCtl ctl = (ApedDatabasesCtl)UserControl;
			if (ctl != null)
			{
				if (myApedDatabases.Count == 0)
				{
					if (myDatabases != null)
					{
						foreach (IDatabase database in myDatabases)
						{
							IApedDatabase apedDatabase;
							AddApedDatabase(database, database.UserNameByReg, database.PasswordByReg, out apedDatabase);
							if (apedDatabase != null)
							{
								if (!myApedDatabases.Contains(apedDatabase.Name))
									myApedDatabases.Add(apedDatabase.Name, apedDatabase);
							}
						}
					}
				}

				if (myApedDatabases.Count > 0)
				{
					ctl.IsReadOnly = true;
					ctl.SetApedDatabases(myApedDatabases, db);
				}
				ctl.Refresh();
			}
		}
		#endregion

		#region OnAddNewCompound
		private void OnAddNewCompound(object obj, BaseNode node)
		{
			MessageBox.Show("This command not yet implemented");
		}
		#endregion

		#region OnRefresh
		/// <summary>
		/// OnExpand rebuilds the children before the base refresh; while unlicensed it does
		/// nothing, so only the base refresh runs.
		/// </summary>
		public override void OnRefresh()
		{
			OnExpand();
			base.OnRefresh();
		}

		#endregion

		#region AddDatabase
		/// <summary>
		/// Confirms the application password, then replaces an entry with the same alias at its
		/// position or appends. Example: with [A, B, C], adding a new B removes index 1 and inserts
		/// there, keeping the order. The node is built only after expansion.
		/// </summary>
		public void AddDatabase(IDatabase database)
		{
			database.ConfirmApplicationPwd(ApplicationPassword);
			int i = myDatabases.IndexOf(database.Alias);
			if (i >= 0)
			{
				myDatabases.RemoveAt(i);
			}
			else
			{
				i = myDatabases.Count;
			}
			myDatabases.Insert(i, database);
			if (mybExpand)
			{
				addDatabaseNode(database);
			}
		}

		/// <summary>
		/// Same as the one-argument overload, but the credentials reach a new wrapper when the node
		/// is built. Before expansion they are not kept anywhere.
		/// </summary>
		public void AddDatabase(IDatabase database, string userName, string userPassword)
		{
			database.ConfirmApplicationPwd(ApplicationPassword);
			int i = myDatabases.IndexOf(database.Alias);
			if (i >= 0)
			{
				myDatabases.RemoveAt(i);
			}
			else
			{
				i = myDatabases.Count;
			}
			myDatabases.Insert(i, database);

			if (mybExpand)
			{
				addDatabaseNode(database, userName, userPassword);
			}
		}

		/// <summary>
		/// Makes sure a wrapper exists, creates the DatabaseNode, removes any child already showing
		/// the alias, then inserts the new node. Insert exceptions are ignored, and the node is
		/// still stored by alias when the alias is new.
		/// </summary>
		private void addDatabaseNode(IDatabase database)
		{
			IApedDatabase apedDatabase;
			AddApedDatabase(database, out apedDatabase);

			if (apedDatabase != null)
			{
				DatabaseNode node = new DatabaseNode(m_Snapin, this, database, myApedDatabases, myDataManager);

				foreach (BaseNode currentnode in this.Children)
				{
					if (currentnode.DisplayName == database.Alias)
					{
						currentnode.Remove(false);
					}
				}

				try
				{
					node.Insert(this);
				}
				catch
				{ }

				if (!myDatabaseNodeCollection.ContainsKey(database.Alias))
				{
					myDatabaseNodeCollection.Add(database.Alias, node);
				}
			}
		}

		/// <summary>
		/// Same as above, except that a new wrapper gets the given credentials instead of the
		/// registry ones.
		/// </summary>
		private void addDatabaseNode(IDatabase database, string userName, string userPassword)
		{
			IApedDatabase apedDatabase;
			AddApedDatabase(database, userName, userPassword, out apedDatabase);

			if (apedDatabase != null)
			{
				DatabaseNode node = new DatabaseNode(m_Snapin, this, database, myApedDatabases, myDataManager);

				foreach (BaseNode currentnode in this.Children)
				{
					if (currentnode.DisplayName == database.Alias)
					{
						currentnode.Remove(false);
					}
				}

				try
				{
					node.Insert(this);
				}
				catch
				{ }
				if (!myDatabaseNodeCollection.ContainsKey(database.Alias))
				{
					myDatabaseNodeCollection.Add(database.Alias, node);
				}
			}
		}
		#endregion

		#region AddApedDatabase
		/// <summary>
		/// Returns the wrapper for the alias, creating and storing one with registry credentials
		/// when absent; an existing wrapper keeps its own credentials. bView follows
		/// DataManagerAccess on every call, so it is refreshed for existing wrappers too.
		/// </summary>
		private void AddApedDatabase(IDatabase database, out IApedDatabase apedDatabase1)
		{
			apedDatabase1 = null;
			string name = database.Alias;
			if (!myApedDatabases.Contains(name))
			{
				IApedDatabase apedDatabase = new ApedDatabase();
				apedDatabase.Name = name;
				apedDatabase.Database = database;
				apedDatabase.UserName = database.UserNameByReg;
				apedDatabase.Password = database.PasswordByReg;
				myApedDatabases.Add(name, apedDatabase);
				apedDatabase1 = apedDatabase;
			}
			else
			{
				apedDatabase1 = (IApedDatabase)myApedDatabases[name];
			}

			if (database.DataManagerAccess)
			{
				apedDatabase1.bView = true;
				return;
			}
			else
			{
				apedDatabase1.bView = false; 
			}
		}

		/// <summary>
		/// Variant with explicit credentials for a new wrapper. When its data source contains np:,
		/// pipe and tsql and the global bLocalDBSQL is off, the wrapper's bLocalDBSQL is set false;
		/// otherwise it keeps its default.
		/// </summary>
		private void AddApedDatabase(IDatabase database, string userName, string userPassword, out IApedDatabase apedDatabase1)
		{
			apedDatabase1 = null;
			string name = database.Alias;
			if (!myApedDatabases.Contains(name))
			{
				IApedDatabase apedDatabase = new ApedDatabase();
				apedDatabase.Name = name;
				apedDatabase.Database = database;
				apedDatabase.UserName = userName;
				apedDatabase.Password = userPassword;
				if (database.DataSource.Contains("np:") && database.DataSource.Contains("pipe") && database.DataSource.Contains("tsql") && !GlobalControl.bLocalDBSQL)
				{
					apedDatabase.bLocalDBSQL = false;
				}
				myApedDatabases.Add(name, apedDatabase);
				apedDatabase1 = apedDatabase;
			}
			else
			{
				apedDatabase1 = (IApedDatabase)myApedDatabases[name];
			}

			if (database.DataManagerAccess)
			{
				apedDatabase1.bView = true;
				return;
			}
			else
			{
				apedDatabase1.bView = false; 
			}
		}
		#endregion

		#region CreateNewDatabase
		/// <summary>
		/// Creates a new target from RegisteredDatabaseForm, using only its first alias and first
		/// catalog and the license string from a fresh SqlServerDatabase. Other database types get
		/// a message. targetDatabase stays null on cancel, on another type or on an error.
		/// </summary>
		private void CreateSynchronizationTarget(out IDatabase targetDatabase)
		{
			targetDatabase = null;
			RegisteredDatabaseForm form = new RegisteredDatabaseForm();

			if (form.ShowDialog() == DialogResult.OK)
			{
				string userNameString = null;
				string userPasswordString = null;

				if (form.Username != "")
				{
					userNameString = form.Username;
					userPasswordString = form.Password;
				}

				try
				{
					if ((int)form.DatabaseType == (int)DatabaseProviderType.SQLServer)
					{
						SqlServerDatabase database = new SqlServerDatabase();
						string licenseKey = ((IDatabase)database).GetLicMgrString();
						string addfiles = "";
						string creatorPwd = "CREATORPWD";
						database.CreateNew(form.DatabaseAlias[0].ToString(), form.ServerName, userNameString, userPasswordString, form.InitialCatalog[0].ToString(), licenseKey, addfiles, creatorPwd);
						targetDatabase = database;
					}
					else
					{
						MessageBox.Show("This function is not supported for Oracle databases", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				catch(GatewayException ex)
				{
					MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				catch(Exception ex)
				{
					MessageBox.Show("An error occurred creating the database: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}
		#endregion

		#region Synchronization Checks
		/// <summary>
		/// Only a pair of SqlServerDatabase objects passes. A null on either side fails the type
		/// test too, so it gets this message rather than the null message in SyncChecks.
		/// </summary>
		private bool CheckDatabaseTypes(IDatabase sourceDatabase, IDatabase targetDatabase)
		{
			if ((targetDatabase is SqlServerDatabase && sourceDatabase is SqlServerDatabase))
			{
				return true;
			}
			else
			{
				MessageBox.Show("Both the source and target database must be the same type, either SQL or Oracle.  Please change your database selections.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

		}
		/// <summary>
		/// Checks run in order: source, target, sameness. Sameness compares references, so two
		/// different objects for one database pass.
		/// </summary>
		private bool SyncChecks(IDatabase sourceDatabase, IDatabase targetDatabase)
		{
			if (sourceDatabase == null)
			{
				MessageBox.Show("The source database is not defined.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			else if (targetDatabase == null)
			{
				MessageBox.Show("The target database is not defined.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			else if (targetDatabase == sourceDatabase)
			{
				MessageBox.Show("The target database and source database are the same.  Please change your database selections.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			else
			{
				return true;
			}
		}
		#endregion

		#region SynchronizeFully
		private void SynchronizeFully(IDatabase sourceDatabase, IDatabase targetDatabase, IDatabaseSynchronizationSource source, IDatabaseSynchronizationTarget target)
		//Full synchronization
		{
			// With matching identities, the user may keep the target contents: No means no flush,
			// Yes flushes and Cancel stops.
			if (target.DatabaseIdentity == source.DatabaseIdentity)
			{	
				string warning;
				warning = "Do you want to flush the contents of the target database before synchronizing?  If you flush "
					+ "the target database, you will not be able to restore the existing data in " + targetDatabase.Alias + ".";
				DialogResult answer = MessageBox.Show(warning, "APED", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (answer == DialogResult.No)
				{
					// Every path needs a second Yes from ConfirmSynchro; No or Cancel there stops
					// without a message.
					if (ConfirmSynchro() == true)
					{
						this.m_Snapin.Cursor = Cursors.WaitCursor;
						try
						{
							// The second argument is false here and true on the flush paths. After
							// success AddDatabase re-adds the target, replacing its entry and,
							// once expanded, its node; the partial and create paths do not do
							// this.
							target.SynchronizeTo(source, false);
							this.AddDatabase(targetDatabase);
						}
						finally
						{
							this.m_Snapin.Cursor = Cursors.Default;
						}

						MessageBox.Show("The databases were successfully synchronized.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Information);

					}
				}
				else if (answer == DialogResult.Yes)
				{
					if (ConfirmSynchro() == true)
					{
						this.m_Snapin.Cursor = Cursors.WaitCursor;
						try
						{
							target.SynchronizeTo(source, true);
							this.AddDatabase(targetDatabase);
						}
						finally
						{
							this.m_Snapin.Cursor = Cursors.Default;
						}

						MessageBox.Show("The databases were successfully synchronized.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
			}
			else
			{
				string warning;
				warning = "The database identities are different.  In order to synchronize " + sourceDatabase.Alias + " to " + targetDatabase.Alias + ", the existing data in the target database must be flushed of data."
					+ "  By doing this, you will not be able to restore the existing data in the target database.  Do you wish to continue?";
				// Only Yes goes on to the flush; No and Cancel stop here.
				if (MessageBox.Show(warning, "APED", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes)
				{
					return;
				}
				else
				{
					if (ConfirmSynchro() == true)
					{
						this.m_Snapin.Cursor = Cursors.WaitCursor;
						try
						{
							target.SynchronizeTo(source, true);
							this.AddDatabase(targetDatabase);
						}
						finally
						{
							this.m_Snapin.Cursor = Cursors.Default;
						}

						MessageBox.Show("The databases were successfully synchronized.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Information);

					}
				}
			}

		}
		#endregion

		#region SynchronizeChanges
		/// <summary>
		/// Refuses partial copying until a full synchronization has stamped the target. The finally
		/// resets the cursor even when ApplyChangesTo throws.
		/// </summary>
		private void SynchronizeChanges(IDatabase sourceDatabase, IDatabase targetDatabase, IDatabaseSynchronizationSource source, IDatabaseSynchronizationTarget target)
		//Partial synchronization
		{
			try
			{
				// Ticks of zero is DateTime.MinValue, the value of a target that has never been
				// synchronized.
				if (target.UtcTimeOfLastSyncronization.Ticks == 0)
				{
					MessageBox.Show("You can not copy the database changes until a full synchronization has occured.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				else
				{
					if (ConfirmSynchro() == true)
					{
						this.m_Snapin.Cursor = Cursors.WaitCursor;
						source.ApplyChangesTo(target);
						this.m_Snapin.Cursor = Cursors.Default;
						MessageBox.Show("The databases were successfully synchronized.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
			}
			finally
			{
				this.m_Snapin.Cursor = Cursors.Default;
			}
			
		}
		#endregion

		#region SynchronizeNewDatabase
		/// <summary>
		/// Calls SynchronizeTo with true and does not add the target to the collection; the finally
		/// resets the cursor if it throws.
		/// </summary>
		private void SynchronizeNewDatabase(IDatabase sourceDatabase, IDatabase targetDatabase, IDatabaseSynchronizationSource source, IDatabaseSynchronizationTarget target)
		//Create and synchronize
		{
			try
			{
				if (ConfirmSynchro() == true)
				{
					this.m_Snapin.Cursor = Cursors.WaitCursor;
					target.SynchronizeTo(source, true);
					this.m_Snapin.Cursor = Cursors.Default;
					MessageBox.Show("The databases were successfully synchronized.", "APED", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			finally
			{
				this.m_Snapin.Cursor = Cursors.Default;
			}
			
		}
		#endregion

		#region ConfirmSynchro
		/// <summary>
		/// Only Yes returns true; Cancel counts the same as No.
		/// </summary>
		private bool ConfirmSynchro()
		{
			DialogResult returnvalue;

			returnvalue = MessageBox.Show("Synchronizing this database may take several minutes.  Do you wish to continue?", "APED", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (returnvalue == DialogResult.Yes)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion

		#region DoesDatabaseNameExist
		/// <summary>
		/// Case-insensitive through ToUpperInvariant and true on the first match. Example: "mydb"
		/// in the list against the alias "MYDB" gives true. An empty list gives false.
		/// </summary>
		private bool DoesDatabaseNameExist(ArrayList dbNames)
		{
            foreach (string dbName in dbNames)
			{
                foreach (IDatabase database in myDatabases)
                {
                    string database_name = database.Alias;
                    if (dbName.ToUpperInvariant() == database_name.ToUpperInvariant())
                    {
                        return true;
                    }
                }
			}
			return false;
		}
		#endregion 

		#region private methods

		#region GetFilePath
		/// <summary>
		/// Returns the chosen path, or an empty string on cancel, which
		/// InitializeDatabasesFromAnyConfig treats as nothing to do.
		/// </summary>
		private string GetFilePathForImport()
		{
			openFileDialog1 = new OpenFileDialog();
			openFileDialog1.DefaultExt = "aem";
			openFileDialog1.Filter = "APED Config Files (*.aem)|*.aem";
			openFileDialog1.InitialDirectory = "C:\\";
			DialogResult formResult = openFileDialog1.ShowDialog();
			if (formResult == DialogResult.OK)
			{
				return openFileDialog1.FileName;
			}
			return "";		
		}
		#endregion

		#region DatabaseNameExists
		/// <summary>
		/// Compares child display names exactly, case included, unlike DoesDatabaseNameExist.
		/// </summary>
		private bool DatabaseNameExists(string checkAlias)
		{
			foreach (BaseNode child in m_ChildNodes)
			{
				if (child.DisplayName == checkAlias)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#endregion

		#region RemoveDatabaseFromSelection
		/// <summary>
		/// RemoveDatabase from APED's private list, but do not delete
		/// it from the server, simply remove it from node to refresh the display.
		/// </summary>
		/// <param name="db"></param>
		/// <returns></returns>
		internal bool RemoveDatabaseFromSelection(IDatabase db)
		{
			// Returns false and changes nothing when no collection is loaded or the alias is not
			// in it; otherwise it drops both the collection entry and the wrapper.
			if (myDatabases != null && myDatabases.Contains(db.Alias))
			{
				myDatabases.Remove(db);
				if (myApedDatabases.ContainsKey(db.Alias))
					myApedDatabases.Remove(db.Alias);
				return true;
			}
			return false;
		}
		#endregion

		#region RestoreDatabaseFromSelection
		/// <summary>
		/// RestoreDatabase to APED's private list and add it to node to
		/// refresh the display.
		/// </summary>
		/// <param name="db"></param>
		internal void RestoreDatabaseFromSelection(IDatabase db)
		{
			// AddDatabase appends the database unless an entry with the same alias is still
			// present, in which case it takes that entry's position.
			AddDatabase(db);
		}
		#endregion

		#region InitializeDatabasesFromDefaultConfig
		/// <summary>
		/// Unless localDBOwner is set, a configuration file is created first. A new collection
		/// replaces the old one, and its added, changed and removed events all call
		/// DatabaseCollectionChange. If loading throws it returns false and leaves the empty new
		/// collection in place, not null.
		/// </summary>
		private bool InitializeDatabasesFromDefaultConfig()
		{
			if (!GlobalControl.localDBOwner)
			{
				CConfigFileInstaller configInstaller = new CConfigFileInstaller();
				configInstaller.CreateConfigurationFile();
			}

			myDatabases = new DatabaseCollection();
			myDatabases.DatabaseAdded += new DatabaseCollectionEventHandlerDelegate(DatabaseCollectionChange);
			myDatabases.DatabaseChanged += new DatabaseCollectionEventHandlerDelegate(DatabaseCollectionChange);
			myDatabases.DatabaseRemoved += new DatabaseCollectionEventHandlerDelegate(DatabaseCollectionChange);
			try
			{
				myDatabases.InitializeFromConfigurationFile(null, ApplicationPassword);
                return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		#endregion

		#region InitializeDatabasesFromAnyConfig
		/// <summary>
		/// Merges a chosen configuration file into the current collection. Only aliases not yet
		/// present are added, existing ones are left as they are, and children are redrawn only
		/// when something was added. Returns false only on a cancelled dialog; errors while reading
		/// propagate to the caller.
		/// </summary>
		private bool InitializeDatabasesFromAnyConfig()
		{
			string strSelectedfile = GetFilePathForImport();
			if (strSelectedfile == "")
				return false;
			
			bool bUpdate = false;
			IDatabaseCollection tmpCollection = new DatabaseCollection();
			System.IO.Stream stream = new System.IO.FileStream(strSelectedfile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			using (stream)
			{
				tmpCollection.InitializeFromConfigurationFile(stream, ApplicationPassword);
			}
			
			foreach (IDatabase db in tmpCollection)
			{
				if (!myDatabases.Contains(db.Alias))
				{
					myDatabases.Add(db);
					bUpdate = true;
				}
			}

			if (bUpdate)
				updateChildNodes();

			return true;
		}
		#endregion

		/// <summary>
		/// Handles all three collection events the same way: the changed database is ignored and
		/// the whole collection is exported with a null stream, the same null the default-file load
		/// reads with.
		/// </summary>
		private void DatabaseCollectionChange(IDatabase database)
		{
			myDatabases.ExportConfigurationFile(null);
		}

		#region LaunchManageDatabaseWizard
		/// <summary>
		/// The wizard's Finish handler creates the database and stores the wizard object in
		/// myDatabasesWizard, which is reset first so that a wizard closed without Finish leaves
		/// nothing to process. After the dialog, unless ApedGlobal.bAbort is set, property and unit
		/// data may be built and the data version synced. The database is then registered and its
		/// wrapper stored.
		/// </summary>
		internal void LaunchManageDatabaseWizard()
		{
			ApedGlobal.bAbort = false;
			myDatabasesWizard = null;
			ApedDatabasesWizardForm form = new ApedDatabasesWizardForm(myApedDatabases);
			form.FinishClicked += new ApedClickEventHandler(OnFinishClicked);
			DialogResult formResult = form.ShowDialog();

			if (!ApedGlobal.bAbort)
			{
				if (myDatabasesWizard != null && myDatabasesWizard.ApedDatabase != null)
				{
					IApedDatabase apedDatabase = myDatabasesWizard.ApedDatabase;
						
					if (!apedDatabase.bProperty)
					{
						// The log file's folder is created when missing, before the log path is
						// passed to CreatePropertiesAndUnits.
						string strLogPath = form.LogFileName;
						if (!String.IsNullOrEmpty(strLogPath))
						{
							FileInfo cInfo = new FileInfo(strLogPath);
							string filename = cInfo.FullName;
							string fileDirectory = cInfo.DirectoryName;
							if (!Directory.Exists(fileDirectory))
							{
								Directory.CreateDirectory(fileDirectory);
							}
							ApedUtils.CreatePropertiesAndUnits(apedDatabase, form.LogFileName);
						}
					}
			
					IDatabase database = myDatabasesWizard.Database;
					if (database != null)
					{
						// When the wrapper's data version text differs from the database's, the
						// database is updated to the wrapper's value.
						if (apedDatabase.DataVersion.CompareTo(database.DataVersion) != 0)
						{
							database.UpdateDatabaseVersion(apedDatabase.DataVersion);
							myDatabasesWizard.Database = database;
						}
						AddDatabase(myDatabasesWizard.Database, apedDatabase.UserName, apedDatabase.Password);
						apedDatabase.bSetup = false;
						if (form.bCompoundsChanged)
						{
							apedDatabase.bNewCompounds = true;
						}

						// The lookup uses the database alias but the store uses the wrapper Name;
						// these match because OnFinishClicked created the database under the
						// wrapper Name.
						if (myApedDatabases.ContainsKey(myDatabasesWizard.Database.Alias))
						{
							myApedDatabases[apedDatabase.Name] = apedDatabase;
						}
						else
						{
							myApedDatabases.Add(apedDatabase.Name, apedDatabase);
						}
					}
				}
			}
		}
		#endregion

		#region OnFinishClicked
		/// <summary>
		/// Runs from the wizard's Finish event. Outside local database server mode it refuses when
		/// sharedFilePath, a backslash, the alias and .mdf name an existing file; alias MYDB gives
		/// sharedFilePath\MYDB.mdf. Otherwise it creates the database and, on success, stamps the
		/// wizard's data version on it and hands it back.
		/// </summary>
		private void OnFinishClicked(object sender, object changedPropertyList)
		{
			myDatabasesWizard = (IApedDatabaseObject)sender;
			IApedDatabase apedDatabase = myDatabasesWizard.ApedDatabase;
			IDatabase database = null;
			string databaseAlias = apedDatabase.Name;
			string databaseName = databaseAlias;
			string userName = apedDatabase.UserName;
			string userPassword = apedDatabase.Password;
			string databaseType = apedDatabase.ServerType;
			string serverNameStr = apedDatabase.ServerName;
			string creatorPassword = apedDatabase.CreatorPwd;
			string userdataVersion = apedDatabase.DataVersion;

			if (!GlobalControl.localDBServer)
			{
				string filename;
				filename = GlobalControl.sharedFilePath + "\\" + databaseAlias + ".mdf";
				if (File.Exists(filename))
				{
					filename = "Failed to create the new database: Cannot create file '" + filename + "' because it already exists.";
					MessageBox.Show(filename, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}

			CreateNewDatabase(databaseType, serverNameStr, databaseAlias, userName, userPassword, creatorPassword, out database);

			if (database != null)
			{
				database.UpdateDatabaseVersion(userdataVersion);
				myDatabasesWizard.Database = database;
			}
		}
		#endregion

		#region LaunchDownloadDatabaseWizard
		/// <summary>
		/// Same pattern as the create wizard, with OnOKClicked creating the database. The form also
		/// gets the local SQL Server instance names when they can be read. After the dialog, unless
		/// aborted, the created database is registered and its wrapper stored.
		/// </summary>
		internal void LaunchDownloadDatabaseWizard()
		{
			ApedGlobal.bAbort = false;
			myDownloadDatabase = null;
			ApedDownloadDatabaseForm form = new ApedDownloadDatabaseForm(myApedDatabases);
			form.OKClicked += new ApedClickEventHandler(OnOKClicked);

			string databaseType = "SQL Server";
			ICollection localServerNames;
			GetLocalServerNames(databaseType, out localServerNames);
			if (localServerNames != null)
			{
				form.LocalServerNames = localServerNames;
			}
			DialogResult formResult = form.ShowDialog();
			if (!ApedGlobal.bAbort)
			{
				IApedDatabase apedDatabase = myDownloadDatabase.ApedDatabase;
				if (apedDatabase != null)
				{
					AddDatabase(myDownloadDatabase.Database);
					apedDatabase.bSetup = false;

					if (myApedDatabases.ContainsKey(apedDatabase.Name))
					{
						myApedDatabases[apedDatabase.Name] = apedDatabase;
					}
					else
					{
						myApedDatabases.Add(apedDatabase.Name, apedDatabase);
					}
				}
			}
		}
		
		/// <summary>
		/// Unlike OnFinishClicked, there is no existing-file check and no data-version stamp.
		/// </summary>
		private void OnOKClicked(object sender, object changedPropertyList)
		{
			myDownloadDatabase = (IApedDatabaseObject)sender;
			IApedDatabase apedDatabase = myDownloadDatabase.ApedDatabase;
			IDatabase database = null;
			string databaseAlias = apedDatabase.Name;
			string databaseName = databaseAlias;
			string userName = apedDatabase.UserName;
			string userPassword = apedDatabase.Password;
			string databaseType = apedDatabase.ServerType;
			string serverNameStr = apedDatabase.ServerName;
			string creatorPassword = apedDatabase.CreatorPwd;

			CreateNewDatabase(databaseType, serverNameStr, databaseAlias, userName, userPassword, creatorPassword, out database);

			if (database != null)
			{
				myDownloadDatabase.Database = database;
			}
		}
		#endregion

		#region LaunchBackupDatabaseWizard
		/// <summary>
		/// The backup form does its own work; nothing is read back after it closes.
		/// </summary>
		internal void LaunchBackupDatabaseWizard()
		{
			ApedGlobal.bAbort = false;
			myBackupDatabaseWizard = null;
			ApedBackupDatabaseForm form = new ApedBackupDatabaseForm();
			DialogResult formResult = form.ShowDialog();
		}
		#endregion

		#region LaunchRestoreDatabaseWizard
		/// <summary>
		/// OnFinishRestoreClicked creates the target while the form is open. After it closes,
		/// unless aborted, this method checks the server link and connects to the restored
		/// database. With SMO on a non-local server it grants db_datareader. It then decides by
		/// schema version and backup file name whether to register the database or drop it again.
		/// </summary>
		internal void LaunchRestoreDatabaseWizard()
		{
			ApedGlobal.bAbort = false;

			string sqlResult = string.Empty;
			string strErrMessage = string.Empty;
			string restoreFileName = string.Empty;
			myRestoreDatabaseWizard = null;
			ApedRestoreDatabaseForm form = new ApedRestoreDatabaseForm(myApedDatabases);
			form.FinishClicked += new ApedClickEventHandler(OnFinishRestoreClicked);
			DialogResult formResult = form.ShowDialog();
			if (!ApedGlobal.bAbort)
			{
				IApedDatabase apedDatabase = form.ApedDatabase;
				restoreFileName = form.RestoreFileName;
				if (apedDatabase != null)
				{
					#region Check whether database exists
					bool bExist = false;

					// With SMO, a server name containing pipe, tsql and query is linked without
					// credentials and any other name with the wrapper's. Without SMO, ValidateUser
					// links only for the SQL Server type.
					if (GlobalControl.bSMO)
					{
						if (apedDatabase.ServerName.Contains("pipe") && apedDatabase.ServerName.Contains("tsql") && apedDatabase.ServerName.Contains("query"))
						{
							bExist = APEDSMOGlobal.LinkingToSQLServer(apedDatabase.ServerName, "", "");
						}
						else
						{
							bExist = APEDSMOGlobal.LinkingToSQLServer(apedDatabase.ServerName, apedDatabase.UserName, apedDatabase.Password);
						}
					}
					else
					{
						bExist = ValidateUser(apedDatabase.ServerType, apedDatabase.ServerName, apedDatabase.UserName, apedDatabase.Password);
					}

					if (!bExist)
					{
						string strError = "Linking to the server, " + apedDatabase.ServerName + ", failed.";
						MessageBox.Show(strError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					#endregion

                    SqlServerDatabase myDatabase = new SqlServerDatabase();
					try
					{
						// Connect uses the wrapper name as both alias and catalog; a false result
						// skips the rest without a message.
						if (myDatabase.Connect(apedDatabase.Name, apedDatabase.ServerName, apedDatabase.UserName, apedDatabase.Password, apedDatabase.Name))
						{
							IDatabase database = myDatabase;
							if (GlobalControl.bSMO && !ApedApplication.IsLocalDB(apedDatabase.ServerName))
							{
								sqlResult = APEDSMOGlobal.AddUsertoDatabase(apedDatabase.ServerName, apedDatabase.UserName, apedDatabase.Password, apedDatabase.Name, "db_datareader");
							}

							string dataVersion = database.DataVersion;
							int databaseVersion = database.DatabaseVersion; //Operating System Version
							int version = database.Version; //Schema Version

							// Under FIPS mode a schema below 34 is refused after the restore. The
							// message follows the same three cases as registration, and the
							// restored database is dropped again.
							if (GlobalControl.bFIPS && version < FipsSchemaVersion)
							{
								//Don't create the databases if they were created with non-FIPS libraries
								//Get the appropriate databases to match the selected...
								string matchDB = ApedApplication.APDBUpgrade(database.Alias);
								if (!String.IsNullOrEmpty(matchDB))
								{
									string dbAlias = database.Alias;
									if (matchDB.Contains("APLDB"))
									{
										strErrMessage = "The database backup file for " + database.Alias.ToString() + " was created with non-FIPS validated cryptographic algorithms. It can be restored but cannot be registered when FIPS-compliant is enabled. Please use the version of APLDB that is FIPS-compliant. See the online help topic: \"Maintaining Access to Retired Databanks\".";
									}
									else
									{
										strErrMessage = "The database backup file for " + database.Alias.ToString() + " was created with non-FIPS validated cryptographic algorithms. It can be restored but cannot be registered when FIPS-compliant is enabled. Please use " + matchDB + " from the current release instead.";
									}
								}
								else
								{
									strErrMessage = "The database backup file for " + database.Alias.ToString() + " was created with non-FIPS validated cryptographic algorithms. It can be restored but cannot be registered when FIPS-compliant is enabled. You can either disable FIPS-compliant or re-create the database. Please see Database Manager Help for FIPS-compliant and how to create user database.";
								}
								MessageBox.Show(strErrMessage, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								DeleteRestoredDatabase(database);
							}
							else
							{
								// Only a backup file name containing APLDB brings in the
								// version-to-name rules; any other file is registered as restored.
								// Example without FIPS: a version-32 backup restored as APLDB84 is
								// registered, while under any other name it is dropped with the
								// V8.4 message.
								string fileNameExt = Path.GetFileName(restoreFileName);
								if (fileNameExt.Contains("APLDB"))
								{
									// With FIPS on, schema 34 is accepted as APLDB or APLDB88 and
									// 38 as APLDB or APLDB120. Any other version reaching these
									// checks, with or without FIPS, gets no message and stays
									// restored but unregistered.
									if (GlobalControl.bFIPS)
                                    {
                                        if (version == V88SchemaVersion && (apedDatabase.Name.CompareTo("APLDB") == 0 || apedDatabase.Name.CompareTo("APLDB88") == 0))
                                        {
                                            AddDatabase(database, apedDatabase.UserName, apedDatabase.Password);
                                        }
                                        else if (version == V12SchemaVersion && (apedDatabase.Name.CompareTo("APLDB") == 0 || apedDatabase.Name.CompareTo("APLDB120") == 0))
                                        {
                                            AddDatabase(database, apedDatabase.UserName, apedDatabase.Password);
                                        }
                                        else
                                        {
                                            strErrMessage = string.Empty;
                                            if (version == V88SchemaVersion)
                                            {
                                                strErrMessage = "The database backup file APLDB from V8.8 can be restored but cannot be registered as " + apedDatabase.Name + ". It must be restored to a new database as APLDB or APLDB88. Please see the online help topic: \"Maintaining Access to Retired Databanks\".";
                                            }
                                            if (version == V12SchemaVersion)
                                            {
                                                strErrMessage = "The database backup file APLDB from V12 can be restored but cannot be registered as " + apedDatabase.Name + ". It must be restored to a new database as APLDB or APLDB120. Please see the online help topic: \"Maintaining Access to Retired Databanks\".";
                                            }
                                            if (!String.IsNullOrEmpty(strErrMessage))
                                            {
                                                MessageBox.Show(strErrMessage, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                DeleteRestoredDatabase(database);
                                            }
                                        }
									}
									else if (version == V72SchemaVersion)
									{
										if (apedDatabase.Name.CompareTo("APLDB") == 0)
										{
											AddDatabase(database, apedDatabase.UserName, apedDatabase.Password);
										}
										else
										{
											strErrMessage = "The database backup file APLDB from V7.2 can be restored but cannot be registered as " + apedDatabase.Name + ". It must be restored to a new database as APLDB. Please see the online help topic: \"Maintaining Access to Retired Databanks\".";
											MessageBox.Show(strErrMessage, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
											DeleteRestoredDatabase(database);
										}
									}
									else if (version == V84SchemaVersion)
									{
										if (apedDatabase.Name.CompareTo("APLDB") == 0 || apedDatabase.Name.CompareTo("APLDB84") == 0)
										{
											AddDatabase(database, apedDatabase.UserName, apedDatabase.Password);
										}
										else
										{
											strErrMessage = "The database backup file APLDB from V8.4 can be restored but cannot be registered as " + apedDatabase.Name + ". It must be restored to a new database as APLDB or APLDB84. Please see the online help topic: \"Maintaining Access to Retired Databanks\".";
											MessageBox.Show(strErrMessage, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
											DeleteRestoredDatabase(database);
										}
                                    }
                                    else if (version == V88SchemaVersion)
                                    {
                                        if (apedDatabase.Name.CompareTo("APLDB") == 0 || apedDatabase.Name.CompareTo("APLDB88") == 0)
                                        {
                                            AddDatabase(database, apedDatabase.UserName, apedDatabase.Password);
                                        }
                                        else
                                        {
                                            strErrMessage = "The database backup file APLDB from V8.8 can be restored but cannot be registered as " + apedDatabase.Name + ". It must be restored to a new database as APLDB or APLDB88. Please see the online help topic: \"Maintaining Access to Retired Databanks\".";
                                            MessageBox.Show(strErrMessage, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            DeleteRestoredDatabase(database);
                                        }
                                    }
                                    else if (version == V12SchemaVersion)
                                    {
                                        if (apedDatabase.Name.CompareTo("APLDB") == 0 || apedDatabase.Name.CompareTo("APLDB120") == 0)
                                        {
                                            AddDatabase(database, apedDatabase.UserName, apedDatabase.Password);
                                        }
                                        else
                                        {
                                            strErrMessage = "The database backup file APLDB from V12 can be restored but cannot be registered as " + apedDatabase.Name + ". It must be restored to a new database as APLDB or APLDB120. Please see the online help topic: \"Maintaining Access to Retired Databanks\".";
                                            MessageBox.Show(strErrMessage, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            DeleteRestoredDatabase(database);
                                        }
                                    }
								}
								else
								{
									AddDatabase(database, apedDatabase.UserName, apedDatabase.Password);
								}
							}
						}
					}
					catch(GatewayException ex)
					{
						// With Windows authentication (empty user) a gateway error gets a
						// permission message; SQL logins see the raw text. Other exception types
						// are not caught in this method.
						if (String.IsNullOrEmpty(apedDatabase.UserName))
						{
							sqlResult = "Failed to restore the database with the server " + apedDatabase.ServerName + ". You do not have the permission using Windows authentication.";
							MessageBox.Show(sqlResult, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						else
						{
							MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
				}
			}
		}

		/// <summary>
		/// The cast to SqlServerDatabase means any other type lands in the catch and gets the
		/// permission message.
		/// </summary>
		public void DeleteRestoredDatabase(IDatabase database)
		{
			try
			{
				((SqlServerDatabase)database).Delete();
			}
			catch (System.Exception)
			{
				string error = "Error occurred while trying to delete Database " + database.Alias + " permanently from this server. Make sure you have permission to drop databases from this server.";
				MessageBox.Show(error, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Same existing-file check and creation as OnFinishClicked, with the restore wording and
		/// without the data-version stamp.
		/// </summary>
		private void OnFinishRestoreClicked(object sender, object changedPropertyList)
		{
			myRestoreDatabaseWizard = (IApedDatabaseObject)sender;
			IApedDatabase apedDatabase = myRestoreDatabaseWizard.ApedDatabase;
			IDatabase database = null;
			string databaseAlias = apedDatabase.Name;
			string databaseName = databaseAlias;
			string userName = apedDatabase.UserName;
			string userPassword = apedDatabase.Password;
			string databaseType = apedDatabase.ServerType;
			string serverNameStr = apedDatabase.ServerName;
			string creatorPassword = apedDatabase.CreatorPwd;

			if (!GlobalControl.localDBServer)
			{
				string filename;
				filename = GlobalControl.sharedFilePath + "\\" + databaseAlias + ".mdf";
				if (File.Exists(filename))
				{
					filename = "Failed to restore the database: Cannot create file '" + filename + "' because it already exists.";
					MessageBox.Show(filename, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}

			CreateNewDatabase(databaseType, serverNameStr, databaseAlias, userName, userPassword, creatorPassword, out database);
			if (database != null)
			{
				myRestoreDatabaseWizard.Database = database;
			}
		}
		#endregion

		#region Utilities
		/// <summary>
		/// Lists the SQL Server instances installed on (local) through SQL-DMO. The result stays
		/// null when DMO throws, and is an empty list when no instance is found.
		/// </summary>
		public void GetLocalServerNames(string databaseType, out ICollection localServerNames)
		{
			localServerNames = null;
			try
			{
				SQLServer2Class dmosqlserver = new SQLServer2Class();
				NameList servers = dmosqlserver.ListInstalledInstances("(local)");
				ArrayList localServerNames1 = new ArrayList();
				if (servers != null && servers.Count > 0)
				{
					for (int i = 0; i < servers.Count; i++)
					{
						localServerNames1.Add(servers.Item(i).ToString());
					}
				}
				localServerNames = localServerNames1;
			}
			catch (System.Exception)
			{
			}
		}

		public void GetUserPassword(IDatabase database, out string userPassword)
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

		/// <summary>
		/// The type check is case-insensitive, so "sql server" in any case links to the server;
		/// every other type returns false.
		/// </summary>
		public bool ValidateUser(string databaseType, string serverName, string userName, string userPassword)
		{
			bool bStatus = false;
			if (databaseType.ToUpperInvariant().CompareTo("SQL SERVER") == 0)
			{
				bStatus = ApedApplication.LinkingToSQLServer(serverName, userName, userPassword);
			}
			return bStatus;										
		}

		public bool SetDatabaseSecurityOptions(IDatabase database, object afwSecurityOptions)
		{
			return false;
		}
		#endregion

		#region CreateNewDatabase
		/// <summary>
		/// Creates a SQL Server database with the name as both alias and catalog. A license string
		/// is fetched only when a creator password is given; otherwise an empty one is passed.
		/// Errors are shown rather than thrown, and database stays null, which every caller here
		/// tests.
		/// </summary>
		public void CreateNewDatabase(string databaseType, string serverName, string databaseName, string userName,
			string userPassword, string creator_Pwd, out IDatabase database)
		{
			database = null;
			try
			{
				if (databaseType.CompareTo("SQL Server") == 0)
				{
					SqlServerDatabase newDatabase1 = new SqlServerDatabase();
					string licenseKey = "";
					if (creator_Pwd != null && creator_Pwd != "")
					{
						licenseKey = ((IDatabase)newDatabase1).GetLicMgrString();
					}
					string addfiles = "";
					newDatabase1.CreateNew(databaseName, serverName, userName, userPassword, databaseName, licenseKey, addfiles, creator_Pwd);
					database = newDatabase1;
				}
				else
				{
					MessageBox.Show("This function is not supported for Oracle databases", "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch(GatewayException ex)
			{
				string myDatabaseAlias = databaseName + ".mdf";
				string strCreateRestore = "because it already exists";
				// An already-exists error naming the .mdf file is shortened. Otherwise Windows
				// authentication (empty user) gets a permission hint, and a SQL login sees the raw
				// message.
				if (ex.Message.Contains(myDatabaseAlias) && ex.Message.Contains(strCreateRestore))
				{
					int iPos = ex.Message.IndexOf(strCreateRestore);
					// Keeps the exception text up to and including the "because it already exists"
					// phrase plus one more character, so trailing server detail is dropped from
					// the message. For example, if the phrase starts at index 40, the substring
					// length is 40 + 25 + 1 = 66.
					myDatabaseAlias = ex.Message.Substring(0, iPos + strCreateRestore.Length + 1);
					MessageBox.Show(myDatabaseAlias, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else if (String.IsNullOrEmpty(userName))
				{
					string strError = "Failed to create the new database with the server " + serverName + ". You do not have the permission using Windows authentication.";
					MessageBox.Show(strError, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					MessageBox.Show(ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("An error occurred creating the database: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
		#endregion

		#region RegisterDatabase
		public void RegisterDatabase(string databaseType, string databaseAlias, string serverName, string databaseName, string userName,
			string userPassword, out IDatabase database)
		{
			database = null;
		}
		#endregion

		#region DeleteDatabase
		public void DeleteDatabase(IDatabase database)
		{
		    //If the SQL mode delete succeeds, do not operate further
		    if (DeleteDBWithSQLMode(database))
		        return;

			// Fallback when Delete1 fails: the regular Delete, whose failure is shown. A
			// non-SqlServerDatabase fails both casts and ends here with the cast message.
			try
			{
				((SqlServerDatabase)database).Delete();
			}
			catch (System.Exception ex)
			{
				string error = "Error occurred while trying to delete Database " + database.Alias + " permanently from this server.\n" + ex.Message;
				MessageBox.Show(error, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

        /// <summary>
        /// Returns true unless Delete1 throws. The error text is built but not shown, so a failure
        /// only hands over to the fallback in DeleteDatabase.
        /// </summary>
        public bool DeleteDBWithSQLMode(IDatabase database)
		{
            bool bStatus = true;
			try
			{
				((SqlServerDatabase)database).Delete1();
			}
			catch (System.Exception ex)
			{
                string error = "Error occurred while trying to delete Database " + database.Alias + " permanently from this server.\n" + ex.Message;
                bStatus = false;
			}
            return bStatus;
		}
		#endregion

		#region BackupDatabase
		public bool BackupDatabase(DatabaseProviderType databaseType, string serverName, string databaseName, string userName,
			string userPassword, string backupToFileName)
		{
			return false;
		}
		#endregion BackupDatabase

		#region RestoreDatabase
		public bool RestoreDatabase(DatabaseProviderType databaseType, string serverName, string databaseName, string userName,
			string userPassword, string restoreFromFileName)
		{
			return false;
		}
		#endregion

		#region CopyCompleteDatabase
		public bool CopyCompleteDatabase(DatabaseProviderType databaseType, string sourceServerName, string sourceDatabaseName, string sourceUserName,
			string sourceUserPassword, string destServerName, string destDatabaseName, string destUserName, string destUserPassword)
		{
			return false;
        }
		#endregion

		#region ConfigFileCheck
		/// <summary>
		/// Returns the configuration path itself when its file name equals either configured ADP
		/// name. Returns empty when the file is missing or is writable but registers no database,
		/// and "OK" when it is writable with at least one. Otherwise it returns the not-writable
		/// text, which the constructor shows after the path.
		/// </summary>
		private string ConfigFileCheck(out string configfilepath)
		{
			string fileReadOnly = string.Empty;

			configfilepath = "";
			ApedApplication.GetConfigurationFilePath(ref configfilepath);

			string strFile = Path.GetFileName(configfilepath);
			if (strFile.CompareTo(GlobalControl.ADP80ConfigFilePath) == 0 || strFile.CompareTo(GlobalControl.ADPConfigFilePath) == 0)
				return configfilepath;

            if (!File.Exists(configfilepath))
				return string.Empty;

			fileReadOnly = ApedApplication.IsConfigureFileWritable(configfilepath);
			// An empty result from IsConfigureFileWritable counts as writable; the file is read
			// before the global list of registered databases is checked.
			if (String.IsNullOrEmpty(fileReadOnly))
			{
				ApedApplication.ReadConfigFile(configfilepath);
				if (GlobalControl.listOfRegisteredDatabases != null && GlobalControl.listOfRegisteredDatabases.Count > 0)
				{
					fileReadOnly = "OK";
				}
			}
			else
			{
				fileReadOnly = " file is not writable. You will not be able to register/unregister/read existing databases or create new databases.\n";
			}

			return fileReadOnly;
		}
		#endregion
	}
}
