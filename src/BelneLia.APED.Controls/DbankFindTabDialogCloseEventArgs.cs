using System;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// How the find-compounds dialog was closed (DbankFindTabDialogControl.OKorCancel); the
	/// argument of DbankFindTabDialogControl.DialogClose.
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

		private Close_Type myCloseType;

		public DbankFindTabDialogCloseEventArgs(Close_Type closeType)
		{
			myCloseType = closeType;
		}

		public Close_Type CloseType
		{
			get { return myCloseType; }
		}
	}
}
