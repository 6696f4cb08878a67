using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The binary interaction parameters sheet of the selected compounds (the ICompound objects in
    /// SetWorkingCompounds), over the database's databanks.
    /// </summary>
    public class ApedBinaryTabCtl : ApedPropertySheetCtl
    {
        #region Constructors

        public ApedBinaryTabCtl() : base("BINARY", false)
        {
        }

        #endregion
    }
}
