using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The reactions sheet of the selected compounds (CompoundObject items in SetWorkingCompounds),
    /// over the database's databanks.
    /// </summary>
    public class ApedReactionsTabCtl : ApedPropertySheetCtl
    {
        #region Constructors

        public ApedReactionsTabCtl() : base("REACTION", false)
        {
        }

        #endregion
    }
}
