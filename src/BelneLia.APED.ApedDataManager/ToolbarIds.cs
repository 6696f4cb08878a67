using System;

namespace BelneLia.APED.ApedDataManager
{
    /// <summary>
    /// Toolbar set ids of the snap-in's nodes, by kind of node (ApedDataManagerSnapIn.ToolBarIds).
    /// </summary>
    internal enum NodeInfoKind : int
    {
        Databanks = (int)ApedDataManagerSnapIn.ToolBarIds.Databanks
    }

    /// <summary>
    /// Commands of the snap-in's toolbar buttons (ApedDataManagerSnapIn.BitmapIndices).
    /// </summary>
    internal enum CommandID : int
    {
        // The find compounds button.
        SearchCommand = (int)ApedDataManagerSnapIn.BitmapIndices.AddDBankComps16
    }
}
