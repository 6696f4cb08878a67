/*
 * Tests the Databanks node and single databank nodes through their own menu commands, as an
 * administrator, on a database seeded with raw SQL. TestDatabase.Sql both seeds tables and returns
 * scalar query results, which the tests compare with long and double values. Open registers the
 * database, starts the session and expands the tree down to the Databanks node, and Child picks
 * one databank node by display name. Dialog commands run inside a Dialogs scope whose callback
 * fills in the databank wizard and records which option it opened with; results are checked in the
 * pane, the tree, a fresh connection's databank list and SQL counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    /// The Databanks node's and a databank node's jobs (23, 24) and their rules, from the nodes'
    /// own menu handlers, on a registered database behind the licence check, as an administrator.
    /// </summary>
    public class DatabanksTests
    {
        /// <summary>
        /// Two databanks: SOURCE holds TC and PC of WATER (alias H2O), TARGET holds PC only.
        /// </summary>
        private const string Seed =
            "INSERT INTO databanks (name, description) VALUES ('SOURCE', 'Source bank'), ('TARGET', 'Target bank');" +
            "INSERT INTO compounds (compound_type) VALUES ('');" +
            "INSERT INTO compound_identifiers VALUES (1, 1, 'WATER'), (1, 2, 'H2O');" +
            "INSERT INTO properties (name, kind) VALUES ('TC', 'PURE'), ('PC', 'PURE');" +
            "INSERT INTO property_values (databank_id, property_id, compound1_id, value) VALUES (1, 1, 1, 647.1), (1, 2, 1, 220.6), (2, 2, 1, 999);";


        /// <summary>
        /// The databanks as a fresh connection reads them: name to description.
        /// </summary>
        private static Dictionary<string, string> Databanks(TestDatabase database)
        {
            // A new connection is used so the names and descriptions come from the database, not
            // from the snap-in's own objects.
            SqlServerDatabase fresh = new SqlServerDatabase();
            Assert.True(fresh.Connect(database.Name, Session.Server, null, null, database.Name));
            IDatabankCollection databanks = null;
            fresh.EnumerateDatabanks(ref databanks);
            // ToDictionary throws if two databanks share a name, so duplicates fail the test.
            return databanks.Cast<IDatabank>().ToDictionary(databank => databank.Name, databank => databank.Description);
        }

        /// <summary>
        /// Starts the snap-in as an administrator with the database registered and expands it
        /// down to its expanded "Databanks" node.
        /// </summary>
        private static DatabanksNode Open(Session session, TestDatabase database)
        {
            GlobalControl.runAdmin = true;
            session.Register(database.Name, database.Name, "", "");
            session.Start();
            session.Root.OnExpand();
            // Single asserts that exactly one database is registered.
            BaseNode databaseNode = (BaseNode)Assert.Single(session.Root.Children);
            databaseNode.OnExpand();
            DatabanksNode databanks = databaseNode.Children.OfType<DatabanksNode>().Single();
            databanks.OnExpand();
            return databanks;
        }

        private static DatabankNode Child(DatabanksNode databanks, string name)
        {
            // Single fails if no child, or more than one, has that name.
            return databanks.Children.OfType<DatabankNode>().Single(node => node.DisplayName == name);
        }

        [Fact]
        public void Job23_CreateNewDatabanksAddsTheDatabankToPaneTreeAndDatabase()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                database.Sql(Seed);
                DatabanksNode databanks = Open(session, database);
                // The pane must exist before the command, since the new databank's row is read
                // from it afterwards.
                Assert.True(databanks.InitOcx(new OcxHost()));

                bool create = false;
                using (Dialogs dialogs = new Dialogs(form =>
                {
                    if (!(form is ApedDatabanksWizardForm))
                        return false;
                    // Records whether the wizard opened on the create option when started from the
                    // Databanks node.
                    create = ((RadioButton)Dialogs.Find(form, "rbCreateDBStructure")).Checked;
                    Dialogs.Find(form, "txtName").Text = "NEWBANK";
                    Dialogs.Find(form, "txtDescription").Text = "A new bank";
                    ((CheckBox)Dialogs.Find(form, "chkPure")).Checked = true;
                    return Dialogs.Click(form, "btnFinish");
                }))
                {
                    Session.Menu(databanks, "&Create New Databanks...");
                    Assert.True(create);
                    // Only the wizard opened during the command, and no message box.
                    Assert.Equal(new[] { "ApedDatabanksWizardForm" }, dialogs.Forms);
                    Assert.Empty(dialogs.Messages);
                }

                ListView list = (ListView)Dialogs.Find(databanks.UserControl, "lvDatabanks");
                // The pane is sorted by name, so the new bank comes first.
                Assert.Equal(new[] { "NEWBANK", "SOURCE", "TARGET" }, list.Items.Cast<ListViewItem>().Select(item => item.Text));
                Assert.Equal("A new bank", list.Items[0].SubItems[1].Text);
                // SOURCE's third column shows PURE because its seeded values are for PURE
                // properties.
                Assert.Equal("PURE", list.Items[1].SubItems[2].Text);
                Assert.Equal(new[] { "NEWBANK", "SOURCE", "TARGET" }, databanks.Children.Cast<BaseNode>().Select(node => node.DisplayName));
                Assert.Equal("A new bank", Databanks(database)["NEWBANK"]);
                // Ticking the pure box leaves a sundry_data row named PURE_ plus the bank name;
                // the count comes back as a long.
                Assert.Equal(1L, database.Sql("SELECT count(*) FROM sundry_data WHERE name = 'PURE_NEWBANK'"));
            }
        }

        [Fact]
        public void Job24_ScriptOfOneDatabankAddsItsValuesAndReactionsToAnotherKeepingValuesThere()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                // SOURCE also holds reaction R1 (2 WATER) with KEQ 2.5.
                database.Sql(Seed + "INSERT INTO properties (name, kind) VALUES ('KEQ', 'REACTION');" +
                    "INSERT INTO reactions (databank_id, name) VALUES (1, 'R1'); INSERT INTO reaction_compounds VALUES (1, 1, 2);" +
                    "INSERT INTO reaction_values (reaction_id, property_id, value) VALUES (1, 3, 2.5);");
                DatabanksNode databanks = Open(session, database);
                // The script is written into the session's folder, named after the database and
                // the source databank.
                string script = Path.Combine(session.Folder, database.Name + "-SOURCE.aprdts");

                bool merge = false;
                using (Dialogs dialogs = new Dialogs(form =>
                {
                    if (!(form is ApedDatabanksWizardForm))
                        return false;
                    // True only when the add-and-change option is selected and the databank box is
                    // disabled, so the target is the node the command was run on.
                    merge = ((RadioButton)Dialogs.Find(form, "rbAddAndChangeDatabanks")).Checked && !Dialogs.Find(form, "cboDatabank").Enabled;
                    Dialogs.Find(form, "txtScriptFile").Text = script;
                    return Dialogs.Click(form, "btnFinish");
                }))
                {
                    Session.Menu(Child(databanks, "SOURCE"), "&Create Databank Script File...");
                    Assert.True(File.Exists(script));
                    // Writing the script shows exactly one message, reporting success.
                    Assert.Contains("successfully created", Assert.Single(dialogs.Messages));

                    Session.Menu(Child(databanks, "TARGET"), "&Add Data Using Script File...");
                    Assert.True(merge);
                    Assert.Equal(new[] { "ApedDatabanksWizardForm" }, dialogs.Forms);
                    // Still one message in total: applying the script to TARGET shows none of its
                    // own.
                    Assert.Single(dialogs.Messages);

                    // A databank added to the node later (its node built as one restored from the console file) takes the script too.
                    database.Sql("INSERT INTO databanks (name) VALUES ('THIRD')");
                    IDatabankCollection banks = null;
                    // The THIRD databank object is read from the database through an existing
                    // node's connection, then handed to the Databanks node.
                    Child(databanks, "SOURCE").Database.EnumerateDatabanks(ref banks);
                    Assert.True(databanks.AddDatabankToSelectedList(banks.Cast<IDatabank>().Single(bank => bank.Name == "THIRD")));
                    Session.Menu(Child(databanks, "THIRD"), "&Add Data Using Script File...");
                    Assert.Single(dialogs.Messages);
                }
                // THIRD, databank id 3, holds none of the seeded values, so it receives both of
                // SOURCE's values.
                Assert.Equal(2L, database.Sql("SELECT count(*) FROM property_values WHERE databank_id = 3"));

                // TC is copied; PC, already in TARGET, is kept (overwrite-data=no).
                Assert.Equal(647.1, database.Sql("SELECT value FROM property_values WHERE databank_id = 2 AND property_id = 1"));
                Assert.Equal(999.0, database.Sql("SELECT value FROM property_values WHERE databank_id = 2 AND property_id = 2"));
                // Three seeded rows, plus TC in TARGET, plus two in THIRD, make 6.
                Assert.Equal(6L, database.Sql("SELECT count(*) FROM property_values"));
                // R1 arrives in TARGET with its compound, coefficient and KEQ (transfer-reaction-data=yes).
                Assert.Equal(2.0, database.Sql("SELECT rc.coefficient FROM reactions r JOIN reaction_compounds rc ON rc.reaction_id = r.reaction_id WHERE r.databank_id = 2 AND r.name = 'R1' AND rc.compound_id = 1"));
                // Property id 3 is the KEQ property added by this test's seed.
                Assert.Equal(2.5, database.Sql("SELECT v.value FROM reactions r JOIN reaction_values v ON v.reaction_id = r.reaction_id WHERE r.databank_id = 2 AND v.property_id = 3"));
            }
        }

        [Fact]
        public void Job24_ChangedDescriptionIsSavedAndDeleteRemovesTheDatabankUnlessAnsweredNo()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                database.Sql(Seed);
                DatabanksNode databanks = Open(session, database);
                DatabankNode target = Child(databanks, "TARGET");
                // Builds TARGET's pane, whose pure list shows only its seeded PC property.
                Assert.True(target.InitOcx(new OcxHost()));
                ListView pure = (ListView)Dialogs.Find(target.UserControl, "lvPure");
                Assert.Equal(new[] { "PC" }, pure.Items.Cast<ListViewItem>().Select(item => item.Text));

                // The menu command opens the description for editing in the pane; the text box and
                // save button are then used directly.
                Session.Menu(target, "&Change Databank Description...");
                Dialogs.Find(target.UserControl, "txtDescription").Text = "Changed";
                ((Button)Dialogs.Find(target.UserControl, "btnSaveDescription")).PerformClick();
                // Checked through a fresh connection, so the new description was saved to the
                // database.
                Assert.Equal("Changed", Databanks(database)["TARGET"]);

                using (Dialogs dialogs = new Dialogs(null))
                {
                    // Answering No keeps the databank in both the tree and the database.
                    dialogs.MessageAnswer = DialogResult.No;
                    Session.Menu(target, "&Delete...");
                    Assert.StartsWith("Are you sure you want to permamnently delete Databank TARGET", Assert.Single(dialogs.Messages));
                    Assert.Contains(target, databanks.Children.Cast<BaseNode>());
                    Assert.Equal(new[] { "SOURCE", "TARGET" }, Databanks(database).Keys.OrderBy(name => name));

                    dialogs.MessageAnswer = DialogResult.Yes;
                    Session.Menu(target, "&Delete...");
                    // The second delete adds only its own confirmation, making two messages in
                    // all.
                    Assert.Equal(2, dialogs.Messages.Count);
                    Assert.Equal(new[] { "SOURCE" }, databanks.Children.Cast<BaseNode>().Select(node => node.DisplayName));
                    Assert.Equal(new[] { "SOURCE" }, Databanks(database).Keys);
                    // Of the three seeded values only SOURCE's two remain; TARGET's PC row went
                    // with its databank.
                    Assert.Equal(2L, database.Sql("SELECT count(*) FROM property_values"));
                }
            }
        }
    }
}
