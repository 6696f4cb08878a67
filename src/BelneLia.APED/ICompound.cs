namespace BelneLia.APED
{
    /// <summary>
    /// A compound of a database (or a compound pair of an interaction), by its identifiers:
    /// Compound1Name to Compound4Name are its NAME, ALIAS, FORMULA and CASN.
    /// </summary>
    public interface ICompound
    {
        int Id { get; }

        string Compound1Name { get; }

        string Compound2Name { get; }

        string Compound3Name { get; }

        string Compound4Name { get; }

        /// <summary>
        /// The identifier by which the compound was found.
        /// </summary>
        IIdentifier Identifier { get; }

        string CompoundType { get; }

        string InteractionType { get; }

        bool IsReverse { get; }
    }
}
