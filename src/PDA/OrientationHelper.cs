/*
 * Keeps a portrait and a landscape position and size for each registered control, and moves the
 * controls between the two when the orientation reported by FormUtility changes. Add records the
 * control's current bounds as the portrait layout, so it is called while the form is laid out for
 * portrait. ResizeAndMoveControls acts only when the orientation differs from the last one it
 * applied.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
	public class OrientationHelper
	{
        /// <summary>
        /// X, Y, W and H hold the portrait bounds; XL, YL, WL and HL hold the landscape ones. A WL
        /// of -1 means the size is never changed.
        /// </summary>
        struct ControlInfo
        {
            public Control Control;
            public int X, Y, W, H;
            public int XL, YL, WL, HL;
        }

        ArrayList _controlInfos;
		FormUtility.Orientation _lastOrientation;
		
		public OrientationHelper()
		{
			_controlInfos = new ArrayList();
			_lastOrientation = (FormUtility.Orientation)(-1);
		}

		public void ResizeAndMoveControls()
		{
            FormUtility.Orientation orientation = FormUtility.GetOrientation();
			if(_lastOrientation == orientation) return;

            if(orientation == FormUtility.Orientation.Portrait)
			{
				foreach(ControlInfo info in _controlInfos)
				{
					info.Control.Location = new Point(info.X, info.Y);
					if(info.WL != -1)
						info.Control.Size = new Size(info.W, info.H);
				}
			}
			else
			{
				foreach(ControlInfo info in _controlInfos)
				{
					info.Control.Location = new Point(info.XL, info.YL);
					if(info.WL != -1)
						info.Control.Size = new Size(info.WL, info.HL);
				}
			}
			_lastOrientation = orientation;
		}

		public void Add(Control control, int xl, int yl, int wl, int hl)
		{
            ControlInfo info;
            info.Control = control;
			info.X = control.Location.X;
			info.Y = control.Location.Y;
			info.W = control.Size.Width;
			info.H = control.Size.Height;
			info.XL = xl;
			info.YL = yl;
			info.WL = wl;
			info.HL = hl;
			_controlInfos.Add(info);
		}

		public void Add(Control control, int xl, int yl)
		{
			Add(control, xl, yl, -1, -1);
		}

		public void Add(Form parent, Control control)
        {
			int offset = control.Left;
            int w1 = (FormUtility.GetOrientation() == FormUtility.Orientation.Portrait ? Screen.PrimaryScreen.Bounds.Height : Screen.PrimaryScreen.Bounds.Width);
            int h1 = (FormUtility.GetOrientation() == FormUtility.Orientation.Portrait ? Screen.PrimaryScreen.Bounds.Width : Screen.PrimaryScreen.Bounds.Height);
			// Example on a 240 by 320 screen with Left 5: the control gets width 240 - 10 = 230
			// now and 320 - 10 = 310 in landscape, whichever orientation is current.
			control.Width = h1 - 2*offset;
			
			Add(control, control.Left, control.Top, w1 - 2*offset, control.Height);
		}
	}
}
