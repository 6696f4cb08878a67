namespace BelneLia.APED.Gateway.Sql
{
    /// <summary>
    /// A database whose changes can be applied to another (no job reaches synchronization).
    /// </summary>
    public interface IDatabaseSynchronizationSource
    {
        string DatabaseIdentity { get; }

        void ApplyChangesTo(IDatabaseSynchronizationTarget target);
    }
}
