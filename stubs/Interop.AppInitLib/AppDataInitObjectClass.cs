// Stand-in for the licence initialisation COM library (Interop.AppInitLib): the
// AppDataInitObject itself. It always refuses: nothing is ever checked out.
using System;

namespace Interop.AppInitLib
{
    public class AppDataInitObjectClass : AppDataInitObject
    {
        public AppDataInitObjectClass()
        {
        }

        public void appdatainit(string product, out bool checkedOut, out string error)
        {
            checkedOut = false;
            error = "The license for " + product + " could not be initialized.";
        }
    }
}
