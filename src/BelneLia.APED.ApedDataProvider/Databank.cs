/*
 * Holds one row of databanks (its id, name and description) together with the Database it came
 * from, and reports which kinds of data the databank holds. The id keys the query it runs.
 * Database creates these objects and keeps the cached description in step through the internal
 * setter.
 */
namespace BelneLia.APED.ApedDataProvider
{
    using System;
    using System.Collections;
    using System.Data.Common;

    /// <summary>
    /// A databank of a database (a row of databanks).
    /// </summary>
    internal class Databank : IDatabank
    {
        #region Data Members
        private Database myDatabase;
        private int myId;
        private string myName;
        private string myDescription;
        /// <summary>
        /// Neither Database.EnumerateDatabanks nor CreateDatabank sets these flags, so they stay
        /// false until a caller assigns them.
        /// </summary>
        private bool myPureDatabank = false;
        private bool myBinaryDatabank = false;
        #endregion

        public Databank(Database database, int id, string name, string description)
        {
            myDatabase = database;
            myId = id;
            myName = name;
            myDescription = description;
        }

        #region Properties
        public int Id
        {
            get { return myId; }
        }

        public string Name
        {
            get { return myName; }
        }

        public string Description
        {
            get { return myDescription; }
            // The setter is internal so that Database.ChangeDatabankDescription can update this
            // object after it updates the row.
            internal set { myDescription = value; }
        }

        public IDatabase Database
        {
            get { return myDatabase; }
        }

        public bool PureDatabank
        {
            get { return myPureDatabank; }
            set { myPureDatabank = value; }
        }

        public bool BinaryDatabank
        {
            get { return myBinaryDatabank; }
            set { myBinaryDatabank = value; }
        }
        #endregion

        /// <summary>
        /// The kinds of data the databank holds: the kinds of the properties with values in it,
        /// and REACTION when it holds reactions.
        /// </summary>
        public void GetContentDataTypes(ref ICollection types)
        {
            ArrayList kinds = new ArrayList();
            using (DbConnection connection = myDatabase.OpenConnection())
            {
                // The class name is qualified because this class's own Database property hides it.
                // The query returns each distinct kind of property with values in this databank,
                // plus REACTION when a reaction row names the databank.
                using (DbCommand command = ApedDataProvider.Database.CreateCommand(connection,
                    "SELECT DISTINCT p.kind FROM property_values v JOIN properties p ON p.property_id = v.property_id WHERE v.databank_id = @id " +
                    "UNION SELECT 'REACTION' FROM reactions WHERE databank_id = @id", "id", myId))
                using (DbDataReader reader = ApedDataProvider.Database.ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        kinds.Add(reader.GetString(0));
                    }
                }
            }

            ArrayList contentTypes = new ArrayList();
            // Kinds become ContentDataType values by exact, case-sensitive name, in the order
            // Enum.GetValues returns. A kind with no matching member is dropped, so the result can
            // hold fewer entries than the rows read.
            foreach (ContentDataType contentType in Enum.GetValues(typeof(ContentDataType)))
            {
                if (kinds.Contains(contentType.ToString()))
                    contentTypes.Add(contentType);
            }
            types = contentTypes;
        }
    }
}
