using System;
using System.Collections;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// Loads a database's data into what the data manager keeps of it.
	/// </summary>
	public static class ApedUtils
	{
		/// <summary>
		/// Adds the properties and units of a new database, logging to logFileName: the
		/// properties that the wizard took into GlobalProperties and PropertiesAndParameters, each
		/// with its unit, are added where the database lacks them; the lists are then read back
		/// from the new database.
		/// </summary>
		public static void CreatePropertiesAndUnits(IApedDatabase apedDatabase, string logFileName)
		{
			BelneLia.APED.ApedDataProvider.Database database = (BelneLia.APED.ApedDataProvider.Database)apedDatabase.Database;
			ArrayList properties = new ArrayList();
			if (apedDatabase.GlobalProperties != null)
				properties.AddRange(apedDatabase.GlobalProperties.Values);
			if (apedDatabase.PropertiesAndParameters != null)
				properties.AddRange(apedDatabase.PropertiesAndParameters.Values);

			using (System.IO.StreamWriter log = new System.IO.StreamWriter(logFileName, true))
			{
				log.WriteLine("Properties and units of the database " + apedDatabase.Name + ", " + DateTime.Now);
				foreach (IProperty property in properties)
				{
					if (property.Unit.Length > 0 && database.Execute("INSERT INTO units (name) SELECT @unit WHERE NOT EXISTS (SELECT 1 FROM units WHERE name = @unit)", "unit", property.Unit) > 0)
						log.WriteLine("Unit " + property.Unit + " added.");
					if (database.Execute("INSERT INTO properties (name, description, kind, unit_id, element_count) SELECT @name, @description, @kind, " +
						"(SELECT unit_id FROM units WHERE name = @unit), @count WHERE NOT EXISTS (SELECT 1 FROM properties WHERE name = @name)",
						"name", property.Name, "description", property.Description, "kind", property.Kind, "unit", property.Unit, "count", property.ElementCount) > 0)
						log.WriteLine("Property " + property.Name + " (" + property.Kind + (property.Unit.Length > 0 ? ", " + property.Unit : "") + ") added.");
				}
			}
			GetAllProperties(apedDatabase.Database, apedDatabase);
		}

		/// <summary>
		/// Works out the MW and TB flags of a database that is not a delivered system database.
		/// </summary>
		public static void GetAllWithDatabase(IDatabase database, IApedDatabase apedDatabase)
		{
			ICollection properties = null;
			((ISupportsProperties)database).PropertyManager.GetAllProperties(null, false, ref properties);
			apedDatabase.bMW = false;
			apedDatabase.bTB = false;
			foreach (IProperty property in properties)
			{
				if (property.Kind != "GLOBAL")
					continue;
				if (property.Name.ToUpperInvariant() == "MW")
					apedDatabase.bMW = true;
				else if (property.Name.ToUpperInvariant() == "TB")
					apedDatabase.bTB = true;
			}
			ApedSharedMethods.GetAllDatabanks(apedDatabase);
		}

		/// <summary>
		/// The MW and TB values loaded by GetAllPropertyValues: database alias to (property name
		/// to (compound id to value)).
		/// </summary>
		private static Hashtable myPropertyValues = new Hashtable();

		/// <summary>
		/// Loads the MW and TB values of the database's compounds, which the find dialog lists
		/// beside the compounds it finds.
		/// </summary>
		public static void GetAllPropertyValues(IDatabase database, IApedDatabase apedDatabase)
		{
			CompoundPropertyGateway gateway = new CompoundPropertyGateway();
			SortedList values = new SortedList();
			foreach (string name in new string[] { "MW", "TB" })
			{
				SortedList propertyValues;
				gateway.GetGlobalPropertyValues(database, name, out propertyValues);
				values[name] = propertyValues;
			}
			myPropertyValues[database.Alias] = values;
			apedDatabase.bPropertyValues = false;
		}

		/// <summary>
		/// The compound's value of MW or TB as GetAllPropertyValues loaded it; "" when there is none.
		/// </summary>
		public static string GetPropertyValue(IDatabase database, string propertyName, int compoundId)
		{
			SortedList values = (SortedList)myPropertyValues[database.Alias];
			if (values == null || !values.Contains(propertyName))
				return "";
			return (string)((SortedList)values[propertyName])[compoundId] ?? "";
		}

		/// <summary>
		/// Loads the database's compound identifiers (Identifiers: name to IIdentifier).
		/// </summary>
		public static void GetAllIdentifiers(IDatabase database, IApedDatabase apedDatabase)
		{
			ICollection identifiers = null;
			((ISupportsCompounds)database).CompoundManager.GetAllIdentifiers(ref identifiers);
			SortedList list = new SortedList();
			foreach (IIdentifier identifier in identifiers)
				list[identifier.Name] = identifier;
			apedDatabase.Identifiers = list;
		}

		/// <summary>
		/// Loads the database's properties and parameters (GlobalProperties, PropertiesAndParameters:
		/// name to IProperty) and the flags of their kinds.
		/// </summary>
		public static void GetAllProperties(IDatabase database, IApedDatabase apedDatabase)
		{
			ICollection properties = null;
			((ISupportsProperties)database).PropertyManager.GetAllProperties(null, false, ref properties);
			SortedList globalProperties = new SortedList();
			SortedList propertiesAndParameters = new SortedList();
			foreach (IProperty property in properties)
			{
				if (property.Kind == "GLOBAL")
					globalProperties[property.Name] = property;
				else
					propertiesAndParameters[property.Name] = property;
			}
			apedDatabase.GlobalProperties = globalProperties;
			apedDatabase.PropertiesAndParameters = propertiesAndParameters;
			apedDatabase.bUnaryProperties = HasKind(propertiesAndParameters, "PURE");
			apedDatabase.bBinaryParameters = HasKind(propertiesAndParameters, "BINARY");
			apedDatabase.bTernaryParameters = HasKind(propertiesAndParameters, "TERNARY");
			apedDatabase.bPairParameters = HasKind(propertiesAndParameters, "PAIR");
			apedDatabase.bProperties = false;
		}

		private static bool HasKind(SortedList properties, string kind)
		{
			foreach (IProperty property in properties.Values)
			{
				if (property.Kind == kind)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Loads the database's databanks.
		/// </summary>
		public static void GetAllDatabanks(IDatabase database, IApedDatabase apedDatabase)
		{
			ApedSharedMethods.GetAllDatabanks(apedDatabase);
		}

		/// <summary>
		/// Loads the database's general information.
		/// </summary>
		public static void GetAllInformation(IDatabase database, IApedDatabase apedDatabase)
		{
			GetAllProperties(database, apedDatabase);
			GetAllDatabanks(database, apedDatabase);
			apedDatabase.bSetup = true;
		}

		/// <summary>
		/// Loads a databank's compounds (name to DbankCompound).
		/// </summary>
		public static void GetAllCompounds(IDatabank databank, IApedDatabank apedDatabank, ICompoundManager compoundManager)
		{
			ICollection compounds = null;
			compoundManager.GetAllCompounds(databank, ref compounds);
			SortedList dbankCompounds = new SortedList();
			foreach (ICompound compound in compounds)
			{
				DbankCompound dbankCompound = new DbankCompound(compound);
				dbankCompounds[dbankCompound.AspenName] = dbankCompound;
			}
			apedDatabank.Compounds = dbankCompounds;
		}

		/// <summary>
		/// Loads a databank's kinds of data and its compounds.
		/// </summary>
		public static void GetAllWithDatabank(IDatabank databank, IApedDatabank apedDatabank)
		{
			ICollection types = null;
			databank.GetContentDataTypes(ref types);
			ArrayList contentTypes = new ArrayList(types);
			apedDatabank.bUnary = contentTypes.Contains(ContentDataType.PURE);
			apedDatabank.bBinary = contentTypes.Contains(ContentDataType.BINARY);
			apedDatabank.bTernary = contentTypes.Contains(ContentDataType.TERNARY);
			apedDatabank.bPair = contentTypes.Contains(ContentDataType.PAIR);
			apedDatabank.bReaction = contentTypes.Contains(ContentDataType.REACTION);
			GetAllCompounds(databank, apedDatabank, ((ISupportsCompounds)databank.Database).CompoundManager);
			apedDatabank.bSetup = true;
			apedDatabank.bChange = false;
		}
	}
}
