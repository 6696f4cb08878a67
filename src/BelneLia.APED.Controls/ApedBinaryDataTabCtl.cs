using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The binary data of the selected compounds in one databank (the gateway's), to view.
    /// </summary>
    public class ApedBinaryDataTabCtl : ApedPropertySheetCtl
    {
        #region Constructors

        public ApedBinaryDataTabCtl() : base("BINARY", true)
        {
        }

        #endregion
    }
}
