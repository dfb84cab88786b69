/*
 * Static switches show or hide the soft input panel through SipShowIM, and the private constructor
 * blocks instances.
 */
namespace Zentevo.Tools.PDA
{
  public sealed class InputPanel
  {
    private InputPanel()
    {
    }
    public static void Show()
    {
      NativeMethods.SipShowIM(1); // SIPF_ON
    }
    public static void Hide()
    {
      NativeMethods.SipShowIM(0); // SIPF_OFF
    }
  }
}
