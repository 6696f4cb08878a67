using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of a databank node: its description and one tab each for its Pure, Binary,
    /// Ternary and Pair properties and parameters.
    /// </summary>
    public class ApedDatabankTabCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedDatabankTabCtl()
        {
            throw new NotImplementedException("Job 24 (databank node) is not implemented yet.");
        }

        #endregion

        #region Methods

        public void ToggleDescription(bool edit)
        {
            throw new NotImplementedException("Job 24 (databank node) is not implemented yet.");
        }

        public void ReleaseExcel()
        {
            throw new NotImplementedException("Job 24 (databank node) is not implemented yet.");
        }

        public void SetDatabank(IDatabank databank, IApedDatabank apedDatabank)
        {
            throw new NotImplementedException("Job 24 (databank node) is not implemented yet.");
        }

        public void SetTabPages(bool pure, bool binary, bool ternary, bool pair)
        {
            throw new NotImplementedException("Job 24 (databank node) is not implemented yet.");
        }

        #endregion
    }
}
