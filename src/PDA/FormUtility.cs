/*
 * Layout helpers for forms: they compute the rectangle a form leaves for content, dock a vertical
 * scroll bar to that rectangle's right edge, find the focused child control and classify the
 * screen's shape.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Zentevo.Tools.PDA
{
  public class FormUtility
  {

    public enum Orientation
    {
      Portrait,
      Landscape,
      SquareScreen
    }
    public static void CalculateVerticalScrollBar(Rectangle baseRect, ref VScrollBar verticalScrollBar)
    {
      if (Core.Platform == PlatformType.WindowsCENet)
      {
        verticalScrollBar.Width = NativeMethods.GetSystemMetrics(21);
      }
      // The bar sits inside the rectangle's right edge with one pixel of overlap, and spans its
      // full height plus one.
      verticalScrollBar.Left = baseRect.Right - verticalScrollBar.Width + 1;
      verticalScrollBar.Top = baseRect.Top;
      verticalScrollBar.Height = baseRect.Height + 1;
    }
    public static Rectangle CalculateBaseRect(Form form)
    {
      int top = 0;
      int width = form.Width - 1;
      int height = form.Height - 1;

      // On WindowsCENet with a menu, a 240x320 form with 26-pixel menus yields Rectangle(0, 26,
      // 237, 266).
      if (form.Menu != null && Core.Platform == PlatformType.WindowsCENet)
      {
        top += SystemInformation.MenuHeight;
        width -= 2;
        height -= 2 * SystemInformation.MenuHeight + 1;
      }
      return new Rectangle(0, top, width, height);
    }
    public static Control GetFocusedControl(Control form)
    {
      // Only direct children are checked, and the method returns null when none of them has focus.
      foreach (Control ctrl in form.Controls)
      {
        if (ctrl.Focused) return ctrl;
      }
      return null;
    }

    public static Orientation GetOrientation()
    {
      int width = Screen.PrimaryScreen.Bounds.Width;
      int height = Screen.PrimaryScreen.Bounds.Height;
      if (height == width) return Orientation.SquareScreen;
      return height > width ? FormUtility.Orientation.Portrait : FormUtility.Orientation.Landscape;
    }
  }

}
