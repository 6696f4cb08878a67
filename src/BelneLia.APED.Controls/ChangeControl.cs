/*
 * The constructor and Initialize both throw NotSupportedException, so constructing ChangeControl
 * fails at once. Any pane-building code that instantiates it receives that exception before
 * Initialize could be given a database.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of a database's Change Control node.
    /// </summary>
    public class ChangeControl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ChangeControl()
        {
            throw new NotSupportedException("Change control (no job: no code creates the Change Control node) is not implemented.");
        }

        #endregion

        #region Methods

        public void Initialize(IDatabase database)
        {
            throw new NotSupportedException("Change control (no job: no code creates the Change Control node) is not implemented.");
        }

        #endregion
    }
}
