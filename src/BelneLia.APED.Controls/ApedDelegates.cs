using System.Collections;
using BelneLia.APED.ApedDataManager;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// Raised by IApedMMC.DataManagerUpdate to every node of the data manager.
	/// </summary>
	public delegate void ApedMMCEventHandler(object sender, ApedUpdateType updateType, string database);

	/// <summary>
	/// Raised by IApedDatabase.DatabaseUpdate to the nodes of one database.
	/// </summary>
	public delegate void ApedDatabaseEventHandler(object sender, ApedUpdateType updateType);

	/// <summary>
	/// Raised when a database (by name) was updated.
	/// </summary>
	public delegate void DatabaseUpdatedEventHandler(object sender, string databaseName);

	/// <summary>
	/// Raised by the wizards when Finish or OK is clicked; the sender is an IApedDatabaseObject.
	/// </summary>
	public delegate void ApedClickEventHandler(object sender, object changedPropertyList);

	/// <summary>
	/// Raised by the sheets when compounds are added or removed; compounds holds IDbankCompound items.
	/// </summary>
	public delegate void ApedSelectedCompoundsCtlEventHandler(object sender, object compounds);

	/// <summary>
	/// Raised by a DbankCompoundList when several compounds were added or removed.
	/// </summary>
	internal delegate void DbankCompoundsEventHandler(DbankCompoundList sender, ArrayList compounds, ApedNodeType nodeType, string nodeName);

	/// <summary>
	/// Raised by a DbankCompoundList when one compound was added or removed.
	/// </summary>
	internal delegate void DbankCompoundListEventHandler(DbankCompoundList sender, IDbankCompound dbankCompound);
}
