using System.Drawing;
using Matrox.Controls;
using Xunit;

namespace PrecisionCAD.Tests
{
	/// <summary>
	/// The image button that every form of the setup program is run with.
	/// </summary>
	public class ImageLinkTests
	{
		[Fact]
		public void TakingTheImagesItAlreadyHoldsKeepsThemUsable()
		{
			ImageLink link = new ImageLink();
			Bitmap image = new Bitmap(4, 4);
			Bitmap hovering = new Bitmap(4, 4);
			link.Image = image;
			link.HoveringImage = hovering;

			link.Image = image;
			link.HoveringImage = hovering;

			Assert.Equal(4, link.Image.Width);
			Assert.Equal(4, link.HoveringImage.Width);
		}
	}
}
