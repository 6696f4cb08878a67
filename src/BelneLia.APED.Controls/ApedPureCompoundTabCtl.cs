using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of a pure compound node (a compound under a databank's Pure node).
    /// </summary>
    public class ApedPureCompoundTabCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedPureCompoundTabCtl()
        {
            throw new NotSupportedException("Pure and interaction compound nodes (no job) are not implemented yet.");
        }

        #endregion
    }
}
