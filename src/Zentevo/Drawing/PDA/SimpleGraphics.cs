/*
 * Draws a simple progress bar: a border, a background, and a filled part whose width follows a
 * percentage.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Zentevo.Drawing.PDA
{
	public class SimpleGraphics
	{
        public static void DrawProgressBar(Graphics graphics, Pen borderPen, Brush fgBrush, Brush bgBrush, Rectangle rc, int percent)
		{
			// border
			graphics.DrawRectangle(borderPen, rc);
                        
			// background
			graphics.FillRectangle(bgBrush, rc.Left + 1, rc.Top + 1, rc.Width - 1, rc.Height - 1 );

            // bar
			int spinnerWidth = rc.Width - 3;
            // The bar sits 2 pixels inside the border and is at most rc.Width - 3 wide. A
            // 103-pixel rectangle at 37 percent gives a 37-pixel bar, and values below 0 or above
            // 100 are clamped.
            int width = (spinnerWidth * percent) / 100;
            if (percent <= 0)
                width = 0;
            if (percent >= 100)
                width = spinnerWidth;
            if (width > 0)
                graphics.FillRectangle(fgBrush, rc.Left+2, rc.Top+2, width, rc.Height - 3);
		}
	}
}
