using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of a database's Databanks node: the databanks of the database.
    /// </summary>
    public class ApedDatabanksCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedDatabanksCtl()
        {
            throw new NotImplementedException("Job 23 (databanks) is not implemented yet.");
        }

        #endregion

        #region Properties

        public bool IsReadOnly
        {
            set { throw new NotImplementedException("Job 23 (databanks) is not implemented yet."); }
        }

        #endregion

        #region Methods

        public void SetApedDatabase(IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 23 (databanks) is not implemented yet.");
        }

        #endregion
    }
}
