/*
 * Three synchronization modes numbered from 1, so the default value 0 matches none of them.
 */
namespace BelneLia.APED.Gateway.Sql
{
    public enum SynchronizeType
    {
        FullSynchronization = 1,
        PartialSynchronization = 2,
        CreateAndSynchronize = 3
    }
}
