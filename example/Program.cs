// The start: does the console's part for the snap-in and no more. It creates the snap-in as the
// console does, shows its root node's tree, routes selection, expansion, refresh and help to the
// nodes, shows a form node's control in the result pane, and offers a node's visible menu items
// on a right click.
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using BelneLia.APED.ApedDataManager;
using Ironring.Management.MMC;
using Ironring.Management.MMC.Interop;
using Ironring.Management.UI;
using ImageList = Ironring.Management.MMC.ImageList;
using MenuItem = Ironring.Management.MMC.MenuItem;

namespace ApedDataManagerConsole
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // The snap-in's constructor does its setup, the licence checkout included.
            ApedDataManagerSnapIn snapin = new ApedDataManagerSnapIn();

            // A snap-in that was destroyed while it was being created (no licence) hands over no
            // root node: the console ends.
            if (snapin.RootNode == null)
            {
                return;
            }

            Application.Run(new ConsoleWindow(snapin));
        }
    }

    /// <summary>
    /// The console window: the scope tree on the left, the result pane on the right.
    /// </summary>
    internal class ConsoleWindow : Form, IConsoleNameSpace
    {
        #region Data Member Declaration
        // Placeholder child that gives a node its expand button until it has been expanded.
        private const string NotExpanded = "NotExpanded";

        private SnapinBase mySnapin;
        private TreeView myTree;
        private Panel myResultPane;
        private Hashtable myTreeNodes = new Hashtable();
        private BaseNode mySelectedNode = null;
        private bool mybDestroyed = false;
        #endregion

        #region Constructor
        public ConsoleWindow(SnapinBase snapin)
        {
            mySnapin = snapin;

            SnapinInAttribute snapinIn = (SnapinInAttribute)Attribute.GetCustomAttribute(snapin.GetType(), typeof(SnapinInAttribute));
            Text = snapinIn != null ? snapinIn.DisplayName : snapin.GetType().Name;
            Size = new System.Drawing.Size(900, 600);

            myTree = new TreeView();
            myTree.Dock = DockStyle.Left;
            myTree.Width = 280;
            myTree.HideSelection = false;
            myTree.ImageList = CreateTreeImages(snapin.Images);
            myTree.BeforeExpand += new TreeViewCancelEventHandler(OnTreeBeforeExpand);
            myTree.AfterSelect += new TreeViewEventHandler(OnTreeAfterSelect);
            myTree.NodeMouseClick += new TreeNodeMouseClickEventHandler(OnTreeNodeMouseClick);
            myTree.KeyDown += new KeyEventHandler(OnTreeKeyDown);

            Splitter splitter = new Splitter();
            splitter.Dock = DockStyle.Left;

            myResultPane = new Panel();
            myResultPane.Dock = DockStyle.Fill;

            Controls.Add(myResultPane);
            Controls.Add(splitter);
            Controls.Add(myTree);

            snapin.SnapinDestroyed += new EventHandler(OnSnapinDestroyed);
            snapin.Initialize(this);

            myTree.Nodes.Add(CreateTreeNode(snapin.RootNode, null));
        }
        #endregion

        #region IConsoleNameSpace
        public void InsertItem(BaseNode parent, BaseNode node)
        {
            TreeNode parentTreeNode = (TreeNode)myTreeNodes[parent];
            if (parentTreeNode != null)
            {
                parentTreeNode.Nodes.Add(CreateTreeNode(node, parent));
            }
        }

        public void DeleteItem(BaseNode node, bool childrenOnly)
        {
            TreeNode treeNode = (TreeNode)myTreeNodes[node];
            if (treeNode == null)
            {
                return;
            }
            if (childrenOnly)
            {
                // A node not expanded yet keeps its placeholder, so it can still be expanded.
                for (int i = treeNode.Nodes.Count - 1; i >= 0; i--)
                {
                    if (!NotExpanded.Equals(treeNode.Nodes[i].Tag))
                    {
                        ForgetTreeNode(treeNode.Nodes[i]);
                        treeNode.Nodes.RemoveAt(i);
                    }
                }
            }
            else
            {
                ForgetTreeNode(treeNode);
                treeNode.Remove();
            }
        }
        #endregion

        #region Scope tree
        private TreeNode CreateTreeNode(BaseNode node, BaseNode parent)
        {
            SCOPEDATAITEM scopeDataItem = node.GetScopeDataItem(parent);
            TreeNode treeNode = new TreeNode(node.DisplayName);
            treeNode.Tag = node;
            treeNode.ImageIndex = scopeDataItem.nImage;
            treeNode.SelectedImageIndex = scopeDataItem.nImage;
            if (scopeDataItem.cChildren != 0)
            {
                TreeNode placeholder = new TreeNode("");
                placeholder.Tag = NotExpanded;
                treeNode.Nodes.Add(placeholder);
            }
            myTreeNodes[node] = treeNode;
            return treeNode;
        }

        private void ForgetTreeNode(TreeNode treeNode)
        {
            BaseNode node = treeNode.Tag as BaseNode;
            if (node != null)
            {
                myTreeNodes.Remove(node);
                if (node == mySelectedNode)
                {
                    mySelectedNode = null;
                    myResultPane.Controls.Clear();
                }
            }
            foreach (TreeNode child in treeNode.Nodes)
            {
                ForgetTreeNode(child);
            }
        }

        private static System.Windows.Forms.ImageList CreateTreeImages(ImageList images)
        {
            System.Windows.Forms.ImageList treeImages = new System.Windows.Forms.ImageList();
            treeImages.ImageSize = new System.Drawing.Size(16, 16);
            for (int i = 0; i < images.Count; i++)
            {
                treeImages.Images.Add(images[i]);
            }
            return treeImages;
        }

        /// <summary>
        /// The first expansion of a node tells the node to insert its children.
        /// </summary>
        private void OnTreeBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Nodes.Count > 0 && NotExpanded.Equals(e.Node.Nodes[0].Tag))
            {
                e.Node.Nodes.RemoveAt(0);
                RunSnapinCode(delegate { ((BaseNode)e.Node.Tag).OnExpand(); });
            }
        }

        private void OnTreeAfterSelect(object sender, TreeViewEventArgs e)
        {
            // Mono reports the removal of the selected tree node as a selection of none.
            if (e.Node == null || e.Node.Tag == mySelectedNode)
            {
                return;
            }
            BaseNode node = (BaseNode)e.Node.Tag;
            if (mySelectedNode != null)
            {
                BaseNode deselected = mySelectedNode;
                RunSnapinCode(delegate { deselected.OnDeselectScope(); });
            }
            mySelectedNode = node;
            RunSnapinCode(delegate { node.OnSelectScope(); });
            ShowResultPane(node);
        }

        /// <summary>
        /// A form node's result pane: an OCX host the node's control is put into.
        /// </summary>
        private void ShowResultPane(BaseNode node)
        {
            myResultPane.Controls.Clear();
            FormNode formNode = node as FormNode;
            if (formNode == null || formNode.ControlType == null)
            {
                return;
            }
            OcxHost ocxHost = new OcxHost();
            myResultPane.Controls.Add(ocxHost);
            try
            {
                formNode.InitOcx(ocxHost);
            }
            catch (Exception ex)
            {
                Label message = new Label();
                message.Dock = DockStyle.Fill;
                message.Text = "The result pane could not be shown: " + InnermostMessage(ex);
                ocxHost.Controls.Clear();
                ocxHost.Controls.Add(message);
            }
        }

        private void OnTreeKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1 && mySelectedNode != null)
            {
                BaseNode node = mySelectedNode;
                RunSnapinCode(delegate { node.OnContextHelp(); });
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F5 && mySelectedNode != null && mySelectedNode.GetVerbState(MMC_CONSOLE_VERB.MMC_VERB_REFRESH, MMC_BUTTON_STATE.ENABLED))
            {
                BaseNode node = mySelectedNode;
                RunSnapinCode(delegate { node.OnRefresh(); });
                e.Handled = true;
            }
        }
        #endregion

        #region Context menu
        /// <summary>
        /// A right click selects the node and offers its visible menu items: the top items, then
        /// the task items under All Tasks, then Refresh when the node has enabled it.
        /// </summary>
        private void OnTreeNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            myTree.SelectedNode = e.Node;
            BaseNode node = (BaseNode)e.Node.Tag;

            ContextMenu menu = new ContextMenu();
            System.Windows.Forms.MenuItem allTasks = new System.Windows.Forms.MenuItem("All Tasks");
            foreach (MenuItem menuItem in node.m_MenuItems)
            {
                if (!menuItem.Visible)
                {
                    continue;
                }
                System.Windows.Forms.MenuItem item = CreateMenuItem(menuItem, node);
                if (menuItem.InsertionPoint == MenuItem.InsertionPoints.Task)
                {
                    allTasks.MenuItems.Add(item);
                }
                else
                {
                    menu.MenuItems.Add(item);
                }
            }
            if (allTasks.MenuItems.Count > 0)
            {
                menu.MenuItems.Add(allTasks);
            }
            if (node.GetVerbState(MMC_CONSOLE_VERB.MMC_VERB_REFRESH, MMC_BUTTON_STATE.ENABLED))
            {
                if (menu.MenuItems.Count > 0)
                {
                    menu.MenuItems.Add("-");
                }
                menu.MenuItems.Add("Refresh", delegate { RunSnapinCode(delegate { node.OnRefresh(); }); });
            }
            if (menu.MenuItems.Count > 0)
            {
                menu.Show(myTree, e.Location);
            }
        }

        private System.Windows.Forms.MenuItem CreateMenuItem(MenuItem menuItem, BaseNode node)
        {
            if (menuItem.Name == null)
            {
                return new System.Windows.Forms.MenuItem("-");
            }
            System.Windows.Forms.MenuItem item = new System.Windows.Forms.MenuItem(menuItem.Name);
            if (menuItem.Handler != null)
            {
                item.Click += delegate { RunSnapinCode(delegate { menuItem.Handler(menuItem, node); }); };
            }
            return item;
        }
        #endregion

        #region Snap-in calls
        private delegate void SnapinCode();

        /// <summary>
        /// Runs a notification or command in the snap-in; what fails there is shown, and the
        /// console goes on.
        /// </summary>
        private void RunSnapinCode(SnapinCode code)
        {
            try
            {
                code();
            }
            catch (Exception ex)
            {
                MessageBox.Show("The snap-in failed: " + InnermostMessage(ex), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static string InnermostMessage(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex.Message;
        }
        #endregion

        #region Closing
        private void OnSnapinDestroyed(object sender, EventArgs e)
        {
            mybDestroyed = true;
            Close();
        }

        /// <summary>
        /// Closing the console destroys the snap-in.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (!mybDestroyed)
            {
                mybDestroyed = true;
                mySnapin.Destroy();
            }
        }
        #endregion
    }
}
