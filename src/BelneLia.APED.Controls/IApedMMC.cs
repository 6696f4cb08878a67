using System.Collections;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// The data manager's update hub: Update tells every node about a change.
	/// </summary>
	public interface IApedMMC
	{
		/// <summary>
		/// Raised by Update.
		/// </summary>
		event ApedMMCEventHandler DataManagerUpdate;

		/// <summary>
		/// Raises DataManagerUpdate at once, for every subscriber.
		/// </summary>
		void Update(ApedUpdateType updateType, string database);

		/// <summary>
		/// Identifier renames waiting to be applied: key to IApedChangedCompound; null when none.
		/// </summary>
		SortedList ChangedCompounds { get; set; }
	}
}
