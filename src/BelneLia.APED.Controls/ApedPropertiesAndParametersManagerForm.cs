using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Dialog around ApedPropertiesAndParametersManagerTabCtl.
    /// </summary>
    public class ApedPropertiesAndParametersManagerForm : System.Windows.Forms.Form
    {
        public ApedPropertiesAndParametersManagerTabCtl apedPropertiesAndParametersManagerTabCtl1;

        #region Constructors

        public ApedPropertiesAndParametersManagerForm()
        {
            throw new NotImplementedException("Job 21 (properties and parameters) is not implemented yet.");
        }

        #endregion
    }
}
