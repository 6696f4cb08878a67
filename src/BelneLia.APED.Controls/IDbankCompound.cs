namespace BelneLia.APED.Controls
{
    /// <summary>
    /// A compound of a databank as the program lists it: its names and its database compound.
    /// </summary>
    public interface IDbankCompound
    {
        string AspenName { get; set; }

        string AspenAlias { get; set; }

        ICompound Compound { get; set; }

        ICompoundObject CompoundObjectOfId { get; }
    }
}
