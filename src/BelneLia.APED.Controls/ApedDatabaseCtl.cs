using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of a database node: the database's general information and its description.
    /// </summary>
    public class ApedDatabaseCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedDatabaseCtl()
        {
            throw new NotImplementedException("Job 11 (database node) is not implemented yet.");
        }

        #endregion

        #region Properties

        public bool IsReadOnly
        {
            set { throw new NotImplementedException("Job 11 (database node) is not implemented yet."); }
        }

        #endregion

        #region Methods

        public void SetApedDatabase(IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 11 (database node) is not implemented yet.");
        }

        public void ToggleDescription(bool edit)
        {
            throw new NotImplementedException("Job 16 (database description) is not implemented yet.");
        }

        #endregion
    }
}
