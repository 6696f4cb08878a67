/*
 * Holds one compound's values, taken once by the constructor and afterward only read through
 * getters that serve both ICompound and ICompoundObject; no member changes a field after
 * construction.
 */
namespace BelneLia.APED
{
    using System;

    /// <summary>
    /// A compound as read from a database.
    /// </summary>
    public class CompoundObject : ICompound, ICompoundObject
    {
        #region Data Members
        private int myId;
        private string myCompound1Name;
        private string myCompound2Name;
        private string myCompound3Name;
        private string myCompound4Name;
        /// <summary>
        /// Keeps the reference passed in, so Identifier returns that same object.
        /// </summary>
        private IIdentifier myIdentifier;
        private string myCompoundType;
        private string myInteractionType;
        private bool myIsReverse;
        #endregion

        /// <summary>
        /// Stores each argument as given, with no checks, so a null name, a null identifier or any
        /// id is kept as it is.
        /// </summary>
        public CompoundObject(int id, string compound1Name, string compound2Name, string compound3Name, string compound4Name,
            IIdentifier identifier, string compoundType, string interactionType, bool isReverse)
        {
            myId = id;
            myCompound1Name = compound1Name;
            myCompound2Name = compound2Name;
            myCompound3Name = compound3Name;
            myCompound4Name = compound4Name;
            myIdentifier = identifier;
            myCompoundType = compoundType;
            myInteractionType = interactionType;
            myIsReverse = isReverse;
        }

        #region Properties
        public int Id
        {
            get { return myId; }
        }

        /// <summary>
        /// Built from Id on each read rather than stored, so it always matches Id; an Id of 42
        /// gives "42".
        /// </summary>
        public string CompoundIndex
        {
            get { return myId.ToString(); }
        }

        public string Compound1Name
        {
            get { return myCompound1Name; }
        }

        public string Compound2Name
        {
            get { return myCompound2Name; }
        }

        public string Compound3Name
        {
            get { return myCompound3Name; }
        }

        public string Compound4Name
        {
            get { return myCompound4Name; }
        }

        public IIdentifier Identifier
        {
            get { return myIdentifier; }
        }

        public string CompoundType
        {
            get { return myCompoundType; }
        }

        public string InteractionType
        {
            get { return myInteractionType; }
        }

        public bool IsReverse
        {
            get { return myIsReverse; }
        }
        #endregion
    }
}
