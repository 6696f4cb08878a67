// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC.Interop):
// the console's namespace, which the wrapper inserts scope items into and deletes them from.
using System;

namespace Ironring.Management.MMC.Interop
{
    public interface IConsoleNameSpace
    {
        /// <summary>
        /// Shows node as a scope item under parent.
        /// </summary>
        void InsertItem(BaseNode parent, BaseNode node);

        /// <summary>
        /// Deletes the scope items of node's children (childrenOnly) or of node itself.
        /// </summary>
        void DeleteItem(BaseNode node, bool childrenOnly);
    }
}
