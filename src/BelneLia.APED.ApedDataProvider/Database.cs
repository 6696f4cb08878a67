/*
 * Base for a property database reached through a database server. Derived classes supply
 * OpenConnection and fill the registration fields. This class reads and changes the database's
 * properties, its application password, its databanks and their contents, and hands out the three
 * managers built over it. Most public methods open a connection per call, often through Execute,
 * so separate calls never share a transaction. CreateCommand and ExecuteReader are shared with
 * CompoundManager and Databank. CopyDatabankValues maps source compound and property ids to this
 * database's own before copying values and, through CopyReactions, reactions.
 */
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
        /// <summary>
        /// Registration values, empty until a derived class sets them.
        /// </summary>
        protected string myAlias = "";
        protected string myDataSource = "";
        protected string myInitialCatalog = "";
        protected string myUserName = "";
        protected string myPassword = "";

        /// <summary>
        /// myVersion is the schema version from database_properties (0 when there is none), and
        /// myDatabaseVersion is the server's major version. ReadProperties sets both.
        /// </summary>
        protected int myVersion = 0;
        protected int myDatabaseVersion = 0;
        protected string myDataVersion = "";
        /// <summary>
        /// Set only by ConfirmApplicationPwd.
        /// </summary>
        private bool myDataManagerAccess = false;

        private ICompoundManager myCompoundManager;
        private IPropertyManager myPropertyManager;
        private ISundryDataManager mySundryDataManager;
        #endregion

        protected Database()
        {
            // Each manager is given this instance and reaches the database through it. They are
            // created once and handed out by the properties in the Managers region.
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

        /// <summary>
        /// Returns the same field as UserName.
        /// </summary>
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
                // server_version_num is a whole number such as 150004, and integer division by
                // 10000 keeps the major version, 15.
                myDatabaseVersion = Convert.ToInt32(command.ExecuteScalar()) / 10000;
            }

            // Looks for database_properties in the current schema only. Without it the database
            // counts as not a property database, and the query below is never run.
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
                // Only the first row is read. When the table exists but is empty, both fields keep
                // the values they had.
                if (reader.Read())
                {
                    myVersion = reader.GetInt32(0);
                    myDataVersion = reader.GetString(1);
                }
            }
        }

        public void UpdateDatabaseVersion(string dataVersion)
        {
            // There is no WHERE, so every row of database_properties is updated. Null is stored as
            // an empty string, and the cached value changes only after the statement succeeds.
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
                // An empty table gives an empty description.
                return reader.Read() ? reader.GetString(0) : "";
            }
        }

        public void UpdateDescription(string description)
        {
            // Like UpdateDatabaseVersion, this updates every row and stores null as an empty
            // string.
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
                        // ExecuteScalar returns the first row's password: null when the table has
                        // no row, and DBNull when the column is NULL.
                        stored = command.ExecuteScalar();
                    }
                    // A database with no password takes the one presented, so the first
                    // application to confirm sets it and is granted access.
                    if (stored == null || stored == DBNull.Value)
                    {
                        using (DbCommand command = CreateCommand(connection, "UPDATE database_properties SET application_password = @pwd", "pwd", pwd))
                        {
                            command.ExecuteNonQuery();
                        }
                        stored = pwd;
                    }
                    // The comparison is ordinal and case-sensitive. A different password leaves
                    // access false and raises no error.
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
                // The licence server is a COM class created from its CLSID, and any failure to
                // create it becomes GatewayException.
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
            // A cookie of 0 means no licence was checked out. profile then stays empty, which
            // leads to the exception below.
            if (cookie != 0)
            {
                // The info string is read while the licence is held, and the licence is then
                // released.
                profile = profileServer.InfoString(cookie, out nID);
                profileServer.ReleaseLicense(cookie);
            }
            if (String.IsNullOrEmpty(profile))
            {
                throw new GatewayException("An error occurred while retrieving database security string.");
            }
            // Returns the profile from its 37th character on. A profile shorter than 36 characters
            // makes Substring throw ArgumentOutOfRangeException.
            return profile.Substring(36);
        }
        #endregion

        #region Databanks
        public void EnumerateDatabanks(ref IDatabankCollection databanks)
        {
            // Databanks come sorted by name, and each is tied to this database.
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
            // Sundry entries are found by name: the binary entry under the databank's own name and
            // the pure entry under the name derived from it, the same names CreateDatabank writes.
            // Each Execute runs on its own connection.
            Execute("DELETE FROM sundry_data WHERE name = @name OR name = @pureName", "name", databank.Name, "pureName", PureDatabankInfoObject.GetSundryDataTableEntryName(databank.Name));
            Execute("DELETE FROM databanks WHERE name = @name", "name", databank.Name);
        }

        /// <summary>
        /// Creates a databank. pure and binary record in the sundry data that it holds pure data
        /// or interaction parameters.
        /// </summary>
        public IDatabank CreateDatabank(string name, string description, bool pure, bool binary)
        {
            // The statements run one by one, each on its own connection.
            Execute("INSERT INTO databanks (name, description) VALUES (@name, @description)", "name", name, "description", description);
            if (pure)
                Execute("INSERT INTO sundry_data (name, item_type) VALUES (@name, @type)", "name", PureDatabankInfoObject.GetSundryDataTableEntryName(name), "type", PureDatabankInfoObject.ItemType);
            if (binary)
                Execute("INSERT INTO sundry_data (name, item_type) VALUES (@name, @type)", "name", name, "type", InteractionParameterDatabankInformationObject.ItemType);
            using (DbConnection connection = OpenConnection())
            using (DbCommand command = CreateCommand(connection, "SELECT databank_id FROM databanks WHERE name = @name", "name", name))
            {
                return new Databank(this, Convert.ToInt32(command.ExecuteScalar()), name, description);
            }
        }

        /// <summary>
        /// Changes the databank's description in the database (and in the databank object).
        /// </summary>
        public void ChangeDatabankDescription(IDatabank databank, string description)
        {
            Execute("UPDATE databanks SET description = @description WHERE databank_id = @id", "description", description, "id", databank.Id);
            // A databank from any other IDatabank implementation keeps its old cached description.
            if (databank is Databank)
                ((Databank)databank).Description = description;
        }

        /// <summary>
        /// Copies into the target databank of this database the values that the source databank
        /// (of this or another database) holds for the named properties of the named compounds
        /// (named by the values of the given identifier). overwrite false keeps a value that the
        /// target already holds. A compound missing in this database is added with its
        /// identifiers; returns true when compounds were added. reactions true copies the
        /// source's reactions too (CopyReactions).
        /// </summary>
        public bool CopyDatabankValues(IDatabank source, IDatabank target, ICollection propertyNames, string identifier, ICollection compoundNames, bool overwrite, bool reactions)
        {
            // The source database must be of this class, because the cast throws
            // InvalidCastException for any other IDatabase.
            Database sourceDatabase = (Database)source.Database;
            bool compoundsAdded = false;
            // compoundIds maps a source compound id to the id of the same compound here.
            // propertyIds maps an upper-case property name to its id here.
            Hashtable compoundIds = new Hashtable();
            Hashtable propertyIds = new Hashtable();
            using (DbConnection sourceConnection = sourceDatabase.OpenConnection())
            using (DbConnection connection = OpenConnection())
            {
                foreach (string compoundName in compoundNames)
                {
                    int sourceId = FindCompound(sourceConnection, identifier, compoundName);
                    // A compound name not found in the source is skipped, so none of its values
                    // are copied.
                    if (sourceId == 0)
                        continue;
                    // Within one database the ids are the same, so no lookup or copy is needed.
                    // Otherwise a compound missing here is copied over with its identifiers.
                    int targetId = sourceDatabase == this ? sourceId : FindCompound(connection, identifier, compoundName);
                    if (targetId == 0)
                    {
                        targetId = CopyCompound(sourceConnection, connection, sourceId);
                        compoundsAdded = true;
                    }
                    compoundIds[sourceId] = targetId;
                }
                // Maps 0, the value of an unused compound2 or compound3 slot, to itself, so such
                // rows pass the checks below and keep 0.
                compoundIds[0] = 0;

                foreach (string propertyName in propertyNames)
                {
                    // Property names are matched ignoring case. A name with no property here is
                    // left out of propertyIds, and its values are skipped.
                    using (DbCommand command = CreateCommand(connection, "SELECT property_id FROM properties WHERE upper(name) = upper(@name)", "name", propertyName))
                    {
                        object id = command.ExecuteScalar();
                        if (id != null)
                            propertyIds[propertyName.ToUpperInvariant()] = Convert.ToInt32(id);
                    }
                }

                // All source rows are read into memory before anything is written.
                ArrayList rows = ReadRows(sourceConnection,
                    "SELECT upper(p.name), v.compound1_id, v.compound2_id, v.compound3_id, v.element_index, v.value FROM property_values v " +
                    "JOIN properties p ON p.property_id = v.property_id WHERE v.databank_id = @id", "id", source.Id);

                foreach (object[] row in rows)
                {
                    // Worked example: with compoundIds {7→12, 9→15, 0→0}, a row for compounds (7,
                    // 0, 0) is written as (12, 0, 0) and a row for (7, 9, 0) as (12, 15, 0). A row
                    // naming source compound 8, which is not among the requested names, is
                    // skipped.
                    if (!propertyIds.Contains(row[0]) || !compoundIds.Contains(row[1]) || !compoundIds.Contains(row[2]) || !compoundIds.Contains(row[3]))
                        continue;
                    // Name and value pairs that pick out one value in the target. They are used by
                    // ClearForCopy and, with the value added, by the insert.
                    object[] key = new object[] { "databank", target.Id, "property", propertyIds[row[0]], "c1", compoundIds[row[1]],
                        "c2", compoundIds[row[2]], "c3", compoundIds[row[3]], "element", row[4] };
                    const string where = " WHERE databank_id = @databank AND property_id = @property AND compound1_id = @c1 AND compound2_id = @c2 AND compound3_id = @c3 AND element_index = @element";
                    // With overwrite, the target's value is deleted first. Without it, an existing
                    // target value is kept and the source value is skipped.
                    if (!ClearForCopy(connection, "property_values" + where, key, overwrite))
                        continue;
                    ArrayList parameters = new ArrayList(key);
                    parameters.Add("value");
                    parameters.Add(row[5]);
                    using (DbCommand command = CreateCommand(connection, "INSERT INTO property_values (databank_id, property_id, compound1_id, compound2_id, compound3_id, element_index, value) " +
                        "VALUES (@databank, @property, @c1, @c2, @c3, @element, @value)", parameters.ToArray()))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                if (reactions)
                    CopyReactions(sourceConnection, connection, source, target, propertyIds, compoundIds, overwrite);
            }
            // True when at least one compound was created here, whatever happened to the values.
            return compoundsAdded;
        }

        /// <summary>
        /// Copies into the target databank the source databank's reactions whose compounds are all
        /// among compoundIds (source id to id here), with their coefficients, description and
        /// values of the properties in propertyIds (upper-case name to id here). A reaction is
        /// matched by name; overwrite false keeps the compounds and values of a reaction that the
        /// target already holds.
        /// </summary>
        private static void CopyReactions(DbConnection sourceConnection, DbConnection connection, IDatabank source, IDatabank target, Hashtable propertyIds, Hashtable compoundIds, bool overwrite)
        {
            foreach (object[] reaction in ReadRows(sourceConnection, "SELECT reaction_id, name, description FROM reactions WHERE databank_id = @id", "id", source.Id))
            {
                ArrayList members = ReadRows(sourceConnection, "SELECT compound_id, coefficient FROM reaction_compounds WHERE reaction_id = @id", "id", reaction[0]);
                ArrayList values = ReadRows(sourceConnection, "SELECT upper(p.name), v.element_index, v.value FROM reaction_values v " +
                    "JOIN properties p ON p.property_id = v.property_id WHERE v.reaction_id = @id", "id", reaction[0]);
                // A reaction is copied only when all of its member compounds are in compoundIds. A
                // reaction with no members passes.
                bool known = true;
                foreach (object[] member in members)
                    known &= compoundIds.Contains(member[0]);
                if (!known)
                    continue;

                // Reactions are matched by name within the target databank.
                object[] key = new object[] { "databank", target.Id, "name", reaction[1] };
                const string find = "SELECT reaction_id FROM reactions WHERE databank_id = @databank AND name = @name";
                ArrayList found = ReadRows(connection, find, key);
                bool added = found.Count == 0;
                if (added)
                {
                    using (DbCommand command = CreateCommand(connection, "INSERT INTO reactions (databank_id, name, description) VALUES (@databank, @name, @description)",
                        "databank", target.Id, "name", reaction[1], "description", reaction[2]))
                    {
                        command.ExecuteNonQuery();
                    }
                    // The new reaction's id is found by reading the row back by name.
                    found = ReadRows(connection, find, key);
                }
                // The first matching reaction is used when several share the name.
                object id = ((object[])found[0])[0];
                // Members are replaced as a whole for a new reaction or when overwriting.
                // Otherwise an existing reaction keeps its compounds and coefficients.
                if (added || overwrite)
                {
                    using (DbCommand command = CreateCommand(connection, "DELETE FROM reaction_compounds WHERE reaction_id = @reaction", "reaction", id))
                    {
                        command.ExecuteNonQuery();
                    }
                    foreach (object[] member in members)
                    {
                        using (DbCommand command = CreateCommand(connection, "INSERT INTO reaction_compounds (reaction_id, compound_id, coefficient) VALUES (@reaction, @compound, @coefficient)",
                            "reaction", id, "compound", compoundIds[member[0]], "coefficient", member[1]))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
                // Values are handled even for a kept reaction. Without overwrite, only the values
                // the target lacks are added.
                foreach (object[] value in values)
                {
                    // Values of properties not in propertyIds are skipped.
                    if (!propertyIds.Contains(value[0]))
                        continue;
                    object[] valueKey = new object[] { "reaction", id, "property", propertyIds[value[0]], "element", value[1] };
                    const string where = " WHERE reaction_id = @reaction AND property_id = @property AND element_index = @element";
                    if (!ClearForCopy(connection, "reaction_values" + where, valueKey, overwrite))
                        continue;
                    using (DbCommand command = CreateCommand(connection, "INSERT INTO reaction_values (reaction_id, property_id, element_index, value) VALUES (@reaction, @property, @element, @value)",
                        "reaction", id, "property", propertyIds[value[0]], "element", value[1], "value", value[2]))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Makes way for a copied value (tableAndWhere: the table and the WHERE clause that finds
        /// the value): overwrite deletes the target's value; else false when the target already
        /// holds one, which is kept.
        /// </summary>
        private static bool ClearForCopy(DbConnection connection, string tableAndWhere, object[] key, bool overwrite)
        {
            // Example: "reaction_values WHERE reaction_id = @reaction ..." becomes a DELETE with
            // overwrite and a SELECT count(*) without it. key supplies the parameters for both.
            using (DbCommand command = CreateCommand(connection, (overwrite ? "DELETE FROM " : "SELECT count(*) FROM ") + tableAndWhere, key))
            {
                if (overwrite)
                {
                    command.ExecuteNonQuery();
                    return true;
                }
                // True only when the target holds no matching row.
                return Convert.ToInt32(command.ExecuteScalar()) == 0;
            }
        }

        /// <summary>
        /// The rows that the query returns, each as object[].
        /// </summary>
        private static ArrayList ReadRows(DbConnection connection, string sql, params object[] parameters)
        {
            ArrayList rows = new ArrayList();
            using (DbCommand command = CreateCommand(connection, sql, parameters))
            using (DbDataReader reader = ExecuteReader(command))
            {
                while (reader.Read())
                {
                    // Columns keep their database types, and NULL stays as DBNull in the array.
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// The id of the compound whose identifier (by name) has the value; 0 when there is none.
        /// </summary>
        private static int FindCompound(DbConnection connection, string identifier, string value)
        {
            using (DbCommand command = CreateCommand(connection, "SELECT ci.compound_id FROM compound_identifiers ci JOIN identifiers i ON i.identifier_id = ci.identifier_id " +
                "WHERE upper(i.name) = upper(@identifier) AND upper(ci.value) = upper(@value)", "identifier", identifier, "value", value))
            {
                object id = command.ExecuteScalar();
                // ExecuteScalar gives null when no row matches, which becomes 0. With several
                // matches, the first row is used.
                return id == null ? 0 : Convert.ToInt32(id);
            }
        }

        /// <summary>
        /// Adds the compound of the source database to this one, with its type and identifiers;
        /// returns its id here.
        /// </summary>
        private static int CopyCompound(DbConnection sourceConnection, DbConnection connection, int sourceId)
        {
            int id;
            // The compound type is read from the source, and the new compound is inserted here
            // with that type.
            using (DbCommand command = CreateCommand(sourceConnection, "SELECT compound_type FROM compounds WHERE compound_id = @id", "id", sourceId))
            using (DbCommand insert = CreateCommand(connection, "INSERT INTO compounds (compound_type) VALUES (@type)", "type", Convert.ToString(command.ExecuteScalar())))
            {
                insert.ExecuteNonQuery();
            }
            // The new compound's id is taken as the highest id here after the insert.
            using (DbCommand command = CreateCommand(connection, "SELECT max(compound_id) FROM compounds"))
            {
                id = Convert.ToInt32(command.ExecuteScalar());
            }
            // Identifier rows are gathered and the reader closed before any insert.
            ArrayList identifiers = new ArrayList();
            using (DbCommand command = CreateCommand(sourceConnection, "SELECT i.name, ci.value FROM compound_identifiers ci JOIN identifiers i ON i.identifier_id = ci.identifier_id WHERE ci.compound_id = @id", "id", sourceId))
            using (DbDataReader reader = ExecuteReader(command))
            {
                while (reader.Read())
                    identifiers.Add(new string[] { reader.GetString(0), reader.GetString(1) });
            }
            foreach (string[] identifier in identifiers)
            {
                // Identifiers are matched by exact name. A source identifier with no row of that
                // name here is not copied.
                using (DbCommand command = CreateCommand(connection, "INSERT INTO compound_identifiers (compound_id, identifier_id, value) " +
                    "SELECT @id, identifier_id, @value FROM identifiers WHERE name = @name", "id", id, "value", identifier[1], "name", identifier[0]))
                {
                    command.ExecuteNonQuery();
                }
            }
            return id;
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
            // parameters alternate name and value, so their count must be even. ("id", 5, "name",
            // "x") gives @id = 5 and @name = 'x', while an odd count throws
            // IndexOutOfRangeException at parameters[i + 1].
            for (int i = 0; i < parameters.Length; i += 2)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = (string)parameters[i];
                // A null value is sent as DBNull, so it reaches the database as NULL.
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
                // The original exception is kept as the inner exception.
                throw new GatewayException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs a statement on its own connection; returns the rows affected.
        /// </summary>
        internal int Execute(string sql, params object[] parameters)
        {
            // Each call opens and disposes its own connection, so consecutive calls do not share a
            // transaction.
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
