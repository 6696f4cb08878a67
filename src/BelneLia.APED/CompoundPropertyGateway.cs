namespace BelneLia.APED
{
    public class CompoundPropertyGateway : ICompoundPropertyGateway
    {
        private IDatabankCollection myDatabanks;

        public CompoundPropertyGateway()
        {
        }

        public IDatabankCollection Databanks
        {
            get { return myDatabanks; }
            set { myDatabanks = value; }
        }

        #region Global properties
        /// <summary>
        /// The compound's global property values in the database: "property id.element index" to
        /// the value as text.
        /// </summary>
        public void GetGlobalPropertyValues(IDatabase database, ICompound compound, out System.Collections.SortedList values)
        {
            values = ReadValues(database,
                "SELECT property_id || '.' || element_index, value FROM global_property_values WHERE compound_id = @id AND value IS NOT NULL",
                "id", compound.Id);
        }

        /// <summary>
        /// The values of the global property of the given name (without regard to case) for all
        /// compounds of the database: compound id to the value as text.
        /// </summary>
        public void GetGlobalPropertyValues(IDatabase database, string propertyName, out System.Collections.SortedList values)
        {
            values = ReadValues(database,
                "SELECT v.compound_id, v.value FROM global_property_values v JOIN properties p ON p.property_id = v.property_id " +
                "WHERE upper(p.name) = upper(@name) AND v.element_index = 1 AND v.value IS NOT NULL",
                "name", propertyName);
        }

        /// <summary>
        /// Stores the compound's value of the global property; an empty value deletes it.
        /// </summary>
        public void SetGlobalPropertyValue(IDatabase database, ICompound compound, IProperty property, int elementIndex, string value)
        {
            BelneLia.APED.ApedDataProvider.Database provider = (BelneLia.APED.ApedDataProvider.Database)database;
            provider.Execute("DELETE FROM global_property_values WHERE compound_id = @id AND property_id = @property AND element_index = @element",
                "id", compound.Id, "property", property.Id, "element", elementIndex);
            if (!string.IsNullOrEmpty(value))
            {
                provider.Execute("INSERT INTO global_property_values (compound_id, property_id, element_index, value) VALUES (@id, @property, @element, @value)",
                    "id", compound.Id, "property", property.Id, "element", elementIndex, "value", double.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        private static System.Collections.SortedList ReadValues(IDatabase database, string sql, params object[] parameters)
        {
            System.Collections.SortedList values = new System.Collections.SortedList();
            BelneLia.APED.ApedDataProvider.Database provider = (BelneLia.APED.ApedDataProvider.Database)database;
            using (System.Data.Common.DbConnection connection = provider.OpenConnection())
            using (System.Data.Common.DbCommand command = BelneLia.APED.ApedDataProvider.Database.CreateCommand(connection, sql, parameters))
            using (System.Data.Common.DbDataReader reader = BelneLia.APED.ApedDataProvider.Database.ExecuteReader(command))
            {
                while (reader.Read())
                    values[reader.GetValue(0)] = reader.GetDouble(1).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            return values;
        }
        #endregion
    }
}
