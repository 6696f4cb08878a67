namespace BelneLia.APED
{
    using System;

    /// <summary>
    /// A registered property database: its registration and the properties the database holds.
    /// </summary>
    public interface IDatabase
    {
        #region Registration
        string Alias { get; }

        string DataSource { get; }

        /// <summary>
        /// The name of the database on the server.
        /// </summary>
        string InitialCatalog { get; }

        /// <summary>
        /// The login; empty for Windows authentication.
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// The login as registered; empty for Windows authentication.
        /// </summary>
        string UserNameByReg { get; }

        /// <summary>
        /// The password as registered; empty for Windows authentication.
        /// </summary>
        string PasswordByReg { get; }
        #endregion

        #region Database properties
        /// <summary>
        /// Schema version; 0 while the database could not be reached.
        /// </summary>
        int Version { get; }

        /// <summary>
        /// Major version of the database server that holds the database.
        /// </summary>
        int DatabaseVersion { get; }

        string DataVersion { get; }

        void UpdateDatabaseVersion(string dataVersion);

        /// <summary>
        /// Whether the application's password confirmed on this database is the database's.
        /// </summary>
        bool DataManagerAccess { get; }

        void ConfirmApplicationPwd(string pwd);

        string GetLicMgrString();

        void EnumerateDatabanks(ref IDatabankCollection databanks);
        #endregion
    }
}
