using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Wizard that creates a new database on a server; FinishClicked is raised with the
    /// IApedDatabaseObject describing it before the wizard closes.
    /// </summary>
    public class ApedDatabasesWizardForm : System.Windows.Forms.Form
    {
        #region Constructors

        public ApedDatabasesWizardForm(SortedList apedDatabases)
        {
            throw new NotImplementedException("Job 4 (create a new database) is not implemented yet.");
        }

        #endregion

        #region Events

        // Raised by the control's own code, which comes with its job.
#pragma warning disable 0067
        public event ApedClickEventHandler FinishClicked;
#pragma warning restore 0067

        #endregion

        #region Properties

        public string LogFileName
        {
            get { throw new NotImplementedException("Job 4 (create a new database) is not implemented yet."); }
        }

        public bool bCompoundsChanged
        {
            get { throw new NotImplementedException("Job 4 (create a new database) is not implemented yet."); }
        }

        #endregion
    }
}
