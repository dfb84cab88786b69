/*
 * Shows the wait cursor when constructed and clears it once, on Dispose or in the finalizer.
 */
using System;
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
	public class WaitCursor : IDisposable
	{
		public static void Show()
		{
			int hCursor = NativeMethods.LoadCursor(0, NativeMethods.IDC_WAIT);
			if (hCursor != 0)
				NativeMethods.SetCursor(hCursor);
		}
		public static void Hide()
		{
			NativeMethods.SetCursor(0);
		}

		/// <summary>
		/// Stops a second clear when the finalizer runs after Dispose.
		/// </summary>
		private bool _hidden = false;

		public WaitCursor()
		{
			Show();
		}

		~WaitCursor()
		{
			HideOnce();
		}
		private void HideOnce()
		{
			if (_hidden == false)
			{
				_hidden = true;
				Hide();
			}
		}
		#region IDisposable Members

		public void Dispose()
		{
			HideOnce();
		}

		#endregion
	}
}
