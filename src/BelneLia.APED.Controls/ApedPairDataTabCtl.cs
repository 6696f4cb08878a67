using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The pair data of the selected compounds in one databank (the gateway's), to view.
    /// </summary>
    public class ApedPairDataTabCtl : ApedPropertySheetCtl
    {
        #region Constructors

        public ApedPairDataTabCtl() : base("PAIR", true)
        {
        }

        #endregion
    }
}
