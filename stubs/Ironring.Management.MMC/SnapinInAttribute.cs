// Stand-in for the MMC console and its managed wrapper library (Ironring.Management.MMC):
// the registration data (name, provider, version) of a snap-in class.
using System;

namespace Ironring.Management.MMC
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SnapinInAttribute : Attribute
    {
        private string m_DisplayName;
        private string m_Provider;
        private string m_Version;

        public SnapinInAttribute(string displayName, string provider, string version)
        {
            m_DisplayName = displayName;
            m_Provider = provider;
            m_Version = version;
        }

        public string DisplayName
        {
            get { return m_DisplayName; }
        }

        public string Provider
        {
            get { return m_Provider; }
        }

        public string Version
        {
            get { return m_Version; }
        }
    }
}
