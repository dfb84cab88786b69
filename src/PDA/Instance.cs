/*
 * Finds a window by application name with mode 0 and, if one exists, brings it to the foreground
 * and returns true.
 */
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
  public class Instance
  {
    public static bool CheckInstanceRunning(string appname)
    {
      int hwnd = Zentevo4CF.ZentevoFindWindow(appname, 0);
      if (hwnd != 0)
      {
        Zentevo4CF.ZentevoSetForegroundWindow(hwnd);
        return true;
      }
      return false;
    }
  }

}
