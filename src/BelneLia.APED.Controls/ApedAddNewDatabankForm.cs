/*
 * A form with no working members: its constructor throws NotSupportedException, so no instance can
 * ever exist, and NewDatabank and SetDatabase can never be reached.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Creates one databank in a database.
    /// </summary>
    public class ApedAddNewDatabankForm : System.Windows.Forms.Form
    {
        #region Constructors

        public ApedAddNewDatabankForm()
        {
            // Any caller that opens this form gets this exception; no databank is created.
            throw new NotSupportedException("Creating a single databank (no job: no menu item starts it) is not implemented.");
        }

        #endregion

        #region Properties

        public IDatabank NewDatabank
        {
            get { throw new NotSupportedException("Creating a single databank (no job: no menu item starts it) is not implemented."); }
        }

        #endregion

        #region Methods

        public void SetDatabase(IDatabase database)
        {
            throw new NotSupportedException("Creating a single databank (no job: no menu item starts it) is not implemented.");
        }

        #endregion
    }
}
