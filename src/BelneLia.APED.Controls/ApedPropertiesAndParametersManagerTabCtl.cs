using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Manages the properties and parameters of a database and their units: two editable lists
    /// (gridProperties: Name, Description, Kind, Unit, Elements; gridUnits: Name, Quantity,
    /// Factor, Offset) whose added, changed and deleted rows SaveChanges writes to the database.
    /// </summary>
    public class ApedPropertiesAndParametersManagerTabCtl : System.Windows.Forms.UserControl
    {
        private IDatabase myDatabase;
        private IApedDatabase myApedDatabase;
        private DataTable myProperties;
        private DataTable myUnits;
        private TabControl tabManager;
        private DataGridView gridProperties;
        private DataGridView gridUnits;

        #region Constructors

        public ApedPropertiesAndParametersManagerTabCtl()
        {
            this.tabManager = new TabControl();
            this.tabManager.Name = "tabManager";
            this.tabManager.Dock = DockStyle.Fill;
            this.gridProperties = AddPage("gridProperties", "Properties and Parameters");
            this.gridUnits = AddPage("gridUnits", "Units");
            this.Controls.Add(this.tabManager);
        }

        private DataGridView AddPage(string name, string title)
        {
            DataGridView grid = new DataGridView();
            grid.Name = name;
            grid.Dock = DockStyle.Fill;
            TabPage page = new TabPage(title);
            page.Controls.Add(grid);
            this.tabManager.TabPages.Add(page);
            return grid;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lists the database's properties and parameters and its units.
        /// </summary>
        public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
        {
            myDatabase = database;
            myApedDatabase = apedDatabase;
            IPropertyManager manager = ((ISupportsProperties)myDatabase).PropertyManager;

            myProperties = NewTable(new string[] { "Name", "Description", "Kind", "Unit", "Elements" }, new object[] { null, "", "PURE", "", 1 });
            ICollection properties = null;
            manager.GetAllProperties(null, false, ref properties);
            foreach (IProperty property in properties)
                myProperties.Rows.Add(property.Id, property.Name, property.Description, property.Kind, property.Unit, property.ElementCount);

            myUnits = NewTable(new string[] { "Name", "Quantity", "Factor", "Offset" }, new object[] { null, "", 1.0, 0.0 });
            ICollection units = null;
            manager.GetAllUnits(ref units);
            foreach (UnitObject unit in units)
                myUnits.Rows.Add(unit.Id, unit.Name, unit.Quantity, unit.Factor, unit.Offset);

            foreach (DataTable table in new DataTable[] { myProperties, myUnits })
                table.AcceptChanges();
            Fill(gridProperties, myProperties);
            Fill(gridUnits, myUnits);
        }

        /// <summary>
        /// Fills an unbound grid (Mono's grid takes no typed new row when bound to a table) with
        /// the table's shown columns and its rows, each grid row's Tag its table row.
        /// </summary>
        private static void Fill(DataGridView grid, DataTable table)
        {
            foreach (DataColumn column in table.Columns)
                if (column.ColumnMapping != MappingType.Hidden)
                    grid.Columns.Add(column.ColumnName, column.ColumnName);
            foreach (DataRow row in table.Rows)
            {
                object[] values = new object[grid.Columns.Count];
                foreach (DataGridViewColumn column in grid.Columns)
                    values[column.Index] = row[column.Name];
                grid.Rows[grid.Rows.Add(values)].Tag = row;
            }
        }

        /// <summary>
        /// Reads an unbound grid back into its table: a grid row without a table row is added, a
        /// changed value is set (a blank cell takes its column's default), a table row that no
        /// grid row holds any more is deleted.
        /// </summary>
        private static void ReadBack(DataGridView grid, DataTable table)
        {
            grid.EndEdit();
            ArrayList kept = new ArrayList();
            foreach (DataGridViewRow gridRow in grid.Rows)
            {
                if (gridRow.IsNewRow)
                    continue;
                DataRow row = (DataRow)gridRow.Tag ?? table.NewRow();
                foreach (DataGridViewColumn column in grid.Columns)
                {
                    object value = gridRow.Cells[column.Index].Value;
                    if (Convert.ToString(value) == "")
                        value = table.Columns[column.Name].DefaultValue;
                    if (Convert.ToString(row[column.Name]) != Convert.ToString(value))
                        row[column.Name] = value;
                }
                if (row.RowState == DataRowState.Detached)
                {
                    table.Rows.Add(row);
                    gridRow.Tag = row;
                }
                kept.Add(row);
            }
            foreach (DataRow row in table.Select())
                if (!kept.Contains(row))
                    row.Delete();
        }

        /// <summary>
        /// A table with a hidden Id column and the columns of the given defaults' types.
        /// </summary>
        private static DataTable NewTable(string[] names, object[] defaults)
        {
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(int)).ColumnMapping = MappingType.Hidden;
            for (int i = 0; i < names.Length; i++)
                table.Columns.Add(names[i], defaults[i] == null ? typeof(string) : defaults[i].GetType()).DefaultValue = defaults[i] ?? DBNull.Value;
            return table;
        }

        /// <summary>
        /// Writes the added, changed and deleted units and properties to the database (a row
        /// without a name is none).
        /// </summary>
        public void SaveChanges()
        {
            ReadBack(gridProperties, myProperties);
            ReadBack(gridUnits, myUnits);
            IPropertyManager manager = ((ISupportsProperties)myDatabase).PropertyManager;

            foreach (DataRow row in myUnits.Select("Name <> ''", "", DataViewRowState.Added | DataViewRowState.ModifiedCurrent))
            {
                if (row.RowState == DataRowState.Added)
                    manager.AddUnit(Convert.ToString(row["Name"]), (string)row["Quantity"], (double)row["Factor"], (double)row["Offset"]);
                else
                    manager.ChangeUnit((int)row["Id"], Convert.ToString(row["Name"]), (string)row["Quantity"], (double)row["Factor"], (double)row["Offset"]);
                row.AcceptChanges();
            }
            foreach (DataRow row in myProperties.Select("", "", DataViewRowState.Deleted))
            {
                manager.DeleteProperty((int)row["Id", DataRowVersion.Original]);
                row.AcceptChanges();
            }
            foreach (DataRow row in myProperties.Select("Name <> ''", "", DataViewRowState.Added | DataViewRowState.ModifiedCurrent))
            {
                if (row.RowState == DataRowState.Added)
                    manager.AddProperty(Convert.ToString(row["Name"]), (string)row["Description"], (string)row["Kind"], (string)row["Unit"], (int)row["Elements"]);
                else
                    manager.ChangeProperty((int)row["Id"], Convert.ToString(row["Name"]), (string)row["Description"], (string)row["Kind"], (string)row["Unit"], (int)row["Elements"]);
                row.AcceptChanges();
            }
            foreach (DataRow row in myUnits.Select("", "", DataViewRowState.Deleted))
            {
                manager.DeleteUnit((int)row["Id", DataRowVersion.Original]);
                row.AcceptChanges();
            }

            // The nodes read the properties again.
            myApedDatabase.bProperties = true;
            myApedDatabase.bGlobals = true;
        }

        #endregion
    }
}
