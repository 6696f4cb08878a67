using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Dialog around ApedIdentifiersAndGlobalPropertiesManagerCtl.
    /// </summary>
    public class ApedIdentifiersAndGlobalPropertiesManagerForm : System.Windows.Forms.Form
    {
        public ApedIdentifiersAndGlobalPropertiesManagerCtl apedIdentifiersAndGlobalPropertiesManagerCtl1;

        #region Constructors

        public ApedIdentifiersAndGlobalPropertiesManagerForm()
        {
            throw new NotImplementedException("Job 19 (identifiers and global properties) is not implemented yet.");
        }

        #endregion
    }
}
