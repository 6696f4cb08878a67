using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The ternary parameters sheet.
    /// </summary>
    public class ApedTernaryTabCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedTernaryTabCtl()
        {
            throw new NotImplementedException("Job 22 (property sheets) is not implemented yet.");
        }

        #endregion
    }
}
