/*
 * Stacks a panel's controls in one column of fixed-height rows and scrolls the panel with a
 * vertical scroll bar. The constructor sizes the panel beside the bar, and Init places the
 * controls. Scroll bar changes shift the panel and raise ScrollPositionChanged, and focus on a
 * non-label control nudges the bar toward that control.
 */
using System;
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
	public class ScrollableFormHelper
	{
		public delegate void ScrollPositionChangedDelegate(int position);
		public event ScrollPositionChangedDelegate ScrollPositionChanged;

		private int _border;
		private int _controlHeight;
		private VScrollBar _scrollbar;
		private Panel _panel;
		private int _nonVisibleControlCount;

		public ScrollableFormHelper(Form form, Panel panel, VScrollBar scrollbar, int controlHeight,
			int nonVisibleControlCount)
		{
			_panel = panel;
			_panel.Left = 0;
			_panel.Width = form.Width - scrollbar.Width - 1;
			_scrollbar = scrollbar;
			_border = 2;
			_controlHeight = controlHeight;
			// With -1, the scroll range is derived from the control count: 20 controls give 20/2 -
			// 4 = 6 steps.
			_nonVisibleControlCount = (nonVisibleControlCount == -1) ?
				(_panel.Controls.Count / 2 - 4) : nonVisibleControlCount;
			Init();
		}

		public ScrollableFormHelper(Form form, Panel panel, VScrollBar scrollbar)
			: this(form, panel, scrollbar, 22, -1)
		{
		}

		private void Control_GotFocus(object sender, EventArgs e)
		{
			Control c = sender as Control;
			if (c.Top > Screen.PrimaryScreen.WorkingArea.Height - _panel.Top)
				_scrollbar.Value += 1;
			if (c.Top < -_panel.Top)
				_scrollbar.Value -= 1;
			if (_panel.Controls[1].Focused)
				_scrollbar.Value = 0;
			if (_panel.Controls[_panel.Controls.Count-1].Focused)
				_scrollbar.Value = _scrollbar.Maximum;
		}

		private void ScrollBar_ValueChanged(object sender, EventArgs e)
		{
			// Each step moves the panel up two rows: Value 3 with a 22-pixel row height gives Top
			// = -132.
			_panel.Top = -(_scrollbar.Value * _controlHeight * 2);
			if (ScrollPositionChanged != null)
				ScrollPositionChanged(_scrollbar.Value);
		}

		private void Init()
		{
			ScrollPositionChanged = null;
			_scrollbar.Left = _panel.Width + 1;
			_scrollbar.Height = Screen.PrimaryScreen.WorkingArea.Height;
			// Value is reset before the ValueChanged handler is attached, so setup neither moves
			// the panel nor raises the event.
			_scrollbar.Value = 0;
			_scrollbar.Minimum = 0;
			_scrollbar.Maximum = _nonVisibleControlCount;
			_scrollbar.SmallChange = 1;
			_scrollbar.LargeChange = 1;
			_scrollbar.ValueChanged += new EventHandler(ScrollBar_ValueChanged);

			int i = 0;
			foreach (Control ctrl in _panel.Controls)
			{
				ctrl.Left = _border;
				ctrl.Top = _border + (i) * _controlHeight;
				ctrl.Height = _controlHeight;
				ctrl.Width = _panel.Width - (2 * _border) - _scrollbar.Width;
				if (ctrl.GetType() != typeof(Label))
					ctrl.GotFocus += new EventHandler(Control_GotFocus);
				i++;
			}
		}
	}
}
