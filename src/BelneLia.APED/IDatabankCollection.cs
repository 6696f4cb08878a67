/*
 * A countable, indexable, enumerable collection of databanks that callers can add to and remove
 * from.
 */
namespace BelneLia.APED
{
    using System;
    using System.Collections;

    public interface IDatabankCollection : IEnumerable
    {
        int Count { get; }

        IDatabank this[int index] { get; }

        void Add(IDatabank databank);

        void Remove(IDatabank databank);
    }
}
