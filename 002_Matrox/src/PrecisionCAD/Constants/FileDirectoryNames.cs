/*
 * String constants naming the setup XML file, the driver file and a driver subdirectory written
 * with backslashes at both ends.
 */
namespace Matrox.PrecisionCAD.Constants
{ 
	public class FileDirectoryNames
	{
		// XML file
		public const string XmlFilename = "PrecisionCADSetup.xml";

		// PrecisionCAD driver
		public const string PrecisionCADDriverFilename = "mtxpar7.hdi";
		public const string PrecisionCADDriverSubDirectory = @"\Drv\";
	}
}
