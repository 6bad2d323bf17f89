#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

#endregion // Using directives

namespace TORSATRA.Framework.SDK
{
	/// <summary>
	/// Helpers for rounded shapes, image loading and DPI scaling; every overload converts to float
	/// and draws through one path builder.
	/// </summary>
	internal static class GraphicsExtension
	{

		#region FillRoundRectangle

		internal static void FillRoundRectangle(Graphics graphics, Brush brush, Rectangle rectangle, int radius)
		{
			float x = Convert.ToSingle(rectangle.X);
			float y = Convert.ToSingle(rectangle.Y);
			float width = Convert.ToSingle(rectangle.Width);
			float height = Convert.ToSingle(rectangle.Height);
			float fradius = Convert.ToSingle(radius);

			FillRoundRectangle(graphics, brush, x, y, width, height, fradius);
		}

		internal static void FillRoundRectangle(Graphics graphics, Brush brush, int x, int y, int width, int height, int radius)
		{
			float fx = Convert.ToSingle(x);
			float fy = Convert.ToSingle(y);
			float width2 = Convert.ToSingle(width);
			float height2 = Convert.ToSingle(height);
			float fradius = Convert.ToSingle(radius);

			FillRoundRectangle(graphics, brush, fx, fy, width2, height2, fradius);
		}
	
		internal static void FillRoundRectangle(Graphics graphics, Brush brush, float x, float y, float width, float height, float radius)
		{
			RectangleF rectangle = new RectangleF(x, y, width, height);

			GraphicsPath path = GraphicsExtension.GetRoundedRect(rectangle, radius);
			// The GraphicsPath is not disposed here, so each call leaves a GDI+ handle for the
			// finalizer to free.
			graphics.FillPath(brush, path);
		}

		#endregion //FillRoundRectangle

		#region DrawRoundRectangle

		internal static void DrawRoundRectangle(Graphics graphics, Pen pen, Rectangle rectangle, int radius)
		{
			float x = Convert.ToSingle(rectangle.X);
			float y = Convert.ToSingle(rectangle.Y);
			float width = Convert.ToSingle(rectangle.Width);
			float height = Convert.ToSingle(rectangle.Height);
			float fradius = Convert.ToSingle(radius);

			DrawRoundRectangle(graphics, pen, x, y, width, height, fradius);
		}

		internal static void DrawRoundRectangle(Graphics graphics, Pen pen, int x, int y, int width, int height, int radius)
		{
			float fx = Convert.ToSingle(x);
			float fy = Convert.ToSingle(y);
			float width2 = Convert.ToSingle(width);
			float height2 = Convert.ToSingle(height);
			float fradius = Convert.ToSingle(radius);

			DrawRoundRectangle(graphics, pen, fx, fy, width2, height2, fradius);
		}
	
		internal static void DrawRoundRectangle(Graphics graphics, Pen pen, float x, float y, float width, float height, float radius)
		{
			RectangleF rectangle = new RectangleF(x, y, width, height);

			GraphicsPath path = GraphicsExtension.GetRoundedRect(rectangle, radius);
			graphics.DrawPath(pen, path);
		}

		#endregion //DrawRoundRectangle

		#region Private Helper Methods

		/// <summary>
		/// Radius at or below zero gives a plain rectangle; at or above half the shorter side gives
		/// a capsule. For example, for 100x40 any radius of 20 or more becomes a capsule.
		/// </summary>
		private static GraphicsPath GetRoundedRect(RectangleF baseRect, float radius)
		{
			// if corner radius is less than or equal to zero, 
			// return the original rectangle 
			GraphicsPath result;

			if (radius <= 0.0F)
			{
				result = new GraphicsPath();
				result.AddRectangle(baseRect);
				result.CloseFigure();
				return result;
			}

			// if the corner radius is greater than or equal to
			// half the width, or height (whichever is shorter) 
			// then return a capsule instead of a lozenge 
			if (radius >= (Math.Min(baseRect.Width, baseRect.Height) / 2.0))
			{
				return GetCapsule(baseRect);
			}

			// Each corner arc fits in a square of side 2r; for r = 5 at (0,0) in 100x40, the
			// top-right square starts at x = 90.
			float diameter = radius * 2.0F;
			SizeF sizeF = new SizeF(diameter, diameter);
			RectangleF arc = new RectangleF(baseRect.Location, sizeF);
			result = new GraphicsPath();

			// top left arc  
			result.AddArc(arc, 180, 90);

			// top right arc  
			arc.X = baseRect.Right - diameter;
			// The arcs run clockwise from 180 degrees, so they join into one outline; changing
			// this order twists the path.
			result.AddArc(arc, 270, 90);

			// bottom right arc 
			arc.Y = baseRect.Bottom - diameter;
			result.AddArc(arc, 0, 90);

			// bottom left arc
			arc.X = baseRect.Left;
			result.AddArc(arc, 90, 90);

			result.CloseFigure();
			return result;
		}


		/// <summary>
		/// The semicircles use the full shorter side as their diameter; a zero or negative size
		/// adds no figure and returns an empty path.
		/// </summary>
		private static GraphicsPath GetCapsule(RectangleF baseRect)
		{
			GraphicsPath path = new GraphicsPath();
			try
			{
				float diameter;
				RectangleF arc;

				// Without this check a zero-size arc rectangle would make AddArc throw.
				if (baseRect.Width > 0.0f && baseRect.Height > 0.0f)
				{
					if (baseRect.Width > baseRect.Height)
					{
						// return horizontal capsule 
						diameter = baseRect.Height;
						SizeF sizeF = new SizeF(diameter, diameter);
						arc = new RectangleF(baseRect.Location, sizeF);
						path.AddArc(arc, 90, 180);
						arc.X = baseRect.Right - diameter;
						path.AddArc(arc, 270, 180);
					}
					else if (baseRect.Width < baseRect.Height)
					{
						// return vertical capsule 
						diameter = baseRect.Width;
						SizeF sizeF = new SizeF(diameter, diameter);
						arc = new RectangleF(baseRect.Location, sizeF);
						path.AddArc(arc, 180, 180);
						arc.Y = baseRect.Bottom - diameter;
						path.AddArc(arc, 0, 180);
					}
					else
					{
						// return circle 
						path.AddEllipse(baseRect);
					}
				}
			}
			catch (Exception ex)
			{
				EventManager.LogException(ex);
				// On failure the shape falls back to an ellipse in the same bounds, so callers
				// still get a path.
				path.AddEllipse(baseRect);
			}
			finally
			{
				path.CloseFigure();
			}

			return path;
		}

		#endregion //Private Helper Methods

		#region Image Functions

		/// <summary>
		/// Returns null and sets errorMessage when loading fails; the image is shrunk to fit and
		/// never enlarged.
		/// </summary>
		internal static Image LoadImageFromFile(string filename, int maxWidth, int maxHeight, out string errorMessage)
		{
			Image image = null;
			errorMessage = String.Empty;

			try
			{
				image = Image.FromFile(filename);

				// If the image file's metadata indicates a non-default orientation, then the image
				// will be rotated when displayed. However, the underlying data is not rotated. So
				// in order to resize the image (below) correctly, the underlying data must be rotated
				// to match the default orientation. Unfortunately, Bitmap.RotateFlip only rotates
				// 90 degrees at a time. Hence the double-barreled call that rotates 180 degrees.

				image.RotateFlip(RotateFlipType.Rotate180FlipNone);
				// The second 180-degree turn undoes the first, leaving the pixels upright while
				// making GDI+ act on the orientation.
				image.RotateFlip(RotateFlipType.Rotate180FlipNone);

				// max measurements are the width and heigth to be enlarged to
				// true width and height are the adjusted (smaller) measurment to retain ratio
				int widthMaxSize = maxWidth;
				if (image.Width < widthMaxSize)
					widthMaxSize = image.Width;  // do not enlarge the image

				// Keeps the aspect ratio: 800x600 with maxWidth 400 gives height 300; integer
				// division truncates toward zero.
				int heightTrueSize = (widthMaxSize * image.Height) / image.Width;
				if (heightTrueSize > maxHeight)
				{
					// height just didn't fit, so change both
					heightTrueSize = maxHeight;
					// If the height still exceeds maxHeight, width is recomputed from it: 800x600
					// into 400x200 gives 266x200.
					widthMaxSize = (heightTrueSize * image.Width) / image.Height;
				}

				// Converted to 16-bit RGB555, which drops alpha and reduces colour depth; a width
				// or height of zero here throws and is caught below.
				Image scaledImage = new Bitmap(widthMaxSize, heightTrueSize, PixelFormat.Format16bppRgb555);

				using (Graphics gr = Graphics.FromImage(scaledImage))
				{
					gr.DrawImage(image, 0, 0, widthMaxSize, heightTrueSize);
				}

				// The original is disposed here after a successful resize, or in the catch on
				// failure; Image.FromFile keeps the file locked until then.
				image.Dispose();
				image = scaledImage;
			}
			catch (Exception ex)
			{
				EventManager.LogException(ex);
				errorMessage = ex.Message;
				if (image != null)
				{
					image.Dispose();
					image = null;
				}
			}

			return image;
		}

		#endregion //Image Functions

		#region DPI Awareness

		internal static SizeF GetFontScaling(Graphics graphics)
		{
			// 96 DPI is scale factor 1.0
			return new SizeF(graphics.DpiX / 96.0F, graphics.DpiY / 96.0F);
		}

		#endregion //DPI Awareness
	}
}
