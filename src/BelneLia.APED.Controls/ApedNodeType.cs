namespace BelneLia.APED.Controls
{
	/// <summary>
	/// The kind of node that raised a change of a compound list. The values follow the snap-in's
	/// toolbar ids (ApedDataManagerSnapIn.ToolBarIds), so a node type can select its toolbar set.
	/// </summary>
	public enum ApedNodeType
	{
		Unknown = 0,
		SelectedCompounds = 3,
		Databanks = 5,
		NODE_PURE = 8,
		Binary = 9,
		Pair = 10,
		Ternary = 11,
		ApedDatabank = 13,
		NODE_PURE_DATATAB = 14,
		BinaryData = 15,
		Reactions = 17,
		ReactionsData = 18
	}
}
