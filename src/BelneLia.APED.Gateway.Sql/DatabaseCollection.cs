/*
 * Keeps the registered databases as an ordered list, reports each change through three events, and
 * moves the list to and from an XML configuration file. Loading creates a SqlServerDatabase for
 * each Database element, tries to connect it and confirm the application password, then appends it
 * through Add. Listeners therefore receive DatabaseAdded once per entry. Exporting writes the same
 * attributes back, taking the user name and password from the registry-backed properties.
 */
namespace BelneLia.APED.Gateway.Sql
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Xml;
    using BelneLia.APED.ApedDataProvider;
    using BelneLia.APED.Controls;

    /// <summary>
    /// The registered databases, in order, keyed by alias. The configuration file holds them as
    /// &lt;RegisteredDatabases&gt;&lt;Database Alias DataSource InitialCatalog UserName Password /&gt;
    /// (an empty UserName is Windows authentication).
    /// </summary>
    public class DatabaseCollection : IDatabaseCollection
    {
        #region Data Members
        /// <summary>
        /// Every accessor casts its items to IDatabase, so the list must hold only IDatabase
        /// values.
        /// </summary>
        private ArrayList myDatabases = new ArrayList();
        #endregion

        public event DatabaseCollectionEventHandlerDelegate DatabaseAdded;
        public event DatabaseCollectionEventHandlerDelegate DatabaseChanged;
        public event DatabaseCollectionEventHandlerDelegate DatabaseRemoved;

        public DatabaseCollection()
        {
        }

        #region List
        public int Count
        {
            get { return myDatabases.Count; }
        }

        public IDatabase this[int index]
        {
            get { return (IDatabase)myDatabases[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return myDatabases.GetEnumerator();
        }

        /// <summary>
        /// Compares aliases exactly, so the comparison is case-sensitive, and returns the first
        /// match. Add does not check for duplicates, so a second entry with the same alias is never
        /// found here.
        /// </summary>
        public int IndexOf(string alias)
        {
            for (int i = 0; i < myDatabases.Count; i++)
            {
                if (((IDatabase)myDatabases[i]).Alias == alias)
                    return i;
            }
            return -1;
        }

        public bool Contains(string alias)
        {
            return IndexOf(alias) >= 0;
        }

        public void Add(IDatabase database)
        {
            myDatabases.Add(database);
            OnDatabaseEvent(DatabaseAdded, database);
        }

        public void Insert(int index, IDatabase database)
        {
            myDatabases.Insert(index, database);
            OnDatabaseEvent(DatabaseAdded, database);
        }

        public void Remove(IDatabase database)
        {
            // ArrayList.Remove removes the first item equal to the argument. DatabaseRemoved is
            // raised even if the database was not in the list.
            myDatabases.Remove(database);
            OnDatabaseEvent(DatabaseRemoved, database);
        }

        public void RemoveAt(int index)
        {
            // The item is read before it is removed so the event can still pass it to listeners.
            IDatabase database = (IDatabase)myDatabases[index];
            myDatabases.RemoveAt(index);
            OnDatabaseEvent(DatabaseRemoved, database);
        }

        /// <summary>
        /// Removes every database; DatabaseChanged is raised once, with no database.
        /// </summary>
        public void Clear()
        {
            myDatabases.Clear();
            OnDatabaseEvent(DatabaseChanged, null);
        }

        /// <summary>
        /// Handlers run synchronously after the list has changed, so they already see the new
        /// contents. With no subscribers, nothing happens.
        /// </summary>
        private void OnDatabaseEvent(DatabaseCollectionEventHandlerDelegate handler, IDatabase database)
        {
            if (handler != null)
                handler(database);
        }
        #endregion

        #region Configuration file
        private static string GetDefaultConfigurationFilePath()
        {
            string path = string.Empty;
            // The path comes back through the ref argument.
            ApedApplication.GetConfigurationFilePath(ref path);
            return path;
        }

        public void ExportConfigurationFile(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            // Declares UTF-8, the encoding XmlDocument.Save uses when it writes the file.
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = document.CreateElement("RegisteredDatabases");
            document.AppendChild(root);
            foreach (IDatabase database in myDatabases)
            {
                XmlElement element = document.CreateElement("Database");
                element.SetAttribute("Alias", database.Alias);
                element.SetAttribute("DataSource", database.DataSource);
                element.SetAttribute("InitialCatalog", database.InitialCatalog);
                element.SetAttribute("UserName", database.UserNameByReg);
                element.SetAttribute("Password", database.PasswordByReg);
                root.AppendChild(element);
            }

            // A null stream means the default configuration file. Its folder is created first so
            // Save does not fail when the folder does not exist yet.
            if (stream != null)
            {
                document.Save(stream);
            }
            else
            {
                string path = GetDefaultConfigurationFilePath();
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                document.Save(path);
            }
        }

        /// <summary>
        /// Reads the registered databases and connects each. A database that cannot be reached
        /// stays registered, with version 0.
        /// </summary>
        public void InitializeFromConfigurationFile(Stream stream, string password)
        {
            XmlDocument document = new XmlDocument();
            if (stream != null)
                document.Load(stream);
            else
                document.Load(GetDefaultConfigurationFilePath());

            // GetElementsByTagName matches Database elements at any depth under the root, not only
            // its direct children.
            foreach (XmlElement element in document.DocumentElement.GetElementsByTagName("Database"))
            {
                // GetAttribute returns an empty string for a missing attribute. An empty or
                // missing UserName therefore makes both user name and password null.
                string userName = element.GetAttribute("UserName");
                SqlServerDatabase database = new SqlServerDatabase();
                try
                {
                    database.Connect(element.GetAttribute("Alias"), element.GetAttribute("DataSource"),
                        userName == "" ? null : userName, userName == "" ? null : element.GetAttribute("Password"),
                        element.GetAttribute("InitialCatalog"));
                    // The password is confirmed only on databases that report a version above 0.
                    if (database.Version > 0)
                        database.ConfirmApplicationPwd(password);
                }
                catch (GatewayException)
                {
                }
                // Add runs even after a GatewayException, so a database that failed keeps its
                // place in the order. Any other exception ends the loading and keeps the databases
                // added so far.
                Add(database);
            }
        }
        #endregion
    }
}
