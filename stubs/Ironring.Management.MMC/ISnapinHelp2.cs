// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// the console asks a snap-in that has it for its compiled help file.
using System;

namespace Ironring.Management.MMC
{
    public interface ISnapinHelp2
    {
        /// <summary>
        /// The compiled help file (a CoTaskMem string); 0 on success.
        /// </summary>
        int GetHelpTopic(out IntPtr lpCompiledHelpFile);

        /// <summary>
        /// Further help files; 1 when there are none.
        /// </summary>
        int GetLinkedTopics(out IntPtr lpCompiledHelpFiles);
    }
}
