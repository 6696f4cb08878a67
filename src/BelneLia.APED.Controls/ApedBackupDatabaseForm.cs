using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Backs a registered database up to a file.
    /// </summary>
    public class ApedBackupDatabaseForm : System.Windows.Forms.Form
    {
        #region Constructors

        public ApedBackupDatabaseForm()
        {
            throw new NotImplementedException("Job 5 (backup database) is not implemented yet.");
        }

        #endregion
    }
}
