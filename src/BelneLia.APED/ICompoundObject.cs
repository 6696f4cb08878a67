namespace BelneLia.APED
{
    public interface ICompoundObject
    {
        /// <summary>
        /// The compound's id as text.
        /// </summary>
        string CompoundIndex { get; }
    }
}
