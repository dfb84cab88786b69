using System;
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
	public class Dialog
	{
		private static Form _topForm;

		public static DialogResult Show(Control parent, Form form)
		{
			// Pocket PC gets its own path; elsewhere the dialog shows the parent's title while
			// open.
			if(Core.Platform == PlatformType.PocketPC)
				return ShowPPCOptimized(parent, form);
			else
			{
				string oldText = form.Text;	// remember form's title
				form.Text = parent.Text;		// replace form's title with parent's title
				DialogResult dlgresult = form.ShowDialog();	// display form as a dialog
				// The form gets its own title back after closing.
				form.Text = oldText;
				return dlgresult;
			}
		}

		public static void Activate(Form form)
		{
			if(null == form)
				return;		// no form to activate

			// The form takes mouse capture so GetCapture returns its native window handle for
			// SetForegroundWindow.
			form.Capture = true;
			IntPtr hWndCaptured = NativeMethods.GetCapture();
			form.Capture = false;
			NativeMethods.SetForegroundWindow(hWndCaptured);
		}

		private static DialogResult ShowPPCOptimized(Control parent, Form form)
		{
			Control topLevelParentControl = parent.TopLevelControl;
			string topLevelParentControlOldText = topLevelParentControl.Text;
			form.Text = topLevelParentControlOldText;	// fix form's title
			// The top-level title is cleared while the dialog is open and set back afterwards.
			topLevelParentControl.Text = string.Empty;	// clear text of top level control
			form.Activated += new EventHandler(form_Activated);
			form.Closed += new EventHandler(form_Closed);
			// Any activation of a form other than _topForm brings _topForm back to the front.
			_topForm = form;			// set top form (before we show the form) because form's activate event occurs before ShowDialog returns
			DialogResult dlgresult = form.ShowDialog();	// display form as a dialog
			_topForm = (Form)topLevelParentControl;
			form.Activated -= new EventHandler(form_Activated);
			form.Closed -= new EventHandler(form_Closed);
			topLevelParentControl.Text = topLevelParentControlOldText;	// restore ttle of top level control
			Activate(topLevelParentControl as Form);			// restore parent's focus
			return dlgresult;
		}

		private static void form_Activated(object sender, EventArgs e)
		{
			if(null != _topForm && sender != _topForm)
				Activate(_topForm);
		}

		private static void form_Closed(object sender, EventArgs e)
		{
			_topForm = null;
		}
	}
}
