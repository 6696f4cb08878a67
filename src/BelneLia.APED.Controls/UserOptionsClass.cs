namespace BelneLia.APED.Controls
{
	/// <summary>
	/// The user's options for one database.
	/// </summary>
	public class UserOptionsClass
	{
		private string myCompoundIdentifierType = "NAME";

		public UserOptionsClass()
		{
		}

		/// <summary>
		/// The identifier that names compounds in the tree ("NAME" or "ALIAS").
		/// </summary>
		public string CompoundIdentifierType
		{
			get { return myCompoundIdentifierType; }
			set { myCompoundIdentifierType = value; }
		}
	}
}
