/*
 * Looks up, searches, lists and adds the compounds and identifiers of one database, and keeps a
 * working set of compounds in memory. Each method opens its own connection through the Database it
 * was built with and uses Database's static CreateCommand and ExecuteReader, so a failing reader
 * query comes back as GatewayException. Every compound object here is built by ReadCompound, which
 * fills the first four identifier slots. The search methods first collect ids and close their
 * reader, then read each compound on the same connection. Identifier and property rows are changed
 * through Database.Execute, one connection per statement.
 */
namespace BelneLia.APED.ApedDataProvider
{
    using System;
    using System.Collections;
    using System.Data.Common;

    /// <summary>
    /// The compounds of a database (compounds, identified by compound_identifiers).
    /// </summary>
    internal class CompoundManager : ICompoundManager
    {
        private Database myDatabase;
        /// <summary>
        /// The working set starts empty. SetWorkingCompounds replaces it, RemoveCompound shrinks
        /// it, and WorkingCompounds hands it out as the live list.
        /// </summary>
        private ArrayList myWorkingCompounds = new ArrayList();

        public CompoundManager(Database database)
        {
            myDatabase = database;
        }

        /// <summary>
        /// The lookup by name ignores case. identifier stays null when no row matches, and only the
        /// first row read is used when several do.
        /// </summary>
        public void GetIdentifier(string name, ref IIdentifier identifier)
        {
            identifier = null;
            using (DbConnection connection = myDatabase.OpenConnection())
            using (DbCommand command = Database.CreateCommand(connection, "SELECT identifier_id, name FROM identifiers WHERE upper(name) = upper(@name)", "name", name))
            using (DbDataReader reader = Database.ExecuteReader(command))
            {
                if (reader.Read())
                {
                    identifier = new IdentifierObject(reader.GetInt32(0), reader.GetString(1));
                }
            }
        }

        public void GetCompound(string value, IIdentifier identifier, ref ICompound compound)
        {
            compound = null;
            using (DbConnection connection = myDatabase.OpenConnection())
            {
                int id = 0;
                using (DbCommand command = Database.CreateCommand(connection,
                    "SELECT compound_id FROM compound_identifiers WHERE identifier_id = @identifier AND upper(value) = upper(@value)",
                    "identifier", identifier.Id, "value", value))
                using (DbDataReader reader = Database.ExecuteReader(command))
                {
                    // When no compound has that value for the identifier, compound stays null and
                    // the using blocks close the connection.
                    if (!reader.Read())
                        return;
                    id = reader.GetInt32(0);
                }
                // The reader is disposed before this call, so ReadCompound's own commands run on a
                // connection with no reader open on it.
                compound = ReadCompound(connection, id, identifier);
            }
        }

        public void FindCompounds(IIdentifier identifier, string pattern, ref ICollection compounds)
        {
            // Shell-style wildcards become LIKE ones: "benz*" becomes "benz%" and "C?H6" becomes
            // "C_H6". A null or empty pattern becomes "%" and matches every value. A % or _
            // already in the pattern keeps its LIKE meaning.
            string like = string.IsNullOrEmpty(pattern) ? "%" : pattern.Replace('*', '%').Replace('?', '_');
            ArrayList list = new ArrayList();
            using (DbConnection connection = myDatabase.OpenConnection())
            {
                ArrayList ids = new ArrayList();
                // Matches the chosen identifier's value, ignoring case, and sorts by each
                // compound's value for identifier 1, which the LEFT JOIN supplies. A compound with
                // no identifier-1 value still matches and sorts by a null.
                using (DbCommand command = Database.CreateCommand(connection,
                    "SELECT ci.compound_id FROM compound_identifiers ci LEFT JOIN compound_identifiers n ON n.compound_id = ci.compound_id AND n.identifier_id = 1 " +
                    "WHERE ci.identifier_id = @identifier AND upper(ci.value) LIKE upper(@pattern) ORDER BY n.value",
                    "identifier", identifier.Id, "pattern", like))
                using (DbDataReader reader = Database.ExecuteReader(command))
                {
                    while (reader.Read())
                        ids.Add(reader.GetInt32(0));
                }
                // The ids are gathered first so that ReadCompound runs after the reader is closed.
                // The list keeps the query's order.
                foreach (int id in ids)
                    list.Add(ReadCompound(connection, id, identifier));
            }
            compounds = list;
        }

        public void GetIdentifierValues(ICompound compound, ref SortedList values)
        {
            // Keys are identifier names, so the list is sorted by name, and a second value under
            // the same name replaces the first. A compound with no identifiers gives an empty
            // list, never null.
            values = new SortedList();
            using (DbConnection connection = myDatabase.OpenConnection())
            using (DbCommand command = Database.CreateCommand(connection,
                "SELECT i.name, ci.value FROM compound_identifiers ci JOIN identifiers i ON i.identifier_id = ci.identifier_id WHERE ci.compound_id = @id",
                "id", compound.Id))
            using (DbDataReader reader = Database.ExecuteReader(command))
            {
                while (reader.Read())
                    values[reader.GetString(0)] = reader.GetString(1);
            }
        }

        public void AddCompound(SortedList identifierValues, ref ICompound compound)
        {
            // Both kinds of insert share one transaction. When an insert fails, Commit is never
            // reached, and disposing the transaction rolls back the new compound and its
            // identifiers.
            using (DbConnection connection = myDatabase.OpenConnection())
            using (DbTransaction transaction = connection.BeginTransaction())
            {
                int id;
                try
                {
                    // RETURNING hands back the id the database gave the new row, which is made
                    // with default values.
                    using (DbCommand command = Database.CreateCommand(connection, "INSERT INTO compounds DEFAULT VALUES RETURNING compound_id"))
                    {
                        // Each command is enlisted in the transaction here, because CreateCommand
                        // does not set it.
                        command.Transaction = transaction;
                        id = Convert.ToInt32(command.ExecuteScalar());
                    }
                    foreach (DictionaryEntry entry in identifierValues)
                    {
                        // Null or empty values are skipped, so no identifier row is written with
                        // an empty value.
                        if (string.IsNullOrEmpty((string)entry.Value))
                            continue;
                        // The identifier is found by exact name, unlike the upper() lookups
                        // elsewhere. A name with no identifiers row inserts nothing and raises no
                        // error.
                        using (DbCommand command = Database.CreateCommand(connection,
                            "INSERT INTO compound_identifiers (compound_id, identifier_id, value) SELECT @id, identifier_id, @value FROM identifiers WHERE name = @name",
                            "id", id, "value", entry.Value, "name", entry.Key))
                        {
                            command.Transaction = transaction;
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
                catch (DbException ex)
                {
                    // Only DbException is wrapped. Its message becomes the GatewayException's
                    // message, and the original is kept as the inner exception.
                    throw new GatewayException(ex.Message, ex);
                }
                // The compound is read after the commit, on the same connection and outside the
                // transaction, and is given null for its identifier.
                compound = ReadCompound(connection, id, null);
            }
        }

        public void GetAllIdentifiers(ref ICollection identifiers)
        {
            ArrayList list = new ArrayList();
            using (DbConnection connection = myDatabase.OpenConnection())
            using (DbCommand command = Database.CreateCommand(connection, "SELECT identifier_id, name FROM identifiers ORDER BY identifier_id"))
            using (DbDataReader reader = Database.ExecuteReader(command))
            {
                // The rows are ordered by id, so identifier 1 comes first.
                while (reader.Read())
                    list.Add(new IdentifierObject(reader.GetInt32(0), reader.GetString(1)));
            }
            identifiers = list;
        }

        public void AddIdentifier(string name)
        {
            // The new id is one more than the highest present: ids 1, 2 and 5 give 6, and an empty
            // table gives coalesce(null, 0) + 1 = 1.
            myDatabase.Execute("INSERT INTO identifiers (identifier_id, name) SELECT coalesce(max(identifier_id), 0) + 1, @name FROM identifiers", "name", name);
        }

        public void RenameIdentifier(IIdentifier identifier, string name)
        {
            myDatabase.Execute("UPDATE identifiers SET name = @name WHERE identifier_id = @id", "name", name, "id", identifier.Id);
        }

        public void RemoveIdentifier(IIdentifier identifier)
        {
            myDatabase.Execute("DELETE FROM identifiers WHERE identifier_id = @id", "id", identifier.Id);
        }

        public void AddGlobalProperty(string name, string description)
        {
            // Global properties are ordinary properties rows marked with kind GLOBAL.
            myDatabase.Execute("INSERT INTO properties (name, description, kind) VALUES (@name, @description, 'GLOBAL')", "name", name, "description", description);
        }

        public void ChangeGlobalProperty(IProperty property, string name, string description)
        {
            myDatabase.Execute("UPDATE properties SET name = @name, description = @description WHERE property_id = @id",
                "name", name, "description", description, "id", property.Id);
        }

        public void RemoveGlobalProperty(IProperty property)
        {
            // The row is deleted by id alone, whatever the property's kind.
            myDatabase.Execute("DELETE FROM properties WHERE property_id = @id", "id", property.Id);
        }

        public void GetAllCompounds(IDatabank databank, ref ICollection compounds)
        {
            ArrayList list = new ArrayList();
            using (DbConnection connection = myDatabase.OpenConnection())
            {
                ArrayList ids = new ArrayList();
                // Gathers every compound the databank refers to: those in any of the three
                // compound slots of its property values, and the compounds of its reactions. Slots
                // 2 and 3 use 0 for no compound, so 0 is left out there. UNION drops duplicates,
                // and ORDER BY 1 sorts by id.
                using (DbCommand command = Database.CreateCommand(connection,
                    "SELECT compound1_id FROM property_values WHERE databank_id = @id UNION SELECT compound2_id FROM property_values WHERE databank_id = @id AND compound2_id <> 0 " +
                    "UNION SELECT compound3_id FROM property_values WHERE databank_id = @id AND compound3_id <> 0 " +
                    "UNION SELECT rc.compound_id FROM reaction_compounds rc JOIN reactions r ON r.reaction_id = rc.reaction_id WHERE r.databank_id = @id ORDER BY 1",
                    "id", databank.Id))
                using (DbDataReader reader = Database.ExecuteReader(command))
                {
                    while (reader.Read())
                        ids.Add(reader.GetInt32(0));
                }
                foreach (int id in ids)
                {
                    // Each compound is read without an identifier, after the reader above has been
                    // closed.
                    list.Add(ReadCompound(connection, id, null));
                }
            }
            compounds = list;
        }

        private static CompoundObject ReadCompound(DbConnection connection, int id, IIdentifier identifier)
        {
            // There is one slot for each identifier id from 1 to 4, at index id - 1, so identifier
            // 3's value lands in names[2]. A slot with no value stays empty.
            string[] names = new string[] { "", "", "", "" };
            string compoundType = "";
            using (DbCommand command = Database.CreateCommand(connection, "SELECT compound_type FROM compounds WHERE compound_id = @id", "id", id))
            {
                // Convert.ToString turns both a missing row (null) and a NULL column (DBNull) into
                // an empty string.
                compoundType = Convert.ToString(command.ExecuteScalar());
            }
            // The BETWEEN bound keeps the index within the four slots.
            using (DbCommand command = Database.CreateCommand(connection, "SELECT identifier_id, value FROM compound_identifiers WHERE compound_id = @id AND identifier_id BETWEEN 1 AND 4", "id", id))
            using (DbDataReader reader = Database.ExecuteReader(command))
            {
                while (reader.Read())
                    names[reader.GetInt32(0) - 1] = reader.GetString(1);
            }
            return new CompoundObject(id, names[0], names[1], names[2], names[3], identifier, compoundType, "", false);
        }

        public void SetWorkingCompounds(ICollection compounds)
        {
            // A copy is taken, so later changes to the caller's collection do not reach the
            // working set. A null collection makes the ArrayList constructor throw.
            myWorkingCompounds = new ArrayList(compounds);
        }

        public ICollection WorkingCompounds
        {
            // Returns the list itself, so callers see RemoveCompound's later removals. After
            // SetWorkingCompounds, a reference taken earlier still points at the replaced list.
            get { return myWorkingCompounds; }
        }

        public void RemoveCompound(ICompound compound)
        {
            // The row is deleted first. The working set is then updated with ArrayList.Remove,
            // which matches by Equals and does nothing when no element matches.
            myDatabase.Execute("DELETE FROM compounds WHERE compound_id = @id", "id", compound.Id);
            myWorkingCompounds.Remove(compound);
        }
    }
}
