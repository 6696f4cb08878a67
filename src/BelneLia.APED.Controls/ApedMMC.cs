/*
 * Passes each Update call to the DataManagerUpdate subscribers with this hub as sender, and holds
 * a ChangedCompounds list that it only stores and returns.
 */
using System.Collections;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// The data manager's update hub.
	/// </summary>
	public class ApedMMC : IApedMMC
	{
		/// <summary>
		/// Null until a caller sets it.
		/// </summary>
		private SortedList myChangedCompounds = null;

		public ApedMMC()
		{
		}

		#region IApedMMC Members
		public event ApedMMCEventHandler DataManagerUpdate;

		public void Update(ApedUpdateType updateType, string database)
		{
			// Copied to a local so a subscriber leaving between the null check and the call cannot
			// cause a null call.
			ApedMMCEventHandler handler = DataManagerUpdate;
			if (handler != null)
			{
				handler(this, updateType, database);
			}
		}

		public SortedList ChangedCompounds
		{
			get { return myChangedCompounds; }
			set { myChangedCompounds = value; }
		}
		#endregion
	}
}
