// Stand-in for the MMC console's managed wrapper library (its Ironring.Management.UI part): the
// OCX host control the console puts in a form node's result pane; the node's control is placed
// inside it.
using System;
using System.Windows.Forms;

namespace Ironring.Management.UI
{
    public class OcxHost : Panel
    {
        public OcxHost()
        {
            Dock = DockStyle.Fill;
        }
    }
}
