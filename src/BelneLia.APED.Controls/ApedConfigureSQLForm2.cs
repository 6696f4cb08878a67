using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Sets the server and database roles of the logins.
    /// </summary>
    public class ApedConfigureSQLForm2 : System.Windows.Forms.Form
    {
        #region Constructors

        public ApedConfigureSQLForm2()
        {
            throw new NotImplementedException("Job 7 (configure SQL Server) is not implemented yet.");
        }

        #endregion
    }
}
