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
        private ArrayList myWorkingCompounds = new ArrayList();

        public CompoundManager(Database database)
        {
            myDatabase = database;
        }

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
                    if (!reader.Read())
                        return;
                    id = reader.GetInt32(0);
                }
                compound = ReadCompound(connection, id, identifier);
            }
        }

        public void GetAllCompounds(IDatabank databank, ref ICollection compounds)
        {
            ArrayList list = new ArrayList();
            using (DbConnection connection = myDatabase.OpenConnection())
            {
                ArrayList ids = new ArrayList();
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
                    list.Add(ReadCompound(connection, id, null));
                }
            }
            compounds = list;
        }

        private static CompoundObject ReadCompound(DbConnection connection, int id, IIdentifier identifier)
        {
            string[] names = new string[] { "", "", "", "" };
            string compoundType = "";
            using (DbCommand command = Database.CreateCommand(connection, "SELECT compound_type FROM compounds WHERE compound_id = @id", "id", id))
            {
                compoundType = Convert.ToString(command.ExecuteScalar());
            }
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
            myWorkingCompounds = new ArrayList(compounds);
        }

        public ICollection WorkingCompounds
        {
            get { return myWorkingCompounds; }
        }

        public void RemoveCompound(ICompound compound)
        {
            myDatabase.Execute("DELETE FROM compounds WHERE compound_id = @id", "id", compound.Id);
            myWorkingCompounds.Remove(compound);
        }
    }
}
