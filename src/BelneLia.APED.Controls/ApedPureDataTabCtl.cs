using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The pure data of the selected compounds in one databank (the gateway's), to view.
    /// </summary>
    public class ApedPureDataTabCtl : ApedPropertySheetCtl
    {
        #region Constructors

        public ApedPureDataTabCtl() : base("PURE", true)
        {
        }

        #endregion
    }
}
