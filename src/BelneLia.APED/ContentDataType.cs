namespace BelneLia.APED
{
    /// <summary>
    /// The kinds of data a databank holds.
    /// </summary>
    public enum ContentDataType
    {
        PURE,
        BINARY,
        TERNARY,
        PAIR,
        REACTION
    }
}
