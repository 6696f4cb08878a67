/*
 * Keeps databanks in the order they are added, in an ArrayList that the indexer, Add, Remove and
 * enumeration use directly.
 */
namespace BelneLia.APED
{
    using System;
    using System.Collections;

    /// <summary>
    /// An ordered list of databanks.
    /// </summary>
    public class DatabankCollection : IDatabankCollection
    {
        private ArrayList myDatabanks;

        /// <summary>
        /// Called with no arguments, params passes an empty array and the list starts empty.
        /// </summary>
        public DatabankCollection(params IDatabank[] databanks)
        {
            myDatabanks = new ArrayList(databanks);
        }

        public int Count
        {
            get { return myDatabanks.Count; }
        }

        public IDatabank this[int index]
        {
            get { return (IDatabank)myDatabanks[index]; }
        }

        public void Add(IDatabank databank)
        {
            myDatabanks.Add(databank);
        }

        public void Remove(IDatabank databank)
        {
            // Removes only the first entry equal to the argument; a databank not in the list is
            // ignored.
            myDatabanks.Remove(databank);
        }

        public IEnumerator GetEnumerator()
        {
            return myDatabanks.GetEnumerator();
        }
    }
}
