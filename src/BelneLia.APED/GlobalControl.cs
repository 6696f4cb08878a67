using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BelneLia.APED
{
	/// <summary>
	/// The program's settings and process-wide state. Settings are read once, when the class is
	/// first used, from the registry key HKEY_CURRENT_USER\SOFTWARE\BelneLia\APED\39.0; a missing
	/// value takes the default that fits this machine.
	/// </summary>
	public static class GlobalControl
	{
		#region Registry
		/// <summary>
		/// The key under HKEY_CURRENT_USER that holds the settings.
		/// </summary>
		public const string RegistryKeyName = "SOFTWARE\\BelneLia\\APED\\39.0";

		/// <summary>
		/// Reads a value of the settings key, or returns null when the key or the value is missing.
		/// </summary>
		internal static object ReadSetting(string valueName)
		{
			try
			{
				using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(RegistryKeyName))
				{
					if (rk != null)
					{
						return rk.GetValue(valueName);
					}
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		/// <summary>
		/// Writes a value of the settings key, creating the key when it is missing.
		/// </summary>
		internal static void WriteSetting(string valueName, object value)
		{
			using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(RegistryKeyName))
			{
				rk.SetValue(valueName, value);
			}
		}

		internal static string ReadString(string valueName, string defaultValue)
		{
			object value = ReadSetting(valueName);
			if (value == null || Convert.ToString(value).Length == 0)
				return defaultValue;
			return Convert.ToString(value);
		}

		internal static bool ReadBool(string valueName, bool defaultValue)
		{
			object value = ReadSetting(valueName);
			if (value == null)
				return defaultValue;
			string text = Convert.ToString(value).Trim();
			int number;
			if (Int32.TryParse(text, out number))
				return number != 0;
			bool flag;
			if (Boolean.TryParse(text, out flag))
				return flag;
			return defaultValue;
		}

		internal static int ReadInt(string valueName, int defaultValue)
		{
			object value = ReadSetting(valueName);
			int number;
			if (value != null && Int32.TryParse(Convert.ToString(value).Trim(), out number))
				return number;
			return defaultValue;
		}

		/// <summary>
		/// A list setting is either a multi-string value or one string separated by ';'.
		/// </summary>
		internal static ArrayList ReadList(string valueName, string[] defaultValues)
		{
			ArrayList list = new ArrayList();
			object value = ReadSetting(valueName);
			string[] items;
			if (value is string[])
				items = (string[])value;
			else if (value != null)
				items = Convert.ToString(value).Split(';');
			else
				items = defaultValues;

			foreach (string item in items)
			{
				if (item.Trim().Length > 0)
					list.Add(item.Trim());
			}
			return list;
		}
		#endregion

		#region Constructor
		static GlobalControl()
		{
			apedtop = ReadString("APEDTOP", Path.GetDirectoryName(typeof(GlobalControl).Assembly.Location));
			SetHelpFile();

			defaultConfigurationFilePath = ReadString("ConfigFile",
				Path.Combine(Path.Combine(Path.Combine(Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelneLia"), "APED"), "39.0"), "APED.aem"));
			sharedFilePath = ReadString("SharedFilePath", Path.GetDirectoryName(defaultConfigurationFilePath));

			localDBServer = ReadBool("LocalDBServer", false);
			bMMCFirst = ReadBool("MMCFirst", false);
			localDBOwner = ReadBool("LocalDBOwner", false);
			bConfigLocal = ReadBool("ConfigLocal", false);
			AspenDB = ReadInt("AspenDB", 0);
			LocalDB = ReadInt("LocalDB", 0);
			bFIPS = ReadBool("FIPS", CryptoConfig.AllowOnlyFipsAlgorithms);
			runAdmin = ReadBool("RunAdmin", IsProcessElevated());
			isWinPC = Environment.OSVersion.Platform == PlatformID.Win32NT;
			serverName = ReadString("ServerName", "");
			sysDatabases = ReadString("SystemDatabases", "");
			currentLogin = Environment.UserName;

			AspenLicensedProducts = ReadList("LicensedProducts", new string[] { "APED_DATA_MANAGER", "APED_PROPERTIES" });
			APNames = ReadList("APNames", new string[0]);
			APNoTBNames = ReadList("APNoTBNames", new string[0]);
			for (int i = 0; i < APNames.Count; i++)
				APNames[i] = APNames[i].ToString().ToUpperInvariant();
			for (int i = 0; i < APNoTBNames.Count; i++)
				APNoTBNames[i] = APNoTBNames[i].ToString().ToUpperInvariant();
		}

		/// <summary>
		/// True when the program runs with administrative rights (an elevated Windows process, or
		/// root elsewhere).
		/// </summary>
		private static bool IsProcessElevated()
		{
			try
			{
				WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
				return principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
			catch (Exception)
			{
				return false;
			}
		}
		#endregion

		#region Roles
		/// <summary>
		/// A login's role on the server; a lower number means more rights.
		/// </summary>
		public enum ServerRoles
		{
			Admin = 0,
			DatabaseCreator = 1,
			SecurityAdmin = 2,
			Viewer = 3
		}
		#endregion

		#region Skip
		/// <summary>
		/// The code's own skip of the licence checkout (and of some test paths). It stays 0: no
		/// setting, file, variable or argument sets it; only a test's own code may.
		/// </summary>
		public static int iSkip = 0;
		#endregion

		#region Install and help
		/// <summary>
		/// The install directory of the program and its helper programs.
		/// </summary>
		public static string apedtop;

		/// <summary>
		/// The compiled help file (setting "HelpFile", default Help\DataManager.chm under the
		/// install directory). Topics are appended as "#html/topic.htm".
		/// </summary>
		public static string HelpFile = "";

		/// <summary>
		/// Sets HelpFile from the settings.
		/// </summary>
		public static void SetHelpFile()
		{
			HelpFile = ReadString("HelpFile", Path.Combine(Path.Combine(apedtop, "Help"), "DataManager.chm"));
		}

		/// <summary>
		/// The snap-in control, the parent of help windows.
		/// </summary>
		public static Control Parent;

		public static bool bHelp = false;
		#endregion

		#region Program state
		public static bool bDataManager = false;
		public static bool isAPlusRun = false;
		public static string decimalSeparator = ".";
		public static string groupSeparator = ",";
		public static bool bRegister = false;
		public static bool bReport = false;
		public static string reProp = string.Empty;
		public static bool iSwitch = false;
		public static bool localDBUpdate = false;
		#endregion

		#region Servers and logins
		/// <summary>
		/// The SQL Server the program works with (setting "ServerName"; when empty the local
		/// instance is picked at start).
		/// </summary>
		public static string serverName;
		public static string machineName = string.Empty;

		/// <summary>
		/// The local SQL Server instances, instance name to a ';'-separated description (see
		/// ApedApplication.GetAllSQLInstances). Null until they are looked up.
		/// </summary>
		public static SortedList listOfSQLInstances = null;
		public static int isSysAdminH = 0;

		/// <summary>
		/// The login of the current user (Windows authentication).
		/// </summary>
		public static string currentLogin;

		/// <summary>
		/// Login used by the restore test paths.
		/// </summary>
		public static string userName = string.Empty;
		public static string password = string.Empty;

		/// <summary>
		/// True when the program runs with administrative rights (setting "RunAdmin").
		/// </summary>
		public static bool runAdmin;
		public static bool isWinPC;

		/// <summary>
		/// True when the SQL Server management objects are used to reach servers.
		/// </summary>
		public static bool bSMO = true;

		/// <summary>
		/// The authentication that registrations use by default: true for SQL Server
		/// authentication (user name and password), false for Windows authentication. Kept in the
		/// setting "SQLAuthentication" (1 or 0, default 0) by ApedSQLAuthPreferenceForm.
		/// </summary>
		public static bool SQLAuthentication
		{
			get
			{
				return ReadBool("SQLAuthentication", false);
			}
			set
			{
				WriteSetting("SQLAuthentication", value ? 1 : 0);
			}
		}
		#endregion

		#region LocalDB and system databases
		/// <summary>
		/// LocalDB mode (setting "LocalDBServer", default off: there is no LocalDB here).
		/// </summary>
		public static bool localDBServer;
		public static bool bMMCFirst;
		public static bool localDBOwner;
		public static bool bLocalDBSQL = false;
		public static bool bConfigLocal;
		public static int AspenDB;
		public static int LocalDB;

		public static bool sysRestored = false;
		public static string restoredDatabases = string.Empty;

		/// <summary>
		/// The system databases, separated by ';' (setting "SystemDatabases").
		/// </summary>
		public static string sysDatabases;

		/// <summary>
		/// Upper-case names of the delivered system databases (setting "APNames"), and those of them
		/// without TB data (setting "APNoTBNames").
		/// </summary>
		public static ArrayList APNames;
		public static ArrayList APNoTBNames;

		/// <summary>
		/// FIPS-compliant mode (setting "FIPS", default the system's FIPS policy).
		/// </summary>
		public static bool bFIPS;
		#endregion

		#region Licence
		/// <summary>
		/// The products the licence checkout asks for, in order (setting "LicensedProducts").
		/// </summary>
		public static ArrayList AspenLicensedProducts;
		public static bool bCompanyLicMgrStr = false;
		public static string CompanyLicMgrStr = string.Empty;
		#endregion

		#region Configuration file
		/// <summary>
		/// The configuration file of registered databases (setting "ConfigFile", default
		/// APED.aem in BelneLia\APED\39.0 under the user's application data folder).
		/// </summary>
		public static string defaultConfigurationFilePath;

		/// <summary>
		/// The folder of the database files (setting "SharedFilePath", default the folder of the
		/// configuration file).
		/// </summary>
		public static string sharedFilePath;

		/// <summary>
		/// File names of the configuration files of earlier releases, which this release does not use.
		/// </summary>
		public static string ADP80ConfigFilePath = "ADP80Config.aem";
		public static string ADPConfigFilePath = "ADPConfig.aem";

		/// <summary>
		/// The aliases in the configuration file, as read by ApedApplication.ReadConfigFile.
		/// </summary>
		public static ArrayList listOfRegisteredDatabases = null;
		#endregion
	}
}
