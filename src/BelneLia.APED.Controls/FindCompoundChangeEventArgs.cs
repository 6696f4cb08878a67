using System;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// Argument of the find-compounds dialog's compounds-added notice; the picked compounds are
    /// read from its FindCompoundControl.
    /// </summary>
    public class FindCompoundChangeEventArgs : EventArgs
    {
    }
}
