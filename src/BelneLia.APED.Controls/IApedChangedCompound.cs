namespace BelneLia.APED.Controls
{
	/// <summary>
	/// A compound identifier whose value was changed and is waiting to be applied.
	/// </summary>
	public interface IApedChangedCompound
	{
		IIdentifier Identifier { get; }
		string OldValue { get; }
		string NewValue { get; }
	}
}
