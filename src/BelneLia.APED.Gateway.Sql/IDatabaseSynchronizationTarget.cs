namespace BelneLia.APED.Gateway.Sql
{
    using System;

    /// <summary>
    /// A database that can be synchronized to another (no job reaches synchronization).
    /// </summary>
    public interface IDatabaseSynchronizationTarget
    {
        string DatabaseIdentity { get; }

        DateTime UtcTimeOfLastSyncronization { get; }

        void SynchronizeTo(IDatabaseSynchronizationSource source, bool flush);
    }
}
