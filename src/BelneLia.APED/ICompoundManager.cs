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
