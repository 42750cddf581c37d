using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Neurotec.Gui
{
	/// <summary>
	/// A label that draws BackgroundOpacitImage faded behind its text.
	/// </summary>
	public class NLabel : Label
	{
		/// <summary>
		/// How much of the image shows through, from 0 (none) to 1 (all).
		/// </summary>
		private const float ImageOpacity = 0.15f;

		private Image _backgroundOpacitImage;

		public Image BackgroundOpacitImage
		{
			get
			{
				return _backgroundOpacitImage;
			}
			set
			{
				_backgroundOpacitImage = value;
				Invalidate();
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			if (_backgroundOpacitImage == null)
			{
				return;
			}
			// The image is centred and keeps its own size.
			Rectangle bounds = new Rectangle(
				(ClientSize.Width - _backgroundOpacitImage.Width) / 2,
				(ClientSize.Height - _backgroundOpacitImage.Height) / 2,
				_backgroundOpacitImage.Width, _backgroundOpacitImage.Height);
			ColorMatrix matrix = new ColorMatrix { Matrix33 = ImageOpacity };
			using (ImageAttributes attributes = new ImageAttributes())
			{
				attributes.SetColorMatrix(matrix);
				e.Graphics.DrawImage(_backgroundOpacitImage, bounds, 0, 0, _backgroundOpacitImage.Width, _backgroundOpacitImage.Height, GraphicsUnit.Pixel, attributes);
			}
		}
	}
}
