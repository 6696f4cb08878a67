/*
 * Drives the Selected Compounds node of the snap-in through its own menu commands against a
 * database each test creates and disposes. Compounds are seeded and read back through a separate
 * SqlServerDatabase connection, while Open registers the database with a Session, starts it and
 * walks the tree down to the node, building its pane with InitOcx. Dialog-driven commands run
 * inside a Dialogs scope whose callback fills in the expected form, returns false for any other
 * form type, and collects message boxes in Messages. Outcomes are checked three ways: the rows of
 * the node's pane, its child nodes, and what a fresh connection finds in the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelneLia.APED;
using BelneLia.APED.ApedDataManager;
using BelneLia.APED.ApedDataProvider;
using BelneLia.APED.Controls;
using Ironring.Management.MMC;
using Ironring.Management.UI;
using Xunit;

namespace ApedDataManager.Tests
{
    /// <summary>
    /// The Selected Compounds node's jobs (17 to 20) and the find dialog's rules, from the node's
    /// own menu handlers and events, behind the licence check, on a database made by the test.
    /// </summary>
    public class CompoundsNodeTests
    {
        /// <summary>
        /// Each call opens its own connection rather than sharing one, passing the test database's
        /// name as both alias and initial catalog, with null user and password.
        /// </summary>
        private static SqlServerDatabase Connect(TestDatabase database)
        {
            SqlServerDatabase connection = new SqlServerDatabase();
            connection.Connect(database.Name, Session.Server, null, null, database.Name);
            return connection;
        }

        private static ICompound AddCompound(TestDatabase database, string name, string alias)
        {
            ICompound compound = null;
            // The new compound comes back through the ref argument, so the helper returns whatever
            // the manager put there, or null if it set nothing; NAME and ALIAS are the identifier
            // keys.
            Connect(database).CompoundManager.AddCompound(new SortedList { { "NAME", name }, { "ALIAS", alias } }, ref compound);
            return compound;
        }

        private static ICompound FindByName(TestDatabase database, string name)
        {
            ICompoundManager manager = Connect(database).CompoundManager;
            IIdentifier identifier = null;
            ICompound compound = null;
            // GetCompound matches the name against a given identifier, so the NAME identifier is
            // fetched first; Job20 relies on the lookup yielding null once the compound has been
            // deleted.
            manager.GetIdentifier("NAME", ref identifier);
            manager.GetCompound(name, identifier, ref compound);
            return compound;
        }

        /// <summary>
        /// Registers the database, expands the root and the database node, shows the Selected
        /// Compounds node's pane and expands it.
        /// </summary>
        private static CompoundsNode Open(Session session, TestDatabase database)
        {
            // Alias and catalog are both the database name, with empty user and password;
            // registering before Start lets the root show this database as its first child.
            session.Register(database.Name, database.Name, "", "");
            session.Start();
            session.Root.OnExpand();
            // Index 0 is taken because this database is the only one registered in the session.
            BaseNode databaseNode = (BaseNode)session.Root.Children[0];
            databaseNode.OnExpand();
            CompoundsNode compounds = databaseNode.Children.OfType<CompoundsNode>().Single();
            // InitOcx builds the node's UserControl, which Pane and Find read; the assertion fails
            // the test at once if the pane was not built.
            Assert.True(compounds.InitOcx(new OcxHost()));
            compounds.OnExpand();
            return compounds;
        }

        /// <summary>
        /// "Find Compounds...": searches NAME for the text, checks every match (when check is
        /// set) and clicks the button; returns the number of matches listed.
        /// </summary>
        private static int Find(CompoundsNode compounds, string text, bool check, string button)
        {
            // Stays -1 if the compound dialog never opened, so callers can tell a missing dialog
            // from an empty search.
            int found = -1;
            using (Dialogs dialogs = new Dialogs(form =>
            {
                if (!(form is DbankCompoundDialogBox))
                    return false;
                // The text is a pattern with * as wildcard: "*THAN*" matches METHANE and ETHANOL
                // but not WATER, giving 2 in Job17.
                Dialogs.Find(form, "txtSearch").Text = text;
                ((Button)Dialogs.Find(form, "btnSearch")).PerformClick();
                ListView list = (ListView)Dialogs.Find(form, "lvCompounds");
                // The count is taken before any button is clicked, so it reports the matches even
                // when the dialog is then cancelled.
                found = list.Items.Count;
                foreach (ListViewItem item in list.Items)
                    item.Checked = check;
                // The button decides the outcome: btnOK adds the checked matches to the selection,
                // while btnCancel leaves it unchanged, as the rules test shows.
                return Dialogs.Click(form, button);
            }))
            {
                Session.Menu(compounds, "Find Compounds...");
                // No message box may appear during the find, whether or not anything matched.
                Assert.Empty(dialogs.Messages);
            }
            return found;
        }

        private static List<string> Pane(CompoundsNode compounds)
        {
            // Reads the first-column text of each row in list order, which the tests show sorted
            // by name.
            ListView list = (ListView)Dialogs.Find(compounds.UserControl, "lvCompounds");
            return list.Items.Cast<ListViewItem>().Select(item => item.Text).ToList();
        }

        private static List<string> Tree(BaseNode node)
        {
            return node.Children.Cast<BaseNode>().Select(child => child.DisplayName).ToList();
        }

        [Fact]
        public void Job17_FindCompoundsPutsTheCheckedMatchesInThePaneAndTheTree()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                AddCompound(database, "WATER", "H2O");
                AddCompound(database, "METHANE", "CH4");
                AddCompound(database, "ETHANOL", "C2H5OH");
                CompoundsNode compounds = Open(session, database);

                // Two of the three seeded names contain THAN, and both are checked and confirmed.
                Assert.Equal(2, Find(compounds, "*THAN*", true, "btnOK"));

                Assert.Equal(new[] { "ETHANOL", "METHANE" }, Pane(compounds));
                Assert.Equal(new[] { "ETHANOL", "METHANE" }, Tree(compounds));
                // Every child built from the dialog is a CompoundNode, not just a generic node.
                Assert.All(compounds.Children.Cast<BaseNode>(), node => Assert.IsType<CompoundNode>(node));

                // A batch add or remove reports only the compounds it really added or removed.
                List<string> reported = new List<string>();
                // Collects the AspenName of every compound each add or remove event carries, in
                // event order.
                DbankCompoundsEventHandler report = (sender, list, type, name) => reported.AddRange(list.Cast<IDbankCompound>().Select(dbc => dbc.AspenName));
                compounds.SelectedCompounds.CompoundsAdded += report;
                compounds.SelectedCompounds.CompoundsRemoved += report;
                // "*" matches all three, but ETHANOL and METHANE are already selected, so only
                // WATER should be reported as added.
                Assert.Equal(3, Find(compounds, "*", true, "btnOK"));
                IDbankCompound water;
                compounds.SelectedCompounds.GetCompound("WATER", out water);
                // WATER is removed twice in one batch, once as the selected instance and once as a
                // new DbankCompound built from the same database row, yet only one removal is
                // reported.
                compounds.SelectedCompounds.Removes(new ArrayList { water, new DbankCompound(FindByName(database, "WATER")) }, ApedNodeType.SelectedCompounds, compounds.NodeName);
                // One WATER from the add, one from the remove, so neither event carried a compound
                // it did not really change.
                Assert.Equal(new[] { "WATER", "WATER" }, reported);
            }
        }

        [Fact]
        public void Rules_FindWithNoMatchOrCancelAddsNothingAndASelectedCompoundIsNotAddedTwice()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                AddCompound(database, "WATER", "H2O");
                AddCompound(database, "METHANE", "CH4");
                CompoundsNode compounds = Open(session, database);

                // No compound matches, so confirming adds nothing.
                Assert.Equal(0, Find(compounds, "NOSUCH*", true, "btnOK"));
                // One compound matches, but Cancel discards the checked selection.
                Assert.Equal(1, Find(compounds, "WATER", true, "btnCancel"));
                Assert.Equal(0, compounds.SelectedCompounds.Count);
                Assert.Empty(Pane(compounds));
                Assert.Empty(Tree(compounds));

                // The same find is confirmed twice; the second run must not add WATER again.
                Find(compounds, "WATER", true, "btnOK");
                Find(compounds, "WATER", true, "btnOK");
                Assert.Equal(1, compounds.SelectedCompounds.Count);
                Assert.Equal(new[] { "WATER" }, Pane(compounds));
                Assert.Equal(new[] { "WATER" }, Tree(compounds));

                // A compound added to the list alone gets its row and its node as well.
                compounds.SelectedCompounds.Add(new DbankCompound(FindByName(database, "METHANE")));
                // Adding to SelectedCompounds directly, without the dialog, still updates the pane
                // (sorted) and the tree (appended).
                Assert.Equal(new[] { "METHANE", "WATER" }, Pane(compounds));
                Assert.Equal(new[] { "WATER", "METHANE" }, Tree(compounds));
            }
        }

        [Fact]
        public void Job18_CreateNewCompoundsAddsTheCompoundToTheDatabaseAndTheSelection()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                // Runs as an administrator, as the other admin-command tests do, before the node
                // is opened.
                GlobalControl.runAdmin = true;
                CompoundsNode compounds = Open(session, database);
                using (Dialogs dialogs = new Dialogs(form =>
                {
                    if (!(form is ApedCompoundsWizardForm))
                        return false;
                    ((DataGridView)Dialogs.Find(form, "dgvCompounds")).Rows.Add("PROPANE", "C3H8", "C3H8", "74-98-6");
                    return Dialogs.Click(form, "btnFinish");
                }))
                {
                    Session.Menu(compounds, "&Create New Compounds...");
                    Assert.Empty(dialogs.Messages);
                }

                ICompound compound = FindByName(database, "PROPANE");
                Assert.NotNull(compound);
                // The second grid column is stored as Compound2Name and the fourth as
                // Compound4Name.
                Assert.Equal("C3H8", compound.Compound2Name);
                Assert.Equal("74-98-6", compound.Compound4Name);
                // The created compound also joins the selection, so it appears as the node's only
                // child.
                Assert.Equal(new[] { "PROPANE" }, Tree(compounds));
            }
        }

        [Fact]
        public void Job19_IdentifierAndGlobalPropertyAddedInTheManagerAreInTheDatabase()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                GlobalControl.runAdmin = true;
                CompoundsNode compounds = Open(session, database);
                using (Dialogs dialogs = new Dialogs(form =>
                {
                    if (!(form is ApedIdentifiersAndGlobalPropertiesManagerForm))
                        return false;
                    Dialogs.Find(form, "txtIdentifier").Text = "SMILES";
                    ((Button)Dialogs.Find(form, "btnAddIdentifier")).PerformClick();
                    ((TabControl)Dialogs.Find(form, "tcManager")).SelectedIndex = 1;
                    Dialogs.Find(form, "txtPropertyName").Text = "DHFORM";
                    Dialogs.Find(form, "txtPropertyDescription").Text = "Heat of formation";
                    ((Button)Dialogs.Find(form, "btnAddProperty")).PerformClick();
                    return Dialogs.Click(form, "btnClose");
                }))
                {
                    Session.Menu(compounds, "&Compound Identifiers and Global Properties...");
                    Assert.Empty(dialogs.Messages);
                }

                SqlServerDatabase connection = Connect(database);
                ICollection identifiers = null;
                connection.CompoundManager.GetAllIdentifiers(ref identifiers);
                // Checked through a fresh connection, so the identifier must have been written to
                // the database.
                Assert.Contains("SMILES", identifiers.Cast<IIdentifier>().Select(identifier => identifier.Name));
                ICollection properties = null;
                connection.PropertyManager.GetAllProperties(null, false, ref properties);
                // Exactly one property is returned, so a new database holds no others and the form
                // added one, not several.
                IProperty property = Assert.Single(properties.Cast<IProperty>());
                Assert.Equal(new[] { "DHFORM", "Heat of formation", "GLOBAL" }, new[] { property.Name, property.Description, property.Kind });
            }
        }

        [Fact]
        public void Job20_CompoundPaneShowsItsGlobalPropertyValueAndDeleteRemovesTheCompound()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                GlobalControl.runAdmin = true;
                ICompound water = AddCompound(database, "WATER", "H2O");
                SqlServerDatabase connection = Connect(database);
                // The property is created before the node is opened, so the compound pane finds it
                // on first load.
                connection.CompoundManager.AddGlobalProperty("MW", "Molecular weight");
                ICollection properties = null;
                // The IProperty object is fetched back because the gateway call takes the property
                // itself, not its name.
                connection.PropertyManager.GetAllProperties(null, false, ref properties);
                new CompoundPropertyGateway().SetGlobalPropertyValue(connection, water, properties.Cast<IProperty>().Single(), 1, "18.015");
                CompoundsNode compounds = Open(session, database);
                // Calls the node's add handler directly, building the compound's child node
                // without the find dialog.
                compounds.CompoundsAdded(new ArrayList { new DbankCompound(water) });
                CompoundNode node = (CompoundNode)Assert.Single(compounds.Children);

                Assert.True(node.InitOcx(new OcxHost()));
                DataGridViewRow row = ((DataGridView)Dialogs.Find(node.UserControl, "dgvGlobalProperties")).Rows[0];
                // The grid shows the property name, the number passed to SetGlobalPropertyValue
                // and the stored value, in that order.
                Assert.Equal(new object[] { "MW", 1, "18.015" }, new[] { row.Cells[0].Value, row.Cells[1].Value, row.Cells[2].Value });

                // An edited value becomes a pending change when the node is left.
                row.Cells[2].Value = "18.02";
                // Leaving the node records the edited cell as a pending change rather than writing
                // it to the database.
                node.OnDeselectScope();
                // Reads the snap-in's private static table of open databases by reflection, keyed
                // by database name.
                SortedList apedDatabases = (SortedList)typeof(ApedDataManagerSnapIn).GetField("myApedDatabases", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                ApedChangedProperty change = (ApedChangedProperty)Assert.Single(((IApedDatabase)apedDatabases[database.Name]).AllChangedProperties.Values);
                // The change keeps both the stored value and the edited one.
                Assert.Equal(new[] { "MW", "18.015", "18.02" }, new[] { change.Property.Name, change.OldValue, change.NewValue });

                using (Dialogs dialogs = new Dialogs(null))
                {
                    // Every confirmation is answered Yes, so the delete goes ahead.
                    dialogs.MessageAnswer = DialogResult.Yes;
                    Session.Menu(node, "&Delete...");
                    // Exactly one message, the confirmation naming the compound, is shown.
                    Assert.StartsWith("Are you sure you want to permamnently delete Compound WATER", Assert.Single(dialogs.Messages));
                }
                // The compound is gone from the database, from the tree, and from the pane once it
                // is rebuilt.
                Assert.Null(FindByName(database, "WATER"));
                Assert.Empty(compounds.Children);
                Assert.True(compounds.InitOcx(new OcxHost()));
                Assert.Empty(Pane(compounds));
            }
        }
    }
}
