/*
 * Both members throw NotSupportedException. Calling new AuditLogControl() fails inside the
 * constructor, so no caller ever holds an instance on which Initialize could run. Any code that
 * builds result panes gets the exception as soon as it constructs this type.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Result pane of a database's Audit Log node.
    /// </summary>
    public class AuditLogControl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public AuditLogControl()
        {
            throw new NotSupportedException("The audit log (no job: no code creates the Audit Log node) is not implemented.");
        }

        #endregion

        #region Methods

        public void Initialize(IDatabase database)
        {
            throw new NotSupportedException("The audit log (no job: no code creates the Audit Log node) is not implemented.");
        }

        #endregion
    }
}
