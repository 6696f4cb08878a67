// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// an item of a scope node's context menu. A null name makes a separator.
using System;

namespace Ironring.Management.MMC
{
    public class MenuItem
    {
        /// <summary>
        /// Where the console shows the item: at the top of the context menu or under All Tasks.
        /// </summary>
        public enum InsertionPoints
        {
            Top,
            Task
        }

        #region Data Member Declaration
        private string m_Name;
        private string m_StatusText;
        private MenuCommandHandler m_Handler;
        private bool m_bVisible = true;
        private InsertionPoints m_InsertionPoint = InsertionPoints.Top;
        #endregion

        #region Constructor
        public MenuItem(string name, string statusText, MenuCommandHandler handler)
        {
            m_Name = name;
            m_StatusText = statusText;
            m_Handler = handler;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The caption, with its access key marked by '&amp;'.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// The text the console's status bar shows for the item.
        /// </summary>
        public string StatusText
        {
            get { return m_StatusText; }
        }

        /// <summary>
        /// Called with (this item, the node) when the item is chosen.
        /// </summary>
        public MenuCommandHandler Handler
        {
            get { return m_Handler; }
        }

        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; }
        }

        public InsertionPoints InsertionPoint
        {
            get { return m_InsertionPoint; }
            set { m_InsertionPoint = value; }
        }
        #endregion
    }
}
