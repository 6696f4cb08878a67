namespace BelneLia.APED.Controls
{
	/// <summary>
	/// Process-wide state of the user interface: the data manager's update hub, the node that owns
	/// the result pane, and the flags that the dialogs and sheets pass to each other.
	/// </summary>
	public static class ApedGlobal
	{
		#region DMWizardLaunchState
		/// <summary>
		/// How the Manage Databanks wizard was started; the value follows the ManageAPEDState
		/// values (0 to 2) that other callers pass in the same list.
		/// </summary>
		public enum DMWizardLaunchState
		{
			DBANK_NODE_MERGE_ADD = 3
		}
		#endregion

		#region Data manager
		private static IApedMMC myDataManager = null;
		private static string myNodeName = string.Empty;
		private static string myGatewayError = string.Empty;

		/// <summary>
		/// The hub that broadcasts updates to every node.
		/// </summary>
		public static IApedMMC DataManager
		{
			get { return myDataManager; }
			set { myDataManager = value; }
		}

		/// <summary>
		/// The name of the node whose control is shown in the result pane.
		/// </summary>
		public static string NodeName
		{
			get { return myNodeName; }
			set { myNodeName = value; }
		}

		/// <summary>
		/// The text of the last gateway error that came without a message of its own, or "".
		/// </summary>
		public static string GatewayError()
		{
			return myGatewayError;
		}

		/// <summary>
		/// Keeps the text of a gateway error for GatewayError (the data provider records it).
		/// </summary>
		internal static void SetGatewayError(string error)
		{
			myGatewayError = error ?? string.Empty;
		}

		/// <summary>
		/// The application password with which the data manager opens databases for reading.
		/// </summary>
		public static string APEDreadersPassword
		{
			get { return "<application-password>"; }
		}
		#endregion

		#region Flags
		/// <summary>
		/// Set by a wizard that was cancelled.
		/// </summary>
		public static bool bAbort = false;

		/// <summary>
		/// Opens the find-compound dialog in advanced mode.
		/// </summary>
		public static bool bAdvancedSearch = false;

		/// <summary>
		/// Validate the registration input when the focus leaves a field (the pointer is on OK).
		/// </summary>
		public static bool bCheck = false;

		/// <summary>
		/// The find-compound dialog was started by the data manager.
		/// </summary>
		public static bool bDataManager = false;

		/// <summary>
		/// A working set of compounds is loaded.
		/// </summary>
		public static bool bCompounds = false;

		/// <summary>
		/// A sheet holds edits not yet saved.
		/// </summary>
		public static bool bEdit = false;

		/// <summary>
		/// The compound lists show the MW and TB columns.
		/// </summary>
		public static bool bMW = false;
		public static bool bTB = false;
		#endregion
	}
}
