namespace BelneLia.APED.Controls
{
	using System;

	/// <summary>
	/// A property value edited in a sheet and not yet submitted: an entry of
	/// IApedDatabase.AllChangedProperties, under its Key.
	/// </summary>
	public class ApedChangedProperty
	{
		private IProperty myProperty;
		private IDatabank myDatabank;
		private ICompound[] myCompounds;
		private int myElementIndex;
		private string myOldValue;
		private string myNewValue;

		/// <summary>
		/// A changed value of the property for the compounds (one for pure and global values, two
		/// for binary and pair, three for ternary) in the databank (null for a global property).
		/// An empty value is no value.
		/// </summary>
		public ApedChangedProperty(IProperty property, IDatabank databank, ICompound[] compounds, int elementIndex, string oldValue, string newValue)
		{
			myProperty = property;
			myDatabank = databank;
			myCompounds = compounds;
			myElementIndex = elementIndex;
			myOldValue = oldValue;
			myNewValue = newValue;
		}

		public IProperty Property
		{
			get { return myProperty; }
		}

		public IDatabank Databank
		{
			get { return myDatabank; }
		}

		public ICompound[] Compounds
		{
			get { return myCompounds; }
		}

		public int ElementIndex
		{
			get { return myElementIndex; }
		}

		public string OldValue
		{
			get { return myOldValue; }
		}

		public string NewValue
		{
			get { return myNewValue; }
			set { myNewValue = value; }
		}

		/// <summary>
		/// The value's key: a later edit of the same value replaces the entry.
		/// </summary>
		public string Key
		{
			get
			{
				string key = (myDatabank == null ? 0 : myDatabank.Id) + "." + myProperty.Id + "." + myElementIndex;
				foreach (ICompound compound in myCompounds)
					key += "." + compound.Id;
				return key;
			}
		}
	}
}
