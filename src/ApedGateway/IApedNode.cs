using BelneLia.APED.Controls;

namespace ApedGateway
{
	/// <summary>
	/// Ties a compound's name to the sheet that shows it.
	/// </summary>
	public interface IApedNode
	{
		string Name { get; set; }
		bool bGlobalCompound { get; set; }
		ApedCompoundTabCtl CompoundTabCtl { get; set; }
	}
}
