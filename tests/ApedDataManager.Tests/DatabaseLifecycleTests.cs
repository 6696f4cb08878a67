/*
 * Drives the root node's create, backup, restore, configure and switch commands in LocalDB mode,
 * then checks the results on the server, in the registration list and in the tree. Each test
 * builds a TestDatabase, a Session and a LocalDBMode in that order, so the using blocks dispose
 * them in reverse: the global flags come back first, then the session, then the database. A test
 * answers each wizard through a Dialogs handler. The handler returns false for every other form
 * type, fills named controls and clicks a button, and then Session.Menu opens the wizard.
 * Databases that a command creates under a NewName are dropped in a finally block, so a failed
 * assertion does not leave them on the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelneLia.APED;
using BelneLia.APED.ApedDataProvider;
using BelneLia.APED.AspenProperties;
using BelneLia.APED.Controls;
using Ironring.Management.MMC;
using SqlServerStandIn;
using Xunit;

namespace ApedDataManager.Tests
{
    /// <summary>
    /// The root node's database lifecycle (jobs 4 to 8) in LocalDB mode, from its menu items,
    /// and the rules of the create and restore wizards.
    /// </summary>
    public class DatabaseLifecycleTests
    {
        /// <summary>
        /// The program's state that these jobs read or change, set for LocalDB mode (as a test
        /// sets iSkip) and restored afterwards.
        /// </summary>
        private sealed class LocalDBMode : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so these hold the values in
            /// force before LocalDB mode is set. isWinPC, iSwitch, the instance list and the shared
            /// path are not set here. They are saved so that whatever a test or a command leaves in
            /// them is undone too, as with the switch test's isWinPC.
            /// </summary>
            private readonly bool myLocalDB = GlobalControl.localDBServer, myAdmin = GlobalControl.runAdmin,
                myWinPC = GlobalControl.isWinPC, mySwitch = GlobalControl.iSwitch, myFIPS = GlobalControl.bFIPS;
            private readonly SortedList myInstances = GlobalControl.listOfSQLInstances;
            private readonly string myShared = GlobalControl.sharedFilePath;

            /// <summary>
            /// Only three flags are set: LocalDB mode on, the administrator's console, and FIPS
            /// off. A test that needs FIPS on sets bFIPS itself, and Dispose still restores the
            /// saved value.
            /// </summary>
            public LocalDBMode()
            {
                GlobalControl.localDBServer = true;
                GlobalControl.runAdmin = true;
                GlobalControl.bFIPS = false;
            }

            /// <summary>
            /// Puts back all seven saved values, including any a test changed after construction,
            /// such as localDBServer, which the switch test expects to end as false.
            /// </summary>
            public void Dispose()
            {
                GlobalControl.localDBServer = myLocalDB;
                GlobalControl.runAdmin = myAdmin;
                GlobalControl.isWinPC = myWinPC;
                GlobalControl.iSwitch = mySwitch;
                GlobalControl.bFIPS = myFIPS;
                GlobalControl.listOfSQLInstances = myInstances;
                GlobalControl.sharedFilePath = myShared;
            }
        }

        private static string NewName()
        {
            // The name is "h5test_" plus the first 12 of the 32 hex digits of a GUID in "N" form.
            // That gives a 19-character name that differs on each call, so runs do not collide
            // over database names.
            return "h5test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        private static void Drop(string server, string name)
        {
            // Checks existence first, so cleanup in a finally block also works when the command
            // under test never created the database.
            if (SqlServer.DatabaseExists(server, null, null, name))
                SqlServer.DropDatabase(server, null, null, name, true);
        }

        private static object Query(string name, string sql, string user = null, string password = null)
        {
            // Connects to the named database on Session.Server, passing null user and password
            // unless a login is given. ExecuteScalar returns the first column of the first row, or
            // null when no row comes back.
            using (DbConnection connection = SqlServer.OpenConnection(Session.Server, user, password, name))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        private static string[] Children(Session session)
        {
            // Display names of the root's current children in tree order; a test that cannot rely
            // on that order sorts them.
            return session.Root.Children.Cast<BaseNode>().Select(node => node.DisplayName).ToArray();
        }

        private static void Fill(Form form, params string[] namesAndTexts)
        {
            // Takes control names and texts in alternating pairs, for example ("txtUser", "")
            // empties txtUser. An odd count throws IndexOutOfRangeException when the last name has
            // no text.
            for (int i = 0; i < namesAndTexts.Length; i += 2)
                Dialogs.Find(form, namesAndTexts[i]).Text = namesAndTexts[i + 1];
        }

        /// <summary>
        /// "Restore Database...": the backup file restored as a new database of this machine's
        /// server with Windows authentication.
        /// </summary>
        private static Dialogs Restore(Session session, string file, string name)
        {
            // The Dialogs object is returned after its using block has disposed it; callers read
            // only the Messages it recorded while the menu command ran.
            using (Dialogs dialogs = new Dialogs(form =>
            {
                if (!(form is ApedRestoreDatabaseForm))
                    return false;
                Fill(form, "txtFile", file, "txtDatabaseName", name, "txtServer", Session.Server, "txtUser", "");
                return Dialogs.Click(form, "btnFinish");
            }))
            {
                Session.Menu(session.Root, "R&estore Database...");
                return dialogs;
            }
        }

        [Fact]
        public void Job4_CreateANewDatabaseWithThePropertiesOfARegisteredOne()
        {
            string name = NewName();
            using (TestDatabase source = new TestDatabase())
            using (Session session = new Session(true))
            using (new LocalDBMode())
            {
                try
                {
                    // The source gets a unit K and a property TB of kind GLOBAL pointing at it, so
                    // the copy can be checked for both the property and its unit link.
                    Query(source.Name, "INSERT INTO units (name) VALUES ('K'); INSERT INTO properties (name, kind, unit_id) SELECT 'TB', 'GLOBAL', unit_id FROM units");
                    // Registered under its own name, which is the item the wizard's cboProperties
                    // is later set to.
                    session.Register(source.Name, source.Name, "", "");
                    session.Start();
                    session.Root.OnExpand();
                    // The wizard's log goes into the session folder; the test later looks in it
                    // for the line reporting TB's copy.
                    string log = Path.Combine(session.Folder, "Logs", "new.log");

                    using (Dialogs dialogs = new Dialogs(form =>
                    {
                        if (!(form is ApedDatabasesWizardForm))
                            return false;
                        Fill(form, "txtDatabaseName", name, "txtServer", Session.Server, "txtUser", "", "txtLogFile", log);
                        ((ComboBox)Dialogs.Find(form, "cboProperties")).SelectedItem = source.Name;
                        return Dialogs.Click(form, "btnFinish");
                    }))
                    {
                        Session.Menu(session.Root, "&Create a New Database...");
                        // No message box may appear while the database is created.
                        Assert.Empty(dialogs.Messages);
                    }

                    // OrderBy puts false before true, so the source (n != source.Name is false)
                    // sorts first and the new database second, whatever order the tree gives.
                    Assert.Equal(new[] { source.Name, name }, Children(session).OrderBy(n => n != source.Name));
                    Assert.Contains(name, session.RegisteredAliases().Cast<string>());
                    // Connects with the new name as both alias and catalog and a null login, so
                    // the schema version is read from the created database itself.
                    SqlServerDatabase created = new SqlServerDatabase();
                    created.Connect(name, Session.Server, null, null, name);
                    Assert.Equal(39, created.Version);
                    // The join proves that TB was copied together with its link to unit K, not
                    // only by name.
                    Assert.Equal("K", Query(name, "SELECT u.name FROM properties p JOIN units u ON u.unit_id = p.unit_id WHERE p.name = 'TB'"));
                    Assert.Contains("Property TB (GLOBAL, K) added.", File.ReadAllText(log));
                }
                finally
                {
                    // Runs even when an assertion fails, so the new database never outlives the
                    // test.
                    Drop(Session.Server, name);
                }
            }
        }

        [Fact]
        public void Rules_CreateWizardRefusesAnEmptyNameAndANameOnTheServer()
        {
            using (TestDatabase existing = new TestDatabase())
            using (Session session = new Session(true))
            using (new LocalDBMode())
            {
                session.Start();
                // Counts the handler's turns; together with the message count it keeps the handler
                // in step with the wizard's refusals.
                int clicks = 0;
                // Declared before the lambda so the handler can read the Messages of the very
                // object it is passed to.
                Dialogs dialogs = null;
                using (dialogs = new Dialogs(form =>
                {
                    // After each Finish click the handler does nothing until Messages.Count
                    // reaches clicks, that is, until that click's refusal has been recorded.
                    if (!(form is ApedDatabasesWizardForm) || dialogs.Messages.Count < clicks)
                        return false;
                    // Turn 0 fills an empty name and clicks Finish (clicks becomes 1). After the
                    // first message, turn 1 fills the existing name and clicks Finish (clicks 2).
                    // After the second message, ++clicks gives 3, so Cancel is clicked; "&& false"
                    // makes both Finish turns return false.
                    Fill(form, "txtDatabaseName", clicks == 0 ? "" : existing.Name, "txtServer", Session.Server, "txtUser", "");
                    // The wizard stays open after each refusal; the user then cancels.
                    return ++clicks > 2 ? Dialogs.Click(form, "btnCancel") : Dialogs.Click(form, "btnFinish") && false;
                }))
                {
                    Session.Menu(session.Root, "&Create a New Database...");
                }

                Assert.Equal(new[] { "The database name is required.", "Cannot create file '" + existing.Name + ".mdf' because it already exists." }, dialogs.Messages);
                // Neither refusal may add a node or a registration.
                Assert.Empty(Children(session));
                Assert.Empty(session.RegisteredAliases());
            }
        }

        [Fact]
        public void Job5_BackupWritesAFileThatJob6RestoresUnderANewName()
        {
            string name = NewName();
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            using (new LocalDBMode())
            {
                try
                {
                    // A marked description to read back from the restored copy, which shows that
                    // the backup holds this database's data.
                    Query(database.Name, "UPDATE database_properties SET description = 'backed up'");
                    session.Register(database.Name, database.Name, "", "");
                    session.Start();
                    session.Root.OnExpand();
                    string file = Path.Combine(session.Folder, database.Name + ".bak");

                    using (Dialogs dialogs = new Dialogs(form =>
                    {
                        if (!(form is ApedBackupDatabaseForm))
                            return false;
                        ((ComboBox)Dialogs.Find(form, "cboDatabase")).SelectedItem = database.Name;
                        Fill(form, "txtFile", file);
                        return Dialogs.Click(form, "btnBackup");
                    }))
                    {
                        Session.Menu(session.Root, "&Backup Database...");
                        Assert.Empty(dialogs.Messages);
                    }
                    // A non-empty file shows that the backup was written before it is restored.
                    Assert.True(new FileInfo(file).Length > 0);

                    // Restores under the fresh name, so both copies exist on the server at once;
                    // the restored one must also reach the tree and the registration.
                    Assert.Empty(Restore(session, file, name).Messages);
                    Assert.Contains(name, Children(session));
                    Assert.Contains(name, session.RegisteredAliases().Cast<string>());
                    Assert.Equal("backed up", Query(name, "SELECT description FROM database_properties"));
                }
                finally
                {
                    Drop(Session.Server, name);
                }
            }
        }

        [Fact]
        public void Rules_RestoreRefusedByTheFipsOrApldbRuleDropsTheRestoredCopy()
        {
            string name = NewName();
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            using (new LocalDBMode())
            {
                try
                {
                    session.Start();
                    // Two backups of the same database: user.bak made at schema version 33 and
                    // APLDB.bak at 38. The version is set just before each backup, so each file
                    // keeps its own.
                    string file = Path.Combine(session.Folder, "user.bak"), apldb = Path.Combine(session.Folder, "APLDB.bak");
                    database.SetSchemaVersion(33);
                    SqlServer.BackupDatabase(Session.Server, null, null, database.Name, file);
                    database.SetSchemaVersion(38);
                    SqlServer.BackupDatabase(Session.Server, null, null, database.Name, apldb);

                    GlobalControl.bFIPS = true;
                    // Assert.Single also fails if a second message appears after the refusal.
                    string message = Assert.Single(Restore(session, file, name).Messages);
                    Assert.StartsWith("The database backup file for " + name + " was created with non-FIPS validated cryptographic algorithms.", message);
                    // The restored copy must be gone after the refusal rather than left under the
                    // new name.
                    Assert.False(SqlServer.DatabaseExists(Session.Server, null, null, name));

                    // With FIPS off, the APLDB file is refused for registration instead. The
                    // message says it can be restored, yet the copy must still be dropped and
                    // nothing registered.
                    GlobalControl.bFIPS = false;
                    message = Assert.Single(Restore(session, apldb, name).Messages);
                    Assert.StartsWith("The database backup file APLDB from V12 can be restored but cannot be registered as " + name + ".", message);
                    Assert.False(SqlServer.DatabaseExists(Session.Server, null, null, name));
                    Assert.Empty(session.RegisteredAliases());
                }
                finally
                {
                    Drop(Session.Server, name);
                }
            }
        }

        [Fact]
        public void Job7_ConfigureSQLServerGivesAPlainLoginADatabaseRole()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            using (new LocalDBMode())
            {
                // The same server name is selected in cboServer and later passed to the role
                // checks.
                string server = APEDSMOGlobal.GetServerName("");
                session.Start();

                // The login has no role in the new database until it is given one; each role
                // given is read back by the form and lets the login read the tables.
                Func<string, object> asLogin = sql =>
                {
                    // Failures come back as the exception message instead of being thrown, so a
                    // refused query shows up as a value in seen rather than ending the test.
                    try { return Query(database.Name, sql, "aped_user", "aped_user_pwd"); }
                    catch (Exception ex) { return ex.Message; }
                };
                // Records, in order, the role column before any change and then, for each role,
                // the column after Apply and the login's row count.
                List<object> seen = new List<object>();
                using (Dialogs dialogs = new Dialogs(form =>
                {
                    if (!(form is ApedConfigureSQLForm2))
                        return false;
                    ((ComboBox)Dialogs.Find(form, "cboServer")).SelectedItem = server;
                    ((ListView)Dialogs.Find(form, "lvLogins")).Items.Cast<ListViewItem>().Single(item => item.Text == "aped_user").Selected = true;
                    // The row is looked up again on each call, so every read after Apply uses the
                    // items the list holds at that moment.
                    Func<ListViewItem> row = () => ((ListView)Dialogs.Find(form, "lvDatabases")).Items.Cast<ListViewItem>().Single(item => item.Text == database.Name);
                    seen.Add(row().SubItems[1].Text);
                    foreach (string role in new[] { "db_datareader", "db_owner" })
                    {
                        // The database row is selected again before each role is chosen and
                        // applied.
                        row().Selected = true;
                        ((ComboBox)Dialogs.Find(form, "cboDatabaseRole")).SelectedItem = role;
                        ((Button)Dialogs.Find(form, "btnApply")).PerformClick();
                        seen.Add(row().SubItems[1].Text);
                        seen.Add(asLogin("SELECT count(*) FROM properties"));
                    }
                    return Dialogs.Click(form, "btnClose");
                }))
                {
                    Session.Menu(session.Root, "&Configure SQL Server...");
                    Assert.Empty(dialogs.Messages);
                }
                // Trace: "" before any role, then "db_datareader" with a count of 0L from the
                // empty properties table, then "db_owner" with 0L again.
                Assert.Equal(new object[] { "", "db_datareader", 0L, "db_owner", 0L }, seen);

                // The owner may change the tables.
                Assert.Equal("K", asLogin("INSERT INTO units (name) VALUES ('K') RETURNING name"));
                // The ref outputs start at -1, so any value the call left untouched would fail the
                // comparison.
                int serverRole = -1, databaseRole = -1, iRole = -1;
                Assert.Equal("", APEDSMOGlobal.GetDatabaseRole(server, database.Name, "aped_user", "aped_user_pwd", ref serverRole, ref databaseRole, ref iRole));
                Assert.Equal(new[] { 3, 1, 1 }, new[] { serverRole, databaseRole, iRole });
                // CheckLogin reports through the same serverRole variable, which must still come
                // back as 3.
                Assert.Equal("", APEDSMOGlobal.CheckLogin(server, "aped_user", ref serverRole));
                Assert.Equal(3, serverRole);
            }
        }

        [Fact]
        public void Job8_SwitchMovesTheRegisteredDatabaseToTheSecondServer()
        {
            // The target is the server name for "sqlexpress", the instance later picked in
            // cboInstance; the login gets a fresh name.
            string target = APEDSMOGlobal.GetServerName("sqlexpress"), login = NewName();
            // A login that the second server lacks has a role in the database.
            SqlServer.SetLogin(Session.Server, null, null, login, login);
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            using (new LocalDBMode())
            {
                try
                {
                    SqlServer.AddDatabaseRole(Session.Server, null, null, database.Name, login, "db_datareader");
                    session.Register(database.Name, database.Name, "", "");
                    // The instances are listed before the start, and the console is a Windows PC's.
                    ApedApplication.GetAllSQLInstances();
                    session.Start();
                    session.Root.OnExpand();
                    GlobalControl.isWinPC = true;

                    using (Dialogs dialogs = new Dialogs(form =>
                    {
                        if (!(form is ApRestoreDB))
                            return false;
                        ((ComboBox)Dialogs.Find(form, "cboInstance")).SelectedItem = "sqlexpress";
                        return Dialogs.Click(form, "btnOK");
                    }))
                    {
                        Session.Menu(session.Root, "&Switch from SQLLocalDB to SQL Server...");
                        Assert.Empty(dialogs.Messages);
                    }

                    // The database must now exist on the target and no longer on the LocalDB
                    // server.
                    Assert.True(SqlServer.DatabaseExists(target, null, null, database.Name));
                    Assert.False(SqlServer.DatabaseExists(Session.Server, null, null, database.Name));
                    // Exactly one row may remain in the configuration, and element 1 of that row
                    // must be the target server.
                    Assert.Equal(new[] { target }, ApedApplication.GetRegisteredDatabases(session.ConfigPath).Cast<string[]>().Select(r => r[1]));
                    Assert.Equal(new[] { database.Name }, Children(session));
                    // The command leaves LocalDB mode off; LocalDBMode's Dispose restores the flag
                    // afterwards.
                    Assert.False(GlobalControl.localDBServer);
                }
                finally
                {
                    // Both servers are cleaned, since a failed switch can leave the database on
                    // either one.
                    Drop(target, database.Name);
                    Drop(Session.Server, database.Name);
                    Query(null, "DROP ROLE " + SqlServer.QuoteIdentifier(login));
                }
            }
        }
    }
}
