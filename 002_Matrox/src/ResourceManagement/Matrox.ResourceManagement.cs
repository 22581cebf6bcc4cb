using System;
using System.Drawing;
using System.Reflection;
using System.IO;

namespace Matrox.ResourceManagement
{
	/// <summary>
	/// Reads embedded resources from an assembly.
	/// </summary>
	public class SolvitraResourceReader
	{

		public static Stream Read( Assembly assembly, string resourceName )
		{
			if( assembly == null )
				throw new ArgumentNullException( "assembly" );
			if( resourceName == null )
				throw new ArgumentNullException( "resourceName" );

			// example of resource names
			// "Matrox.CADquality.Images.CADquality.ICO"
			// "Matrox.CADquality.CADqualityApp.ICO"
		
			string[] resourcesNames = assembly.GetManifestResourceNames();
			// first, try a literal match
			foreach( string uri in resourcesNames )
			{
				// Names are compared without regard to case, and the first full match wins.
				if( uri.ToLower().Equals( resourceName.ToLower() ) ) //look for match
				{
					return assembly.GetManifestResourceStream( uri );
				}
			}

			// If no exact match, try matching the tail of the names
			// this is for auto generated bitmaps, where the names are: 
			// <namespace>.imagename.resources(bmp, png, etc)
			// The reason is because the auto-generated code uses a resx file and we want
			// to be able to obtain the names for the resources easily.

			string endResourceName = "." + resourceName.ToLower();
			// When several names share the tail, the first in manifest order is returned.
			foreach( string uri in resourcesNames )
			{
				if( uri.ToLower().EndsWith( endResourceName ) )
				{
					return assembly.GetManifestResourceStream( uri );
				}
			}
			// Failure to find the resource throws rather than returning null, so the image and
			// icon readers never receive a null stream.
			throw new ApplicationException( "Unable to load resource \"" + resourceName + "\" from the \"" + assembly.FullName + "\" assembly.  Either the resource is not there or the resource could not be loaded."  );
		}

		public static System.Drawing.Image ReadImage( Assembly assembly, string imageName )
		{
			// The stream is not closed here, since the returned image may still read from it.
			return Image.FromStream( SolvitraResourceReader.Read( assembly, imageName ) );
		}
		
		public static System.Drawing.Icon ReadIcon( Assembly assembly, string imageName )
		{
			// The icon copies the stream's data, so the stream is closed once it is read.
			using( Stream stream = SolvitraResourceReader.Read( assembly, imageName ) )
				return new System.Drawing.Icon( stream );
		}

	}
}
