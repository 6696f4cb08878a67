// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// the snap-in object the console creates. It is a WinForms Control, holds the snap-in's image
// list, the root scope node the console shows, and the console's namespace once the console
// has handed it over.
using System;
using System.Windows.Forms;
using Ironring.Management.MMC.Interop;
using Ironring.UI;

namespace Ironring.Management.MMC
{
    /// <summary>
    /// Base of a snap-in. The console creates the derived class, reads RootNode, hands over its
    /// namespace with Initialize and calls Destroy when it closes.
    /// </summary>
    public class SnapinBase : Control
    {
        #region Data Member Declaration
        protected Component m_Component = null;

        private ImageList m_Images = new ImageList();
        private BaseNode m_RootNode = null;
        private IConsoleNameSpace m_ConsoleNameSpace = null;
        private int m_CurrentToolbarsId = 0;
        #endregion

        #region Events
        /// <summary>
        /// Raised by Destroy, so that the console closes its window.
        /// </summary>
        public event EventHandler SnapinDestroyed;
        #endregion

        #region Properties
        /// <summary>
        /// The icons added with AddImage, in the order they were added.
        /// </summary>
        public ImageList Images
        {
            get { return m_Images; }
        }

        /// <summary>
        /// The scope node the console shows at the top of its tree.
        /// </summary>
        public BaseNode RootNode
        {
            get { return m_RootNode; }
            set { m_RootNode = value; }
        }

        /// <summary>
        /// The console's namespace, or null while no console has been handed over.
        /// </summary>
        internal IConsoleNameSpace ConsoleNameSpace
        {
            get { return m_ConsoleNameSpace; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called by the console once it has created the snap-in: scope items that nodes insert or
        /// remove from now on go to this namespace.
        /// </summary>
        public void Initialize(IConsoleNameSpace consoleNameSpace)
        {
            m_ConsoleNameSpace = consoleNameSpace;
        }

        /// <summary>
        /// Tears the snap-in down: the console lets go of it and closes.
        /// </summary>
        public virtual void Destroy()
        {
            m_ConsoleNameSpace = null;
            if (SnapinDestroyed != null)
            {
                SnapinDestroyed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Loads the icon embedded under the manifest name resourceName in the snap-in's own
        /// assembly and appends it to Images.
        /// </summary>
        protected void AddImage(string resourceName)
        {
            m_Images.AddImage(ResourceImage.LoadIcon(GetType().Assembly, resourceName).ToBitmap());
        }

        /// <summary>
        /// Shows the toolbars registered under toolbarsId for the selected node. Toolbars are
        /// registered by the snap-in's InitToolBar methods.
        /// </summary>
        public void AddCurrentToolbarsInfo(int toolbarsId)
        {
            m_CurrentToolbarsId = toolbarsId;
        }
        #endregion
    }
}
