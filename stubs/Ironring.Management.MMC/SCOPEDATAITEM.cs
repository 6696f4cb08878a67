// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// the console's description of a scope item.
using System;

namespace Ironring.Management.MMC
{
    public struct SCOPEDATAITEM
    {
        /// <summary>
        /// Zero: the item has no children and no expand button.
        /// </summary>
        public int cChildren;
        /// <summary>
        /// Index in the snap-in's images of the closed item.
        /// </summary>
        public int nImage;
        /// <summary>
        /// Index in the snap-in's images of the open item.
        /// </summary>
        public int nOpenImage;
    }
}
