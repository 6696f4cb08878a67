using System;
using System.Collections;
using System.IO;
using System.Xml;
using BelneLia.APED.Controls;
using BelneLia.APED.Gateway.Sql;
using SqlServerStandIn;

namespace BelneLia.APED.AspenProperties
{
	/// <summary>
	/// Installs the configuration file of registered databases and restores the databases it
	/// names onto a SQL Server.
	/// </summary>
	public class CConfigFileInstaller : IConfigFileInstaller
	{
		private const int RestoreNoAdministrator = 1;
		private const int RestoreNoInstanceExist = 2;
		private const int RestoreNoBackupFiles = 5;
		private const int RestoreNoPermission = 10;
		private const int RestoreNoSQLServer = 15;

		public CConfigFileInstaller()
		{
		}

		/// <summary>
		/// Writes this user's configuration file, with no registered databases, when the user has
		/// none yet. Only the user may read it, since it will keep passwords.
		/// </summary>
		public void CreateConfigurationFile()
		{
			string path = string.Empty;
			ApedApplication.GetConfigurationFilePath(ref path);
			if (File.Exists(path))
			{
				return;
			}

			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream stream = new FileStream(path, FileMode.CreateNew, FileAccess.Write))
			{
			}
			ApedApplication.RestrictToOwner(path);
			new DatabaseCollection().ExportConfigurationFile(null);
		}

		// The restore of the system databases and the installation of their configuration file
		// are reached only through the test paths of iSkip 2 to 4, which nothing sets: no job.
		public bool CheckAPEDSecurityLogin(string machineName, string sqlInstance, string userName, string password)
		{
			throw new NotSupportedException("Restoring the system databases (no job) is not implemented.");
		}

		public bool RestoreDatabases(string databases, string machineName, string sqlInstance, string userName, string password)
		{
			throw new NotSupportedException("Restoring the system databases (no job) is not implemented.");
		}

		public bool InstallConfigurationFile(string databases, string sqlInstance, string userName, string machineName, string sqlInstance2)
		{
			throw new NotSupportedException("Restoring the system databases (no job) is not implemented.");
		}

		#region IConfigFileInstaller Members
		/// <summary>
		/// Marks the switch as in progress: the database nodes removed meanwhile stay registered.
		/// </summary>
		public void Switch()
		{
			GlobalControl.iSwitch = true;
		}

		/// <summary>
		/// Restores the backup files that ApedApplication.GetAllBackupFiles made onto the instance
		/// (each into a new database of its name, with the command-line tool given) and rewrites
		/// their registrations in the configuration file for that server.
		/// </summary>
		public int RestoreDatabasesByDBManager(string sqlInstanceName, string sqlCmdPath)
		{
			if (!GlobalControl.runAdmin)
				return RestoreNoAdministrator;
			if (GlobalControl.listOfSQLInstances == null || GlobalControl.listOfSQLInstances.Count == 0 || !File.Exists(sqlCmdPath))
				return RestoreNoSQLServer;
			if (!GlobalControl.listOfSQLInstances.ContainsKey(sqlInstanceName))
				return RestoreNoInstanceExist;
			string serverName = APEDSMOGlobal.GetServerName(sqlInstanceName);
			if (!APEDSMOGlobal.CanTheCurrentUserDropDatabase(serverName, "", ""))
				return RestoreNoPermission;
			if (ApedApplication.BackupFiles.Count == 0)
				return RestoreNoBackupFiles;

			string path = string.Empty;
			ApedApplication.GetConfigurationFilePath(ref path);
			XmlDocument document = new XmlDocument();
			document.Load(path);
			ArrayList copies = new ArrayList();
			foreach (string[] backup in ApedApplication.BackupFiles)
			{
				try
				{
					SqlServer.CreateDatabase(serverName, "", "", backup[1]);
					copies.Add(backup[1]);
					SqlServer.RestoreDatabase(serverName, "", "", backup[1], backup[4], sqlCmdPath);
				}
				catch (Exception)
				{
					// A failed switch leaves none of the copies it made on the server.
					foreach (string copy in copies)
						APEDSMOGlobal.DropDatabase(serverName, "", "", copy);
					return RestoreNoPermission;
				}
				foreach (XmlElement database in document.SelectNodes("/RegisteredDatabases/Database"))
				{
					if (database.GetAttribute("Alias") == backup[0])
						database.SetAttribute("DataSource", serverName);
				}
			}
			document.Save(path);
			return 0;
		}

		/// <summary>
		/// The databases of the configuration file that the restore rewrote, connected.
		/// </summary>
		public IDatabaseCollection GetDatabaseCollection()
		{
			DatabaseCollection databases = new DatabaseCollection();
			databases.InitializeFromConfigurationFile(null, null);
			return databases;
		}
		#endregion
	}
}
