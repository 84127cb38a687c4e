// Stand-in for MonoTouch.CoreGraphics (iOS Core Graphics): a drawing context that only remembers the image drawn into it.
using System;
using System.Drawing;
using MonoTouch.UIKit;

namespace MonoTouch.CoreGraphics
{
	public class CGColor
	{
		internal CGColor(UIColor color) { Color = color; }
		internal UIColor Color { get; private set; }
	}

	/// <summary>An image context: its size and the bytes of the last image drawn or rendered into it.</summary>
	public class CGContext : IDisposable
	{
		internal CGContext(SizeF size) { Size = size; }
		internal SizeF Size { get; private set; }
		internal byte[] Drawn { get; set; }

		public void SetFillColor(CGColor color) { }
		public void FillRect(RectangleF rect) { }
		/// <summary>The context belongs to UIGraphics; UIGraphics.EndImageContext ends it.</summary>
		public void Dispose() { }
	}
}
