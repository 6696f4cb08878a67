// Stand-in for SQL Server's logins and roles (the server roles sysadmin, dbcreator and
// securityadmin, the database roles db_owner, db_datareader and db_datawriter) as SQL Server's
// management objects report and change them. PostgreSQL stands in for SQL Server (see
// SqlServer.cs); here its roles stand in for logins:
//   a superuser (rolsuper)              = sysadmin       (server role 0, Admin)
//   a role that may create databases    = dbcreator      (server role 1)
//   a role that may create roles        = securityadmin  (server role 2)
//   any other login                     =                 (server role 3, Viewer)
//   the owner of a database, or a superuser        = db_owner       (database role 1)
//   a member of pg_write_all_data, or a role that
//   may change the data of a table of the database = db_datawriter  (database role 2)
//   a role that may read a table of the database   = db_datareader  (database role 3)
//   any other login (as one without a user in it)  = no database role (-1)
namespace SqlServerStandIn
{
	using System;
	using System.Data.Common;
	using Npgsql;

	public static partial class SqlServer
	{
		#region Server
		/// <summary>
		/// The server's version text and its major version number.
		/// </summary>
		public static void GetServerVersion(string serverName, string userName, string password, out string version, out int majorVersion)
		{
			using (DbConnection connection = OpenConnection(serverName, userName, password, null))
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT current_setting('server_version'), current_setting('server_version_num')::int / 10000";
				using (DbDataReader reader = command.ExecuteReader())
				{
					reader.Read();
					version = reader.GetString(0);
					majorVersion = reader.GetInt32(1);
				}
			}
		}
		#endregion

		#region Logins
		/// <summary>
		/// The server role (0 to 3) of a login, looked up with the given credentials; with an
		/// empty login, the role of the login that connects. -1 when the login does not exist.
		/// </summary>
		public static int GetServerRole(string serverName, string userName, string password, string login)
		{
			using (DbConnection connection = OpenConnection(serverName, userName, password, null))
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT rolsuper, rolcreatedb, rolcreaterole FROM pg_roles WHERE rolname = COALESCE(@login, current_user)";
				AddParameter(command, "login", String.IsNullOrEmpty(login) ? null : login);
				using (DbDataReader reader = command.ExecuteReader())
				{
					if (!reader.Read())
						return -1;
					if (reader.GetBoolean(0))
						return 0;
					if (reader.GetBoolean(1))
						return 1;
					if (reader.GetBoolean(2))
						return 2;
					return 3;
				}
			}
		}

		/// <summary>
		/// The logins of the server (the roles that may log in), by name.
		/// </summary>
		public static string[] ListLogins(string serverName, string userName, string password)
		{
			System.Collections.ArrayList names = new System.Collections.ArrayList();
			using (DbConnection connection = OpenConnection(serverName, userName, password, null))
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT rolname FROM pg_roles WHERE rolcanlogin ORDER BY rolname";
				using (DbDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
						names.Add(reader.GetString(0));
				}
			}
			return (string[])names.ToArray(typeof(string));
		}

		/// <summary>
		/// Gives a login a server role (0 sysadmin, 1 dbcreator, 2 securityadmin, 3 none).
		/// </summary>
		public static void SetServerRole(string serverName, string userName, string password, string login, int serverRole)
		{
			string[] attributes = { "SUPERUSER", "NOSUPERUSER CREATEDB NOCREATEROLE", "NOSUPERUSER NOCREATEDB CREATEROLE", "NOSUPERUSER NOCREATEDB NOCREATEROLE" };
			using (DbConnection connection = OpenConnection(serverName, userName, password, null))
			{
				ExecuteFormatted(connection, "ALTER ROLE %I " + attributes[serverRole], login, null);
			}
		}

		/// <summary>
		/// The database role (1 to 3) of the login that connects, or -1 when it has none in the
		/// database (or the database does not exist).
		/// </summary>
		public static int GetDatabaseRole(string serverName, string userName, string password, string databaseName)
		{
			return GetDatabaseRole(serverName, userName, password, databaseName, null);
		}

		/// <summary>
		/// The database role (1 to 3) of a login (null: the login that connects), or -1 when it
		/// has none in the database (or the database does not exist).
		/// </summary>
		public static int GetDatabaseRole(string serverName, string userName, string password, string databaseName, string login)
		{
			using (DbConnection connection = OpenConnection(serverName, userName, password, null))
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT r.rolsuper OR pg_has_role(r.rolname, d.datdba, 'MEMBER'), " +
					"pg_has_role(r.rolname, 'pg_write_all_data', 'MEMBER'), " +
					"has_database_privilege(r.rolname, d.datname, 'CONNECT') " +
					"FROM pg_database d, pg_roles r WHERE d.datname = @name AND r.rolname = COALESCE(@login, current_user)";
				AddParameter(command, "name", databaseName);
				AddParameter(command, "login", login);
				using (DbDataReader reader = command.ExecuteReader())
				{
					if (!reader.Read() || !reader.GetBoolean(2))
						return -1;
					if (reader.GetBoolean(0))
						return 1;
					if (reader.GetBoolean(1))
						return 2;
				}
			}

			// A login that may change the data of a table of the database is a writer; one that
			// may read a table of it, a reader.
			using (DbConnection connection = OpenConnection(serverName, userName, password, databaseName))
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT EXISTS (SELECT 1 FROM pg_tables t WHERE t.schemaname = 'public' AND " +
					"(has_table_privilege(COALESCE(@login, current_user), format('%I.%I', t.schemaname, t.tablename), 'INSERT') OR " +
					"has_table_privilege(COALESCE(@login, current_user), format('%I.%I', t.schemaname, t.tablename), 'UPDATE') OR " +
					"has_table_privilege(COALESCE(@login, current_user), format('%I.%I', t.schemaname, t.tablename), 'DELETE'))), " +
					"EXISTS (SELECT 1 FROM pg_tables t WHERE t.schemaname = 'public' AND " +
					"has_table_privilege(COALESCE(@login, current_user), format('%I.%I', t.schemaname, t.tablename), 'SELECT'))";
				AddParameter(command, "login", login);
				using (DbDataReader reader = command.ExecuteReader())
				{
					reader.Read();
					return reader.GetBoolean(0) ? 2 : reader.GetBoolean(1) ? 3 : -1;
				}
			}
		}

		/// <summary>
		/// Creates a login with a password, or sets the password of an existing one. The login
		/// that connects must be allowed to create roles.
		/// </summary>
		public static void SetLogin(string serverName, string userName, string password, string login, string loginPassword)
		{
			using (DbConnection connection = OpenConnection(serverName, userName, password, null))
			{
				bool exists;
				using (DbCommand command = connection.CreateCommand())
				{
					command.CommandText = "SELECT count(*) FROM pg_roles WHERE rolname = @login";
					AddParameter(command, "login", login);
					exists = Convert.ToInt32(command.ExecuteScalar()) > 0;
				}
				ExecuteFormatted(connection, exists ? "ALTER ROLE %I LOGIN PASSWORD %L" : "CREATE ROLE %I LOGIN PASSWORD %L", login, loginPassword ?? "");
			}
		}

		/// <summary>
		/// Gives a login a database role: db_owner makes it the database's owner and lets it do
		/// all with the tables, db_datareader lets it connect and read the tables, db_datawriter
		/// also lets it change them.
		/// </summary>
		public static void AddDatabaseRole(string serverName, string userName, string password, string databaseName, string login, string role)
		{
			using (DbConnection connection = OpenConnection(serverName, userName, password, databaseName))
			{
				switch (role.ToLowerInvariant())
				{
					case "db_owner":
						ExecuteFormatted(connection, "ALTER DATABASE %I OWNER TO %I", databaseName, login);
						ExecuteFormatted(connection, "GRANT USAGE ON SCHEMA public TO %I", login, null);
						ExecuteFormatted(connection, "GRANT ALL ON ALL TABLES IN SCHEMA public TO %I", login, null);
						ExecuteFormatted(connection, "GRANT ALL ON ALL SEQUENCES IN SCHEMA public TO %I", login, null);
						break;
					case "db_datareader":
						ExecuteFormatted(connection, "GRANT CONNECT ON DATABASE %I TO %I", databaseName, login);
						ExecuteFormatted(connection, "GRANT USAGE ON SCHEMA public TO %I", login, null);
						ExecuteFormatted(connection, "GRANT SELECT ON ALL TABLES IN SCHEMA public TO %I", login, null);
						break;
					case "db_datawriter":
						ExecuteFormatted(connection, "GRANT CONNECT ON DATABASE %I TO %I", databaseName, login);
						ExecuteFormatted(connection, "GRANT USAGE ON SCHEMA public TO %I", login, null);
						ExecuteFormatted(connection, "GRANT SELECT, INSERT, UPDATE, DELETE ON ALL TABLES IN SCHEMA public TO %I", login, null);
						ExecuteFormatted(connection, "GRANT USAGE, SELECT, UPDATE ON ALL SEQUENCES IN SCHEMA public TO %I", login, null);
						break;
					default:
						throw new SqlServerException("'" + role + "' is not a known database role.");
				}
			}
		}

		/// <summary>
		/// Runs a statement that PostgreSQL does not let take parameters: the server builds it
		/// with format() from the values, passed as parameters (%I quotes an identifier, %L a
		/// literal).
		/// </summary>
		private static void ExecuteFormatted(DbConnection connection, string format, string value1, string value2)
		{
			string sql;
			using (DbCommand command = connection.CreateCommand())
			{
				command.CommandText = value2 == null ? "SELECT format(@format, @v1)" : "SELECT format(@format, @v1, @v2)";
				AddParameter(command, "format", format);
				AddParameter(command, "v1", value1);
				if (value2 != null)
					AddParameter(command, "v2", value2);
				sql = Convert.ToString(command.ExecuteScalar());
			}
			try
			{
				Execute(connection, sql);
			}
			catch (PostgresException ex)
			{
				throw new SqlServerException(ex.MessageText, ex);
			}
		}
		#endregion
	}
}
