/*
 * Scrolls a panel of evenly spaced controls by moving the panel up in steps tied to a vertical
 * scroll bar. Init stacks the controls in one column and hooks focus events. When a focused
 * control is below the screen or above the visible top, the bar's value changes by one, and
 * ValueChanged shifts the panel by two control heights per step.
 */
using System;
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
	public class ScrollableForm
	{
		private Panel _panel;
		private VScrollBar _scrollbar;

		private int _controlHeight;
		private int _nonVisibleControlCount;

		public ScrollableForm(Panel panel, VScrollBar scrollbar, int controlHeight, int nonVisibleControlCount)
		{
			_panel = panel;
			_scrollbar = scrollbar;

			_controlHeight = controlHeight;

			// If -1 use default
			_nonVisibleControlCount = (nonVisibleControlCount == -1) ? ((_panel.Controls.Count/2) - 4) : nonVisibleControlCount;

			Init();
		}

		public ScrollableForm(Panel panel, VScrollBar scrollbar)
			: this(panel, scrollbar, 22, -1)
		{
			
		}

		private void Control_GotFocus(object sender, EventArgs e)
		{
			Control control = sender as Control;

			if (control.Top > Screen.PrimaryScreen.WorkingArea.Height - _panel.Top)
			{
				_scrollbar.Value++;
			}

			if (control.Top < -_panel.Top)
			{
				_scrollbar.Value--;
			}
		}

		private void ScrollBar_ValueChanged(object sender, EventArgs e)
		{
           // For example, a value of 3 with height 22 gives Top = -132.
           _panel.Top = -(_scrollbar.Value * (_controlHeight * 2));
		}

		private void Init()
		{
			_scrollbar.Height = Screen.PrimaryScreen.WorkingArea.Height;

			_scrollbar.Value = 0;
			_scrollbar.Minimum = 0;
			_scrollbar.Maximum = _nonVisibleControlCount;
			_scrollbar.SmallChange = 1;
			_scrollbar.LargeChange = 1;
			_scrollbar.ValueChanged += new EventHandler(ScrollBar_ValueChanged);

			int index = 0;
            
            foreach (Control control in _panel.Controls)
			{
              control.Top = 2 + (index * _controlHeight);
              control.Height = _controlHeight;

			    // Bind non-label controls so that the panel scrolls when the user focuses on them
              if (control.GetType() != typeof(Label))
              {
                control.GotFocus += new EventHandler(Control_GotFocus);
              }

				index++;
			}
		}
	}
}
