using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Shows the registration properties of a database.
    /// </summary>
    public class DatabasePropertiesForm : System.Windows.Forms.Form
    {
        #region Constructors

        public DatabasePropertiesForm(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 12 (database registration properties) is not implemented yet.");
        }

        #endregion
    }
}
