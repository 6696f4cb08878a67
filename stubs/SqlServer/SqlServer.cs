// Stand-in for Microsoft SQL Server (the database server the data provider was written for) and
// the parts of its client and management libraries that the program uses. SQL Server cannot be
// had here, so PostgreSQL stands in for it, reached through Npgsql. Everything that is
// PostgreSQL's alone sits here: turning the program's server name, user and password into an
// open connection, and the statements that differ from SQL Server's (listing, creating and
// dropping databases, backing them up and restoring them, listing the servers of this machine).
//
// Server names: the names of this machine ("(local)", ".", "localhost", "127.0.0.1", the
// machine name), each with an optional "\instance", reach the PostgreSQL of this machine. The
// instance names a running cluster (see ListLocalServers); without one the cluster on the
// default port 5432 is used.
// Setting: a string value under HKCU\SOFTWARE\BelneLia\APED\39.0\PostgreSQLServers, named after
// the server name as the program passes it (case-insensitive), whose data is "host" or
// "host:port", points that server name at another PostgreSQL server. Server names that are
// neither this machine's nor set there are used as host names, on port 5432.
//
// Logins: an empty (or null) user name is Windows authentication: the operating system's own
// login, i.e. PostgreSQL's peer authentication over its local unix socket (/var/run/postgresql)
// as the user running the program. A user name with a password is a password login over
// 127.0.0.1 (or the host the setting gives).
namespace SqlServerStandIn
{
    using System;
    using System.Collections;
    using System.Data.Common;
    using System.Diagnostics;
    using System.IO;
    using Microsoft.Win32;
    using Npgsql;

    /// <summary>
    /// An error as SQL Server reports it: the text is the server's reason.
    /// </summary>
    public class SqlServerException : DbException
    {
        public SqlServerException(string message) : base(message)
        {
        }

        public SqlServerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public static partial class SqlServer
    {
        #region Constants
        private const string SettingsKey = @"SOFTWARE\BelneLia\APED\39.0\PostgreSQLServers";
        private const string SocketDirectory = "/var/run/postgresql";
        private const string SocketPrefix = ".s.PGSQL.";
        private const int DefaultPort = 5432;
        private const string MaintenanceDatabase = "postgres";
        #endregion

        #region Connections
        /// <summary>
        /// Opens a connection to a database (or to the server itself when databaseName is empty).
        /// A failure throws SqlServerException with the server's reason.
        /// </summary>
        public static DbConnection OpenConnection(string serverName, string userName, string password, string databaseName)
        {
            NpgsqlConnection connection = new NpgsqlConnection(GetConnectionString(serverName, userName, password, databaseName));
            try
            {
                connection.Open();
            }
            catch (Exception ex)
            {
                connection.Dispose();
                throw Translate(ex, serverName, userName, databaseName);
            }
            return connection;
        }

        /// <summary>
        /// The connection string for a server name, login and database.
        /// </summary>
        public static string GetConnectionString(string serverName, string userName, string password, string databaseName)
        {
            string host;
            int port;
            ResolveServer(serverName, String.IsNullOrEmpty(userName), out host, out port);

            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
            builder.Host = host;
            builder.Port = port;
            builder.Database = String.IsNullOrEmpty(databaseName) ? MaintenanceDatabase : databaseName;
            if (String.IsNullOrEmpty(userName))
            {
                // Windows authentication: the operating system's own login (peer authentication).
                builder.Username = Environment.UserName;
            }
            else
            {
                builder.Username = userName;
                builder.Password = password ?? "";
            }
            // Connections are not pooled, so a dropped database has no idle connection left open.
            builder.Pooling = false;
            builder.Timeout = 15;
            return builder.ConnectionString;
        }

        /// <summary>
        /// Turns a server name into the host (or socket directory) and port of a PostgreSQL server.
        /// </summary>
        public static void ResolveServer(string serverName, bool windowsAuthentication, out string host, out int port)
        {
            string name = (serverName ?? "").Trim();
            port = DefaultPort;

            string setting = ReadServerSetting(name);
            if (!String.IsNullOrEmpty(setting))
            {
                int colon = setting.LastIndexOf(':');
                if (colon > 0)
                {
                    host = setting.Substring(0, colon);
                    port = Convert.ToInt32(setting.Substring(colon + 1));
                }
                else
                {
                    host = setting;
                }
                return;
            }

            string machine = name;
            string instance = "";
            int backslash = name.IndexOf('\\');
            if (backslash >= 0)
            {
                machine = name.Substring(0, backslash);
                instance = name.Substring(backslash + 1);
            }

            if (IsThisMachine(machine))
            {
                if (instance != "")
                {
                    port = GetInstancePort(instance, serverName);
                }
                host = windowsAuthentication ? SocketDirectory : "127.0.0.1";
            }
            else
            {
                host = machine;
            }
        }

        private static string ReadServerSetting(string serverName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
            {
                if (key == null)
                    return null;
                foreach (string valueName in key.GetValueNames())
                {
                    if (String.Compare(valueName, serverName, StringComparison.OrdinalIgnoreCase) == 0)
                        return Convert.ToString(key.GetValue(valueName));
                }
            }
            return null;
        }

        private static bool IsThisMachine(string machine)
        {
            string m = machine.ToUpperInvariant();
            return m == "" || m == "(LOCAL)" || m == "." || m == "LOCALHOST" || m == "127.0.0.1"
                || m == Environment.MachineName.ToUpperInvariant();
        }

        private static int GetInstancePort(string instance, string serverName)
        {
            foreach (string[] cluster in GetRunningClusters())
            {
                // A cluster is named by its name ("main") or its version and name ("15/main").
                if (String.Compare(cluster[1], instance, StringComparison.OrdinalIgnoreCase) == 0
                    || String.Compare(cluster[0] + "/" + cluster[1], instance, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return Convert.ToInt32(cluster[2]);
                }
            }
            throw new SqlServerException("A network-related or instance-specific error occurred while establishing a connection to SQL Server. The server was not found or was not accessible: " + serverName);
        }

        /// <summary>
        /// The running clusters of this machine, each as { version, name, port }, from
        /// Debian's pg_lsclusters; without it, from the server sockets in /var/run/postgresql
        /// (named by their port).
        /// </summary>
        private static ArrayList GetRunningClusters()
        {
            ArrayList clusters = new ArrayList();
            string output = null;
            try
            {
                output = RunTool("pg_lsclusters", "--no-header", null);
            }
            catch (Exception)
            {
            }

            if (output != null)
            {
                foreach (string line in output.Split('\n'))
                {
                    string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length >= 4 && fields[3] == "online")
                        clusters.Add(new string[] { fields[0], fields[1], fields[2] });
                }
            }
            else if (Directory.Exists(SocketDirectory))
            {
                foreach (string socket in Directory.GetFiles(SocketDirectory, SocketPrefix + "*"))
                {
                    string portText = Path.GetFileName(socket).Substring(SocketPrefix.Length);
                    int port;
                    if (Int32.TryParse(portText, out port))
                        clusters.Add(new string[] { "", portText, portText });
                }
            }
            return clusters;
        }

        /// <summary>
        /// The server names of the PostgreSQL servers running on this machine, as SQL Server
        /// names its instances: the machine name for the server on the default port, the machine
        /// name and "\cluster" for the others.
        /// </summary>
        public static string[] ListLocalServers()
        {
            ArrayList names = new ArrayList();
            string machine = Environment.MachineName.ToUpperInvariant();
            foreach (string[] cluster in GetRunningClusters())
            {
                if (Convert.ToInt32(cluster[2]) == DefaultPort)
                    names.Insert(0, machine);
                else
                    names.Add(machine + "\\" + cluster[1]);
            }
            return (string[])names.ToArray(typeof(string));
        }

        private static Exception Translate(Exception ex, string serverName, string userName, string databaseName)
        {
            PostgresException pex = ex as PostgresException;
            if (pex != null)
            {
                return new SqlServerException(pex.MessageText, ex);
            }
            if (ex is SqlServerException)
            {
                return ex;
            }
            // Nothing answered: the server name is wrong or the server is not running.
            string reason = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            return new SqlServerException("A network-related or instance-specific error occurred while establishing a connection to the server " + serverName + ": " + reason, ex);
        }
        #endregion

        #region Databases
        /// <summary>
        /// The names of the databases on a server that the login may connect to.
        /// </summary>
        public static string[] ListDatabases(string serverName, string userName, string password)
        {
            ArrayList names = new ArrayList();
            using (DbConnection connection = OpenConnection(serverName, userName, password, null))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT datname FROM pg_database WHERE NOT datistemplate AND datallowconn AND has_database_privilege(datname, 'CONNECT') ORDER BY datname";
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        names.Add(reader.GetString(0));
                }
            }
            return (string[])names.ToArray(typeof(string));
        }

        public static bool DatabaseExists(string serverName, string userName, string password, string databaseName)
        {
            using (DbConnection connection = OpenConnection(serverName, userName, password, null))
            {
                return DatabaseExists(connection, databaseName);
            }
        }

        private static bool DatabaseExists(DbConnection connection, string databaseName)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT count(*) FROM pg_database WHERE datname = @name";
                AddParameter(command, "name", databaseName);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Creates an empty database, with SQL Server's messages when it already exists or the
        /// login may not create databases.
        /// </summary>
        public static void CreateDatabase(string serverName, string userName, string password, string databaseName)
        {
            using (DbConnection connection = OpenConnection(serverName, userName, password, null))
            {
                if (DatabaseExists(connection, databaseName))
                {
                    throw new SqlServerException("Cannot create file '" + databaseName + ".mdf' because it already exists. Change the file path or the file name, and retry the operation. (database \"" + databaseName + "\" already exists)");
                }
                try
                {
                    Execute(connection, "CREATE DATABASE " + QuoteIdentifier(databaseName));
                }
                catch (PostgresException ex)
                {
                    if (ex.SqlState == "42501")
                        throw new SqlServerException("CREATE DATABASE permission denied in database 'master'. (" + ex.MessageText + ")", ex);
                    if (ex.SqlState == "42P04")
                        throw new SqlServerException("Cannot create file '" + databaseName + ".mdf' because it already exists. Change the file path or the file name, and retry the operation. (" + ex.MessageText + ")", ex);
                    throw new SqlServerException(ex.MessageText, ex);
                }
            }
        }

        /// <summary>
        /// Drops a database. With force, the other sessions on it are ended first (as SQL Server's
        /// management objects do); without, a database in use is not dropped.
        /// </summary>
        public static void DropDatabase(string serverName, string userName, string password, string databaseName, bool force)
        {
            using (DbConnection connection = OpenConnection(serverName, userName, password, null))
            {
                try
                {
                    Execute(connection, "DROP DATABASE " + QuoteIdentifier(databaseName) + (force ? " WITH (FORCE)" : ""));
                }
                catch (PostgresException ex)
                {
                    throw new SqlServerException(ex.MessageText, ex);
                }
            }
        }

        /// <summary>
        /// Backs a database up to a file (pg_dump's custom format).
        /// </summary>
        public static void BackupDatabase(string serverName, string userName, string password, string databaseName, string fileName)
        {
            RunClientTool("pg_dump", serverName, userName, password, "--format=custom --no-owner --file=" + QuoteArgument(fileName) + " " + QuoteArgument(databaseName));
        }

        /// <summary>
        /// Restores a backup file into an existing database, replacing the objects it holds.
        /// </summary>
        public static void RestoreDatabase(string serverName, string userName, string password, string databaseName, string fileName)
        {
            RestoreDatabase(serverName, userName, password, databaseName, fileName, null);
        }

        /// <summary>
        /// Restores a backup file with the given restore program (the path of pg_restore; null
        /// for the one on the PATH). The objects and data come first; then the rights that the
        /// backup gives, each on its own: as SQL Server leaves a restored user whose login the
        /// server lacks without a login, a right given to a login that the server lacks is left out.
        /// </summary>
        public static void RestoreDatabase(string serverName, string userName, string password, string databaseName, string fileName, string tool)
        {
            tool = String.IsNullOrEmpty(tool) ? "pg_restore" : tool;
            RunClientTool(tool, serverName, userName, password, "--clean --if-exists --no-owner --no-privileges --exit-on-error --dbname=" + QuoteArgument(databaseName) + " " + QuoteArgument(fileName));

            // The backup's rights (its ACL entries) as statements, one a line.
            string list = Path.GetTempFileName();
            string rights;
            try
            {
                string entries = "";
                foreach (string entry in RunTool(tool, "--list " + QuoteArgument(fileName), null).Split('\n'))
                {
                    if (entry.Contains(" ACL "))
                        entries += entry + "\n";
                }
                File.WriteAllText(list, entries);
                rights = RunTool(tool, "--no-owner --use-list=" + QuoteArgument(list) + " --file=- " + QuoteArgument(fileName), null);
            }
            finally
            {
                File.Delete(list);
            }
            using (DbConnection connection = OpenConnection(serverName, userName, password, databaseName))
            {
                foreach (string statement in rights.Split('\n'))
                {
                    // Blank lines, comments and psql's own commands (\restrict) are not SQL.
                    if (statement.Trim().Length == 0 || statement.StartsWith("--") || statement.StartsWith("\\"))
                        continue;
                    try
                    {
                        Execute(connection, statement);
                    }
                    catch (PostgresException ex)
                    {
                        // 42704: the role named does not exist on this server.
                        if (ex.SqlState != "42704")
                            throw new SqlServerException(ex.MessageText, ex);
                    }
                }
            }
        }

        /// <summary>
        /// The path of the restore program (pg_restore) on the PATH, or "" when there is none:
        /// the command-line tool that restores databases, as SQL Server's sqlcmd does.
        /// </summary>
        public static string GetRestoreProgramPath()
        {
            foreach (string folder in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
            {
                if (folder.Length > 0 && File.Exists(Path.Combine(folder, "pg_restore")))
                    return Path.Combine(folder, "pg_restore");
            }
            return "";
        }

        private static void RunClientTool(string tool, string serverName, string userName, string password, string arguments)
        {
            string host;
            int port;
            ResolveServer(serverName, String.IsNullOrEmpty(userName), out host, out port);
            string user = String.IsNullOrEmpty(userName) ? Environment.UserName : userName;
            string args = "--host=" + QuoteArgument(host) + " --port=" + port + " --username=" + QuoteArgument(user) + " --no-password " + arguments;
            RunTool(tool, args, String.IsNullOrEmpty(userName) ? null : password);
        }

        private static string RunTool(string tool, string arguments, string password)
        {
            ProcessStartInfo si = new ProcessStartInfo(tool, arguments);
            si.UseShellExecute = false;
            si.CreateNoWindow = true;
            si.RedirectStandardOutput = true;
            si.RedirectStandardError = true;
            if (password != null)
                si.EnvironmentVariables["PGPASSWORD"] = password;
            using (Process process = Process.Start(si))
            {
                System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new SqlServerException(error.Result.Trim());
                return output;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// A database or login name as a quoted identifier.
        /// </summary>
        public static string QuoteIdentifier(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static string QuoteArgument(string argument)
        {
            return "\"" + argument.Replace("\"", "\\\"") + "\"";
        }

        private static void Execute(DbConnection connection, string sql)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }
        #endregion
    }
}
