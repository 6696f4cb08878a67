using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The find-compounds dialog. The constructor shows it modally; the picked compounds go to
    /// the launcher's CompoundsAdded as an ArrayList of IDbankCompound.
    /// </summary>
    public class DbankCompoundDialogBox : System.Windows.Forms.Form
    {
        #region Constructors

        public DbankCompoundDialogBox(IFindCompoundLauncher launcher)
        {
            throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet.");
        }

        #endregion

        #region Properties

        public DbankFindTabDialogControl TabDialogControl
        {
            get { throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet."); }
        }

        #endregion
    }
}
