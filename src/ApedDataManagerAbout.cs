/*
 * Describes the snap-in for the console's About information: the constructor sets a description
 * text, uses the Databases entry of the snap-in's icon path table for every image slot, and turns
 * on the global help flag.
 */
using System;
using Ironring.Management.MMC;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BelneLia.APED.ApedDataManager
{
	[Guid("59ED2794-CED4-4005-B75F-14444527DAC2")]
	[AboutSnapin(typeof(ApedDataManagerSnapIn))]
	public class ApedDataManagerAbout : About
	{
		public ApedDataManagerAbout():base()
		{
		    this.Description = "UI for viewing and editing data in Database Manager - Contoso Properties V12.1";
			
			// IconIndices.Databases is 0, so all four images resolve to Application.ico.
			this.MainIconName = ApedDataManagerSnapIn.IconFilePaths[(int)ApedDataManagerSnapIn.IconIndices.Databases];
			this.SmallOpenImageName = ApedDataManagerSnapIn.IconFilePaths[(int)ApedDataManagerSnapIn.IconIndices.Databases];
			this.SmallClosedImageName = ApedDataManagerSnapIn.IconFilePaths[(int)ApedDataManagerSnapIn.IconIndices.Databases];
			this.LargeImageName = ApedDataManagerSnapIn.IconFilePaths[(int)ApedDataManagerSnapIn.IconIndices.Databases];

            GlobalControl.bHelp = true;

		}
	}
}
