namespace BelneLia.APED
{
    /// <summary>
    /// A property or parameter. Kind is GLOBAL, PURE, BINARY, PAIR, TERNARY or REACTION.
    /// </summary>
    public interface IProperty
    {
        int Id { get; }

        string Name { get; }

        string Description { get; }

        string Kind { get; }

        string Unit { get; }

        int ElementCount { get; }
    }
}
