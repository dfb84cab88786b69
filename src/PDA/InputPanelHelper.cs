/*
 * Applies one soft input panel state to a set of InputPanelInfo entries, calling Apply on each in
 * array order.
 */
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
  public class InputPanelHelper
  {
    InputPanelInfo[] _inputPanelInfo;
    public InputPanelHelper(InputPanelInfo[]inputPanelInfo)
    {
      _inputPanelInfo = inputPanelInfo;
    }
    public void Apply(bool sipEnabled)
    {
      foreach (InputPanelInfo ipi in _inputPanelInfo)
        ipi.Apply(sipEnabled);
    }
  }
}
