namespace BelneLia.APED.Gateway.Sql
{
    using System;
    using System.Collections;
    using System.IO;

    /// <summary>
    /// The registered databases, in order, keyed by alias, kept in the configuration file.
    /// </summary>
    public interface IDatabaseCollection : IEnumerable
    {
        int Count { get; }

        IDatabase this[int index] { get; }

        int IndexOf(string alias);

        bool Contains(string alias);

        void Add(IDatabase database);

        void Insert(int index, IDatabase database);

        void Remove(IDatabase database);

        void RemoveAt(int index);

        void Clear();

        /// <summary>
        /// Writes the registered databases to the stream, or to the default configuration file
        /// when stream is null.
        /// </summary>
        void ExportConfigurationFile(Stream stream);

        /// <summary>
        /// Reads the registered databases from the stream, or from the default configuration file
        /// when stream is null, connecting each and confirming the application's password on it.
        /// </summary>
        void InitializeFromConfigurationFile(Stream stream, string password);

        event DatabaseCollectionEventHandlerDelegate DatabaseAdded;

        event DatabaseCollectionEventHandlerDelegate DatabaseChanged;

        event DatabaseCollectionEventHandlerDelegate DatabaseRemoved;
    }
}
