using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The ternary parameters sheet: its node loads nothing into it.
    /// </summary>
    public class ApedTernaryTabCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedTernaryTabCtl()
        {
        }

        #endregion
    }
}
