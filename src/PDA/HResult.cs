/*
 * Wraps native error calls: it reads the last error code and shows an error message box through
 * Zentevo4CF.ZentevoDisplayLastError.
 */
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
  public class HResult
  {
    public static int GetLastError()
    {
      return NativeMethods.GetLastError();
    }

    public static DialogResult Display(int hresult, bool errorcode, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
      // The buttons, icon and default button flags are ORed into one style value.
      int iType = (int)buttons | (int)icon | (int)defaultButton;
      return (DialogResult)Zentevo4CF.ZentevoDisplayLastError(hresult, caption, iType, errorcode);
    }
  }
}
