namespace BelneLia.APED.Controls
{
	#region Image indices
	/// <summary>
	/// Image indices into the snap-in's image list (ApedDataManagerSnapIn.IconIndices order).
	/// </summary>
	public enum ApedViewIconType
	{
		Database = 1
	}

	/// <summary>
	/// Image index of the Pure nodes (PureData.ico).
	/// </summary>
	public enum ApedImageIndices
	{
		Pure = 8
	}

	/// <summary>
	/// Image index of the Pair data nodes (PairData.ico).
	/// </summary>
	public enum ApedImageIndex
	{
		PairData = 10
	}

	/// <summary>
	/// Image index of the Databanks folder (Databanks.ico).
	/// </summary>
	public enum APEDImages
	{
		Databank = 4
	}
	#endregion

	#region Toolbar sets
	/// <summary>
	/// Toolbar sets shown for a selected node (ApedDataManagerSnapIn.ToolBarIds values).
	/// </summary>
	public enum ApedTaskPad
	{
		Compounds = 3
	}

	/// <summary>
	/// Constants shared by the Pair node: it is both its toolbar id and its image index.
	/// </summary>
	public static class ApedConstant
	{
		public const int PAIRNODE = 10;
	}
	#endregion

	#region States and flags
	/// <summary>
	/// The start pages of the Manage Databanks wizard.
	/// </summary>
	public enum ManageAPEDState
	{
		CreateDBStructure = 0,
		AddAndChangeDatabanks = 1,
		MigrateFromLegacyFiles = 2
	}

	/// <summary>
	/// The user's role in a database; 1 is the database administrator (the role that may edit).
	/// </summary>
	public enum ApedSecurityOptionFlags
	{
		None = 0,
		DatabaseAdmin = 1
	}
	#endregion
}
