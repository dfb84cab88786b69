/*
 * Toggles single selection and grid lines on a ListView by editing its native window style bits.
 */
using System;
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
  public class ListViewHelp4Everett
  {
    public static void ListViewMultiSelect(ListView lv, bool ms)
    {
      // The native handle is taken from GetFocus after focusing the list, so this depends on the
      // ListView actually receiving focus.
      lv.Focus();
      IntPtr lvHandle = NativeMethods.GetFocus();
      int winstyle = NativeMethods.GetWindowLongW(lvHandle, (int)WindowStyle.GWL_STYLE);
      if (ms) winstyle &= ~((int)ExtendedListViewStyles.LVS_SINGLESEL);
      else winstyle |= ((int)ExtendedListViewStyles.LVS_SINGLESEL);
      NativeMethods.SetWindowLongW(lvHandle, (int)WindowStyle.GWL_STYLE, winstyle);
    }
    public static void ListViewGrid(ListView lv, bool grid)
    {
      lv.Focus();
      IntPtr lvHandle = NativeMethods.GetFocus();
      // The extended style is read, one bit is changed, and the value is written back, so the
      // other extended flags keep their values.
      int style = (int)NativeMethods.SendMessage(lvHandle, 4151, 0, 0); // LVM_GETEXTENDEDLISTVIEWSTYLE
      if (grid) style |= (int)ExtendedListViewStyles.LVS_EX_GRIDLINES;
      else style &= ~((int)ExtendedListViewStyles.LVS_EX_GRIDLINES);
      NativeMethods.SendMessage(lvHandle, 4150, 0, style); // LVM_SETEXTENDEDLISTVIEWSTYLE
    }
  }
}
