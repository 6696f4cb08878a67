using System;
using System.Collections;
using System.Data.Common;
using System.Linq;
using System.Reflection;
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
    /// Properties and Parameters (jobs 21, 22, 15) and a databank's data sheets (job 25), behind
    /// the licence check, on a database the test fills: WATER and ETHANOL, databanks BANK1 and
    /// BANK2, TC (pure, in K) with 647.1 for WATER in BANK1 and 650 in BANK2, NRTL (binary) with
    /// 0.3 for WATER/ETHANOL in BANK1.
    /// </summary>
    public class PropertiesTests
    {
        private const string Data =
            "INSERT INTO compounds (compound_id) VALUES (1), (2);" +
            "INSERT INTO compound_identifiers VALUES (1, 1, 'WATER'), (2, 1, 'ETHANOL');" +
            "INSERT INTO databanks (databank_id, name) VALUES (1, 'BANK1'), (2, 'BANK2');" +
            "INSERT INTO units (unit_id, name) VALUES (1, 'K');" +
            "INSERT INTO properties (property_id, name, kind, unit_id) VALUES (1, 'TC', 'PURE', 1), (2, 'NRTL', 'BINARY', NULL);" +
            "INSERT INTO property_values (databank_id, property_id, compound1_id, compound2_id, value) VALUES (1, 1, 1, 0, 647.1), (2, 1, 1, 0, 650), (1, 2, 1, 2, 0.3);";

        private static object Sql(TestDatabase database, string sql)
        {
            using (DbConnection connection = SqlServer.OpenConnection(Session.Server, null, null, database.Name))
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// The database registered and expanded, its data filled in first when given.
        /// </summary>
        private static DatabaseNode Open(Session session, TestDatabase database, string data)
        {
            if (data != null)
                Sql(database, data);
            session.Register(database.Name, database.Name, "", "");
            session.Start();
            session.Root.OnExpand();
            DatabaseNode node = (DatabaseNode)Assert.Single(session.Root.Children);
            node.OnExpand();
            return node;
        }

        private static T Child<T>(BaseNode node)
        {
            return node.Children.OfType<T>().Single();
        }

        private static IApedDatabase ApedDatabase(string alias)
        {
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
            manager.GetIdentifier("NAME", ref identifier);
            ArrayList list = new ArrayList();
            foreach (string name in names)
            {
                ICompound compound = null;
                manager.GetCompound(name, identifier, ref compound);
                list.Add(new DbankCompound(compound));
            }
            compounds.CompoundsAdded(list);
        }

        /// <summary>
        /// The sheet's rows of a databank page: the values of the named column by the row's first cell.
        /// </summary>
        private static string[] Column(Control sheet, string databank, string column)
        {
            DataGridView grid = (DataGridView)Dialogs.Find(sheet, "grid" + databank);
            return grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value + "=" + row.Cells[column].Value).ToArray();
        }

        [Fact]
        public void Job21_PropertyAddedInTheManagerIsListedByThePropertyManagerAndThePane()
        {
            using (TestDatabase database = new TestDatabase())
            using (Session session = new Session(true))
            {
                Sql(database, "INSERT INTO units (name) VALUES ('K')");
                DatabaseNode databaseNode = Open(session, database, null);
                PropertiesAndParametersNode node = Child<PropertiesAndParametersNode>(databaseNode);
                Assert.True(node.InitOcx(new OcxHost()));
                Assert.Null(Dialogs.Find(node.UserControl, "lvPure"));

                foreach (string button in new[] { "btnCancel", "btnOK" })
                {
                    using (Dialogs dialogs = new Dialogs(form =>
                    {
                        if (!(form is ApedPropertiesAndParametersManagerForm))
                            return false;
                        DataGridView grid = (DataGridView)Dialogs.Find(form, "gridProperties");
                        ((System.Data.DataTable)grid.DataSource).Rows.Add(null, "TC", "Critical temperature", "PURE", "K", 1);
                        return Dialogs.Click(form, button);
                    }))
                    {
                        Session.Menu(node, "&Properties and Parameters...");
                        Assert.Equal(new[] { "ApedPropertiesAndParametersManagerForm" }, dialogs.Forms);
                        Assert.Empty(dialogs.Messages);
                    }
                    // Cancel changes nothing; OK adds the property.
                    Assert.Equal(button == "btnOK" ? "TC PURE K" : null, Sql(database, "SELECT p.name || ' ' || p.kind || ' ' || u.name FROM properties p JOIN units u ON u.unit_id = p.unit_id"));
                }

                ICollection properties = null;
                ((ISupportsProperties)Child<CompoundsNode>(databaseNode).Database).PropertyManager.GetAllProperties(null, false, ref properties);
                Assert.Equal(new[] { "TC K" }, properties.Cast<IProperty>().Select(property => property.Name + " " + property.Unit));
                ListView list = (ListView)Dialogs.Find(node.UserControl, "lvPure");
                Assert.Equal(new[] { "TC" }, list.Items.Cast<ListViewItem>().Select(item => item.Text));
            }
        }
    }
}
