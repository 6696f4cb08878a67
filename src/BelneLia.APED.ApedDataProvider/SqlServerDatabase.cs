namespace BelneLia.APED.ApedDataProvider
{
    using System;
    using System.Data.Common;
    using System.IO;
    using BelneLia.APED.Gateway.Sql;
    using SqlServerStandIn;

    /// <summary>
    /// A property database on SQL Server. The server name, login and database name reach the
    /// server through the SQL Server stand-in; an empty user name is Windows authentication.
    /// </summary>
    public class SqlServerDatabase : Database, IDatabaseSynchronizationSource, IDatabaseSynchronizationTarget
    {
        #region Constants
        private const string SchemaFileName = "ApedDatabase.sql";
        #endregion

        public SqlServerDatabase()
        {
        }

        internal override DbConnection OpenConnection()
        {
            try
            {
                return SqlServer.OpenConnection(myDataSource, myUserName, myPassword, myInitialCatalog);
            }
            catch (DbException ex)
            {
                throw new GatewayException(ex.Message, ex);
            }
        }

        #region Connect
        /// <summary>
        /// Registers the database under the alias and reads its properties from the server. The
        /// registration is kept when the server, login or database is wrong (GatewayException
        /// with the server's reason); the database then has version 0.
        /// </summary>
        public bool Connect(string alias, string server, string user, string password, string initialCatalog)
        {
            myAlias = alias ?? "";
            myDataSource = server ?? "";
            myUserName = user ?? "";
            myPassword = String.IsNullOrEmpty(user) ? "" : (password ?? "");
            myInitialCatalog = initialCatalog ?? "";
            myVersion = 0;
            myDatabaseVersion = 0;
            myDataVersion = "";

            using (DbConnection connection = OpenConnection())
            {
                try
                {
                    ReadProperties(connection);
                }
                catch (DbException ex)
                {
                    throw new GatewayException(ex.Message, ex);
                }
            }
            return true;
        }
        #endregion

        #region CreateNew
        /// <summary>
        /// Creates the database on the server with the schema (version 39), writes the creator's
        /// password and the licence key, runs the additional script files (';'-separated) and
        /// connects to it under the alias.
        /// </summary>
        public void CreateNew(string alias, string server, string user, string password, string initialCatalog,
            string licenseKey, string addFiles, string creatorPwd)
        {
            try
            {
                SqlServer.CreateDatabase(server, user, password, initialCatalog);
            }
            catch (DbException ex)
            {
                throw new GatewayException(ex.Message, ex);
            }

            try
            {
                using (DbConnection connection = SqlServer.OpenConnection(server, user, password, initialCatalog))
                {
                    RunScript(connection, GetSchemaFilePath());
                    using (DbCommand command = CreateCommand(connection, "UPDATE database_properties SET creator_password = @creatorPwd, license_key = @licenseKey",
                        "creatorPwd", creatorPwd ?? "", "licenseKey", licenseKey ?? ""))
                    {
                        command.ExecuteNonQuery();
                    }
                    if (!String.IsNullOrEmpty(addFiles))
                    {
                        foreach (string file in addFiles.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            RunScript(connection, file);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A database whose schema could not be made is not left on the server.
                try
                {
                    SqlServer.DropDatabase(server, user, password, initialCatalog, true);
                }
                catch (DbException)
                {
                }
                throw new GatewayException(ex.Message, ex);
            }

            Connect(alias, server, user, password, initialCatalog);
        }

        /// <summary>
        /// The schema file, in the Schema folder beside the assembly.
        /// </summary>
        private static string GetSchemaFilePath()
        {
            System.Reflection.Assembly assembly = typeof(SqlServerDatabase).Assembly;
            // CodeBase names the assembly's own folder even when it runs from a shadow copy.
            string location = new Uri(assembly.CodeBase).LocalPath;
            return Path.Combine(Path.Combine(Path.GetDirectoryName(location), "Schema"), SchemaFileName);
        }

        private static void RunScript(DbConnection connection, string fileName)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = File.ReadAllText(fileName);
                command.ExecuteNonQuery();
            }
        }
        #endregion

        #region Delete
        /// <summary>
        /// Drops the database from the server (the server refuses while it is in use).
        /// </summary>
        public void Delete()
        {
            try
            {
                SqlServer.DropDatabase(myDataSource, myUserName, myPassword, myInitialCatalog, false);
            }
            catch (DbException ex)
            {
                throw new GatewayException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Drops the database from the server as its management objects do: the other sessions on
        /// it are ended first.
        /// </summary>
        public void Delete1()
        {
            try
            {
                SqlServer.DropDatabase(myDataSource, myUserName, myPassword, myInitialCatalog, true);
            }
            catch (DbException ex)
            {
                throw new GatewayException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Drops the database from the server unless it is in use.
        /// </summary>
        public void DeleteDatabaseIfNotInUse()
        {
            Delete();
        }
        #endregion

        #region Synchronization
        public string DatabaseIdentity
        {
            get { return myDataSource + "." + myInitialCatalog; }
        }

        public DateTime UtcTimeOfLastSyncronization
        {
            get { throw new NotSupportedException("Synchronization (no job) is not implemented yet."); }
        }

        public void ApplyChangesTo(IDatabaseSynchronizationTarget target)
        {
            throw new NotSupportedException("Synchronization (no job) is not implemented yet.");
        }

        public void SynchronizeTo(IDatabaseSynchronizationSource source, bool flush)
        {
            throw new NotSupportedException("Synchronization (no job) is not implemented yet.");
        }
        #endregion
    }
}
