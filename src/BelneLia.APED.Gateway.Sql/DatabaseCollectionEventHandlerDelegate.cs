/*
 * Signature of the collection's change events; Clear passes null.
 */
namespace BelneLia.APED.Gateway.Sql
{
    public delegate void DatabaseCollectionEventHandlerDelegate(IDatabase database);
}
