/*
 * Wraps one ICompound with two editable display names. When built from a compound, these start as
 * its first two names; when built with no arguments, they start empty. After construction the
 * names are separate fields: setting AspenName or AspenAlias does not touch the compound, and
 * replacing Compound does not refresh them.
 */
namespace BelneLia.APED.Controls
{
    using System;

    public class DbankCompound : IDbankCompound
    {
        private string myAspenName = "";
        private string myAspenAlias = "";
        private ICompound myCompound;

        public DbankCompound()
        {
        }

        /// <summary>
        /// The compound, named by its NAME and ALIAS.
        /// </summary>
        public DbankCompound(ICompound compound)
        {
            // The compound must not be null, since its names are read at once.
            myCompound = compound;
            myAspenName = compound.Compound1Name;
            myAspenAlias = compound.Compound2Name;
        }

        public string AspenName
        {
            get { return myAspenName; }
            set { myAspenName = value; }
        }

        public string AspenAlias
        {
            get { return myAspenAlias; }
            set { myAspenAlias = value; }
        }

        public ICompound Compound
        {
            get { return myCompound; }
            set { myCompound = value; }
        }

        /// <summary>
        /// The compound as a CompoundObject (its id as CompoundIndex).
        /// </summary>
        public ICompoundObject CompoundObjectOfId
        {
            get
            {
                if (myCompound == null)
                    return null;
                // A compound that already is an ICompoundObject is returned as it is. Any other
                // compound gets a new CompoundObject built from its id and fields on every read,
                // so two reads return different instances.
                ICompoundObject compoundObject = myCompound as ICompoundObject;
                if (compoundObject != null)
                    return compoundObject;
                return new CompoundObject(myCompound.Id, myCompound.Compound1Name, myCompound.Compound2Name, myCompound.Compound3Name,
                    myCompound.Compound4Name, myCompound.Identifier, myCompound.CompoundType, myCompound.InteractionType, myCompound.IsReverse);
            }
        }
    }
}
