/*
 * Holds everything kept for one registered database: its registration and connection settings, the
 * data loaded from it, and flags that say what still has to be loaded. Apart from ServerName, each
 * property is a plain read-write wrapper over its field. Callers set and clear the flags
 * themselves and decide in what order data is loaded. ServerName falls back to the connection's
 * data source. Update passes an update type to whoever subscribes to DatabaseUpdate.
 */
using System.Collections;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// One registered database as the data manager keeps it.
	/// </summary>
	public class ApedDatabase : IApedDatabase
	{
		#region Private members
		private string myName = string.Empty;
		private IDatabase myDatabase = null;
		private string myUserName = null;
		private string myPassword = null;
		/// <summary>
		/// A new instance assumes SQL Server until ServerType is set.
		/// </summary>
		private string myServerType = "SQL Server";
		private string myServerName = null;
		private string myCreatorPwd = string.Empty;
		private string myDataVersion = string.Empty;
		private bool mybProperty = false;
		private bool mybView = false;
		private bool mybLocalDBSQL = true;
		/// <summary>
		/// Both roles are kept as plain ints, so any value can be stored; nothing here checks them
		/// against the enumeration.
		/// </summary>
		private int myServerRole = (int)GlobalControl.ServerRoles.Viewer;
		private int myDatabaseRole = 3;

		/// <summary>
		/// The databank collection, the databank list and the current databank start null and stay
		/// so until a caller sets them, so readers must check for null.
		/// </summary>
		private IDatabankCollection myDatabanks = null;
		private ArrayList myApedDatabanks = null;
		private IDatabank myDatabank = null;
		/// <summary>
		/// These five lists start empty, so callers can add to them at once without creating them
		/// first.
		/// </summary>
		private SortedList myNewCompounds = new SortedList();
		private SortedList mySelectedCompounds = new SortedList();
		private SortedList myAllChangedProperties = new SortedList();
		private SortedList myAllChangedReactions = new SortedList();
		private SortedList myApedNodes = new SortedList();
		/// <summary>
		/// GlobalProperties, PropertiesAndParameters and Identifiers start null rather than empty,
		/// so a reader must check for null before using them.
		/// </summary>
		private SortedList myGlobalProperties = null;
		private SortedList myPropertiesAndParameters = null;
		private SortedList myIdentifiers = null;

		/// <summary>
		/// mybSetup starts false. bDatabanks, bProperties and bPropertyValues start true, so a new
		/// instance reports that those three still need loading. Every other flag starts false.
		/// </summary>
		private bool mybSetup = false;
		private bool mybNewCompounds = false;
		private bool mybDatabanks = true;
		private bool mybGlobals = false;
		private bool mybProperties = true;
		private bool mybPropertyValues = true;
		private bool mybUnaryProperties = false;
		private bool mybBinaryParameters = false;
		private bool mybTernaryParameters = false;
		private bool mybPairParameters = false;
		private bool mybMWTB = false;
		private bool mybMW = false;
		private bool mybTB = false;
		#endregion

		/// <summary>
		/// Does nothing beyond the field initializers; the members that start null must be set
		/// before they are read.
		/// </summary>
		public ApedDatabase()
		{
		}

		#region Registration
		public string Name
		{
			get { return myName; }
			set { myName = value; }
		}

		public IDatabase Database
		{
			get { return myDatabase; }
			set { myDatabase = value; }
		}

		public string UserName
		{
			get { return myUserName; }
			set { myUserName = value; }
		}

		public string Password
		{
			get { return myPassword; }
			set { myPassword = value; }
		}

		public string ServerType
		{
			get { return myServerType; }
			set { myServerType = value; }
		}

		/// <summary>
		/// The server of the database: the one given, else the data source of its connection.
		/// </summary>
		public string ServerName
		{
			// Only a null name falls back: a name set to an empty string is returned as it is.
			// Example: with no name set and a Database whose DataSource is "srv1", the getter
			// returns "srv1"; once a name is set, the Database is no longer consulted.
			get
			{
				if (myServerName == null && myDatabase != null)
					return myDatabase.DataSource;
				return myServerName;
			}
			// Setting null restores the fallback to the connection's data source.
			set { myServerName = value; }
		}

		public string CreatorPwd
		{
			get { return myCreatorPwd; }
			set { myCreatorPwd = value; }
		}

		public string DataVersion
		{
			get { return myDataVersion; }
			set { myDataVersion = value; }
		}

		public bool bProperty
		{
			get { return mybProperty; }
			set { mybProperty = value; }
		}

		public bool bView
		{
			get { return mybView; }
			set { mybView = value; }
		}

		public bool bLocalDBSQL
		{
			get { return mybLocalDBSQL; }
			set { mybLocalDBSQL = value; }
		}

		public int ServerRole
		{
			get { return myServerRole; }
			set { myServerRole = value; }
		}

		public int DatabaseRole
		{
			get { return myDatabaseRole; }
			set { myDatabaseRole = value; }
		}
		#endregion

		#region Loaded data
		public IDatabankCollection Databanks
		{
			get { return myDatabanks; }
			set { myDatabanks = value; }
		}

		public ArrayList ApedDatabanks
		{
			get { return myApedDatabanks; }
			set { myApedDatabanks = value; }
		}

		public IDatabank Databank
		{
			get { return myDatabank; }
			set { myDatabank = value; }
		}

		/// <summary>
		/// Each setter replaces the whole list, so a caller still holding the old list no longer
		/// shares it with this object.
		/// </summary>
		public SortedList NewCompounds
		{
			get { return myNewCompounds; }
			set { myNewCompounds = value; }
		}

		public SortedList SelectedCompounds
		{
			get { return mySelectedCompounds; }
			set { mySelectedCompounds = value; }
		}

		public SortedList AllChangedProperties
		{
			get { return myAllChangedProperties; }
			set { myAllChangedProperties = value; }
		}

		public SortedList AllChangedReactions
		{
			get { return myAllChangedReactions; }
			set { myAllChangedReactions = value; }
		}

		public SortedList ApedNodes
		{
			get { return myApedNodes; }
			set { myApedNodes = value; }
		}

		public SortedList GlobalProperties
		{
			get { return myGlobalProperties; }
			set { myGlobalProperties = value; }
		}

		public SortedList PropertiesAndParameters
		{
			get { return myPropertiesAndParameters; }
			set { myPropertiesAndParameters = value; }
		}

		/// <summary>
		/// The database's compound identifiers: name to IIdentifier.
		/// </summary>
		public SortedList Identifiers
		{
			get { return myIdentifiers; }
			set { myIdentifiers = value; }
		}
		#endregion

		#region Flags
		/// <summary>
		/// True once the database's information is loaded; cleared when it must be loaded again.
		/// </summary>
		public bool bSetup
		{
			get { return mybSetup; }
			set { mybSetup = value; }
		}

		public bool bNewCompounds
		{
			get { return mybNewCompounds; }
			set { mybNewCompounds = value; }
		}

		/// <summary>
		/// True while the databanks must be loaded.
		/// </summary>
		public bool bDatabanks
		{
			get { return mybDatabanks; }
			set { mybDatabanks = value; }
		}

		/// <summary>
		/// True while the global properties must be loaded again.
		/// </summary>
		public bool bGlobals
		{
			get { return mybGlobals; }
			set { mybGlobals = value; }
		}

		/// <summary>
		/// True while the properties and parameters must be loaded.
		/// </summary>
		public bool bProperties
		{
			get { return mybProperties; }
			set { mybProperties = value; }
		}

		/// <summary>
		/// True while the property values must be loaded.
		/// </summary>
		public bool bPropertyValues
		{
			get { return mybPropertyValues; }
			set { mybPropertyValues = value; }
		}

		public bool bUnaryProperties
		{
			get { return mybUnaryProperties; }
			set { mybUnaryProperties = value; }
		}

		public bool bBinaryParameters
		{
			get { return mybBinaryParameters; }
			set { mybBinaryParameters = value; }
		}

		public bool bTernaryParameters
		{
			get { return mybTernaryParameters; }
			set { mybTernaryParameters = value; }
		}

		public bool bPairParameters
		{
			get { return mybPairParameters; }
			set { mybPairParameters = value; }
		}

		public bool bMWTB
		{
			get { return mybMWTB; }
			set { mybMWTB = value; }
		}

		public bool bMW
		{
			get { return mybMW; }
			set { mybMW = value; }
		}

		public bool bTB
		{
			get { return mybTB; }
			set { mybTB = value; }
		}
		#endregion

		#region Update
		/// <summary>
		/// Raised only through Update, synchronously on the caller's thread.
		/// </summary>
		public event ApedDatabaseEventHandler DatabaseUpdate;

		public void Update(ApedUpdateType updateType)
		{
			// The delegate is copied to a local first so that a handler removed by another thread
			// between the null check and the call cannot leave a null to invoke.
			ApedDatabaseEventHandler handler = DatabaseUpdate;
			// With no subscribers, Update does nothing.
			if (handler != null)
			{
				// Handlers run in the order they subscribed; an exception in one stops the rest
				// and reaches Update's caller.
				handler(this, updateType);
			}
		}
		#endregion
	}
}
