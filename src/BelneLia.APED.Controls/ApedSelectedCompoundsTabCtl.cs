using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of the Selected Compounds node: the grid of the selected compounds.
    /// CompoundsRemoved passes a SortedList of the removed IDbankCompound, NewCompoundsAdded an ArrayList.
    /// </summary>
    public class ApedSelectedCompoundsTabCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedSelectedCompoundsTabCtl()
        {
            throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet.");
        }

        #endregion

        #region Events

        // Raised by the control's own code, which comes with its job.
#pragma warning disable 0067
        public event ApedSelectedCompoundsCtlEventHandler CompoundsRemoved;
        public event ApedSelectedCompoundsCtlEventHandler NewCompoundsAdded;
#pragma warning restore 0067

        #endregion

        #region Properties

        public IDatabase Database
        {
            get { throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet."); }
        }

        #endregion

        #region Methods

        public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet.");
        }

        public void ShowCompounds(SortedList compounds)
        {
            throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet.");
        }

        public void ReleaseExcel()
        {
            throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet.");
        }

        #endregion
    }
}
