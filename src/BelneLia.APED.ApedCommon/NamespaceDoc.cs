namespace BelneLia.APED.ApedCommon
{
	/// <summary>
	/// The namespace of the product's library of the same name. The Binary nodes import it; none of
	/// its types is needed by the snap-in, so it holds only this description.
	/// </summary>
	internal static class NamespaceDoc
	{
	}
}
