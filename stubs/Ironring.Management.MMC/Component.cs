// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// the view object (one per console window) that belongs to a snap-in.
using System;

namespace Ironring.Management.MMC
{
    public class Component
    {
        #region Data Member Declaration
        private SnapinBase m_Snapin;
        #endregion

        #region Constructor
        public Component(SnapinBase snapin)
        {
            m_Snapin = snapin;
        }
        #endregion
    }
}
