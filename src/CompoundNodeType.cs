/*
 * Enumerates three compound node kinds with explicit values starting at 1, so no member is zero.
 */
using System.Windows.Forms;

using Ironring.Management.MMC;
using Ironring.Management.MMC.Interop;

using BelneLia.APED.Controls;
using BelneLia.APED;

namespace BelneLia.APED.ApedDataManager
{
	public enum CompoundNodeType
	{
		Global = 1,
        Pure = 2,
		Interaction = 3,
	}
}
