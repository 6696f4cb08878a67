using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Submits the pending property and reaction changes of a database.
    /// </summary>
    public class ApedSubmitForm : System.Windows.Forms.Form
    {
        #region Constructors

        public ApedSubmitForm(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 15 (pending changes) is not implemented yet.");
        }

        #endregion
    }
}
