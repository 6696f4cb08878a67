// Stand-in for SQL-DMO's NameList (SQL Server's Distributed Management Objects, a COM library):
// a read-only list of names.
namespace SQLDMO
{
    using System;

    public interface NameList
    {
        int Count { get; }

        string Item(object index);
    }

    public class NameListClass : NameList
    {
        private string[] myNames;

        public NameListClass(string[] names)
        {
            myNames = names;
        }

        public int Count
        {
            get { return myNames.Length; }
        }

        public string Item(object index)
        {
            return myNames[Convert.ToInt32(index)];
        }
    }
}
