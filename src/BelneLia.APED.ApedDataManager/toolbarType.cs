using System;

namespace BelneLia.APED.ApedDataManager
{
    /// <summary>
    /// Toolbar set ids as plain ints, for AddCurrentToolbarsInfo (ApedDataManagerSnapIn.ToolBarIds).
    /// </summary>
    internal static class toolbarType
    {
        public const int Databanks = (int)ApedDataManagerSnapIn.ToolBarIds.Databanks;
    }
}
