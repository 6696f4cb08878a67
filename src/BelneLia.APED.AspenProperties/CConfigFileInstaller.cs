using System;
using System.IO;
using BelneLia.APED.Controls;
using BelneLia.APED.Gateway.Sql;

namespace BelneLia.APED.AspenProperties
{
	/// <summary>
	/// Installs the configuration file of registered databases and restores the databases it
	/// names onto a SQL Server.
	/// </summary>
	public class CConfigFileInstaller : IConfigFileInstaller
	{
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

		public bool CheckAPEDSecurityLogin(string machineName, string sqlInstance, string userName, string password)
		{
			throw new NotImplementedException("Job 8 (switch from SQLLocalDB to SQL Server) is not implemented yet.");
		}

		public bool RestoreDatabases(string databases, string machineName, string sqlInstance, string userName, string password)
		{
			throw new NotImplementedException("Job 8 (switch from SQLLocalDB to SQL Server) is not implemented yet.");
		}

		public bool InstallConfigurationFile(string databases, string sqlInstance, string userName, string machineName, string sqlInstance2)
		{
			throw new NotImplementedException("Job 8 (switch from SQLLocalDB to SQL Server) is not implemented yet.");
		}

		#region IConfigFileInstaller Members
		public void Switch()
		{
			throw new NotImplementedException("Job 8 (switch from SQLLocalDB to SQL Server) is not implemented yet.");
		}

		public int RestoreDatabasesByDBManager(string sqlInstanceName, string sqlCmdPath)
		{
			throw new NotImplementedException("Job 8 (switch from SQLLocalDB to SQL Server) is not implemented yet.");
		}

		public IDatabaseCollection GetDatabaseCollection()
		{
			throw new NotImplementedException("Job 8 (switch from SQLLocalDB to SQL Server) is not implemented yet.");
		}
		#endregion
	}
}
