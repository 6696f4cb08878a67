// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// the handlers of menu commands and node notifications.
using System;

namespace Ironring.Management.MMC
{
    /// <summary>
    /// Handles a chosen menu item: obj is the item, node the node it belongs to.
    /// </summary>
    public delegate void MenuCommandHandler(object obj, BaseNode node);

    /// <summary>
    /// Handles a notification (toolbar button, click) the console sends to a node.
    /// </summary>
    public delegate void NodeNotificationHandler(object sender, NodeEventArgs args);
}
