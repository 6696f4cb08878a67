/*
 * Reactions sheet limited to one databank. Besides storing the database and the databank, its
 * SetDatabase overload builds a gateway holding only that databank. RefreshAll then shows a single
 * page, and its cells stay editable.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The reactions of the selected compounds (CompoundObject items in SetWorkingCompounds) in one
    /// databank.
    /// </summary>
    public class ApedReactionsDataTabCtl : ApedPropertySheetCtl
    {
        #region Constructors

        public ApedReactionsDataTabCtl() : base("REACTION", false)
        {
        }

        #endregion

        #region Methods

        public void SetDatabase(IDatabase database, IApedDatabase apedDatabase, IDatabank databank)
        {
            // Sets the gateway without calling RefreshAll; the rows appear on the next
            // SetWorkingCompounds.
            SetDatabase(database, apedDatabase);
            SetDatabank(databank);
            ICompoundPropertyGateway gateway = new CompoundPropertyGateway();
            gateway.Databanks = new DatabankCollection(databank);
            SetGateway(gateway);
        }

        #endregion
    }
}
