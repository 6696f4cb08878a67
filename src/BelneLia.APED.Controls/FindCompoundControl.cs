using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The search tab of the find-compounds dialog.
    /// </summary>
    public class FindCompoundControl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public FindCompoundControl()
        {
            throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet.");
        }

        #endregion

        #region Methods

        public void GetSelectedCompounds(out IList selectedCompounds)
        {
            throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet.");
        }

        #endregion
    }
}
