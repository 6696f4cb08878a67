using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The pair parameters sheet of the selected compounds (the ICompound objects in
    /// SetWorkingCompounds), over the database's databanks.
    /// </summary>
    public class ApedPairTabCtl : ApedPropertySheetCtl
    {
        #region Constructors

        public ApedPairTabCtl() : base("PAIR", false)
        {
        }

        #endregion
    }
}
