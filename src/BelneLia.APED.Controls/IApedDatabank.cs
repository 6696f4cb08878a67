using System.Collections;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// One databank as the data manager keeps it: its compounds and the kinds of data it holds.
	/// </summary>
	public interface IApedDatabank
	{
		string Name { get; set; }

		/// <summary>
		/// The databank's compounds (name to DbankCompound); null until loaded.
		/// </summary>
		SortedList Compounds { get; set; }

		/// <summary>
		/// True once the databank's information is loaded.
		/// </summary>
		bool bSetup { get; set; }

		/// <summary>
		/// True when the databank changed since it was loaded.
		/// </summary>
		bool bChange { get; set; }

		/// <summary>
		/// True when the databank is shown under the database.
		/// </summary>
		bool bShow { get; set; }

		bool bUnary { get; set; }
		bool bBinary { get; set; }
		bool bTernary { get; set; }
		bool bPair { get; set; }
		bool bReaction { get; set; }
	}
}
