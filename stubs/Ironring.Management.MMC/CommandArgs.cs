// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// the arguments of a command notification (a toolbar button click).
using System;

namespace Ironring.Management.MMC
{
    public class CommandArgs : NodeEventArgs
    {
        public CommandArgs(int command)
        {
            m_command = command;
        }
    }
}
