/*
 * Declares a control for a database's user options, but every member throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Edits a database's user options.
    /// </summary>
    public class ApedUserOptionsCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        /// <summary>
        /// Since this throws, SetDatabaseAndUserOptionsClass is never reached.
        /// </summary>
        public ApedUserOptionsCtl()
        {
            throw new NotSupportedException("User options (no job: no toolbar button starts them) is not implemented.");
        }

        #endregion

        #region Methods

        public void SetDatabaseAndUserOptionsClass(UserOptionsClass userOptions, IDatabase database)
        {
            throw new NotSupportedException("User options (no job: no toolbar button starts them) is not implemented.");
        }

        #endregion
    }
}
