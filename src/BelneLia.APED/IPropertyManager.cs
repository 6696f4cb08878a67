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

        /// <summary>
        /// Adds a property or parameter; its unit (empty for none) must be one of the database's.
        /// </summary>
        void AddProperty(string name, string description, string kind, string unit, int elementCount);

        void ChangeProperty(int id, string name, string description, string kind, string unit, int elementCount);

        /// <summary>
        /// Deletes a property or parameter with all its values.
        /// </summary>
        void DeleteProperty(int id);

        /// <summary>
        /// Fills units with the database's units (UnitObject items), by name.
        /// </summary>
        void GetAllUnits(ref ICollection units);

        void AddUnit(string name, string quantity, double factor, double offset);

        void ChangeUnit(int id, string name, string quantity, double factor, double offset);

        void DeleteUnit(int id);
    }
}
