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
			dbankCompounds = new ArrayList();
			foreach (object compound in compounds.Values)
			{
				if (compound is IDbankCompound)
					dbankCompounds.Add(compound);
				else
					dbankCompounds.Add(new DbankCompound((ICompound)compound));
			}
		}

		/// <summary>
		/// Clears the compound nodes' sheets before the view is filled again: no entry of
		/// ApedNodes keeps a sheet until its node shows it again.
		/// </summary>
		public static void CleanCompoundNode(IApedDatabase apedDatabase)
		{
			foreach (global::ApedGateway.IApedNode apedNode in apedDatabase.ApedNodes.Values)
			{
				apedNode.bGlobalCompound = false;
				apedNode.CompoundTabCtl = null;
			}
		}

		/// <summary>
		/// Loads the database's databanks into Databanks and ApedDatabanks.
		/// </summary>
		public static void GetAllDatabanks(IApedDatabase apedDatabase)
		{
			IDatabankCollection databanks = null;
			apedDatabase.Database.EnumerateDatabanks(ref databanks);

			// One entry for each of the database's own nodes, then one for each databank; an
			// entry already loaded keeps its flags.
			ArrayList names = new ArrayList(SystemNodeNames);
			foreach (IDatabank databank in databanks)
				names.Add(databank.Name);
			ArrayList apedDatabanks = new ArrayList();
			foreach (string name in names)
			{
				IApedDatabank apedDatabank = null;
				if (apedDatabase.ApedDatabanks != null)
				{
					foreach (IApedDatabank oldDatabank in apedDatabase.ApedDatabanks)
					{
						if (oldDatabank.Name == name)
							apedDatabank = oldDatabank;
					}
				}
				if (apedDatabank == null)
				{
					apedDatabank = new ApedDatabank();
					apedDatabank.Name = name;
				}
				apedDatabanks.Add(apedDatabank);
			}
			apedDatabase.Databanks = databanks;
			apedDatabase.ApedDatabanks = apedDatabanks;
			apedDatabase.bDatabanks = false;
		}

		/// <summary>
		/// The names under which the nodes of a database keep their entry in ApedDatabanks (the
		/// system nodes of DatabaseNode).
		/// </summary>
		private static readonly string[] SystemNodeNames = { "APEDGLOBALCompounds", "APEDGLOBALPropertiesAndParameters",
			"APEDGLOBALPure", "APEDGLOBALBinary", "APEDGLOBALTernary", "APEDGLOBALPair", "APEDGLOBALDatabanks",
			"APEDGLOBALAuditLog", "APEDGLOBALChangeControl" };
	}
}
