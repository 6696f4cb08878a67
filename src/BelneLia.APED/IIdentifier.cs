namespace BelneLia.APED
{
    /// <summary>
    /// A kind of compound identifier, such as NAME, ALIAS or FORMULA.
    /// </summary>
    public interface IIdentifier
    {
        int Id { get; }

        string Name { get; }
    }
}
