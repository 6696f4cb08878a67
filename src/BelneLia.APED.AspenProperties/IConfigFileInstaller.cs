using BelneLia.APED.Gateway.Sql;

namespace BelneLia.APED.AspenProperties
{
	/// <summary>
	/// Installs the configuration file of registered databases and restores the databases it
	/// names onto a SQL Server.
	/// </summary>
	public interface IConfigFileInstaller
	{
		/// <summary>
		/// Prepares a switch from SQLLocalDB to SQL Server.
		/// </summary>
		void Switch();

		/// <summary>
		/// Restores the databases onto the instance with the sqlcmd program; 0 on success, else
		/// the reason (1 no administrator, 2 no instance, 5 no backup files, 10 no permission,
		/// 15 no SQL Server, 22 remote server).
		/// </summary>
		int RestoreDatabasesByDBManager(string sqlInstanceName, string sqlCmdPath);

		/// <summary>
		/// The databases of the configuration file written by the restore.
		/// </summary>
		IDatabaseCollection GetDatabaseCollection();
	}
}
