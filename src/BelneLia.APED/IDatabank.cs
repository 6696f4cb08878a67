namespace BelneLia.APED
{
    using System;
    using System.Collections;

    /// <summary>
    /// A databank: a named set of data within a database.
    /// </summary>
    public interface IDatabank
    {
        int Id { get; }

        string Name { get; }

        string Description { get; }

        IDatabase Database { get; }

        /// <summary>
        /// Fills types with the ContentDataType of each kind of data the databank holds.
        /// </summary>
        void GetContentDataTypes(ref ICollection types);

        bool PureDatabank { get; set; }

        bool BinaryDatabank { get; set; }
    }
}
