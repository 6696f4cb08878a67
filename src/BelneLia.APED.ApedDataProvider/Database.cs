namespace BelneLia.APED.ApedDataProvider
{
    using System;
    using System.Collections;
    using System.Data.Common;
    using Interop.SECSERVEROBJECTLib;

    /// <summary>
    /// A property database reached through a database server: its registration, the properties
    /// it holds (database_properties) and its databanks. The server is reached by OpenConnection.
    /// </summary>
    public abstract class Database : IDatabase, ISupportsCompounds, ISupportsProperties, ISupportsSundryData
    {
        #region Data Members
        protected string myAlias = "";
        protected string myDataSource = "";
        protected string myInitialCatalog = "";
        protected string myUserName = "";
        protected string myPassword = "";

        protected int myVersion = 0;
        protected int myDatabaseVersion = 0;
        protected string myDataVersion = "";
        private bool myDataManagerAccess = false;

        private ICompoundManager myCompoundManager;
        private IPropertyManager myPropertyManager;
        private ISundryDataManager mySundryDataManager;
        #endregion

        protected Database()
        {
            myCompoundManager = new CompoundManager(this);
            myPropertyManager = new PropertyManager(this);
            mySundryDataManager = new SundryDataManager(this);
        }

        /// <summary>
        /// An open connection to the database; a failure throws GatewayException with the
        /// server's reason.
        /// </summary>
        internal abstract DbConnection OpenConnection();

        #region Registration
        public string Alias
        {
            get { return myAlias; }
        }

        public string DataSource
        {
            get { return myDataSource; }
        }

        public string InitialCatalog
        {
            get { return myInitialCatalog; }
        }

        public string UserName
        {
            get { return myUserName; }
        }

        public string UserNameByReg
        {
            get { return myUserName; }
        }

        public string PasswordByReg
        {
            get { return myPassword; }
        }
        #endregion

        #region Database properties
        public int Version
        {
            get { return myVersion; }
        }

        public int DatabaseVersion
        {
            get { return myDatabaseVersion; }
        }

        public string DataVersion
        {
            get { return myDataVersion; }
        }

        public bool DataManagerAccess
        {
            get { return myDataManagerAccess; }
        }

        /// <summary>
        /// Reads the database's properties. A database without them (not a property database)
        /// has version 0.
        /// </summary>
        protected void ReadProperties(DbConnection connection)
        {
            using (DbCommand command = CreateCommand(connection, "SHOW server_version_num"))
            {
                myDatabaseVersion = Convert.ToInt32(command.ExecuteScalar()) / 10000;
            }

            using (DbCommand command = CreateCommand(connection, "SELECT count(*) FROM information_schema.tables WHERE table_schema = current_schema() AND table_name = @name", "name", "database_properties"))
            {
                if (Convert.ToInt32(command.ExecuteScalar()) == 0)
                {
                    myVersion = 0;
                    myDataVersion = "";
                    return;
                }
            }

            using (DbCommand command = CreateCommand(connection, "SELECT schema_version, data_version FROM database_properties"))
            using (DbDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    myVersion = reader.GetInt32(0);
                    myDataVersion = reader.GetString(1);
                }
            }
        }

        public void UpdateDatabaseVersion(string dataVersion)
        {
            Execute("UPDATE database_properties SET data_version = @version", "version", dataVersion ?? "");
            myDataVersion = dataVersion ?? "";
        }

        /// <summary>
        /// The database's description, read from the database.
        /// </summary>
        public string GetDescription()
        {
            using (DbConnection connection = OpenConnection())
            using (DbCommand command = CreateCommand(connection, "SELECT description FROM database_properties"))
            using (DbDataReader reader = ExecuteReader(command))
            {
                return reader.Read() ? reader.GetString(0) : "";
            }
        }

        public void UpdateDescription(string description)
        {
            Execute("UPDATE database_properties SET description = @description", "description", description ?? "");
        }

        /// <summary>
        /// The application presents its password. A database that holds none yet takes it; the
        /// Data Manager has access when it is the database's application password.
        /// </summary>
        public void ConfirmApplicationPwd(string pwd)
        {
            using (DbConnection connection = OpenConnection())
            {
                try
                {
                    object stored;
                    using (DbCommand command = CreateCommand(connection, "SELECT application_password FROM database_properties"))
                    {
                        stored = command.ExecuteScalar();
                    }
                    if (stored == null || stored == DBNull.Value)
                    {
                        using (DbCommand command = CreateCommand(connection, "UPDATE database_properties SET application_password = @pwd", "pwd", pwd))
                        {
                            command.ExecuteNonQuery();
                        }
                        stored = pwd;
                    }
                    myDataManagerAccess = (string)stored == pwd;
                }
                catch (DbException ex)
                {
                    throw new GatewayException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// The company's licence profile string, asked of the licence server (a checkout of the
        /// licence profile, as the snap-in does).
        /// </summary>
        public string GetLicMgrString()
        {
            SecServer profileServer;
            try
            {
                profileServer = (SecServer)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("1460FDB4-752B-11D4-B067-0090271CF383")));
            }
            catch (Exception ex)
            {
                throw new GatewayException("SLM License server is not available: " + ex.Message, ex);
            }

            int cookie = 0;
            int nID = -1;
            string profile = "";
            profileServer.CheckoutLicense("SLM_LicenseProfile", "", out cookie, null, LicenseImportance_enum.liCritical);
            if (cookie != 0)
            {
                profile = profileServer.InfoString(cookie, out nID);
                profileServer.ReleaseLicense(cookie);
            }
            if (String.IsNullOrEmpty(profile))
            {
                throw new GatewayException("An error occurred while retrieving database security string.");
            }
            return profile.Substring(36);
        }
        #endregion

        #region Databanks
        public void EnumerateDatabanks(ref IDatabankCollection databanks)
        {
            DatabankCollection collection = new DatabankCollection();
            using (DbConnection connection = OpenConnection())
            using (DbCommand command = CreateCommand(connection, "SELECT databank_id, name, description FROM databanks ORDER BY name"))
            using (DbDataReader reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    collection.Add(new Databank(this, reader.GetInt32(0), reader.GetString(1), reader.GetString(2)));
                }
            }
            databanks = collection;
        }

        /// <summary>
        /// Deletes the databank from the database, with its data and sundry data.
        /// </summary>
        public void DeleteDatabank(IDatabank databank)
        {
            Execute("DELETE FROM sundry_data WHERE name = @name OR name = @pureName", "name", databank.Name, "pureName", PureDatabankInfoObject.GetSundryDataTableEntryName(databank.Name));
            Execute("DELETE FROM databanks WHERE name = @name", "name", databank.Name);
        }
        #endregion

        #region Managers
        public ICompoundManager CompoundManager
        {
            get { return myCompoundManager; }
        }

        public IPropertyManager PropertyManager
        {
            get { return myPropertyManager; }
        }

        public ISundryDataManager SundryDataManager
        {
            get { return mySundryDataManager; }
        }
        #endregion

        #region Commands
        /// <summary>
        /// A command with parameters given as name, value pairs (named @name in the text).
        /// </summary>
        internal static DbCommand CreateCommand(DbConnection connection, string sql, params object[] parameters)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < parameters.Length; i += 2)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = (string)parameters[i];
                parameter.Value = parameters[i + 1] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        internal static DbDataReader ExecuteReader(DbCommand command)
        {
            try
            {
                return command.ExecuteReader();
            }
            catch (DbException ex)
            {
                throw new GatewayException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs a statement on its own connection; returns the rows affected.
        /// </summary>
        internal int Execute(string sql, params object[] parameters)
        {
            using (DbConnection connection = OpenConnection())
            using (DbCommand command = CreateCommand(connection, sql, parameters))
            {
                try
                {
                    return command.ExecuteNonQuery();
                }
                catch (DbException ex)
                {
                    throw new GatewayException(ex.Message, ex);
                }
            }
        }
        #endregion
    }
}
