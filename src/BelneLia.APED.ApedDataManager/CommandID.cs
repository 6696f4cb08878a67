using System;

namespace BelneLia.APED.ApedDataManager
{
    /// <summary>
    /// Commands of the snap-in's toolbar buttons (ApedDataManagerSnapIn.BitmapIndices).
    /// </summary>
    internal enum CommandID : int
    {
        // The find compounds button.
        SearchCommand = (int)ApedDataManagerSnapIn.BitmapIndices.AddDBankComps16
    }
}
