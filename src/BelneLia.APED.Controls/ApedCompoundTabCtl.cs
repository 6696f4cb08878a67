using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of a compound node: the compound's identifiers and global properties.
    /// </summary>
    public class ApedCompoundTabCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedCompoundTabCtl()
        {
            throw new NotImplementedException("Job 20 (compound node) is not implemented yet.");
        }

        #endregion

        #region Methods

        public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 20 (compound node) is not implemented yet.");
        }

        public void SetGateway(ICompoundPropertyGateway gateway)
        {
            throw new NotImplementedException("Job 20 (compound node) is not implemented yet.");
        }

        public void PopulateGlobalPropertiesFromCompound(IDbankCompound dbankCompound)
        {
            throw new NotImplementedException("Job 20 (compound node) is not implemented yet.");
        }

        public void CheckAnyPendingChanges()
        {
            throw new NotImplementedException("Job 20 (compound node) is not implemented yet.");
        }

        public void RefreshAll()
        {
            throw new NotImplementedException("Job 20 (compound node) is not implemented yet.");
        }

        #endregion
    }
}
