using System;
using SqlServerStandIn;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// SQL Server management: server names, logins and roles, and dropping databases. Empty
	/// user name and password mean Windows authentication.
	/// </summary>
	public static class APEDSMOGlobal
	{
		/// <summary>
		/// The name of the default instance of a SQL Server.
		/// </summary>
		internal const string DefaultInstanceName = "MSSQLSERVER";

		#region Servers
		/// <summary>
		/// The server name of a local instance: the machine name for the default instance, else
		/// machine\instance.
		/// </summary>
		public static string GetServerName(string sqlInstanceName)
		{
			string machine = Environment.MachineName.ToUpperInvariant();
			if (String.IsNullOrEmpty(sqlInstanceName) || String.Compare(sqlInstanceName, DefaultInstanceName, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return machine;
			}
			return machine + "\\" + sqlInstanceName;
		}

		/// <summary>
		/// True when the login can connect to the server.
		/// </summary>
		public static bool LinkingToSQLServer(string serverName, string userName, string userPassword)
		{
			try
			{
				SqlServer.OpenConnection(serverName, userName, userPassword, null).Dispose();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		#endregion

		#region Logins and roles
		/// <summary>
		/// Looks up a login's server role (0 Admin to 3 Viewer) with Windows authentication.
		/// Returns "" when it was found, else the reason; serverRole is then left as it was.
		/// </summary>
		public static string CheckLogin(string serverName, string login, ref int serverRole)
		{
			try
			{
				int role = SqlServer.GetServerRole(serverName, "", "", login);
				if (role < 0)
				{
					return "The login " + login + " does not exist on the server " + serverName + ".";
				}
				serverRole = role;
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Looks up the server role of a login by signing in with it. Returns "" when it could
		/// sign in, else the reason; serverRole is then left as it was.
		/// </summary>
		public static string CheckLogin(string serverName, string userName, string userPassword, ref int serverRole)
		{
			try
			{
				int role = SqlServer.GetServerRole(serverName, userName, userPassword, null);
				if (role >= 0)
				{
					serverRole = role;
				}
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Signs in with a login and looks up its server role and its role in a database (1 Admin,
		/// 2 Writer, 3 Viewer). iRole is 1 when the login has a role in the database, else 0.
		/// Returns "" on success, else the reason; the roles are then left as they were.
		/// </summary>
		public static string GetDatabaseRole(string serverName, string databaseName, string userName, string userPassword,
			ref int serverRole, ref int databaseRole, ref int iRole)
		{
			try
			{
				int role = SqlServer.GetServerRole(serverName, userName, userPassword, null);
				if (role >= 0)
				{
					serverRole = role;
				}
				int dbRole = SqlServer.GetDatabaseRole(serverName, userName, userPassword, databaseName);
				if (dbRole > 0)
				{
					databaseRole = dbRole;
					iRole = 1;
				}
				else
				{
					iRole = 0;
				}
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// The logins of the server, looked up with Windows authentication.
		/// </summary>
		public static string[] GetLogins(string serverName)
		{
			return SqlServer.ListLogins(serverName, "", "");
		}

		/// <summary>
		/// The role (1 Admin, 2 Writer, 3 Viewer) of a login in a database, or -1 when it has none
		/// there (or the database is gone), looked up with Windows authentication.
		/// </summary>
		public static int GetLoginDatabaseRole(string serverName, string login, string databaseName)
		{
			try
			{
				return SqlServer.GetDatabaseRole(serverName, "", "", databaseName, login);
			}
			catch (Exception)
			{
				return -1;
			}
		}

		/// <summary>
		/// Gives a login a server role (0 Admin to 3 Viewer) with Windows authentication. Returns
		/// "" on success, else the reason.
		/// </summary>
		public static string SetServerRole(string serverName, string login, int serverRole)
		{
			try
			{
				SqlServer.SetServerRole(serverName, "", "", login, serverRole);
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Gives a login a role (db_owner, db_datareader or db_datawriter) in a database with
		/// Windows authentication. Returns "" on success, else the reason.
		/// </summary>
		public static string AddLogintoDatabase(string serverName, string login, string databaseName, string role)
		{
			try
			{
				SqlServer.AddDatabaseRole(serverName, "", "", databaseName, login, role);
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// True when the login may drop databases on the server (sysadmin or dbcreator).
		/// </summary>
		public static bool CanTheCurrentUserDropDatabase(string serverName, string userName, string userPassword)
		{
			try
			{
				int role = SqlServer.GetServerRole(serverName, userName, userPassword, null);
				return role == (int)GlobalControl.ServerRoles.Admin || role == (int)GlobalControl.ServerRoles.DatabaseCreator;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Creates the login with the password on the server, or sets its password, signing in
		/// with Windows authentication.
		/// </summary>
		public static void UpdateLogin(string serverName, string login, string password)
		{
			SqlServer.SetLogin(serverName, "", "", login, password);
		}

		/// <summary>
		/// Creates the login or sets its password, and lets it read the listed databases
		/// (separated by ';' or ',').
		/// </summary>
		public static void UpdateLogin(string serverName, string login, string password, string databases)
		{
			UpdateLogin(serverName, login, password);
			foreach (string database in databases.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				SqlServer.AddDatabaseRole(serverName, "", "", database.Trim(), login, "db_datareader");
			}
		}

		/// <summary>
		/// Gives a login a role (db_owner, db_datareader or db_datawriter) in a database, signing
		/// in with it; an empty user name is the current Windows login. Returns "" on success,
		/// else the reason.
		/// </summary>
		public static string AddUsertoDatabase(string serverName, string userName, string userPassword, string databaseName, string role)
		{
			try
			{
				string login = String.IsNullOrEmpty(userName) ? Environment.UserName : userName;
				SqlServer.AddDatabaseRole(serverName, userName, userPassword, databaseName, login, role);
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}
		#endregion

		#region Databases
		/// <summary>
		/// The databases of the server that the login may connect to.
		/// </summary>
		public static string[] GetDatabases(string serverName, string userName, string userPassword)
		{
			return SqlServer.ListDatabases(serverName, userName, userPassword);
		}

		/// <summary>
		/// Backs a database up to a file. Returns "" on success, else the reason.
		/// </summary>
		public static string BackupDatabase(string serverName, string userName, string userPassword, string databaseName, string fileName)
		{
			try
			{
				SqlServer.BackupDatabase(serverName, userName, userPassword, databaseName, fileName);
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Restores a backup file into an existing database with the restore program (its path).
		/// Returns "" on success, else the reason.
		/// </summary>
		public static string RestoreDatabase(string serverName, string userName, string userPassword, string databaseName, string fileName, string restoreProgram)
		{
			try
			{
				SqlServer.RestoreDatabase(serverName, userName, userPassword, databaseName, fileName, restoreProgram);
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Drops a database from the server, ending the sessions that use it. Returns "" on
		/// success, else the reason.
		/// </summary>
		public static string DropDatabase(string serverName, string userName, string userPassword, string databaseName)
		{
			try
			{
				SqlServer.DropDatabase(serverName, userName, userPassword, databaseName, true);
				return string.Empty;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}
		#endregion
	}
}
