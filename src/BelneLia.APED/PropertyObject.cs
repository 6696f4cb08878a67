/*
 * Holds one property or parameter's fields as given to the constructor, behind IProperty's
 * read-only getters; nothing changes them later.
 */
namespace BelneLia.APED
{
    public class PropertyObject : IProperty
    {
        private int myId;
        private string myName;
        private string myDescription;
        /// <summary>
        /// Stored as given; the constructor does not check it against GLOBAL, PURE, BINARY, PAIR,
        /// TERNARY or REACTION.
        /// </summary>
        private string myKind;
        /// <summary>
        /// Unit name, empty for a property without a unit, as AddProperty takes it.
        /// </summary>
        private string myUnit;
        private int myElementCount;

        public PropertyObject(int id, string name, string description, string kind, string unit, int elementCount)
        {
            myId = id;
            myName = name;
            myDescription = description;
            myKind = kind;
            myUnit = unit;
            myElementCount = elementCount;
        }

        public int Id
        {
            get { return myId; }
        }

        public string Name
        {
            get { return myName; }
        }

        public string Description
        {
            get { return myDescription; }
        }

        public string Kind
        {
            get { return myKind; }
        }

        public string Unit
        {
            get { return myUnit; }
        }

        public int ElementCount
        {
            get { return myElementCount; }
        }
    }
}
