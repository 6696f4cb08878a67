using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The tabs of the find-compounds dialog; OKorCancel tells how the dialog was closed.
    /// </summary>
    public class DbankFindTabDialogControl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public DbankFindTabDialogControl()
        {
            throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet.");
        }

        #endregion

        #region Properties

        public DbankFindTabDialogCloseEventArgs.Close_Type OKorCancel
        {
            get { throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet."); }
        }

        public FindCompoundControl FindCompoundControl
        {
            get { throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet."); }
        }

        #endregion
    }
}
