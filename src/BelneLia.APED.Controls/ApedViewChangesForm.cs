using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Lists the pending (not yet submitted) property and reaction changes of a database.
    /// </summary>
    public class ApedViewChangesForm : System.Windows.Forms.Form
    {
        #region Constructors

        public ApedViewChangesForm(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 15 (pending changes) is not implemented yet.");
        }

        #endregion
    }
}
