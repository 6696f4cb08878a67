namespace BelneLia.APED
{
    /// <summary>
    /// The kinds of database server the data provider works with.
    /// </summary>
    public enum DatabaseProviderType
    {
        SQLServer = 0
    }
}
