using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The pure-component properties sheet of the selected compounds (the ICompound objects in
    /// SetWorkingCompounds), over the database's databanks.
    /// </summary>
    public class ApedPureTabCtl : ApedPropertySheetCtl
    {
        #region Constructors

        public ApedPureTabCtl() : base("PURE", false)
        {
        }

        #endregion
    }
}
