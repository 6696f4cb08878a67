/*
 * Exposes a database's sundry data for lookup of its named items.
 */
namespace BelneLia.APED.ApedDataProvider
{
    public interface ISupportsSundryData
    {
        ISundryDataManager SundryDataManager { get; }
    }
}
