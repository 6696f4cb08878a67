// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// a scope node. Inserting and removing a node adds and deletes its scope item in the console;
// the console routes its notifications (select, expand, refresh, help...) to the node's virtual
// methods and offers the node's visible menu items on its context menu.
using System;
using System.Collections;
using Ironring.Management.MMC.Interop;

namespace Ironring.Management.MMC
{
    public class BaseNode
    {
        #region Data Member Declaration
        private static ImageList m_DefaultResultPaneImages = null;

        protected SnapinBase m_Snapin;
        protected ArrayList m_ChildNodes = new ArrayList();
        public ArrayList m_MenuItems = new ArrayList();

        private object m_Data = null;
        private BaseNode m_ParentNode = null;
        private string m_DisplayName = "";
        private int m_ClosedImageIndex = 0;
        private int m_OpenImageIndex = 0;
        private int m_LargeImageIndex = 0;
        private int m_SmallImageIndex = 0;
        private ImageList m_ResultPaneImages = null;
        private Hashtable m_VerbStates = new Hashtable();
        #endregion

        #region Events
#pragma warning disable 67
        // Raised by the console when one of the node's toolbar buttons is clicked; no snap-in
        // toolbar registers a button.
        public event NodeNotificationHandler OnToolbarClickEvent;
#pragma warning restore 67
        public event NodeNotificationHandler OnClickEvent;
        #endregion

        #region Constructors
        public BaseNode(SnapinBase snapin)
        {
            m_Snapin = snapin;
            m_ResultPaneImages = m_DefaultResultPaneImages;
        }

        /// <summary>
        /// data is the object the node stands for; null when it stands for none.
        /// </summary>
        public BaseNode(SnapinBase snapin, object data)
            : this(snapin)
        {
            m_Data = data;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The image list result panes use unless a node sets its own.
        /// </summary>
        public static ImageList DefaultResultPaneImages
        {
            get { return m_DefaultResultPaneImages; }
            set { m_DefaultResultPaneImages = value; }
        }

        public SnapinBase Snapin
        {
            get { return m_Snapin; }
        }

        public BaseNode ParentNode
        {
            get { return m_ParentNode; }
        }

        /// <summary>
        /// The nodes inserted under this node.
        /// </summary>
        public ArrayList Children
        {
            get { return m_ChildNodes; }
        }

        public string DisplayName
        {
            get { return m_DisplayName; }
            set { m_DisplayName = value; }
        }

        public int ClosedImageIndex
        {
            get { return m_ClosedImageIndex; }
            set { m_ClosedImageIndex = value; }
        }

        public int OpenImageIndex
        {
            get { return m_OpenImageIndex; }
            set { m_OpenImageIndex = value; }
        }

        public int LargeImageIndex
        {
            get { return m_LargeImageIndex; }
            set { m_LargeImageIndex = value; }
        }

        public int SmallImageIndex
        {
            get { return m_SmallImageIndex; }
            set { m_SmallImageIndex = value; }
        }

        public ImageList ResultPaneImages
        {
            get { return m_ResultPaneImages; }
            set { m_ResultPaneImages = value; }
        }
        #endregion

        #region Scope items
        /// <summary>
        /// Inserts this node under parent: into parent's Children and, once the console has been
        /// handed over, as a scope item of the console.
        /// </summary>
        public void Insert(BaseNode parent)
        {
            m_ParentNode = parent;
            parent.m_ChildNodes.Add(this);
            IConsoleNameSpace consoleNameSpace = m_Snapin.ConsoleNameSpace;
            if (consoleNameSpace != null)
            {
                consoleNameSpace.InsertItem(parent, this);
            }
        }

        /// <summary>
        /// childrenOnly true: deletes the scope items of all child nodes and empties Children.
        /// childrenOnly false: deletes this node's scope item (with its children); the parent's
        /// Children is left as it is.
        /// </summary>
        public void Remove(bool childrenOnly)
        {
            IConsoleNameSpace consoleNameSpace = m_Snapin.ConsoleNameSpace;
            if (consoleNameSpace != null)
            {
                consoleNameSpace.DeleteItem(this, childrenOnly);
            }
            if (childrenOnly)
            {
                m_ChildNodes.Clear();
            }
        }

        /// <summary>
        /// The scope item the console shows for this node.
        /// </summary>
        public virtual SCOPEDATAITEM GetScopeDataItem(BaseNode parentNode)
        {
            bool isGlobal;
            SCOPEDATAITEM scopeDataItem = new SCOPEDATAITEM();
            // The console shows an expand button until the node has been expanded.
            scopeDataItem.cChildren = 1;
            scopeDataItem.nImage = GetScopeViewImageIndex(true, out isGlobal);
            scopeDataItem.nOpenImage = GetScopeViewImageIndex(false, out isGlobal);
            return scopeDataItem;
        }

        /// <summary>
        /// The image of the node's scope item, closed or open; isGlobal tells that the index is
        /// one of the snap-in's Images.
        /// </summary>
        protected virtual int GetScopeViewImageIndex(bool isClosed, out bool isGlobal)
        {
            isGlobal = true;
            return isClosed ? m_ClosedImageIndex : m_OpenImageIndex;
        }
        #endregion

        #region Menus and verbs
        public void AddTopMenuItem(MenuItem menuItem)
        {
            menuItem.InsertionPoint = MenuItem.InsertionPoints.Top;
            m_MenuItems.Add(menuItem);
        }

        public void AddTaskMenuItem(MenuItem menuItem)
        {
            menuItem.InsertionPoint = MenuItem.InsertionPoints.Task;
            m_MenuItems.Add(menuItem);
        }

        /// <summary>
        /// Sets a state of one of the console's verbs (Refresh...) for this node.
        /// </summary>
        public void SetVerbState(MMC_CONSOLE_VERB verb, MMC_BUTTON_STATE state, bool value)
        {
            int states = GetVerbStates(verb);
            if (value)
            {
                states |= (int)state;
            }
            else
            {
                states &= ~(int)state;
            }
            m_VerbStates[verb] = states;
        }

        /// <summary>
        /// Read by the console: whether verb has state for this node.
        /// </summary>
        public bool GetVerbState(MMC_CONSOLE_VERB verb, MMC_BUTTON_STATE state)
        {
            return (GetVerbStates(verb) & (int)state) != 0;
        }

        private int GetVerbStates(MMC_CONSOLE_VERB verb)
        {
            object states = m_VerbStates[verb];
            return states == null ? 0 : (int)states;
        }
        #endregion

        #region Notifications
        public virtual void OnSelectScope()
        {
        }

        public virtual void OnDeselectScope()
        {
        }

        public virtual void OnActivate(bool bActivate)
        {
        }

        public virtual void OnClick()
        {
            if (OnClickEvent != null)
            {
                OnClickEvent(this, new NodeEventArgs());
            }
        }

        public virtual void OnSelectResult()
        {
        }

        public virtual void OnViewChangeScope(BaseNode node)
        {
        }

        public virtual void OnExpand()
        {
        }

        public virtual void OnRefresh()
        {
        }

        public virtual void OnContextHelp()
        {
        }
        #endregion
    }
}
