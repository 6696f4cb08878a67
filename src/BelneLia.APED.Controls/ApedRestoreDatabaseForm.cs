using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Wizard that restores a database from a backup file; FinishClicked is raised with the
    /// IApedDatabaseObject describing the database to create.
    /// </summary>
    public class ApedRestoreDatabaseForm : System.Windows.Forms.Form
    {
        #region Constructors

        public ApedRestoreDatabaseForm(SortedList apedDatabases)
        {
            throw new NotImplementedException("Job 6 (restore database) is not implemented yet.");
        }

        #endregion

        #region Events

        // Raised by the control's own code, which comes with its job.
#pragma warning disable 0067
        public event ApedClickEventHandler FinishClicked;
#pragma warning restore 0067

        #endregion

        #region Properties

        public IApedDatabase ApedDatabase
        {
            get { throw new NotImplementedException("Job 6 (restore database) is not implemented yet."); }
        }

        public string RestoreFileName
        {
            get { throw new NotImplementedException("Job 6 (restore database) is not implemented yet."); }
        }

        #endregion
    }
}
