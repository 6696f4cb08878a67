using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Manages the properties and parameters of a database and their units.
    /// </summary>
    public class ApedPropertiesAndParametersManagerTabCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedPropertiesAndParametersManagerTabCtl()
        {
            throw new NotImplementedException("Job 21 (properties and parameters) is not implemented yet.");
        }

        #endregion

        #region Methods

        public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 21 (properties and parameters) is not implemented yet.");
        }

        #endregion
    }
}
