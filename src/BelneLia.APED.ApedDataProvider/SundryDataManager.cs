/*
 * Looks up one named row of the sundry_data table and turns it into a databank information object
 * chosen by its item type. Each call opens its own connection from the Database given to the
 * constructor and disposes it together with the command and reader.
 */
namespace BelneLia.APED.ApedDataProvider
{
    using System;
    using System.Data.Common;

    internal class SundryDataManager : ISundryDataManager
    {
        private Database myDatabase;

        public SundryDataManager(Database database)
        {
            myDatabase = database;
        }

        public IDatabaseObject GetItem(string name)
        {
            using (DbConnection connection = myDatabase.OpenConnection())
            using (DbCommand command = Database.CreateCommand(connection, "SELECT item_type, value FROM sundry_data WHERE name = @name", "name", name))
            using (DbDataReader reader = Database.ExecuteReader(command))
            {
                // A name with no row yields null, and so does a row whose item type matches
                // neither known type; only the first row is read.
                if (!reader.Read())
                    return null;
                string itemType = reader.GetString(0);
                string value = reader.GetString(1);
                // Plain == is an ordinal, case-sensitive comparison, so the stored item type must
                // match exactly.
                if (itemType == PureDatabankInfoObject.ItemType)
                    return new PureDatabankInfoObject(name, value);
                if (itemType == InteractionParameterDatabankInformationObject.ItemType)
                    return new InteractionParameterDatabankInformationObject(name, value);
                return null;
            }
        }
    }
}
