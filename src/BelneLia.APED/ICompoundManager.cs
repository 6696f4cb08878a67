namespace BelneLia.APED
{
    using System;
    using System.Collections;

    /// <summary>
    /// The compounds of a database.
    /// </summary>
    public interface ICompoundManager
    {
        /// <summary>
        /// The identifier of the given name (NAME, ALIAS, ...); null when there is none.
        /// </summary>
        void GetIdentifier(string name, ref IIdentifier identifier);

        /// <summary>
        /// The compound whose identifier has the given value; null when there is none.
        /// </summary>
        void GetCompound(string value, IIdentifier identifier, ref ICompound compound);

        /// <summary>
        /// The compounds whose identifier matches the pattern (* and ? as wildcards, no case;
        /// an empty pattern matches all), ordered by NAME.
        /// </summary>
        void FindCompounds(IIdentifier identifier, string pattern, ref ICollection compounds);

        /// <summary>
        /// The compound's identifier values: identifier name to value.
        /// </summary>
        void GetIdentifierValues(ICompound compound, ref SortedList values);

        /// <summary>
        /// Adds a compound with the given identifier values (identifier name to value; empty
        /// values are left out).
        /// </summary>
        void AddCompound(SortedList identifierValues, ref ICompound compound);

        /// <summary>
        /// The database's identifiers (IIdentifier), in the order of their ids.
        /// </summary>
        void GetAllIdentifiers(ref ICollection identifiers);

        void AddIdentifier(string name);

        void RenameIdentifier(IIdentifier identifier, string name);

        /// <summary>
        /// Deletes the identifier; the database refuses while compounds have values of it.
        /// </summary>
        void RemoveIdentifier(IIdentifier identifier);

        /// <summary>
        /// Adds, changes and deletes global properties (kind GLOBAL); deleting one deletes its values.
        /// </summary>
        void AddGlobalProperty(string name, string description);

        void ChangeGlobalProperty(IProperty property, string name, string description);

        void RemoveGlobalProperty(IProperty property);

        /// <summary>
        /// The compounds of the databank: those with values in it.
        /// </summary>
        void GetAllCompounds(IDatabank databank, ref ICollection compounds);

        /// <summary>
        /// The compounds the program is working with (the selected compounds).
        /// </summary>
        void SetWorkingCompounds(ICollection compounds);

        ICollection WorkingCompounds { get; }

        /// <summary>
        /// Deletes the compound from the database, with all its values.
        /// </summary>
        void RemoveCompound(ICompound compound);
    }
}
