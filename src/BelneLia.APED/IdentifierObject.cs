/*
 * Holds an identifier kind's id and name as given to the constructor; no member changes them
 * afterwards.
 */
namespace BelneLia.APED
{
    public class IdentifierObject : IIdentifier
    {
        private int myId;
        private string myName;

        public IdentifierObject(int id, string name)
        {
            myId = id;
            myName = name;
        }

        public int Id
        {
            get { return myId; }
        }

        public string Name
        {
            get { return myName; }
        }
    }
}
