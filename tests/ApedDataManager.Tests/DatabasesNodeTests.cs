/*
 * Tests the root node: listing and expanding registered databases, the registration wizard and its
 * refusals, the commands a node offers for its registered login, the security string command, the
 * authentication choice and context help. Registration goes through Register, which answers
 * RegisteredDatabaseForm and returns the Dialogs with its recorded Forms and Messages. Results are
 * checked on the root's pane and children, on the aliases the session reports as registered and on
 * the configuration file. Tests that change bFIPS or bCompanyLicMgrStr save the flag and restore
 * it in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BelneLia.APED;
using BelneLia.APED.ApedDataManager;
using BelneLia.APED.Controls.SaveSecurity;
using Ironring.Management.MMC;
using Ironring.Management.UI;
using SqlServerStandIn;
using Xunit;
using MenuItem = Ironring.Management.MMC.MenuItem;

namespace ApedDataManager.Tests
{
    /// <summary>
    /// The root node's jobs (2, 3, 9, 10, 26) and the rules the database nodes act on, each from
    /// the node's own event or menu handler, behind the licence check (iSkip 1).
    /// </summary>
    public class DatabasesNodeTests
    {
        private static List<string> Names(IEnumerable nodes)
        {
            // Display names of the given nodes, in the order they are given.
            return nodes.Cast<BaseNode>().Select(node => node.DisplayName).ToList();
        }

        /// <summary>
        /// "Register Databases...": the server is this machine with Windows authentication, the
        /// databases are listed, the one named is checked, OK.
        /// </summary>
        private static Dialogs Register(Session session, string name, DialogResult messageAnswer)
        {
            using (Dialogs dialogs = new Dialogs(form =>
            {
                if (!(form is RegisteredDatabaseForm))
                    return false;
                // The server is set through the text box and the login left empty before the list
                // is filled.
                Dialogs.Find(form, "txtServer").Text = Session.Server;
                Dialogs.Find(form, "txtUser").Text = "";
                ((Button)Dialogs.Find(form, "btnListDatabases")).PerformClick();
                // Checks only the row whose text is name and unchecks every other, so at most one
                // database is registered.
                foreach (ListViewItem item in ((ListView)Dialogs.Find(form, "lvDatabases")).Items)
                    item.Checked = item.Text == name;
                return Dialogs.Click(form, "btnOkay");
            }))
            {
                // Set before the menu runs, so it answers any question the command asks, such as
                // the one about an alias that already exists.
                dialogs.MessageAnswer = messageAnswer;
                Session.Menu(session.Root, "&Register Databases...");
                return dialogs;
            }
        }

        [Fact]
        public void Job2_RootListsTheConfiguredDatabaseAndExpandsToOneNode()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                session.Register(database.Name, database.Name, "", "");
                session.Start();
                DatabasesNode root = session.Root;

                // The pane lists the configured database before the root is expanded.
                Assert.True(root.InitOcx(new OcxHost()));
                ListView list = (ListView)Dialogs.Find(root.UserControl, "lvDatabases");
                Assert.Equal(new[] { database.Name }, list.Items.Cast<ListViewItem>().Select(item => item.Text));

                root.OnExpand();
                Assert.IsType<DatabaseNode>(Assert.Single(root.Children));
                Assert.Equal(new[] { database.Name }, Names(root.Children));

                // A refresh must not add a second node for the same database.
                root.OnRefresh();
                Assert.Equal(new[] { database.Name }, Names(root.Children));
            }
        }

        [Fact]
        public void Job3_RegisterDatabasesAddsTheCheckedDatabaseToTreeAndConfigurationFile()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                session.Start();

                Dialogs dialogs = Register(session, database.Name, DialogResult.OK);

                // Only the registration form opened, and no message appeared.
                Assert.Equal(new[] { "RegisteredDatabaseForm" }, dialogs.Forms);
                Assert.Empty(dialogs.Messages);
                session.Root.OnExpand();
                Assert.Equal(new[] { database.Name }, Names(session.Root.Children));
                Assert.Equal(new[] { database.Name }, session.RegisteredAliases().Cast<string>());
            }
        }

        [Fact]
        public void Job3_RegistrationRules()
        {
            // Saved so the finally block restores it, whatever the steps set.
            bool fips = GlobalControl.bFIPS;
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                try
                {
                    GlobalControl.bFIPS = false;
                    session.Start();
                    session.Root.OnExpand();

                    // Schema versions outside 22..39 are skipped without a message.
                    foreach (int version in new[] { 21, 40 })
                    {
                        // The same database is re-versioned before each attempt; 21 and 40 both
                        // pass without a message, yet nothing gets registered.
                        database.SetSchemaVersion(version);
                        Assert.Empty(Register(session, database.Name, DialogResult.OK).Messages);
                        Assert.Empty(session.RegisteredAliases());
                    }

                    // With FIPS on, a version-33 user database is refused with the code's message.
                    GlobalControl.bFIPS = true;
                    database.SetSchemaVersion(33);
                    string message = Assert.Single(Register(session, database.Name, DialogResult.OK).Messages);
                    Assert.StartsWith(database.Name + " was created with non-FIPS validated cryptographic algorithms", message);
                    Assert.Empty(session.RegisteredAliases());
                    // The refused database must not appear as a node either.
                    Assert.Empty(session.Root.Children);

                    // Registered once; registering the same alias again asks first, and No changes nothing.
                    GlobalControl.bFIPS = false;
                    // Version 39 with FIPS off is accepted; its node and the configuration text
                    // are kept for the comparison after the No answer.
                    database.SetSchemaVersion(39);
                    Assert.Empty(Register(session, database.Name, DialogResult.OK).Messages);
                    BaseNode node = (BaseNode)Assert.Single(session.Root.Children);
                    string configuration = File.ReadAllText(session.ConfigPath);

                    // Answering No to the question must keep the same node instance and an
                    // unchanged file.
                    message = Assert.Single(Register(session, database.Name, DialogResult.No).Messages);
                    Assert.StartsWith("One or more of the selected database names already exists.", message);
                    Assert.Same(node, Assert.Single(session.Root.Children));
                    Assert.Equal(configuration, File.ReadAllText(session.ConfigPath));
                }
                finally
                {
                    GlobalControl.bFIPS = fips;
                }
            }
        }

        [Fact]
        public void Rules_EmptyServerNameIsRefusedWithItsMessage()
        {
            using (Session session = new Session(true))
            {
                session.Start();
                Dialogs dialogs = null;
                // Set once OK has been pressed with the empty server.
                bool clicked = false;
                using (dialogs = new Dialogs(form =>
                {
                    if (!(form is RegisteredDatabaseForm))
                        return false;
                    if (!clicked)
                    {
                        Dialogs.Find(form, "txtServer").Text = "";
                        // The first turn clears the server and presses OK, then returns false
                        // whatever the click gave.
                        clicked = Dialogs.Click(form, "btnOkay");
                        return false;
                    }
                    // The form stays open after the refusal; the user cancels.
                    return dialogs.Messages.Count > 0 && Dialogs.Click(form, "btnCancel");
                }))
                {
                    Session.Menu(session.Root, "&Register Databases...");
                }

                Assert.Equal(new[] { "The server name is required." }, dialogs.Messages);
                Assert.Empty(session.RegisteredAliases());
            }
        }

        [Fact]
        public void Rules_DatabaseNodeRolesFollowTheRegisteredLogin()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                // Both aliases point at the same database; aped_user may only read it.
                SqlServer.AddDatabaseRole(Session.Server, "", "", database.Name, "aped_user", "db_datareader");
                session.Register("admin_" + database.Name, database.Name, "aped_admin", "aped_admin_pwd");
                session.Register("user_" + database.Name, database.Name, "aped_user", "aped_user_pwd");
                // An administrator's console, whose Windows login is a plain one: the
                // registered logins decide.
                GlobalControl.runAdmin = true;
                GlobalControl.currentLogin = "aped_user";
                session.Start();

                session.Root.OnExpand();

                // Sorting by name puts "admin_" before "user_" ('a' before 'u'), whatever order
                // the expand produced.
                DatabaseNode[] nodes = session.Root.Children.Cast<DatabaseNode>().OrderBy(node => node.DisplayName).ToArray();
                Assert.Equal(new[] { "admin_" + database.Name, "user_" + database.Name }, nodes.Select(node => node.DisplayName));
                // An administrator's node offers the edit and delete commands; a reader's does not.
                Func<DatabaseNode, string[]> tasks = node => node.m_MenuItems.Cast<MenuItem>()
                    .Where(item => item.Name == "&Delete..." || item.Name == "&Change Database Description...")
                    .Select(item => item.Name).ToArray();
                // The two names come in the order they hold in m_MenuItems.
                Assert.Equal(new[] { "&Delete...", "&Change Database Description..." }, tasks(nodes[0]));
                Assert.Empty(tasks(nodes[1]));
            }
        }

        [Fact]
        public void Job9_SecurityStringShowsTheErrorWhenTheLicenceServerRefuses()
        {
            // Saved so the finally block restores it after it is cleared below.
            bool fetched = GlobalControl.bCompanyLicMgrStr;
            using (Session session = new Session(true))
            {
                try
                {
                    session.Start();
                    // The skip stored its fixed string; the command asks the licence server when none is stored.
                    GlobalControl.bCompanyLicMgrStr = false;
                    using (Dialogs dialogs = new Dialogs(null))
                    {
                        Session.Menu(session.Root, "&View Database Security String...");
                        Assert.Equal(new[] { "An error occurred while retrieving database security string." }, dialogs.Messages);
                    }
                }
                finally
                {
                    GlobalControl.bCompanyLicMgrStr = fetched;
                }
            }
        }

        [Fact]
        public void Job10_AuthenticationMethodChoiceIsStored()
        {
            using (Session session = new Session(true))
            {
                // Starts from 0, so SQLAuthentication being true afterwards can only come from the
                // choice made here.
                session.Setting("SQLAuthentication", 0);
                session.Start();

                Session.Menu(session.Root, "&Select User Authentication Method...");
                // The form is still open when Menu returns, so it is found among the open forms.
                Form form = Application.OpenForms.Cast<Form>().Single(open => open is ApedSQLAuthPreferenceForm);
                ((RadioButton)Dialogs.Find(form, "rbSQLServer")).Checked = true;
                ((Button)Dialogs.Find(form, "btnOK")).PerformClick();

                Assert.True(GlobalControl.SQLAuthentication);
                // A new form reads the stored choice, so its SQL Server option must come up
                // checked.
                using (ApedSQLAuthPreferenceForm again = new ApedSQLAuthPreferenceForm())
                    Assert.True(((RadioButton)Dialogs.Find(again, "rbSQLServer")).Checked);
            }
        }

        [Fact]
        public void Job26_ContextHelpHandsTheWelcomeTopicToTheHelpViewer()
        {
            using (Session session = new Session(true))
            {
                string viewer = Path.Combine(session.Folder, "viewer.sh");
                string shown = Path.Combine(session.Folder, "shown.txt");
                // The script writes its first argument to shown.txt with printf and no newline, so
                // the file holds exactly the argument the viewer received.
                File.WriteAllText(viewer, "#!/bin/sh\nprintf '%s' \"$1\" > '" + shown + "'\n");
                // WaitForExit ensures the script is executable before the snap-in can run it.
                System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
                session.Setting("HelpViewer", viewer);
                session.Start();

                session.Root.OnContextHelp();

                // Polls up to 100 times at 100 ms, about 10 seconds, since the viewer runs as a
                // separate process.
                for (int i = 0; i < 100 && !File.Exists(shown); i++)
                    Thread.Sleep(100);
                // The shell's redirect creates the file before printf writes into it, so a short
                // extra wait lets the write finish before the read.
                Thread.Sleep(100);
                Assert.Equal(GlobalControl.HelpFile + "#html/Welcome.htm", File.ReadAllText(shown));
            }
        }
    }
}
