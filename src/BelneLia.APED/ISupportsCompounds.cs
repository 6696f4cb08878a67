/*
 * Implementers expose their compound manager through one read-only property.
 */
namespace BelneLia.APED
{
    public interface ISupportsCompounds
    {
        ICompoundManager CompoundManager { get; }
    }
}
