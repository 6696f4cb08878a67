namespace BelneLia.APED
{
    /// <summary>
    /// Reads and writes the property values of compounds in the given databanks.
    /// </summary>
    public interface ICompoundPropertyGateway
    {
        IDatabankCollection Databanks { get; set; }
    }
}
