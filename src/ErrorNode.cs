using Ironring.Management.MMC;
namespace BelneLia.APED.ApedDataManager
{
	///<summary>
	///When some kind of error occurs that disables normal processing,
	///A node of this type is used to let the user know.
	///</summary>

	internal class ErrorNode : Ironring.Management.MMC.BaseNode
	{
		public ErrorNode(Ironring.Management.MMC.SnapinBase snapin)
			: base(snapin, null)
		{
			// The base is given a null second argument, so this node has no associated data
			// object.
			DisplayName = "(Error)";
		}

		/// <summary>
		/// Provides the scope item insertion for this node.
		/// </summary>
		public override Ironring.Management.MMC.SCOPEDATAITEM GetScopeDataItem(Ironring.Management.MMC.BaseNode parentNode)
		{
			//  Override this item to provide your own SCOPEDATAITEM.
			//  Controls such things as icon, state, children and display name.
			Ironring.Management.MMC.SCOPEDATAITEM scopeDataItem = base.GetScopeDataItem(parentNode);
			// Zero children keeps the console from showing an expand button on the error
			// placeholder.
			scopeDataItem.cChildren = 0;			// no children
			scopeDataItem.nImage = (int)ApedDataManagerSnapIn.IconIndices.Empty;
			scopeDataItem.nOpenImage = (int)ApedDataManagerSnapIn.IconIndices.Empty;

			return scopeDataItem;
		}

	}

}
