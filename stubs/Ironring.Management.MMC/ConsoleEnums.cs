// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// the console's verb, button state and node command ids (values as the console's own).
using System;

namespace Ironring.Management.MMC
{
    public enum MMC_CONSOLE_VERB
    {
        MMC_VERB_REFRESH = 0x8006
    }

    [Flags]
    public enum MMC_BUTTON_STATE
    {
        ENABLED = 0x1
    }

    public enum NodeCommandID
    {
        CUT = 0x8008
    }
}
