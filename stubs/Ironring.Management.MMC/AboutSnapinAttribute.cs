// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// ties an About class to the snap-in class it describes.
using System;

namespace Ironring.Management.MMC
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AboutSnapinAttribute : Attribute
    {
        private Type m_SnapinType;

        public AboutSnapinAttribute(Type snapinType)
        {
            m_SnapinType = snapinType;
        }

        public Type SnapinType
        {
            get { return m_SnapinType; }
        }
    }
}
