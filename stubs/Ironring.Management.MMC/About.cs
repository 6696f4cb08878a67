// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// what the console's About box shows for a snap-in. The image names are manifest resource
// names in the snap-in's assembly.
using System;

namespace Ironring.Management.MMC
{
    public class About
    {
        #region Data Member Declaration
        private string m_Description = "";
        private string m_MainIconName = "";
        private string m_SmallOpenImageName = "";
        private string m_SmallClosedImageName = "";
        private string m_LargeImageName = "";
        #endregion

        public About()
        {
        }

        #region Properties
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        public string MainIconName
        {
            get { return m_MainIconName; }
            set { m_MainIconName = value; }
        }

        public string SmallOpenImageName
        {
            get { return m_SmallOpenImageName; }
            set { m_SmallOpenImageName = value; }
        }

        public string SmallClosedImageName
        {
            get { return m_SmallClosedImageName; }
            set { m_SmallClosedImageName = value; }
        }

        public string LargeImageName
        {
            get { return m_LargeImageName; }
            set { m_LargeImageName = value; }
        }
        #endregion
    }
}
