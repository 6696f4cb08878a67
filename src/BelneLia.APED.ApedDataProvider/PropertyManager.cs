/*
 * Reads and edits a database's properties and units through SQL, opening a fresh connection from
 * the shared Database for each query and closing it before returning. Property reads join each
 * property to its unit's name. Property writes turn a unit name back into its id by scanning the
 * whole unit list, so a unit must exist before a property can name it. A unit is removed only
 * after the properties using it have been moved to no unit.
 */
namespace BelneLia.APED.ApedDataProvider
{
    using System;
    using System.Collections;
    using System.Data.Common;

    /// <summary>
    /// The properties and parameters of a database (properties, with their units).
    /// </summary>
    internal class PropertyManager : IPropertyManager
    {
        /// <summary>
        /// Supplies connections and command execution; no connection is held between calls.
        /// </summary>
        private Database myDatabase;

        public PropertyManager(Database database)
        {
            myDatabase = database;
        }

        public void GetAllProperties(IDatabank databank, bool withValuesOnly, ref ICollection properties)
        {
            // The coalesce turns a property without a unit into an empty unit name, so GetString
            // on column 4 does not meet a database null.
            string sql = "SELECT p.property_id, p.name, p.description, p.kind, coalesce(u.name, ''), p.element_count FROM properties p LEFT JOIN units u ON u.unit_id = p.unit_id";
            if (withValuesOnly)
            {
                // Keeps properties that have a value in this databank, either directly or through
                // a reaction of this databank; UNION lists each id once. The single @id parameter
                // serves both subqueries.
                sql += " WHERE p.property_id IN (SELECT property_id FROM property_values WHERE databank_id = @id" +
                    " UNION SELECT rv.property_id FROM reaction_values rv JOIN reactions r ON r.reaction_id = rv.reaction_id WHERE r.databank_id = @id)";
            }
            sql += " ORDER BY p.name";

            ArrayList list = new ArrayList();
            using (DbConnection connection = myDatabase.OpenConnection())
            using (DbCommand command = withValuesOnly ? Database.CreateCommand(connection, sql, "id", databank.Id) : Database.CreateCommand(connection, sql))
            using (DbDataReader reader = Database.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    // Column order here must match the SELECT: id, name, description, kind, unit
                    // name, element count.
                    list.Add(new PropertyObject(reader.GetInt32(0), reader.GetString(1), reader.GetString(2), reader.GetString(3), reader.GetString(4), reader.GetInt32(5)));
                }
            }
            // Assigned only after the reader finishes, so a failing query leaves the caller's
            // collection untouched.
            properties = list;
        }

        public void AddProperty(string name, string description, string kind, string unit, int elementCount)
        {
            // UnitId runs before the insert and throws for an unknown unit, so nothing is written
            // in that case.
            myDatabase.Execute("INSERT INTO properties (name, description, kind, unit_id, element_count) VALUES (@name, @description, @kind, @unit, @count)",
                "name", name, "description", description, "kind", kind, "unit", UnitId(unit), "count", elementCount);
        }

        public void ChangeProperty(int id, string name, string description, string kind, string unit, int elementCount)
        {
            myDatabase.Execute("UPDATE properties SET name = @name, description = @description, kind = @kind, unit_id = @unit, element_count = @count WHERE property_id = @id",
                "name", name, "description", description, "kind", kind, "unit", UnitId(unit), "count", elementCount, "id", id);
        }

        public void DeleteProperty(int id)
        {
            myDatabase.Execute("DELETE FROM properties WHERE property_id = @id", "id", id);
        }

        /// <summary>
        /// The id of the unit of the given name; null for no unit.
        /// </summary>
        private object UnitId(string unit)
        {
            // An empty or null name stores no unit.
            if (String.IsNullOrEmpty(unit))
                return null;
            // Linear, case-sensitive match over a fresh read of all units; with duplicate names
            // the first in name order wins.
            foreach (UnitObject unitObject in AllUnits())
            {
                if (unitObject.Name == unit)
                    return unitObject.Id;
            }
            throw new GatewayException("The database has no unit " + unit + ".");
        }

        public void GetAllUnits(ref ICollection units)
        {
            units = AllUnits();
        }

        private ArrayList AllUnits()
        {
            ArrayList list = new ArrayList();
            using (DbConnection connection = myDatabase.OpenConnection())
            using (DbCommand command = Database.CreateCommand(connection, "SELECT unit_id, name, quantity, factor, \"offset\" FROM units ORDER BY name"))
            using (DbDataReader reader = Database.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    list.Add(new UnitObject(reader.GetInt32(0), reader.GetString(1), reader.GetString(2), reader.GetDouble(3), reader.GetDouble(4)));
                }
            }
            return list;
        }

        public void AddUnit(string name, string quantity, double factor, double offset)
        {
            myDatabase.Execute("INSERT INTO units (name, quantity, factor, \"offset\") VALUES (@name, @quantity, @factor, @offset)",
                "name", name, "quantity", quantity, "factor", factor, "offset", offset);
        }

        public void ChangeUnit(int id, string name, string quantity, double factor, double offset)
        {
            myDatabase.Execute("UPDATE units SET name = @name, quantity = @quantity, factor = @factor, \"offset\" = @offset WHERE unit_id = @id",
                "name", name, "quantity", quantity, "factor", factor, "offset", offset, "id", id);
        }

        /// <summary>
        /// Deletes a unit; the properties in it are left without a unit.
        /// </summary>
        public void DeleteUnit(int id)
        {
            // References are cleared first so that no property keeps the id of the removed unit.
            myDatabase.Execute("UPDATE properties SET unit_id = NULL WHERE unit_id = @id", "id", id);
            myDatabase.Execute("DELETE FROM units WHERE unit_id = @id", "id", id);
        }
    }
}
