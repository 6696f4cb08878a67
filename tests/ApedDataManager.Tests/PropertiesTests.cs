/*
 * Tests the Properties and Parameters pages and a databank's data sheets by driving nodes, menus
 * and grids as the console would. Each test makes its own database and a licensed Session, and may
 * fill the database with the fixture rows. It then registers and expands the database down to its
 * single DatabaseNode. Menu handlers block in modal forms until a Dialogs instance clicks them,
 * and it records which forms it answered and the message-box texts. Results are checked in the
 * grids, in the pending changes the snap-in keeps in its static table, and by querying the
 * database directly.
 */
using System;
using System.Collections;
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
    /// Properties and Parameters (jobs 21, 22, 15) and a databank's data sheets (job 25), behind
    /// the licence check, on a database the test fills: WATER and ETHANOL, databanks BANK1 and
    /// BANK2, TC (pure, in K) with 647.1 for WATER in BANK1 and 650 in BANK2, NRTL (binary) with
    /// 0.3 for WATER/ETHANOL in BANK1.
    /// </summary>
    public class PropertiesTests
    {
        /// <summary>
        /// Compound ids are 1 for WATER and 2 for ETHANOL; pure TC rows carry compound2_id 0, and
        /// the NRTL row pairs 1 with 2. ETHANOL has no TC value, so its sheet cells come out empty.
        /// </summary>
        private const string Data =
            "INSERT INTO compounds (compound_id) VALUES (1), (2);" +
            "INSERT INTO compound_identifiers VALUES (1, 1, 'WATER'), (2, 1, 'ETHANOL');" +
            "INSERT INTO databanks (databank_id, name) VALUES (1, 'BANK1'), (2, 'BANK2');" +
            "INSERT INTO units (unit_id, name) VALUES (1, 'K');" +
            "INSERT INTO properties (property_id, name, kind, unit_id) VALUES (1, 'TC', 'PURE', 1), (2, 'NRTL', 'BINARY', NULL);" +
            "INSERT INTO property_values (databank_id, property_id, compound1_id, compound2_id, value) VALUES (1, 1, 1, 0, 647.1), (2, 1, 1, 0, 650), (1, 2, 1, 2, 0.3);";


        /// <summary>
        /// The database registered and expanded, its data filled in first when given.
        /// </summary>
        private static DatabaseNode Open(Session session, TestDatabase database, string data)
        {
            // The rows go in before Register and Start, so the first expand already reads them;
            // with null the new database stays empty, as Job21 needs.
            if (data != null)
                database.Sql(data);
            // The alias and the catalog are both the database name, which is what ApedDatabase
            // later looks up; the empty user means Windows authentication.
            session.Register(database.Name, database.Name, "", "");
            // Start clears the static snap-in state and creates the snap-in, which reads the
            // configuration file that Register has just written, so Register must come first.
            session.Start();
            session.Root.OnExpand();
            // Assert.Single fails unless the root lists exactly one child.
            DatabaseNode node = (DatabaseNode)Assert.Single(session.Root.Children);
            node.OnExpand();
            return node;
        }

        private static T Child<T>(BaseNode node)
        {
            // Single throws when the node has no child of type T or more than one, so each call
            // also checks the tree's shape; the node must already be expanded.
            return node.Children.OfType<T>().Single();
        }

        private static IApedDatabase ApedDatabase(string alias)
        {
            // Reads the snap-in's private static table by reflection, keyed by alias.
            // Session.Start and Dispose set it to null, so it is only usable between Open and the
            // end of the session.
            SortedList apedDatabases = (SortedList)typeof(ApedDataManagerSnapIn).GetField("myApedDatabases", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return (IApedDatabase)apedDatabases[alias];
        }

        /// <summary>
        /// The compounds put in the selected compounds as Find Compounds does.
        /// </summary>
        private static void Select(DatabaseNode node, params string[] names)
        {
            CompoundsNode compounds = Child<CompoundsNode>(node);
            ICompoundManager manager = ((ISupportsCompounds)compounds.Database).CompoundManager;
            IIdentifier identifier = null;
            // Every name is resolved through the NAME identifier.
            manager.GetIdentifier("NAME", ref identifier);
            ArrayList list = new ArrayList();
            foreach (string name in names)
            {
                ICompound compound = null;
                manager.GetCompound(name, identifier, ref compound);
                // The order of names becomes the order of sheet rows: WATER then ETHANOL gives row
                // 0 WATER and row 1 ETHANOL.
                list.Add(new DbankCompound(compound));
            }
            compounds.CompoundsAdded(list);
        }

        /// <summary>
        /// The sheet's rows of a databank page: the values of the named column by the row's first cell.
        /// </summary>
        private static string[] Column(Control sheet, string databank, string column)
        {
            // The grid for "BANK1" is named "gridBANK1"; Job25 checks that a grid is absent with
            // Find directly, not through this helper.
            DataGridView grid = (DataGridView)Dialogs.Find(sheet, "grid" + databank);
            // A null cell concatenates as empty, so a compound without a value reads "ETHANOL=".
            return grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value + "=" + row.Cells[column].Value).ToArray();
        }

        [Fact]
        public void Job21_PropertyAddedInTheManagerIsListedByThePropertyManagerAndThePane()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                DatabaseNode databaseNode = Open(session, database, null);
                PropertiesAndParametersNode node = Child<PropertiesAndParametersNode>(databaseNode);
                Assert.True(node.InitOcx(new OcxHost()));
                // Until a property exists, the pane has no lvPure list.
                Assert.Null(Dialogs.Find(node.UserControl, "lvPure"));

                // Cancel runs first, so its null result shows that nothing was written before OK
                // applies the same edits.
                foreach (string button in new[] { "btnCancel", "btnOK" })
                {
                    // Returning false leaves other forms unanswered, to be offered again on a
                    // later tick.
                    using (Dialogs dialogs = new Dialogs(form =>
                    {
                        if (!(form is ApedPropertiesAndParametersManagerForm))
                            return false;
                        // New rows of the grids, as typed: a unit, and a property in it (its kind left blank).
                        ((DataGridView)Dialogs.Find(form, "gridUnits")).Rows.Add("K", "TEMPERATURE");
                        ((DataGridView)Dialogs.Find(form, "gridProperties")).Rows.Add("TC", "Critical temperature", null, "K");
                        return Dialogs.Click(form, button);
                    }))
                    {
                        // The handler returns only after Dialogs has clicked the form closed.
                        Session.Menu(node, "&Properties and Parameters...");
                        Assert.Equal(new[] { "ApedPropertiesAndParametersManagerForm" }, dialogs.Forms);
                        Assert.Empty(dialogs.Messages);
                    }
                    // Cancel changes nothing; OK adds the unit and the property.
                    Assert.Equal(button == "btnOK" ? "TC PURE K" : null, database.Sql("SELECT p.name || ' ' || p.kind || ' ' || u.name FROM properties p JOIN units u ON u.unit_id = p.unit_id"));
                }

                ICollection properties = null;
                ((ISupportsProperties)Child<CompoundsNode>(databaseNode).Database).PropertyManager.GetAllProperties(null, false, ref properties);
                Assert.Equal(new[] { "TC K" }, properties.Cast<IProperty>().Select(property => property.Name + " " + property.Unit));
                ListView list = (ListView)Dialogs.Find(node.UserControl, "lvPure");
                Assert.Equal(new[] { "TC" }, list.Items.Cast<ListViewItem>().Select(item => item.Text));
            }
        }

        [Fact]
        public void Job22_SheetsShowTheSelectedCompoundsValuesAndAnEditBecomesPendingWhenTheNodeIsLeft()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                DatabaseNode databaseNode = Open(session, database, Data);
                Select(databaseNode, "WATER", "ETHANOL");
                PropertiesAndParametersNode node = Child<PropertiesAndParametersNode>(databaseNode);
                // Expanding creates the PureNode and BinaryNode children.
                node.OnExpand();
                PureNode pure = Child<PureNode>(node);
                Assert.True(pure.InitOcx(new OcxHost()));
                // WATER is 647.1 in BANK1 and 650 in BANK2; each databank's grid shows only its
                // own value.
                Assert.Equal(new[] { "WATER=647.1", "ETHANOL=" }, Column(pure.UserControl, "BANK1", "TC/1"));
                Assert.Equal(new[] { "WATER=650", "ETHANOL=" }, Column(pure.UserControl, "BANK2", "TC/1"));

                // Leaving the sheet without an edit records nothing; an edit is pending once left.
                IApedDatabase apedDatabase = ApedDatabase(database.Name);
                pure.OnDeselectScope();
                Assert.Empty(apedDatabase.AllChangedProperties);
                // The sheet is shown again before the edit; row 1 is ETHANOL, second in the Select
                // order.
                Assert.True(pure.InitOcx(new OcxHost()));
                ((DataGridView)Dialogs.Find(pure.UserControl, "gridBANK1")).Rows[1].Cells["TC/1"].Value = "514";
                pure.OnDeselectScope();
                ApedChangedProperty change = (ApedChangedProperty)Assert.Single(apedDatabase.AllChangedProperties.Values);
                // ETHANOL had no value, so the old value is empty and the expected text has two
                // spaces before 514.
                Assert.Equal("BANK1 TC ETHANOL  514", change.Databank.Name + " " + change.Property.Name + " " + change.Compounds[0].Compound1Name + " " + change.OldValue + " " + change.NewValue);

                // Shown twice, the sheet's add-compounds event reaches the node once.
                Delegate added = (Delegate)typeof(ApedPropertySheetCtl).GetField("NewCompoundsAdded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pure.UserControl);
                // After two InitOcx calls the private event still has one handler, so showing the
                // sheet again does not subscribe twice.
                Assert.Single(added.GetInvocationList());

                // After a ChangeDatabase update, the sheet shown again reads the new connection.
                SqlServerDatabase reconnected = new SqlServerDatabase();
                Assert.True(reconnected.Connect(database.Name, Session.Server, "", "", database.Name));
                apedDatabase.Database = reconnected;
                // The replaced connection is announced for this alias before the sheet is shown
                // again.
                ApedGlobal.DataManager.Update(ApedUpdateType.ChangeDatabase, database.Name);
                Assert.True(pure.InitOcx(new OcxHost()));
                // Assert.Same shows that the pane takes the current connection object rather than
                // keeping the one it read first.
                Assert.Same(reconnected, ((ApedPureTabCtl)pure.UserControl).Database);

                BinaryNode binary = Child<BinaryNode>(node);
                Assert.True(binary.InitOcx(new OcxHost()));
                // The NRTL row is shown under its first compound, WATER; ETHANOL as first compound
                // has no row, so its cell is empty.
                Assert.Equal(new[] { "WATER=0.3", "ETHANOL=" }, Column(binary.UserControl, "BANK1", "NRTL/1"));
            }
        }

        [Fact]
        public void Job15_PendingChangeOfASheetIsListedByViewAndWrittenBySubmit()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                DatabaseNode databaseNode = Open(session, database, Data);
                Select(databaseNode, "WATER");
                PropertiesAndParametersNode node = Child<PropertiesAndParametersNode>(databaseNode);
                node.OnExpand();
                PureNode pure = Child<PureNode>(node);
                Assert.True(pure.InitOcx(new OcxHost()));
                ((DataGridView)Dialogs.Find(pure.UserControl, "gridBANK1")).Rows[0].Cells["TC/1"].Value = "647.3";
                pure.OnDeselectScope();

                string[] listed = null;
                using (Dialogs dialogs = new Dialogs(form =>
                {
                    if (!(form is ApedViewChangesForm))
                        return false;
                    listed = ((ListView)Dialogs.Find(form, "lvChanges")).Items.Cast<ListViewItem>()
                        .Select(item => string.Join(" ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text))).ToArray();
                    return Dialogs.Click(form, form is ApedSubmitForm ? "btnSubmit" : "btnClose");
                }))
                {
                    Session.Menu(databaseNode, "&View Pending Changes...");
                    // The sub-items of each row are databank, compound, property, old value and
                    // new value.
                    Assert.Equal(new[] { "BANK1 WATER TC 647.1 647.3" }, listed);
                    // Viewing writes nothing: the stored value is still 647.1.
                    Assert.Equal(647.1, database.Sql("SELECT value FROM property_values WHERE databank_id = 1 AND property_id = 1"));

                    // Submit is reached from the Properties node's menu and writes 647.3.
                    Session.Menu(node, "&Submit Pending Changes...");
                    Assert.Equal(new[] { "ApedViewChangesForm", "ApedSubmitForm" }, dialogs.Forms);
                    Assert.Equal(647.3, database.Sql("SELECT value FROM property_values WHERE databank_id = 1 AND property_id = 1"));

                    // With none pending, the code's message.
                    Session.Menu(Child<CompoundsNode>(databaseNode), "&View Pending Changes...");
                    // After the submit nothing is pending, so a message box opens; it is the only
                    // message, so the earlier forms raised none.
                    Assert.Equal(new[] { "Currently there are no pending changes" }, dialogs.Messages);
                }
            }
        }

        [Fact]
        public void Job25_PureDataSheetShowsTheValueOfItsDatabankOnly()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                DatabaseNode databaseNode = Open(session, database, Data);
                Select(databaseNode, "WATER");
                DatabanksNode databanks = Child<DatabanksNode>(databaseNode);
                databanks.OnExpand();
                // Databank nodes are picked by display name; BANK2 exists too.
                DatabankNode databank = databanks.Children.Cast<DatabankNode>().Single(child => child.DisplayName == "BANK1");
                databank.OnExpand();
                PureDataNode pure = Child<PureDataNode>(databank);
                Assert.True(pure.InitOcx(new OcxHost()));

                // Only BANK1's 647.1 appears, although BANK2 holds 650 for WATER.
                Assert.Equal(new[] { "WATER=647.1" }, Column(pure.UserControl, "BANK1", "TC/1"));
                Assert.Null(Dialogs.Find(pure.UserControl, "gridBANK2"));
            }
        }
    }
}
