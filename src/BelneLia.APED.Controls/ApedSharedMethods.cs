using System;
using System.Collections;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// Helpers that several nodes share.
	/// </summary>
	public static class ApedSharedMethods
	{
		/// <summary>
		/// Drops the data the data manager has loaded for every registered database when the
		/// snap-in closes.
		/// </summary>
		public static void CleanDatabasesNode(SortedList apedDatabases)
		{
			foreach (IApedDatabase apedDatabase in apedDatabases.Values)
			{
				apedDatabase.Databanks = null;
				apedDatabase.ApedDatabanks = null;
				apedDatabase.Databank = null;
				apedDatabase.NewCompounds.Clear();
				apedDatabase.SelectedCompounds.Clear();
				apedDatabase.AllChangedProperties.Clear();
				apedDatabase.AllChangedReactions.Clear();
				apedDatabase.ApedNodes.Clear();
				apedDatabase.GlobalProperties = null;
				apedDatabase.PropertiesAndParameters = null;
			}
		}

		/// <summary>
		/// Turns the selected compounds (name to compound) into a list of IDbankCompound.
		/// </summary>
		public static void ConvertToDbankCompounds(SortedList compounds, out ArrayList dbankCompounds)
		{
			throw new NotImplementedException("Job 17 (selected compounds) is not implemented yet.");
		}

		/// <summary>
		/// Clears the compound nodes' sheets before the view is filled again.
		/// </summary>
		public static void CleanCompoundNode(IApedDatabase apedDatabase)
		{
			throw new NotImplementedException("Job 20 (compound node) is not implemented yet.");
		}

		/// <summary>
		/// Loads the database's databanks into Databanks and ApedDatabanks.
		/// </summary>
		public static void GetAllDatabanks(IApedDatabase apedDatabase)
		{
			throw new NotImplementedException("Job 23 (databanks) is not implemented yet.");
		}
	}
}
