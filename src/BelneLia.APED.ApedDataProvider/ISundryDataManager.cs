namespace BelneLia.APED.ApedDataProvider
{
    /// <summary>
    /// The sundry data of a database: named items describing it and its databanks.
    /// </summary>
    public interface ISundryDataManager
    {
        /// <summary>
        /// The item of that name; null when there is none.
        /// </summary>
        IDatabaseObject GetItem(string name);
    }
}
