using System.Collections;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// One registered database as the data manager keeps it: its connection and registration,
	/// the user's roles in it, and the data its nodes have loaded (with the flags that say what
	/// must be loaded again).
	/// </summary>
	public interface IApedDatabase
	{
		#region Registration
		string Name { get; set; }
		IDatabase Database { get; set; }
		string UserName { get; set; }
		string Password { get; set; }
		string ServerType { get; set; }
		string ServerName { get; set; }
		string CreatorPwd { get; set; }
		string DataVersion { get; set; }
		bool bProperty { get; set; }
		bool bView { get; set; }
		bool bLocalDBSQL { get; set; }
		int ServerRole { get; set; }
		int DatabaseRole { get; set; }
		#endregion

		#region Loaded data
		IDatabankCollection Databanks { get; set; }
		ArrayList ApedDatabanks { get; set; }
		IDatabank Databank { get; set; }
		SortedList NewCompounds { get; set; }
		SortedList SelectedCompounds { get; set; }
		SortedList AllChangedProperties { get; set; }
		SortedList AllChangedReactions { get; set; }
		SortedList ApedNodes { get; set; }
		SortedList GlobalProperties { get; set; }
		SortedList PropertiesAndParameters { get; set; }
		SortedList Identifiers { get; set; }
		#endregion

		#region Flags
		bool bSetup { get; set; }
		bool bNewCompounds { get; set; }
		bool bDatabanks { get; set; }
		bool bGlobals { get; set; }
		bool bProperties { get; set; }
		bool bPropertyValues { get; set; }
		bool bUnaryProperties { get; set; }
		bool bBinaryParameters { get; set; }
		bool bTernaryParameters { get; set; }
		bool bPairParameters { get; set; }
		bool bMWTB { get; set; }
		bool bMW { get; set; }
		bool bTB { get; set; }
		#endregion

		#region Update
		/// <summary>
		/// Raised by Update to the nodes of this database.
		/// </summary>
		event ApedDatabaseEventHandler DatabaseUpdate;

		/// <summary>
		/// Raises DatabaseUpdate at once.
		/// </summary>
		void Update(ApedUpdateType updateType);
		#endregion
	}
}
