using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Wizard that adds compounds to a database.
    /// </summary>
    public class ApedCompoundsWizardForm : System.Windows.Forms.Form
    {
        #region Constructors

        public ApedCompoundsWizardForm(IDatabase database, SortedList apedDatabases)
        {
            throw new NotImplementedException("Job 18 (create new compounds) is not implemented yet.");
        }

        public ApedCompoundsWizardForm(IApedDatabank apedDatabank, IDatabase database, SortedList apedDatabases)
        {
            throw new NotImplementedException("Job 18 (create new compounds) is not implemented yet.");
        }

        #endregion

        #region Events

        // Raised by the control's own code, which comes with its job.
#pragma warning disable 0067
        public event ApedClickEventHandler FinishClicked;
#pragma warning restore 0067

        #endregion

        #region Properties

        public bool bCompoundsChanged
        {
            get { throw new NotImplementedException("Job 18 (create new compounds) is not implemented yet."); }
        }

        public bool bDatabaseChanged
        {
            get { throw new NotImplementedException("Job 18 (create new compounds) is not implemented yet."); }
        }

        #endregion
    }
}
