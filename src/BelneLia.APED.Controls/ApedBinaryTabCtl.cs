using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The binary interaction parameters sheet of the selected compounds (the ICompound objects in
    /// SetWorkingCompounds). NewCompoundsAdded passes an ArrayList of IDbankCompound.
    /// </summary>
    public class ApedBinaryTabCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedBinaryTabCtl()
        {
            throw new NotImplementedException("Job 22 (property sheets) is not implemented yet.");
        }

        #endregion

        #region Events

        // Raised by the control's own code, which comes with its job.
#pragma warning disable 0067
        public event ApedSelectedCompoundsCtlEventHandler NewCompoundsAdded;
#pragma warning restore 0067

        #endregion

        #region Properties

        public IDatabase Database
        {
            get { throw new NotImplementedException("Job 22 (property sheets) is not implemented yet."); }
        }

        #endregion

        #region Methods

        public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 22 (property sheets) is not implemented yet.");
        }

        public void SetWorkingCompounds(ArrayList compounds)
        {
            throw new NotImplementedException("Job 22 (property sheets) is not implemented yet.");
        }

        public void ActivateAddCompounds()
        {
            throw new NotImplementedException("Job 22 (property sheets) is not implemented yet.");
        }

        public void RefreshAll()
        {
            throw new NotImplementedException("Job 22 (property sheets) is not implemented yet.");
        }

        public void CheckAnyPendingChanges()
        {
            throw new NotImplementedException("Job 22 (property sheets) is not implemented yet.");
        }

        public void ReleaseExcel()
        {
            throw new NotImplementedException("Job 22 (property sheets) is not implemented yet.");
        }

        #endregion
    }
}
