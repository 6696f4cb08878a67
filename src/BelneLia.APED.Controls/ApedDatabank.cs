/*
 * Holds the state of one databank as plain get/set properties with no logic: its name, its
 * compounds in a SortedList, and flags. bShow starts true and every other flag false.
 */
using System.Collections;

namespace BelneLia.APED.Controls
{
	/// <summary>
	/// One databank as the data manager keeps it.
	/// </summary>
	public class ApedDatabank : IApedDatabank
	{
		private string myName = string.Empty;
		/// <summary>
		/// Null until a caller assigns a list, so readers of Compounds must allow for that.
		/// </summary>
		private SortedList myCompounds = null;
		private bool mybSetup = false;
		private bool mybChange = false;
		private bool mybShow = true;
		private bool mybUnary = false;
		private bool mybBinary = false;
		private bool mybTernary = false;
		private bool mybPair = false;
		private bool mybReaction = false;

		public ApedDatabank()
		{
		}

		public string Name
		{
			get { return myName; }
			set { myName = value; }
		}

		public SortedList Compounds
		{
			get { return myCompounds; }
			set { myCompounds = value; }
		}

		public bool bSetup
		{
			get { return mybSetup; }
			set { mybSetup = value; }
		}

		public bool bChange
		{
			get { return mybChange; }
			set { mybChange = value; }
		}

		public bool bShow
		{
			get { return mybShow; }
			set { mybShow = value; }
		}

		public bool bUnary
		{
			get { return mybUnary; }
			set { mybUnary = value; }
		}

		public bool bBinary
		{
			get { return mybBinary; }
			set { mybBinary = value; }
		}

		public bool bTernary
		{
			get { return mybTernary; }
			set { mybTernary = value; }
		}

		public bool bPair
		{
			get { return mybPair; }
			set { mybPair = value; }
		}

		public bool bReaction
		{
			get { return mybReaction; }
			set { mybReaction = value; }
		}
	}
}
