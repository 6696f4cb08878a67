/*
 * Declares a form for upgrading a database, but every member throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Upgrades a database to the current version.
    /// </summary>
    public class ApedUpgradeDatabaseForm : System.Windows.Forms.Form
    {
        #region Constructors

        /// <summary>
        /// Throws before either argument is used, so the setter below is never reached.
        /// </summary>
        public ApedUpgradeDatabaseForm(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotSupportedException("Upgrading a database (no job: no menu item starts it) is not implemented.");
        }

        #endregion

        #region Properties

        public ICollection LocalServerNames
        {
            set { throw new NotSupportedException("Upgrading a database (no job: no menu item starts it) is not implemented."); }
        }

        #endregion
    }
}
