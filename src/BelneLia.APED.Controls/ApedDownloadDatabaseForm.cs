using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Downloads a database to one of the local servers; OKClicked is raised with the
    /// IApedDatabaseObject describing it.
    /// </summary>
    public class ApedDownloadDatabaseForm : System.Windows.Forms.Form
    {
        #region Constructors

        public ApedDownloadDatabaseForm(SortedList apedDatabases)
        {
            throw new NotSupportedException("Downloading a database (no job: no menu item starts it) is not implemented.");
        }

        #endregion

        #region Events

        // Raised by the control's own code, which comes with its job.
#pragma warning disable 0067
        public event ApedClickEventHandler OKClicked;
#pragma warning restore 0067

        #endregion

        #region Properties

        public ICollection LocalServerNames
        {
            set { throw new NotSupportedException("Downloading a database (no job: no menu item starts it) is not implemented."); }
        }

        #endregion
    }
}
