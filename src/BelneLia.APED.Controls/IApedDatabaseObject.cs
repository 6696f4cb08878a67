namespace BelneLia.APED.Controls
{
	/// <summary>
	/// A wizard or dialog that works on one database: it raises FinishClicked or OKClicked with
	/// itself as sender, and the node puts the database it created into Database.
	/// </summary>
	public interface IApedDatabaseObject
	{
		IApedDatabase ApedDatabase { get; }
		IDatabase Database { get; set; }
	}
}
