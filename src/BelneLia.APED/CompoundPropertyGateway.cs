namespace BelneLia.APED
{
    using System;
    using System.Collections;
    using System.Data.Common;
    using System.Globalization;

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

        #region Property values
        /// <summary>
        /// The stored values of the kind (PURE, BINARY, PAIR, TERNARY or REACTION) in the databank
        /// whose compounds are all among the compounds (for REACTION: the values of the reactions
        /// in which any of them takes part), as text by key: databank id.property id.element index.compound
        /// ids for a compound's value (the key of its pending change), "R" reaction id.property
        /// id.element index for a reaction's.
        /// </summary>
        public Hashtable GetPropertyValues(IDatabank databank, string kind, ICollection compounds)
        {
            ArrayList parameters = new ArrayList(new object[] { "databank", databank.Id, "kind", kind });
            string ids = CompoundIds(compounds, parameters);
            string sql = kind == "REACTION" ?
                "SELECT v.value, v.reaction_id, v.property_id, v.element_index FROM reaction_values v JOIN reactions r ON r.reaction_id = v.reaction_id " +
                "JOIN properties p ON p.property_id = v.property_id WHERE r.databank_id = @databank AND p.kind = @kind AND v.reaction_id IN (SELECT reaction_id FROM reaction_compounds WHERE compound_id IN (" + ids + "))" :
                "SELECT v.value, v.databank_id, v.property_id, v.element_index, v.compound1_id, v.compound2_id, v.compound3_id FROM property_values v " +
                "JOIN properties p ON p.property_id = v.property_id WHERE v.databank_id = @databank AND p.kind = @kind AND v.compound1_id IN (" + ids + ") " +
                "AND (v.compound2_id = 0 OR v.compound2_id IN (" + ids + ")) AND (v.compound3_id = 0 OR v.compound3_id IN (" + ids + "))";
            Hashtable values = new Hashtable();
            using (DbConnection connection = ((ApedDataProvider.Database)databank.Database).OpenConnection())
            using (DbCommand command = ApedDataProvider.Database.CreateCommand(connection, sql, parameters.ToArray()))
            using (DbDataReader reader = ApedDataProvider.Database.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    string key = kind == "REACTION" ? "R" : "";
                    for (int i = 1; i < reader.FieldCount; i++)
                        key += reader.GetInt32(i) == 0 ? "" : (i == 1 ? "" : ".") + reader.GetInt32(i);
                    values[key] = reader.IsDBNull(0) ? "" : reader.GetDouble(0).ToString(CultureInfo.InvariantCulture);
                }
            }
            return values;
        }

        /// <summary>
        /// The reactions of the databank in which any of the compounds takes part, by name: object[] { id,
        /// name, equation (reactants = products, by the compounds' NAME) }.
        /// </summary>
        public ArrayList GetReactions(IDatabank databank, ICollection compounds)
        {
            ArrayList parameters = new ArrayList(new object[] { "databank", databank.Id });
            string sql = "SELECT r.reaction_id, r.name, rc.coefficient, coalesce(ci.value, '') FROM reactions r JOIN reaction_compounds rc ON rc.reaction_id = r.reaction_id " +
                "LEFT JOIN compound_identifiers ci ON ci.compound_id = rc.compound_id AND ci.identifier_id = 1 WHERE r.databank_id = @databank AND r.reaction_id IN " +
                "(SELECT reaction_id FROM reaction_compounds WHERE compound_id IN (" + CompoundIds(compounds, parameters) + ")) ORDER BY r.name, rc.coefficient";
            ArrayList reactions = new ArrayList();
            using (DbConnection connection = ((ApedDataProvider.Database)databank.Database).OpenConnection())
            using (DbCommand command = ApedDataProvider.Database.CreateCommand(connection, sql, parameters.ToArray()))
            using (DbDataReader reader = ApedDataProvider.Database.ExecuteReader(command))
            {
                object[] reaction = null;
                while (reader.Read())
                {
                    if (reaction == null || (int)reaction[0] != reader.GetInt32(0))
                    {
                        reaction = new object[] { reader.GetInt32(0), reader.GetString(1), "", "" };
                        reactions.Add(reaction);
                    }
                    double coefficient = reader.GetDouble(2);
                    int side = coefficient < 0 ? 2 : 3;
                    reaction[side] = (string)reaction[side] + ((string)reaction[side] == "" ? "" : " + ") +
                        (Math.Abs(coefficient) == 1 ? "" : Math.Abs(coefficient).ToString(CultureInfo.InvariantCulture) + " ") + reader.GetString(3);
                }
            }
            foreach (object[] reaction in reactions)
                reaction[2] = reaction[2] + " = " + reaction[3];
            return reactions;
        }

        /// <summary>
        /// The compounds' ids as parameters @c0, @c1, ... added to parameters; "0" for none.
        /// </summary>
        private static string CompoundIds(ICollection compounds, ArrayList parameters)
        {
            string ids = "";
            foreach (ICompound compound in compounds)
            {
                string name = "c" + (parameters.Count / 2);
                ids += (ids == "" ? "@" : ", @") + name;
                parameters.Add(name);
                parameters.Add(compound.Id);
            }
            return ids == "" ? "0" : ids;
        }

        /// <summary>
        /// Stores a value of the property for the compounds in the databank, or a global value of
        /// the compound when the databank is null; an empty value deletes it.
        /// </summary>
        public void SetPropertyValue(IDatabase database, IDatabank databank, IProperty property, ICompound[] compounds, int elementIndex, string value)
        {
            ApedDataProvider.Database provider = (ApedDataProvider.Database)database;
            object number = value == "" ? null : (object)Double.Parse(value, CultureInfo.InvariantCulture);
            if (databank == null)
            {
                SetGlobalPropertyValue(database, compounds[0], property, elementIndex, value);
                return;
            }
            object[] parameters = { "databank", databank.Id, "property", property.Id, "element", elementIndex, "c1", compounds[0].Id,
                "c2", compounds.Length > 1 ? compounds[1].Id : 0, "c3", compounds.Length > 2 ? compounds[2].Id : 0, "value", number };
            provider.Execute("DELETE FROM property_values WHERE databank_id = @databank AND property_id = @property AND element_index = @element " +
                "AND compound1_id = @c1 AND compound2_id = @c2 AND compound3_id = @c3", parameters);
            if (number != null)
                provider.Execute("INSERT INTO property_values (databank_id, property_id, compound1_id, compound2_id, compound3_id, element_index, value) " +
                    "VALUES (@databank, @property, @c1, @c2, @c3, @element, @value)", parameters);
        }

        /// <summary>
        /// Stores a value of the property for the reaction; an empty value deletes it.
        /// </summary>
        public void SetReactionValue(IDatabase database, int reactionId, IProperty property, int elementIndex, string value)
        {
            ApedDataProvider.Database provider = (ApedDataProvider.Database)database;
            provider.Execute("DELETE FROM reaction_values WHERE reaction_id = @reaction AND property_id = @property AND element_index = @element",
                "reaction", reactionId, "property", property.Id, "element", elementIndex);
            if (value != "")
                provider.Execute("INSERT INTO reaction_values (reaction_id, property_id, element_index, value) VALUES (@reaction, @property, @element, @value)",
                    "reaction", reactionId, "property", property.Id, "element", elementIndex, "value", Double.Parse(value, CultureInfo.InvariantCulture));
        }
        #endregion
    }
}
