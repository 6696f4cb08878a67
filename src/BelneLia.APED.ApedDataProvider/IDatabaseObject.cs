namespace BelneLia.APED.ApedDataProvider
{
    /// <summary>
    /// A named item of a database's sundry data.
    /// </summary>
    public interface IDatabaseObject
    {
        string Name { get; }

        string Value { get; }
    }
}
