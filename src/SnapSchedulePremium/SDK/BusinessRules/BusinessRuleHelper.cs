using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    /// <summary>
    /// This class defines helper routines for the business rules.
    /// </summary>
    public class BusinessRuleHelper
    {
        private static Color Lighten(Color color)
        {
            return Alter(color, 1.3);
        }

        private static Color Darken(Color color)
        {
            return Alter(color, 0.7);
        }

        /// <summary>
        /// Scales each channel by the factor and caps it at 255; alpha is dropped, so the result is
        /// always opaque. Example: R=200 at 1.3 gives 260, capped to 255; at 0.7 gives 140.
        /// </summary>
        private static Color Alter(Color color, double factor)
        {
            int r = Math.Min(255, (int)(color.R * factor));
            int g = Math.Min(255, (int)(color.G * factor));
            int b = Math.Min(255, (int)(color.B * factor));

            return Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Creates an image to act as a flag to indicate a problem.
        /// </summary>
        /// <param name="size">Defines the size of the dimensions of the image to create.</param>
        /// <param name="colorValue">Defines the 32-bit color value for the flag.</param>
        /// <returns>An image that looks similar to a flag, but no the same as an exclamation point.</returns>
        public static Image CreateFlagImage(Size size, int colorValue)
        {
            // The caller owns the returned bitmap and must dispose it.
            System.Drawing.Bitmap result = new System.Drawing.Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(result);
 
            int poleWidth = 1;
            // The pole is one pixel wide and one pixel short of full height so the border pen
            // stays inside the bitmap.
            Rectangle polePart = new Rectangle(0, 0, poleWidth, size.Height - 1);
            Rectangle flagPart = new Rectangle(polePart.Right, 0, size.Width - polePart.Width - 1, size.Height / 2);

            // A zero colour value falls back to black; otherwise the int is read as ARGB, so a
            // value with zero alpha bits gives a transparent face.
            Color faceColor = colorValue == 0 ? Color.Black : Color.FromArgb(colorValue);
            Color faceColorLight = Lighten(faceColor);
            Color faceColorDark = Darken(faceColor);

            Brush faceBrush = new LinearGradientBrush(flagPart, faceColorLight, faceColor, LinearGradientMode.Horizontal);
            Pen borderPen = new Pen(faceColorDark);

            using (GraphicsPath path = new GraphicsPath())
            {
                // Fixed points laid out for roughly a 12 by 9 pixel image; other sizes do not
                // rescale the curve, only the pole and gradient area.
                Point[] curve = new Point[] { new Point(1, 2), new Point(5, 0), new Point(8, 2), new Point(11, 1), new Point(11, 7), new Point(8, 8), new Point(5, 6), new Point(1, 7) };
                            
                path.AddRectangle(polePart);
                path.AddClosedCurve(curve, 0.5f);
                
                // Fill before drawing so the darker border sits on top of the gradient.
                g.FillPath(faceBrush, path);
                g.DrawPath(borderPen, path);
            }
            faceBrush.Dispose();
            borderPen.Dispose();

            return result;
        }
    }
}
