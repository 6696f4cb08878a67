using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml;
using SQLDMO;
using SqlServerStandIn;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// The application's services: help, the configuration file of registered databases, and the
	/// SQL Server instances of this machine.
	/// </summary>
	public static class ApedApplication
	{
		private const string DefaultInstanceName = APEDSMOGlobal.DefaultInstanceName;

		#region Help
		private static ArrayList myHelpViewers = new ArrayList();

		/// <summary>
		/// Shows a help topic, given as "helpfile#html/topic.htm", in the help viewer (setting
		/// "HelpViewer", a program that takes the topic as its argument; default hh.exe on
		/// Windows, xdg-open elsewhere). It does not wait for the viewer.
		/// </summary>
		public static void APEDHtmlHelpDisplay(string helpFileAndTopic)
		{
			string viewer = GlobalControl.ReadString("HelpViewer", GlobalControl.isWinPC ? "hh.exe" : "xdg-open");
			try
			{
				ProcessStartInfo si = new ProcessStartInfo(viewer, "\"" + helpFileAndTopic.Replace("\"", "\\\"") + "\"");
				si.UseShellExecute = false;
				Process process = Process.Start(si);
				if (process != null)
				{
					myHelpViewers.Add(process);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("The help viewer " + viewer + " could not be started: " + ex.Message, "APED", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Gives a form the application's icon (the embedded Application.ico).
		/// </summary>
		public static void SetApplicationIcon(Form form)
		{
			Stream icon = typeof(ApedApplication).Assembly.GetManifestResourceStream("ApedDataManager.Resources.Application.ico");
			if (icon != null)
			{
				form.Icon = new System.Drawing.Icon(icon);
			}
		}

		/// <summary>
		/// Closes the help viewers that APEDHtmlHelpDisplay started and that are still open.
		/// </summary>
		public static void APEDHtmlHelpClose()
		{
			foreach (Process process in myHelpViewers)
			{
				try
				{
					if (!process.HasExited)
					{
						process.Kill();
					}
				}
				catch (Exception)
				{
				}
				process.Dispose();
			}
			myHelpViewers.Clear();
		}

		/// <summary>
		/// The name shown in message captions (setting "NetManagerName", else the given name).
		/// </summary>
		public static string NetManagerName(string defaultName)
		{
			return GlobalControl.ReadString("NetManagerName", defaultName);
		}
		#endregion

		#region Configuration file
		/// <summary>
		/// The path of the configuration file of registered databases.
		/// </summary>
		public static void GetConfigurationFilePath(ref string path)
		{
			path = GlobalControl.defaultConfigurationFilePath;
		}

		/// <summary>
		/// "" when the file can be written, else the reason.
		/// </summary>
		public static string IsConfigureFileWritable(string path)
		{
			return CanTheFileBeWritten(path, FileShare.ReadWrite);
		}

		/// <summary>
		/// "" when the file is not read-only and can be opened for writing while others hold it
		/// with the given sharing, else the reason.
		/// </summary>
		private static string CanTheFileBeWritten(string path, FileShare share)
		{
			try
			{
				if ((File.GetAttributes(path) & FileAttributes.ReadOnly) != 0)
				{
					return "The file " + path + " is read-only.";
				}
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, share))
				{
				}
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Reads the aliases of the registered databases from a configuration file into
		/// GlobalControl.listOfRegisteredDatabases. A file that is not a configuration file leaves
		/// the list empty.
		/// </summary>
		public static void ReadConfigFile(string path)
		{
			ArrayList aliases = new ArrayList();
			try
			{
				XmlDocument document = new XmlDocument();
				document.Load(path);
				foreach (XmlElement database in document.SelectNodes("/RegisteredDatabases/Database"))
				{
					string alias = database.GetAttribute("Alias");
					if (alias.Length > 0)
					{
						aliases.Add(alias);
					}
				}
			}
			catch (XmlException)
			{
			}
			GlobalControl.listOfRegisteredDatabases = aliases;
		}

		/// <summary>
		/// The registered databases of a configuration file, each as { Alias, DataSource,
		/// InitialCatalog, UserName, Password }.
		/// </summary>
		internal static ArrayList GetRegisteredDatabases(string path)
		{
			ArrayList databases = new ArrayList();
			if (!File.Exists(path))
			{
				return databases;
			}
			XmlDocument document = new XmlDocument();
			document.Load(path);
			foreach (XmlElement database in document.SelectNodes("/RegisteredDatabases/Database"))
			{
				databases.Add(new string[] { database.GetAttribute("Alias"), database.GetAttribute("DataSource"),
					database.GetAttribute("InitialCatalog"), database.GetAttribute("UserName"), database.GetAttribute("Password") });
			}
			return databases;
		}

		/// <summary>
		/// Checks that the configuration file does not show the passwords it keeps to other users
		/// of this computer. Returns "" when it is safe, else a warning.
		/// </summary>
		public static string ConfigFileSecurityCheck()
		{
			string path = GlobalControl.defaultConfigurationFilePath;
			if (!File.Exists(path) || !HoldsPasswords(path))
			{
				return string.Empty;
			}

			if (IsReadableByOthers(path))
			{
				return "The configuration file " + path + " keeps the passwords of registered databases and can be read by other users of this computer. Allow only your own account to read it.";
			}
			return string.Empty;
		}

		private static bool HoldsPasswords(string path)
		{
			try
			{
				XmlDocument document = new XmlDocument();
				document.Load(path);
				foreach (XmlElement database in document.SelectNodes("/RegisteredDatabases/Database"))
				{
					if (database.GetAttribute("Password").Length > 0)
					{
						return true;
					}
				}
			}
			catch (XmlException)
			{
			}
			return false;
		}

		/// <summary>
		/// The file permissions of Mono's POSIX library (Mono.Unix.UnixFileInfo), used where the
		/// program runs on a system other than Windows.
		/// </summary>
		private static Type UnixFileInfoType
		{
			get
			{
				return Type.GetType("Mono.Unix.UnixFileInfo, Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
			}
		}

		private const int UnixGroupOrOtherRead = 0x24;
		private const int UnixOwnerReadWrite = 0x180;

		/// <summary>
		/// True when users other than the owner may read the file.
		/// </summary>
		internal static bool IsReadableByOthers(string path)
		{
			if (!GlobalControl.isWinPC)
			{
				Type unixFileInfo = UnixFileInfoType;
				if (unixFileInfo == null)
				{
					return false;
				}
				object info = Activator.CreateInstance(unixFileInfo, path);
				int permissions = Convert.ToInt32(unixFileInfo.GetProperty("FileAccessPermissions").GetValue(info, null));
				return (permissions & UnixGroupOrOtherRead) != 0;
			}

			FileSecurity security = File.GetAccessControl(path);
			SecurityIdentifier[] others = new SecurityIdentifier[]
			{
				new SecurityIdentifier(WellKnownSidType.WorldSid, null),
				new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
				new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null)
			};
			foreach (FileSystemAccessRule rule in security.GetAccessRules(true, true, typeof(SecurityIdentifier)))
			{
				if (rule.AccessControlType == AccessControlType.Allow && (rule.FileSystemRights & FileSystemRights.ReadData) != 0
					&& Array.IndexOf(others, rule.IdentityReference) >= 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Lets only the owner read and write the file.
		/// </summary>
		internal static void RestrictToOwner(string path)
		{
			if (!GlobalControl.isWinPC)
			{
				Type unixFileInfo = UnixFileInfoType;
				if (unixFileInfo != null)
				{
					object info = Activator.CreateInstance(unixFileInfo, path);
					System.Reflection.PropertyInfo permissions = unixFileInfo.GetProperty("FileAccessPermissions");
					permissions.SetValue(info, Enum.ToObject(permissions.PropertyType, UnixOwnerReadWrite), null);
				}
				return;
			}

			FileSecurity security = new FileSecurity();
			security.SetAccessRuleProtection(true, false);
			security.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));
			File.SetAccessControl(path, security);
		}

		/// <summary>
		/// "" when the file could be deleted now, else the reason.
		/// </summary>
		public static string CanTheFileBeDeleted(string path)
		{
			if (!File.Exists(path))
			{
				return string.Empty;
			}
			// A file that another program holds open cannot be deleted.
			return CanTheFileBeWritten(path, FileShare.None);
		}

		/// <summary>
		/// "" when the folder could be deleted now (it is empty and not read-only), else the reason.
		/// </summary>
		public static string CanTheDirectoryBeDeleted(string path)
		{
			try
			{
				if (!Directory.Exists(path))
				{
					return string.Empty;
				}
				if (Directory.GetFileSystemEntries(path).Length > 0)
				{
					return "The folder " + path + " is not empty.";
				}
				if ((new DirectoryInfo(path).Attributes & FileAttributes.ReadOnly) != 0)
				{
					return "The folder " + path + " is read-only.";
				}
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}
		#endregion

		#region SQL Server instances
		/// <summary>
		/// Fills GlobalControl.listOfSQLInstances with the SQL Server instances of this machine:
		/// instance name to "instance;server;version;login;state;weight;sysadmin", where weight
		/// ranks the instances (the newest version first) and sysadmin is 1 when the current login
		/// is a sysadmin there.
		/// </summary>
		public static void GetAllSQLInstances()
		{
			SortedList instances = new SortedList();
			SQLServer2Class sqlServer = new SQLServer2Class();
			NameList servers = sqlServer.ListInstalledInstances("(local)");
			for (int i = 0; i < servers.Count; i++)
			{
				string server = servers.Item(i).ToString();
				string instance = GetSQLInstanceFromDataSource(server);
				string version = string.Empty;
				int weight = 1;
				int sysAdmin = 0;
				string state = "Running";
				try
				{
					int majorVersion;
					SqlServer.GetServerVersion(server, "", "", out version, out majorVersion);
					weight = majorVersion;
					if (SqlServer.GetServerRole(server, "", "", null) == (int)GlobalControl.ServerRoles.Admin)
					{
						sysAdmin = 1;
					}
				}
				catch (Exception)
				{
					state = "NoLogin";
				}
				instances[instance] = instance + ";" + server + ";" + version + ";" + GlobalControl.currentLogin + ";" + state + ";" + weight + ";" + sysAdmin;
			}
			GlobalControl.listOfSQLInstances = instances;
		}

		/// <summary>
		/// True when there is a SQL Server instance (not LocalDB) whose roles can be configured.
		/// </summary>
		public static bool AnySQLForConfiguration()
		{
			if (GlobalControl.listOfSQLInstances == null && GlobalControl.AspenDB != 2)
			{
				GetAllSQLInstances();
			}
			return GlobalControl.listOfSQLInstances != null && GlobalControl.listOfSQLInstances.Count > 0;
		}

		/// <summary>
		/// True when the login can connect to the server.
		/// </summary>
		public static bool LinkingToSQLServer(string serverName, string userName, string userPassword)
		{
			return APEDSMOGlobal.LinkingToSQLServer(serverName, userName, userPassword);
		}

		/// <summary>
		/// The instance part of a server name ("machine\instance"); the default instance for a
		/// bare machine name; "" for LocalDB.
		/// </summary>
		public static string GetSQLInstanceFromDataSource(string dataSource)
		{
			if (String.IsNullOrEmpty(dataSource) || IsLocalDB(dataSource))
			{
				return string.Empty;
			}
			string name = dataSource.Trim();
			if (name.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase))
			{
				name = name.Substring(4);
			}
			int comma = name.IndexOf(',');
			if (comma >= 0)
			{
				name = name.Substring(0, comma);
			}
			int backslash = name.IndexOf('\\');
			if (backslash >= 0)
			{
				return name.Substring(backslash + 1);
			}
			return DefaultInstanceName;
		}

		/// <summary>
		/// True for a LocalDB server: "(localdb)\instance" or a LocalDB named pipe.
		/// </summary>
		public static bool IsLocalDB(string serverName)
		{
			if (String.IsNullOrEmpty(serverName))
			{
				return false;
			}
			string name = serverName.ToLowerInvariant();
			return name.StartsWith("(localdb)") || (name.Contains("pipe") && name.Contains("tsql"));
		}

		/// <summary>
		/// True when the server runs on this machine.
		/// </summary>
		public static bool IsLocalServerInstance(string serverName)
		{
			if (String.IsNullOrEmpty(serverName))
			{
				return false;
			}
			if (IsLocalDB(serverName) || serverName.StartsWith("np:\\\\.\\", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			string machine = serverName.Trim();
			if (machine.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase))
			{
				machine = machine.Substring(4);
			}
			int end = machine.IndexOfAny(new char[] { '\\', ',' });
			if (end >= 0)
			{
				machine = machine.Substring(0, end);
			}
			machine = machine.ToUpperInvariant();
			return machine == "(LOCAL)" || machine == "." || machine == "LOCALHOST" || machine == "127.0.0.1"
				|| machine == Environment.MachineName.ToUpperInvariant();
		}
		#endregion

		#region System databases
		/// <summary>
		/// For a delivered system database, the database of this release that supersedes it: the
		/// same name with the highest version among the system databases (GlobalControl.APNames),
		/// or "APLDB" for an APLDB. "" for a user database.
		/// </summary>
		public static string APDBUpgrade(string alias)
		{
			string name = alias.ToUpperInvariant();
			if (name.Contains("APLDB"))
			{
				return "APLDB";
			}
			if (!GlobalControl.APNames.Contains(name))
			{
				return string.Empty;
			}

			string prefix = NamePrefix(name);
			string match = string.Empty;
			int matchVersion = -1;
			foreach (string apName in GlobalControl.APNames)
			{
				if (NamePrefix(apName) == prefix && NameVersion(apName) > matchVersion)
				{
					match = apName;
					matchVersion = NameVersion(apName);
				}
			}
			return match;
		}

		/// <summary>
		/// The letters of a system database name before its version number.
		/// </summary>
		private static string NamePrefix(string name)
		{
			int i = 0;
			while (i < name.Length && !Char.IsDigit(name[i]))
				i++;
			return name.Substring(0, i);
		}

		/// <summary>
		/// The version number of a system database name, or 0 when it has none.
		/// </summary>
		private static int NameVersion(string name)
		{
			int start = NamePrefix(name).Length;
			int end = start;
			while (end < name.Length && Char.IsDigit(name[end]))
				end++;
			int version = 0;
			Int32.TryParse(name.Substring(start, end - start), out version);
			return version;
		}

		/// <summary>
		/// Sorts the databases refused under FIPS: s1 gets the user databases (no current
		/// match), s2 the superseded system databases, s3 the databases that replace them. Returns
		/// every refused database, the superseded ones first, separated by ','.
		/// </summary>
		public static string CreateDBString(string notPSDB, string nonFipsList, string fipsList, string apldb, ref string s1, ref string s2, ref string s3)
		{
			s1 = notPSDB;
			s2 = nonFipsList;
			s3 = fipsList;

			string all = string.Empty;
			foreach (string part in new string[] { nonFipsList, notPSDB, apldb })
			{
				if (!String.IsNullOrEmpty(part))
				{
					all += (all.Length > 0 ? "," : "") + part;
				}
			}
			return all;
		}

		/// <summary>
		/// Restores the delivered system databases.
		/// </summary>
		public static void RestoreSystemDatabases()
		{
			throw new NotSupportedException("Updating the system databases (no job) is not implemented.");
		}

		/// <summary>
		/// The backup files that GetAllBackupFiles made, each as { Alias, InitialCatalog,
		/// UserName, Password, backup file }.
		/// </summary>
		internal static ArrayList BackupFiles = new ArrayList();

		/// <summary>
		/// Collects the backup files of the databases that can be restored: each registered
		/// database that can be reached is backed up to Backuplias.bak beside the configuration
		/// file.
		/// </summary>
		public static void GetAllBackupFiles()
		{
			string path = string.Empty;
			GetConfigurationFilePath(ref path);
			string folder = Path.Combine(Path.GetDirectoryName(path), "Backup");
			BackupFiles = new ArrayList();
			foreach (string[] database in GetRegisteredDatabases(path))
			{
				Directory.CreateDirectory(folder);
				string file = Path.Combine(folder, database[0] + ".bak");
				if (APEDSMOGlobal.BackupDatabase(database[1], database[3], database[4], database[2], file).Length == 0)
				{
					BackupFiles.Add(new string[] { database[0], database[2], database[3], database[4], file });
				}
			}
		}
		#endregion
	}
}
