/*
 * Declares the server and database operations that a node offers to the forms: checking servers,
 * users and names; creating, registering, deleting, backing up, restoring and copying databases.
 * The methods that produce a database hand it back through an out IDatabase parameter. The
 * validation, security, backup, restore and copy methods report their outcome as a bool.
 */
using System.Collections;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// What the product's forms may ask of a node about servers and databases.
	/// </summary>
	public interface IApedDatabases
	{
		void GetLocalServerNames(string databaseType, out ICollection localServerNames);
		void GetUserPassword(IDatabase database, out string userPassword);
		bool ValidateDatabaseName(string databaseType, string serverName, string userName, string userPassword, string databaseName);
		bool ValidateUserName(string databaseType, string serverName, string userName);
		bool ValidateServerName(string databaseType, string serverName);
		bool ValidateUser(string databaseType, string serverName, string userName, string userPassword);
		/// <summary>
		/// The security options are passed as an untyped object, so the implementation decides
		/// which type it accepts.
		/// </summary>
		bool SetDatabaseSecurityOptions(IDatabase database, object afwSecurityOptions);
		void CreateNewDatabase(string databaseType, string serverName, string databaseName, string userName,
			string userPassword, string creator_Pwd, out IDatabase database);
		void RegisterDatabase(string databaseType, string databaseAlias, string serverName, string databaseName, string userName,
			string userPassword, out IDatabase database);
		void DeleteDatabase(IDatabase database);
		/// <summary>
		/// Backup, restore and copy take the database type as a DatabaseProviderType, while the
		/// other members take it as a string.
		/// </summary>
		bool BackupDatabase(DatabaseProviderType databaseType, string serverName, string databaseName, string userName,
			string userPassword, string backupToFileName);
		bool RestoreDatabase(DatabaseProviderType databaseType, string serverName, string databaseName, string userName,
			string userPassword, string restoreFromFileName);
		bool CopyCompleteDatabase(DatabaseProviderType databaseType, string sourceServerName, string sourceDatabaseName, string sourceUserName,
			string sourceUserPassword, string destServerName, string destDatabaseName, string destUserName, string destUserPassword);
	}
}
