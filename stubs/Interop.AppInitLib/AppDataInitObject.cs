// Stand-in for the licence initialisation COM library (Interop.AppInitLib, class id
// 6B68DC8F-4D15-4A9C-A3B9-97B8EB54D1BA): the interfaces of its AppDataInitObject.
using System;

namespace Interop.AppInitLib
{
    public interface IAppDataInitObject
    {
        /// <summary>
        /// Initialises the licence of product; checkedOut tells whether it was checked out,
        /// error why not.
        /// </summary>
        void appdatainit(string product, out bool checkedOut, out string error);
    }

    /// <summary>
    /// The coclass interface of AppDataInitObject.
    /// </summary>
    public interface AppDataInitObject : IAppDataInitObject
    {
    }
}
