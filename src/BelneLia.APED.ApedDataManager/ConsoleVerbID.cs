using System;

namespace BelneLia.APED.ApedDataManager
{
    /// <summary>
    /// Command ids of the snap-in's toolbar buttons as plain ints, one per toolbar bitmap
    /// (ApedDataManagerSnapIn.BitmapIndices).
    /// </summary>
    internal static class ConsoleVerbID
    {
        public const int AddDatabank16 = (int)ApedDataManagerSnapIn.BitmapIndices.AddDatabank16;
    }
}
