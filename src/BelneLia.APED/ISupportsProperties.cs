/*
 * Implementers expose their property and unit manager through one read-only property.
 */
namespace BelneLia.APED
{
    public interface ISupportsProperties
    {
        IPropertyManager PropertyManager { get; }
    }
}
