namespace BelneLia.APED.Controls
{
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
