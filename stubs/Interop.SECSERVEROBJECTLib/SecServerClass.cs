// Stand-in for the licence server's COM library (Interop.SECSERVEROBJECTLib): the server
// object. It always refuses: no checkout ever gives a cookie, and there is no profile string.
using System;

namespace Interop.SECSERVEROBJECTLib
{
    public class SecServerClass : SecServer
    {
        public SecServerClass()
        {
        }

        public string CheckoutLicense(string product, string version, out int cookie, ISecCallback callback, LicenseImportance_enum importance)
        {
            cookie = 0;
            return "No license is available for " + product + ".";
        }

        public string InfoString(int cookie, out int id)
        {
            id = 0;
            return "";
        }

        public void ReleaseLicense(int cookie)
        {
        }
    }
}
