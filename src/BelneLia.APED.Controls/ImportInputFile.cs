using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Imports a legacy input file into a database.
    /// </summary>
    public class ImportInputFile : System.Windows.Forms.Form
    {
        #region Constructors

        public ImportInputFile(IDatabase database)
        {
            throw new NotSupportedException("Importing an input file (no job: its menu item needs iSkip > 4) is not implemented.");
        }

        #endregion
    }
}
