using System;
using System.Collections;
using System.Windows.Forms;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// The binary data of the selected compounds in one databank, read through the gateway.
    /// NewCompoundsAdded passes an ArrayList of IDbankCompound.
    /// </summary>
    public class ApedBinaryDataTabCtl : System.Windows.Forms.UserControl
    {
        #region Constructors

        public ApedBinaryDataTabCtl()
        {
            throw new NotImplementedException("Job 25 (databank data sheets) is not implemented yet.");
        }

        #endregion

        #region Events

        // Raised by the control's own code, which comes with its job.
#pragma warning disable 0067
        public event ApedSelectedCompoundsCtlEventHandler NewCompoundsAdded;
#pragma warning restore 0067

        #endregion

        #region Properties

        public IDatabase Database
        {
            get { throw new NotImplementedException("Job 25 (databank data sheets) is not implemented yet."); }
        }

        public IDatabank Databank
        {
            get { throw new NotImplementedException("Job 25 (databank data sheets) is not implemented yet."); }
        }

        public ICompoundPropertyGateway CompoundPropertyGateway
        {
            get { throw new NotImplementedException("Job 25 (databank data sheets) is not implemented yet."); }
        }

        #endregion

        #region Methods

        public void SetDatabase(IDatabase database, IApedDatabase apedDatabase)
        {
            throw new NotImplementedException("Job 25 (databank data sheets) is not implemented yet.");
        }

        public void SetDatabank(IDatabank databank)
        {
            throw new NotImplementedException("Job 25 (databank data sheets) is not implemented yet.");
        }

        public void SetGateway(ICompoundPropertyGateway gateway)
        {
            throw new NotImplementedException("Job 25 (databank data sheets) is not implemented yet.");
        }

        public void SetWorkingCompounds(ArrayList compounds)
        {
            throw new NotImplementedException("Job 25 (databank data sheets) is not implemented yet.");
        }

        public void ActivateAddCompounds()
        {
            throw new NotImplementedException("Job 25 (databank data sheets) is not implemented yet.");
        }

        public void ReleaseExcel()
        {
            throw new NotImplementedException("Job 25 (databank data sheets) is not implemented yet.");
        }

        #endregion
    }
}
