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
        private Database myDatabase;

        public PropertyManager(Database database)
        {
            myDatabase = database;
        }

        public void GetAllProperties(IDatabank databank, bool withValuesOnly, ref ICollection properties)
        {
            string sql = "SELECT p.property_id, p.name, p.description, p.kind, coalesce(u.name, ''), p.element_count FROM properties p LEFT JOIN units u ON u.unit_id = p.unit_id";
            if (withValuesOnly)
            {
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
                    list.Add(new PropertyObject(reader.GetInt32(0), reader.GetString(1), reader.GetString(2), reader.GetString(3), reader.GetString(4), reader.GetInt32(5)));
                }
            }
            properties = list;
        }
    }
}
