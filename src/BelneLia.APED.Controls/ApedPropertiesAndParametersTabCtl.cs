using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of the Properties and Parameters node: one tab per available kind.
    /// </summary>
    public class ApedPropertiesAndParametersTabCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedPropertiesAndParametersTabCtl()
        {
            throw new NotImplementedException("Job 21 (properties and parameters) is not implemented yet.");
        }

        #endregion

        #region Methods

        public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 21 (properties and parameters) is not implemented yet.");
        }

        public void SetTabPages(bool unary, bool binary, bool ternary, bool pair)
        {
            throw new NotImplementedException("Job 21 (properties and parameters) is not implemented yet.");
        }

        #endregion
    }
}
