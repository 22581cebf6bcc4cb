/*
 * Checks the escape wrappers against a display driver that answers for one display from
 * environment variables. The version query must return the signature and the version that was set.
 * The memory query must add local and AGP memory and report megabytes. A second display must not
 * get the signature.
 */
using System;
using Matrox.PrecisionCAD.Escapes;
using Xunit;

namespace PrecisionCAD.Tests
{
	/// <summary>
	/// The escapes library against the display driver stand-in (stubs/gdi32.c), which answers
	/// for \\.\DISPLAY1 from its settings.
	/// </summary>
	public class EscapesTests
	{
		private const string Display = @"\\.\DISPLAY1";

		[Fact]
		public void VersionQueryGivesTheDriversVersionAndSignature()
		{
			Environment.SetEnvironmentVariable("GDI32_DRIVER_VERSION", "0x01020304");
			QueryVersion version = new QueryVersion(new Escape(Display));

			Assert.Equal(QueryVersion.MATROXSIG, version.Signature);
			Assert.Equal(0x01020304, version.Version);
		}

		[Fact]
		public void MemorySizeIsLocalPlusAgpMemoryInMegabytes()
		{
			// The two sizes are given in bytes, so 96 MB plus 32 MB must come back as a Size of
			// 128.
			Environment.SetEnvironmentVariable("GDI32_VIDEO_MEMORY", (96 << 20).ToString());
			Environment.SetEnvironmentVariable("GDI32_AGP_MEMORY", (32 << 20).ToString());

			Assert.Equal(128, new MemoryInfo(new Escape(Display)).Size);
		}

		[Fact]
		public void AnUnknownDisplayIsNotAnswered()
		{
			Assert.NotEqual(QueryVersion.MATROXSIG, new QueryVersion(new Escape(@"\\.\DISPLAY2")).Signature);
		}
	}
}
