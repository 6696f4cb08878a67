namespace BelneLia.APED.Controls
{
	using System;

	/// <summary>
	/// A value of a reaction edited in a sheet and not yet submitted: an entry of
	/// IApedDatabase.AllChangedReactions, under its ReactionKey.
	/// </summary>
	public class ApedChangedReaction : ApedChangedProperty
	{
		private int myReactionId;
		private string myReactionName;

		public ApedChangedReaction(IProperty property, IDatabank databank, int reactionId, string reactionName, int elementIndex, string oldValue, string newValue)
			: base(property, databank, new ICompound[0], elementIndex, oldValue, newValue)
		{
			myReactionId = reactionId;
			myReactionName = reactionName;
		}

		public int ReactionId
		{
			get { return myReactionId; }
		}

		public string ReactionName
		{
			get { return myReactionName; }
		}

		/// <summary>
		/// The value's key, as CompoundPropertyGateway.GetPropertyValues gives it.
		/// </summary>
		public string ReactionKey
		{
			get { return "R" + myReactionId + "." + Property.Id + "." + ElementIndex; }
		}
	}
}
