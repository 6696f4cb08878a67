/*
 * Declares the dialog around ApedUserOptionsCtl, but every member throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Dialog around ApedUserOptionsCtl.
    /// </summary>
    public class ApedUserOptionsForm : System.Windows.Forms.Form
    {
        #region Constructors

        /// <summary>
        /// Throws, so no instance exists to read MyUserOptionsCtl from.
        /// </summary>
        public ApedUserOptionsForm()
        {
            throw new NotSupportedException("User options (no job: no toolbar button starts them) is not implemented.");
        }

        #endregion

        #region Properties

        public ApedUserOptionsCtl MyUserOptionsCtl
        {
            get { throw new NotSupportedException("User options (no job: no toolbar button starts them) is not implemented."); }
        }

        #endregion
    }
}
