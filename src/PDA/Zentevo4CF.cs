/*
 * P/Invoke declarations for zentevo4cf.dll cover application and file launch, window lookup,
 * indicator and standard icon loading, error display and an input dialog. A managed wrapper is
 * added for that dialog.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace Zentevo.Tools.PDA
{
  public class Zentevo4CF
  {
    [DllImport("zentevo4cf.dll")]
    public static extern int OpenFileItem(string file);

    [DllImport("zentevo4cf.dll")]
    public static extern int OpenApplication(string app, string param);


    [DllImport("zentevo4cf.dll")]
    public static extern int ZentevoFindWindow(string windowName, int mode);

    [DllImport("zentevo4cf.dll")]
    public static extern int ZentevoSetForegroundWindow(int wnd);

    /// <summary>
    /// The values are single bits, so styles combine with bitwise OR before being passed as an int.
    /// </summary>
    public enum InputDlgStyleEnum
    {
      None = 0,
      MandatoryValue = 1,
      CenterDlg = 2,
      FileNameCharsOnly = 4,
      NumbersOnly = 8,
      PathNameCharsOnly = 16,
      FitToScreen = 32,
      ButtonsAlignVertivally = 64,
      EditBoxRightJustfied = 128
      
    };

    [DllImport("zentevo4cf.dll")]
    static extern int InputDialog(string caption, string label, string ok, string cancel, string initval, int styles);

    /// <summary>
    /// The native dialog gets valueresult as its starting text. Only a return of 1 maps to OK; any
    /// other value gives Cancel and leaves valueresult unchanged.
    /// </summary>
    public static DialogResult ShowInputDialog(string caption, string label, string ok, string cancel, ref string valueresult, InputDlgStyleEnum styles)
    {
      int ret = Zentevo4CF.InputDialog(caption, label, ok, cancel, valueresult, (int)styles);
      if (ret == 1) // ok result
      {
        // The entered text is read back from the first line of this file with Encoding.Default,
        // and then the file is deleted. An empty file yields an empty string rather than null.
        StreamReader sr = new StreamReader(@"\Windows\Zentevo4cf.tmp", Encoding.Default);
        valueresult = sr.ReadLine();
        sr.Close();
        System.IO.File.Delete(@"\Windows\Zentevo4cf.tmp");
        if (valueresult == null) valueresult = String.Empty;
      }
      return ret == 1 ? DialogResult.OK : DialogResult.Cancel;
    }

    [DllImport("zentevo4cf.dll")]
    public static extern IntPtr LoadIndicatorIconCCrryyppttoo(bool large);
    [DllImport("zentevo4cf.dll")]
    public static extern IntPtr LoadIndicatorIconStorageCard(bool large);
    [DllImport("zentevo4cf.dll")]
    public static extern IntPtr LoadIndicatorIconShortcut(bool large);


    [DllImport("zentevo4cf.dll")]
    public static extern IntPtr LoadStandardIconEmpty(bool large);

    [DllImport("zentevo4cf.dll")]
    public static extern IntPtr LoadStandardIconFolder(bool large);

    [DllImport("zentevo4cf.dll")]
    public static extern IntPtr LoadStandardIconRAM(bool large);

    [DllImport("zentevo4cf.dll")]
    public static extern IntPtr LoadStandardIconUnknown(bool large);


    /// <summary>
    /// Internal; HResult.Display passes an ORed MessageBox style value as type and casts the result
    /// to DialogResult.
    /// </summary>
    [DllImport("zentevo4cf.dll")]
    internal static extern int ZentevoDisplayLastError(int hresult, string caption, int type, bool errorcode);
  }
}
