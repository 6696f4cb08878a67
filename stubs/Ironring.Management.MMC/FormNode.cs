// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// a scope node whose result pane hosts a WinForms control inside the console's OCX host.
using System;
using System.Windows.Forms;

namespace Ironring.Management.MMC
{
    public class FormNode : BaseNode
    {
        #region Data Member Declaration
        private Type m_ControlType = null;
        private Control m_UserControl = null;
        private Guid m_OCXGuid = Guid.Empty;
        private bool m_bCreateNew = false;
        #endregion

        #region Constructor
        public FormNode(SnapinBase snapin)
            : base(snapin)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// The type of the control the result pane hosts; it is created with its parameterless
        /// constructor.
        /// </summary>
        public Type ControlType
        {
            get { return m_ControlType; }
            set { m_ControlType = value; }
        }

        /// <summary>
        /// The control in the result pane; null until the console has shown the pane.
        /// </summary>
        public Control UserControl
        {
            get { return m_UserControl; }
        }

        /// <summary>
        /// The class id of the OCX host the console creates for the result pane.
        /// </summary>
        public Guid OCXGuid
        {
            get { return m_OCXGuid; }
            set { m_OCXGuid = value; }
        }

        /// <summary>
        /// True: a new control is created each time the result pane is shown; false: the first one
        /// is kept.
        /// </summary>
        public bool CreateNew
        {
            get { return m_bCreateNew; }
            set { m_bCreateNew = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called by the console when it has created the OCX host of the node's result pane:
        /// puts the control of ControlType into it and calls OnInitOcx.
        /// </summary>
        public bool InitOcx(Control ocxHost)
        {
            if (m_UserControl == null || m_bCreateNew)
            {
                m_UserControl = (Control)Activator.CreateInstance(m_ControlType);
            }
            m_UserControl.Dock = DockStyle.Fill;
            ocxHost.Controls.Clear();
            ocxHost.Controls.Add(m_UserControl);
            return OnInitOcx(ocxHost);
        }

        /// <summary>
        /// Called once the result pane's control exists. The default implementation returns
        /// false; nodes override it to fill the control.
        /// </summary>
        public virtual bool OnInitOcx(object objOCX)
        {
            return false;
        }
        #endregion
    }
}
