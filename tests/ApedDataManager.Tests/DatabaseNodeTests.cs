/*
 * Opens a registered database's node as an administrator's console and tests its pane, its
 * registration properties, both delete commands and the description edit. Each test registers a
 * TestDatabase under its own name, starts the session, expands the root and takes the single child
 * as the DatabaseNode. Message boxes are answered through Dialogs, whose MessageAnswer picks Yes
 * or No. The effects are then checked in the tree, in the configuration file and on the server.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelneLia.APED;
using BelneLia.APED.ApedDataManager;
using BelneLia.APED.Controls;
using Ironring.Management.MMC;
using Ironring.Management.UI;
using SqlServerStandIn;
using Xunit;

namespace ApedDataManager.Tests
{
    /// <summary>
    /// A database node's jobs (11, 12, 13, 14, 16) and their rules, each from the node's own event
    /// or menu handler, behind the licence check, as the administrator's console (the Windows
    /// login is this machine's administrator).
    /// </summary>
    public class DatabaseNodeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so these capture
        /// both globals before the constructor changes them, and Dispose puts them back.
        /// </summary>
        private readonly bool myRunAdmin = GlobalControl.runAdmin;
        private readonly string myCurrentLogin = GlobalControl.currentLogin;

        public DatabaseNodeTests()
        {
            GlobalControl.runAdmin = true;
            GlobalControl.currentLogin = Environment.UserName;
        }

        public void Dispose()
        {
            GlobalControl.runAdmin = myRunAdmin;
            GlobalControl.currentLogin = myCurrentLogin;
        }

        /// <summary>
        /// Starts the snap-in with the database registered under its own name (the login given, or
        /// Windows authentication) and returns its node under the expanded root.
        /// </summary>
        private static DatabaseNode Open(Session session, TestDatabase database, string user, string password)
        {
            session.Register(database.Name, database.Name, user, password);
            return Start(session);
        }

        /// <summary>
        /// Assert.Single fails unless the expanded root has exactly one child, and the cast fails
        /// if that child is not a DatabaseNode.
        /// </summary>
        private static DatabaseNode Start(Session session)
        {
            session.Start();
            session.Root.OnExpand();
            return (DatabaseNode)Assert.Single(session.Root.Children);
        }

        private static string Value(Control pane, string name)
        {
            // Finds the lvGeneral row whose first column is name and returns its second column;
            // Single throws if the row is missing or appears twice.
            ListView list = (ListView)Dialogs.Find(pane, "lvGeneral");
            return list.Items.Cast<ListViewItem>().Single(item => item.Text == name).SubItems[1].Text;
        }


        [Fact]
        public void Job11_ExpandingGivesTheThreeChildrenAndThePaneShowsTheDatabase()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                // Two databanks, one GLOBAL and one PURE property, a description and a data
                // version, so each counter in the pane has its own expected value.
                database.Sql("INSERT INTO databanks (name) VALUES ('DB1'), ('DB2'); INSERT INTO properties (name, kind) VALUES ('MW', 'GLOBAL'), ('PL', 'PURE');" +
                    " UPDATE database_properties SET description = 'Plant data', data_version = '7.1'");
                DatabaseNode node = Open(session, database, "", "");

                node.OnExpand();
                Assert.Equal(new[] { "Selected Compounds", "Properties and Parameters", "Databanks" },
                    node.Children.Cast<BaseNode>().Select(child => child.DisplayName));

                // InitOcx must succeed before UserControl holds the pane that is read below.
                Assert.True(node.InitOcx(new OcxHost()));
                Assert.Equal(database.Name, Value(node.UserControl, "Catalog"));
                // Registered with an empty login, so the pane shows Windows authentication.
                Assert.Equal("(Windows authentication)", Value(node.UserControl, "User"));
                Assert.Equal("39", Value(node.UserControl, "Schema Version"));
                Assert.Equal("7.1", Value(node.UserControl, "Data Version"));
                Assert.Equal("2", Value(node.UserControl, "Databanks"));
                Assert.Equal("1", Value(node.UserControl, "Global Properties"));
                Assert.Equal("1", Value(node.UserControl, "Properties and Parameters"));
                Assert.Equal("Plant data", Dialogs.Find(node.UserControl, "txtDescription").Text);
            }
        }

        [Fact]
        public void Job12_RegistrationPropertiesShowTheRegistration()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                DatabaseNode node = Open(session, database, "aped_admin", "aped_admin_pwd");
                string[] shown = null;
                using (Dialogs dialogs = new Dialogs(form =>
                {
                    if (!(form is DatabasePropertiesForm))
                        return false;
                    // The texts are captured while the form is open, before Close is clicked, and
                    // compared once the menu command returns.
                    shown = new[] { "txtAlias", "txtServer", "txtCatalog", "txtUser", "txtVersion" }.Select(name => Dialogs.Find(form, name).Text).ToArray();
                    return Dialogs.Click(form, "btnClose");
                }))
                {
                    Session.Menu(node, "Database &Registration Properties...");
                    // Forms lists each form the command showed; only the properties form may
                    // appear.
                    Assert.Equal(new[] { "DatabasePropertiesForm" }, dialogs.Forms);
                }
                Assert.Equal(new[] { database.Name, Session.Server, database.Name, "aped_admin", "39" }, shown);
            }
        }

        [Fact]
        public void Job13_DeleteRegistrationLeavesTheDatabaseOnTheServer_NoChangesNothing()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                DatabaseNode node = Open(session, database, "", "");
                // The configuration text is captured so a No answer can be shown to leave the file
                // unchanged.
                string configuration = File.ReadAllText(session.ConfigPath);

                using (Dialogs dialogs = new Dialogs(null))
                {
                    // No on the confirmation must leave the same node instance and the same file.
                    dialogs.MessageAnswer = DialogResult.No;
                    Session.Menu(node, "&Delete Database Registration...");
                    Assert.StartsWith("Are you sure you want to delete registration for " + database.Name, Assert.Single(dialogs.Messages));
                }
                Assert.Same(node, Assert.Single(session.Root.Children));
                Assert.Equal(configuration, File.ReadAllText(session.ConfigPath));

                using (Dialogs dialogs = new Dialogs(null))
                {
                    // Yes removes the registration from the tree and the configuration, but the
                    // database must stay on the server.
                    dialogs.MessageAnswer = DialogResult.Yes;
                    Session.Menu(node, "&Delete Database Registration...");
                }
                Assert.Empty(session.Root.Children);
                Assert.Empty(session.RegisteredAliases());
                Assert.True(SqlServer.DatabaseExists(Session.Server, null, null, database.Name));
            }
        }

        [Fact]
        public void Job14_DeleteDropsTheDatabaseFromTheServer_NoChangesNothing()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                DatabaseNode node = Open(session, database, "", "");

                using (Dialogs dialogs = new Dialogs(null))
                {
                    // No on the drop confirmation must leave both the node and the database.
                    dialogs.MessageAnswer = DialogResult.No;
                    Session.Menu(node, "&Delete...");
                    Assert.StartsWith("Are you sure you want to permanently delete Database " + database.Name, Assert.Single(dialogs.Messages));
                }
                Assert.Same(node, Assert.Single(session.Root.Children));
                Assert.True(SqlServer.DatabaseExists(Session.Server, null, null, database.Name));

                using (Dialogs dialogs = new Dialogs(null))
                {
                    dialogs.MessageAnswer = DialogResult.Yes;
                    Session.Menu(node, "&Delete...");
                    // With Yes the confirmation stays the only message, so the drop raises no
                    // error box.
                    Assert.Single(dialogs.Messages);
                }
                Assert.Empty(session.Root.Children);
                Assert.False(SqlServer.DatabaseExists(Session.Server, null, null, database.Name));
            }
        }

        [Fact]
        public void Rules_DeleteWithAPlainRegisteredLoginWarnsAndKeepsTheDatabase()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                // aped_user gets only db_datareader, so the registered login can read the database
                // but not drop it.
                SqlServer.AddDatabaseRole(Session.Server, "", "", database.Name, "aped_user", "db_datareader");
                DatabaseNode node = Open(session, database, "aped_user", "aped_user_pwd");

                using (Dialogs dialogs = new Dialogs(null))
                {
                    dialogs.MessageAnswer = DialogResult.Yes;
                    Session.Menu(node, "&Delete...");
                    // Only the last message is checked, since the confirmation comes before the
                    // warning.
                    Assert.EndsWith("You don't have permission to drop this database from the server.", dialogs.Messages.Last());
                }
                Assert.Same(node, Assert.Single(session.Root.Children));
                Assert.True(SqlServer.DatabaseExists(Session.Server, null, null, database.Name));
            }
        }

        [Fact]
        public void Job16_ChangedDescriptionIsReadBackFromTheDatabase()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            using (Form console = new Form())
            {
                DatabaseNode node = Open(session, database, "", "");
                OcxHost host = new OcxHost();
                // The host sits in a shown form, so setting ActiveControl below can move focus
                // away from the description box.
                console.Controls.Add(host);
                console.Show();
                node.InitOcx(host);

                // The command makes the description box editable.
                Session.Menu(node, "&Change Database Description...");
                TextBox description = (TextBox)Dialogs.Find(node.UserControl, "txtDescription");
                Assert.False(description.ReadOnly);
                description.Text = "Reviewed plant data";
                // The user clicks elsewhere in the pane: the edit ends.
                console.ActiveControl = Dialogs.Find(node.UserControl, "lvGeneral");
                Assert.True(description.ReadOnly);
                console.Close();

                // Starting again rebuilds the node and its pane, so the text must come from the
                // database and not from the edited box.
                node = Start(session);
                Assert.True(node.InitOcx(new OcxHost()));
                Assert.Equal("Reviewed plant data", Dialogs.Find(node.UserControl, "txtDescription").Text);
            }
        }
    }
}
