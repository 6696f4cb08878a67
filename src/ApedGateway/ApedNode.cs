/*
 * Keeps a compound's name, its global flag and the sheet control that shows it, as plain settable
 * properties that accept any value, null included.
 */
using BelneLia.APED.Controls;

namespace ApedGateway
{
	/// <summary>
	/// Ties a compound's name to the sheet that shows it.
	/// </summary>
	public class ApedNode : IApedNode
	{
		/// <summary>
		/// A new node starts with an empty name, not global, and no sheet until a caller sets them.
		/// </summary>
		private string myName = string.Empty;
		private bool mybGlobalCompound = false;
		private ApedCompoundTabCtl myCompoundTabCtl = null;

		public ApedNode()
		{
		}

		public string Name
		{
			get { return myName; }
			set { myName = value; }
		}

		public bool bGlobalCompound
		{
			get { return mybGlobalCompound; }
			set { mybGlobalCompound = value; }
		}

		public ApedCompoundTabCtl CompoundTabCtl
		{
			get { return myCompoundTabCtl; }
			set { myCompoundTabCtl = value; }
		}
	}
}
