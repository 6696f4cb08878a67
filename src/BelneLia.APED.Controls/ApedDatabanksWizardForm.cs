using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Wizard that creates databanks in a database, or adds data to one (merge mode, from a
    /// data transfer script). EnableRadioButtons takes boxed ints (ManageAPEDState) or a boxed
    /// ApedGlobal.DMWizardLaunchState.
    /// </summary>
    public class ApedDatabanksWizardForm : System.Windows.Forms.Form
    {
        #region Constructors

        public ApedDatabanksWizardForm(IDatabase database, SortedList apedDatabases)
        {
            throw new NotImplementedException("Job 23 (databanks) is not implemented yet.");
        }

        #endregion

        #region Events

        // Raised by the control's own code, which comes with its job.
#pragma warning disable 0067
        public event ApedClickEventHandler FinishClicked;
#pragma warning restore 0067

        #endregion

        #region Properties

        public string UserPassword
        {
            set { throw new NotImplementedException("Job 23 (databanks) is not implemented yet."); }
        }

        public bool bCompoundsChanged
        {
            get { throw new NotImplementedException("Job 23 (databanks) is not implemented yet."); }
        }

        #endregion

        #region Methods

        public void SetDatabankToMergeData(IDatabank databank)
        {
            throw new NotImplementedException("Job 24 (databank node) is not implemented yet.");
        }

        public void EnableRadioButtons(ArrayList radioButtons)
        {
            throw new NotImplementedException("Job 23 (databanks) is not implemented yet.");
        }

        #endregion
    }
}
