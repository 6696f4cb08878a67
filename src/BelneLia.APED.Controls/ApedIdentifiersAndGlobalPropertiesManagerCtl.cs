using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Manages the compound identifiers and global properties of a database.
    /// </summary>
    public class ApedIdentifiersAndGlobalPropertiesManagerCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedIdentifiersAndGlobalPropertiesManagerCtl()
        {
            throw new NotImplementedException("Job 19 (identifiers and global properties) is not implemented yet.");
        }

        #endregion

        #region Methods

        public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 19 (identifiers and global properties) is not implemented yet.");
        }

        #endregion
    }
}
