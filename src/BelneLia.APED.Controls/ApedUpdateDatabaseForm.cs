/*
 * Declares a form for updating a database, but every member throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Updates a database, possibly moving it to another server.
    /// </summary>
    public class ApedUpdateDatabaseForm : System.Windows.Forms.Form
    {
        #region Constructors

        /// <summary>
        /// Throws before either argument is used, so no instance can exist.
        /// </summary>
        public ApedUpdateDatabaseForm(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotSupportedException("Updating a database (no job: no menu item starts it) is not implemented.");
        }

        #endregion

        #region Properties

        public ICollection LocalServerNames
        {
            set { throw new NotSupportedException("Updating a database (no job: no menu item starts it) is not implemented."); }
        }

        /// <summary>
        /// Throws, like the setter above.
        /// </summary>
        public bool bDatabaseChanged
        {
            get { throw new NotSupportedException("Updating a database (no job: no menu item starts it) is not implemented."); }
        }

        #endregion
    }
}
