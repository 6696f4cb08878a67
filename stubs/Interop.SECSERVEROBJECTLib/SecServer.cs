// Stand-in for the licence server's COM library (Interop.SECSERVEROBJECTLib, class id
// 1460FDB4-752B-11D4-B067-0090271CF383). There is no licence server here: the stand-in refuses
// every checkout (cookie 0) and holds no profile string.
using System;

namespace Interop.SECSERVEROBJECTLib
{
    /// <summary>
    /// How much the caller needs the licence.
    /// </summary>
    public enum LicenseImportance_enum
    {
        liCritical = 0
    }

    /// <summary>
    /// Callback the licence server calls about a checked-out licence (lost, regained...).
    /// </summary>
    public interface ISecCallback
    {
    }

    /// <summary>
    /// The licence server.
    /// </summary>
    public interface SecServer
    {
        /// <summary>
        /// Checks out a licence for product; cookie is non-zero when the licence was granted. The
        /// result is the server's message.
        /// </summary>
        string CheckoutLicense(string product, string version, out int cookie, ISecCallback callback, LicenseImportance_enum importance);

        /// <summary>
        /// The information string of the licence checked out under cookie.
        /// </summary>
        string InfoString(int cookie, out int id);

        void ReleaseLicense(int cookie);
    }
}
