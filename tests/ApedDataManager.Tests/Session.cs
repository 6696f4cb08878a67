using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Xml;
using BelneLia.APED;
using BelneLia.APED.ApedDataManager;
using BelneLia.APED.ApedDataProvider;
using BelneLia.APED.Controls;
using Ironring.Management.MMC;
using SqlServerStandIn;
using Xunit;
using MenuItem = Ironring.Management.MMC.MenuItem;

namespace ApedDataManager.Tests
{
    /// <summary>
    /// One start of the snap-in with its settings isolated: the configuration file in a temp
    /// folder, registry settings restored afterwards, iSkip set only for a licensed start (the
    /// test begins behind the licence check) and reset after.
    /// </summary>
    internal sealed class Session : IDisposable
    {
        public const string Server = "(local)";

        private readonly string myFolder = Path.Combine(Path.GetTempPath(), "h5test_" + Guid.NewGuid().ToString("N"));
        private readonly string myOldConfigPath = GlobalControl.defaultConfigurationFilePath;
        private readonly bool myOldRunAdmin = GlobalControl.runAdmin;
        private readonly string myOldCurrentLogin = GlobalControl.currentLogin;
        private readonly Dictionary<string, object> myOldSettings = new Dictionary<string, object>();
        private readonly List<string> myRegistrations = new List<string>();

        public readonly string ConfigPath;
        public ApedDataManagerSnapIn Snapin;

        public Session(bool licensed)
        {
            Directory.CreateDirectory(myFolder);
            ConfigPath = Path.Combine(myFolder, "APED.aem");
            GlobalControl.defaultConfigurationFilePath = ConfigPath;
            GlobalControl.iSkip = licensed ? 1 : 0;
        }

        public DatabasesNode Root
        {
            get { return (DatabasesNode)Snapin.RootNode; }
        }

        public string Folder
        {
            get { return myFolder; }
        }

        /// <summary>
        /// Sets (or with null removes) a registry setting, restored when the session ends.
        /// </summary>
        public void Setting(string name, object value)
        {
            if (!myOldSettings.ContainsKey(name))
                myOldSettings[name] = GlobalControl.ReadSetting(name);
            if (value != null)
                GlobalControl.WriteSetting(name, value);
            else
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(GlobalControl.RegistryKeyName))
                    key.DeleteValue(name, false);
        }

        /// <summary>
        /// Adds a database to the configuration file read at start (empty user: Windows authentication).
        /// </summary>
        public void Register(string alias, string catalog, string user, string password)
        {
            myRegistrations.Add(alias + "\n" + catalog + "\n" + user + "\n" + password);
            XmlDocument document = new XmlDocument();
            XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("RegisteredDatabases"));
            foreach (string registration in myRegistrations)
            {
                string[] values = registration.Split('\n');
                XmlElement element = (XmlElement)root.AppendChild(document.CreateElement("Database"));
                element.SetAttribute("Alias", values[0]);
                element.SetAttribute("DataSource", Server);
                element.SetAttribute("InitialCatalog", values[1]);
                element.SetAttribute("UserName", values[2]);
                element.SetAttribute("Password", values[3]);
            }
            document.Save(ConfigPath);
            ApedApplication.RestrictToOwner(ConfigPath);
        }

        /// <summary>
        /// The aliases in the configuration file, as the program reads them.
        /// </summary>
        public ArrayList RegisteredAliases()
        {
            ApedApplication.ReadConfigFile(ConfigPath);
            return GlobalControl.listOfRegisteredDatabases;
        }

        /// <summary>
        /// Creates the snap-in as the console does. Its state is static and kept after a licensed
        /// start (Destroy leaves it too), so a test's start first clears it.
        /// </summary>
        public ApedDataManagerSnapIn Start()
        {
            ClearSnapinState();
            Snapin = new ApedDataManagerSnapIn();
            return Snapin;
        }

        private static void ClearSnapinState()
        {
            foreach (string name in new string[] { "myNodeDatabases", "myApedDatabases", "myNewDatabases" })
                typeof(ApedDataManagerSnapIn).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// The console's right click: the node is selected, then the visible item's handler runs.
        /// </summary>
        public static void Menu(BaseNode node, string name)
        {
            node.OnSelectScope();
            foreach (MenuItem item in node.m_MenuItems)
            {
                if (item.Name == name)
                {
                    Assert.True(item.Visible, name + " is not offered");
                    item.Handler(item, node);
                    return;
                }
            }
            Assert.True(false, name + " is not a menu item");
        }

        public void Dispose()
        {
            // Not the snap-in's Destroy: it leaves the static state, which is cleared here.
            ClearSnapinState();
            GlobalControl.iSkip = 0;
            GlobalControl.defaultConfigurationFilePath = myOldConfigPath;
            GlobalControl.runAdmin = myOldRunAdmin;
            GlobalControl.currentLogin = myOldCurrentLogin;
            foreach (KeyValuePair<string, object> setting in myOldSettings)
                Setting(setting.Key, setting.Value);
            Directory.Delete(myFolder, true);
        }
    }

    /// <summary>
    /// A database of the test's own, made with the code's CreateNew and dropped at the end.
    /// </summary>
    internal sealed class TestDatabase : IDisposable
    {
        public readonly string Name = "h5test_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public TestDatabase()
        {
            try
            {
                new SqlServerDatabase().CreateNew(Name, Session.Server, null, null, Name, "", "", "CREATORPWD");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void SetSchemaVersion(int version)
        {
            using (DbConnection connection = SqlServer.OpenConnection(Session.Server, null, null, Name))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "UPDATE database_properties SET schema_version = @version";
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "version";
                parameter.Value = version;
                command.Parameters.Add(parameter);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs SQL on the database as the OS login; the first value of its result.
        /// </summary>
        public object Sql(string sql)
        {
            using (DbConnection connection = SqlServer.OpenConnection(Session.Server, null, null, Name))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            if (SqlServer.DatabaseExists(Session.Server, null, null, Name))
                SqlServer.DropDatabase(Session.Server, null, null, Name, true);
        }
    }
}
