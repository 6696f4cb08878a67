using System;

namespace BelneLia.APED.Controls
{
    /// <summary>
    /// How the find-compounds dialog was closed (DbankFindTabDialogControl.OKorCancel).
    /// </summary>
    public class DbankFindTabDialogCloseEventArgs : EventArgs
    {
        public enum Close_Type
        {
            OK,
            Cancel,
            Close,
            eALTClose
        }
    }
}
