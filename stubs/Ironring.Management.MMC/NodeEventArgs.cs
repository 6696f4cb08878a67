// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// the arguments of a node notification.
using System;

namespace Ironring.Management.MMC
{
    public class NodeEventArgs : EventArgs
    {
        /// <summary>
        /// The command (toolbar button id) the notification is about.
        /// </summary>
        public int m_command;

        public NodeEventArgs()
        {
        }
    }
}
