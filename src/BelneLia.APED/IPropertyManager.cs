namespace BelneLia.APED
{
    using System;
    using System.Collections;

    /// <summary>
    /// The properties and parameters of a database.
    /// </summary>
    public interface IPropertyManager
    {
        /// <summary>
        /// Fills properties with IProperty items: those with values in the databank when
        /// withValuesOnly is set, otherwise all of the database's.
        /// </summary>
        void GetAllProperties(IDatabank databank, bool withValuesOnly, ref ICollection properties);
    }
}
